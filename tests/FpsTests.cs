using UnityEngine;
using Xunit;

/// <summary>
/// The frame time label.
/// </summary>
public class FpsTests
{
    [Fact]
    public void TheLabelShowsFrameTimeAndRate()
    {
        new TestScene();
        for (var i = 0; i < 150; i++)
        {
            EngineLoop.Step(0.05f);
        }

        Assert.Contains("50.0 ms (20 fps)", GUI.Labels);

        // One slow frame moves the smoothed time a tenth of the way to it.
        EngineLoop.Step(0.1f);
        Assert.Contains("55.0 ms (18 fps)", GUI.Labels);
    }
}

/*
 * Runs two frames so the connect note appears, then steps time to just under and just over five
 * seconds to check that the note stays and then goes.
 */
using Xunit;

/// <summary>
/// A note shows for 5 seconds, then goes.
/// </summary>
public class NotesTests
{
    [Fact]
    public void ANoteShowsForFiveSeconds()
    {
        var scene = new TestScene();
        scene.Frames(2);
        Assert.Contains("Connected to Photon server", scene.Text("Messages"));

        scene.Seconds(4.9f);
        Assert.Contains("Connected to Photon server", scene.Text("Messages"));
        scene.Seconds(0.2f);
        Assert.DoesNotContain("Connected to Photon server", scene.Text("Messages"));
    }
}

/*
 * Builds a scene with the note text, a test moto with two materials, and a MotoColorTest pointed
 * at that moto. It then checks the debug text, the console's Text row, and which material ends up
 * red.
 */
using Assets.Code.Tests;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug console: debug text, console rows, the red test moto.
/// </summary>
public class ConsoleTests
{
    [Fact]
    public void DebugTextConsoleRowsAndTheRedTestMoto()
    {
        var scene = new TestScene();
        scene.Game.AddComponent<TestNoteText>();
        var moto = new GameObject("TestMoto").AddComponent<MeshRenderer>();
        // Setting materials clears the renderer's own-copy flag, so the first read makes copies
        // and later reads return those same copies; the asserts therefore see any colours set
        // through an earlier read.
        moto.materials = new[] { new Material("Wheels"), new Material("No Name") };
        new GameObject("MotoColorTest").AddComponent<MotoColorTest>().Moto = moto.gameObject;
        scene.Frames(1);

        DebugTextSingleton.Instance.AddText("debug line");
        scene.Frames(1);
        Assert.Contains("test", scene.Text("DebugText"));
        Assert.Contains("debug line", scene.Text("DebugText"));

        scene.Find<ConsoleController>("ConsoleScreen").AddMessage("console line");
        Assert.Equal("console line", scene.Text("Text"));

        Assert.Equal(Color.white, moto.materials[0].color);
        Assert.Equal(Color.red, moto.materials[1].color);
    }
}

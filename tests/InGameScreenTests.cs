/*
 * Joins or creates rooms and drives the in-game screen with master messages, server arrivals and
 * departures, key presses and menu clicks. Shown state is read through activeInHierarchy and image
 * colours. Key presses a key and runs a single frame, so the game reads the key in that frame.
 */
using Assets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The in-game screen (lights, notes, stats table) and the in-game menu.
/// </summary>
public class InGameScreenTests
{
    private static bool Shown(TestScene scene, string name)
    {
        // activeInHierarchy is false if this object or any of its parents is inactive, so a screen
        // hidden through its parent counts as not shown.
        return scene.Find<Transform>(name).gameObject.activeInHierarchy;
    }

    private static void Key(TestScene scene, KeyCode key)
    {
        Input.PressKey(key);
        scene.Frames(1);
    }

    [Fact]
    public void TheScreenShowsLightsNotesTheStatsAndTheMenu()
    {
        var scene = new TestScene();
        // The stats table later shows this KeyGameStat room value as the name Host with the score
        // 2/1.
        scene.JoinHostedRoom(3, new Hashtable { { "SizeKey", 0 }, { "SpeedKey", 0 }, { "BotsKey", 0 }, { "KeyGameStat", "1;Host;2;1." } });

        PlayMatchTests.FromMaster(scene, new ServerPrepareGameMessage { MsgNumber = 1 });
        // The Receive light is green in the frame after a message arrives and white again one
        // frame later.
        scene.Frames(1);
        Assert.Equal(Color.green, scene.Find<Image>("Receive").color);
        scene.Frames(1);
        Assert.Equal(Color.white, scene.Find<Image>("Receive").color);

        PhotonServer.Arrive("Ann");
        scene.Frames(1);
        Assert.Contains("Player connected: Ann", scene.Text("Messages"));
        PhotonServer.Depart("Ann");
        scene.Frames(1);
        Assert.Contains("Player disconnected: Ann", scene.Text("Messages"));

        Key(scene, KeyCode.Tab);
        var row = JoinGameTests.Rows<StatCell>(scene, "StatTable")[0];
        Assert.Equal("Host", row.TextName.text);
        Assert.Equal("2/1", row.TextScore.text);
        Key(scene, KeyCode.Tab);
        Assert.False(Shown(scene, "StatScreen"));

        Key(scene, KeyCode.Escape);
        Assert.True(Shown(scene, "InGameMenu"));
        Key(scene, KeyCode.Escape);
        Assert.False(Shown(scene, "InGameMenu"));
    }

    [Fact]
    public void TheMenuReturnsLeavesAndExits()
    {
        var scene = new TestScene();
        // Waiting three seconds lets the round spawn its motos before the menu is tried.
        scene.CreateGame(2, 3);
        Assert.Equal(Color.red, scene.Find<Image>("Send").color);
        scene.Seconds(3);
        Assert.NotEmpty(PlayMatchTests.Objects("Moto"));

        Key(scene, KeyCode.Escape);
        scene.Click("Return");
        Assert.False(Shown(scene, "InGameMenu"));

        Key(scene, KeyCode.Escape);
        // Leave takes a few frames to bring the client out of the room and remove the motos and
        // planes.
        scene.Click("Leave");
        scene.Frames(3);
        Assert.True(Shown(scene, "JoinScreen"));
        Assert.False(Shown(scene, "InGameScreen"));
        Assert.Empty(PlayMatchTests.Objects("Moto"));
        Assert.Empty(PlayMatchTests.Objects("Plane"));

        scene.Click("Create");
        scene.Click("CreateGame");
        scene.Frames(3);
        Key(scene, KeyCode.Escape);
        scene.Click("Exit");
        Assert.False(PhotonNetwork.inRoom);
        Assert.Contains("Disconnected from Photon server", scene.Text("Messages"));
        Assert.True(EngineLoop.QuitRequested);
    }
}

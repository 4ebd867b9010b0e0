using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-ins and the game keep statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene, fresh for each test, stepped at 30 frames a second.
/// </summary>
public class TestScene
{
    public const float FrameTime = 1 / 30f;

    public readonly GameObject Game;

    public TestScene()
    {
        // ComputerAi keeps its turn clocks in statics: a new scene starts them over.
        foreach (var name in new[] { "m_AiTime", "m_Diff" })
        {
            Array.Clear((Array)typeof(ComputerAi).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
        Game = Scene.Build(null);
    }

    public T Get<T>()
    {
        return Game.GetComponent<T>();
    }

    public void Frames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            EngineLoop.Step(FrameTime);
        }
    }

    public void Seconds(float seconds)
    {
        Frames((int)Math.Ceiling(seconds / FrameTime));
    }

    /// <summary>
    /// An object of the scene by name, active or not.
    /// </summary>
    public T Find<T>(string name) where T : Component
    {
        return EngineLoop.SceneObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);
    }

    public string Text(string name)
    {
        return Find<Text>(name).text;
    }

    public void Click(string name)
    {
        Find<Button>(name).Click();
        Frames(1);
    }

    /// <summary>
    /// Starts the game and steps until it is in the lobby.
    /// </summary>
    public void Connect()
    {
        Frames(5);
        Assert.True(Get<PhotonMy>().InLobby());
    }

    /// <summary>
    /// Another player ("Host") opens a room with these properties; we connect and join it from the
    /// join screen, so we are no master.
    /// </summary>
    public void JoinHostedRoom(int maxPlayers, ExitGames.Client.Photon.Hashtable props)
    {
        PhotonServer.OpenRoom("hosted", maxPlayers, props);
        Connect();
        Click("Join");
        Frames(2);
        Assert.True(PhotonNetwork.inRoom);
        Assert.False(PhotonNetwork.isMasterClient);
    }

    /// <summary>
    /// Connects, then creates a game from the create screen with the given items picked.
    /// </summary>
    public void CreateGame(int maxPlayers, int botsItem)
    {
        Connect();
        Click("Create");
        Find<Slider>("MaxPlayers").value = maxPlayers;
        Find<ComboBox>("Bots").SelectedIndex = botsItem;
        Click("CreateGame");
        Frames(3);
    }
}

/*
 * Drives a fresh TestScene through connecting, then checks the notes in the Messages text and that
 * the saved and network player names match. It also checks that, a few frames after the server
 * drops the connection, the client is connected and in the lobby again.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Connecting to Photon, the player's name, reconnecting.
/// </summary>
public class ConnectTests
{
    [Fact]
    public void StartConnectsNamesThePlayerAndJoinsTheLobby()
    {
        var scene = new TestScene();
        scene.Connect();

        Assert.Contains("Connected to Photon server", scene.Text("Messages"));
        Assert.Contains("Joined lobby", scene.Text("Messages"));
        var name = PlayerPrefs.GetString("KeyPlayerName");
        // The pattern allows exactly three letters or digits after "Player".
        Assert.Matches("^Player[A-Za-z0-9]{3}$", name);
        Assert.Equal(name, PhotonNetwork.playerName);
    }

    [Fact]
    public void ALostConnectionReconnectsWithANote()
    {
        var scene = new TestScene();
        scene.Connect();

        PhotonServer.DropConnection();
        scene.Frames(5);

        Assert.Contains("Connection fail", scene.Text("Messages"));
        Assert.Equal(ConnectionState.Connected, PhotonNetwork.connectionState);
        Assert.True(PhotonNetwork.insideLobby);
    }
}

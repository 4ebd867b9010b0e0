/*
 * Opens rooms on the server before connecting so that the lobby lists them, then checks the
 * GamesTable rows, the selection colours and joining. Props gives every test room the same size,
 * speed and bots values. Rows reads one component from each child of a named table, in child
 * order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The room list and joining a room.
/// </summary>
public class JoinGameTests
{
    internal static Hashtable Props()
    {
        // Size 0, speed 2 and bots 1 show in a row's Type text as "Small, High,
        // BotsClearIfPlayerConnect".
        return new Hashtable { { "SizeKey", 0 }, { "SpeedKey", 2 }, { "BotsKey", 1 } };
    }

    internal static void OpenRoom(string name, int maxPlayers)
    {
        PhotonServer.OpenRoom(name, maxPlayers, Props());
    }

    /// <summary>
    /// The cells a table shows, in row order.
    /// </summary>
    internal static T[] Rows<T>(TestScene scene, string table)
    {
        var t = scene.Find<Transform>(table);
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<T>()).ToArray();
    }

    [Fact]
    public void TheListShowsTheRoomsAndJoinEntersTheTappedOne()
    {
        var scene = new TestScene();
        OpenRoom("alpha", 2);
        OpenRoom("beta", 3);
        scene.Connect();

        var rows = Rows<GamesCell>(scene, "GamesTable");
        Assert.Equal(new[] { "alpha", "beta" }, rows.Select(r => r.Name.text));
        // The row shows one player in a room opened for three.
        Assert.Equal("1/3", rows[1].Players.text);
        Assert.Equal("Small, High, BotsClearIfPlayerConnect", rows[1].Type.text);
        // The first row starts out selected, which is shown as green, and Join is enabled.
        Assert.Equal(Color.green, rows[0].GetComponent<Image>().color);
        Assert.True(scene.Find<Button>("Join").enabled);

        rows[1].GetComponent<GamesCellSelectable>().Select();
        Assert.Equal(Color.white, rows[0].GetComponent<Image>().color);
        Assert.Equal(Color.green, rows[1].GetComponent<Image>().color);
        scene.Click("Join");
        scene.Frames(2);

        Assert.Equal("beta", PhotonNetwork.room.name);
        Assert.True(scene.Find<Transform>("InGameScreen").gameObject.activeSelf);
    }

    [Fact]
    public void JoiningAFullRoomNotesIt()
    {
        var scene = new TestScene();
        // A room for one player is already full, so clicking Join on the default first row fails
        // with a note and leaves the client outside any room.
        OpenRoom("full", 1);
        scene.Connect();
        scene.Click("Join");
        scene.Frames(2);

        Assert.Contains("Join room filed: ", scene.Text("Messages"));
        Assert.False(PhotonNetwork.inRoom);
    }
}

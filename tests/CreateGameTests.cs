/*
 * Seeds saved choices in PlayerPrefs, opens the create screen and checks that it restores them. It
 * then changes the slider and the size combo, creates the room, and checks the room's name, size
 * and custom properties and what is saved back. A second test covers creating before connecting,
 * and creating with a name the server already holds.
 */
using Assets.Code.Enums;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The create screen and the room it makes.
/// </summary>
public class CreateGameTests
{
    [Fact]
    public void CreateRestoresTheChoicesAndMakesThePreparingRoom()
    {
        var scene = new TestScene();
        // The choices are saved as enum names, and the test expects each combo to restore them at
        // index 3.
        PlayerPrefs.SetString("KeySpeed", "High");
        PlayerPrefs.SetString("KeySize", "Large");
        PlayerPrefs.SetString("KeyBots", "PlayerReplaceBot");
        PlayerPrefs.SetInt("KeyPlCount", 3);
        scene.Connect();
        scene.Click("Create");

        Assert.Equal(3, scene.Find<ComboBox>("Speed").SelectedIndex);
        Assert.Equal(3, scene.Find<ComboBox>("Size").SelectedIndex);
        Assert.Equal(3, scene.Find<ComboBox>("Bots").SelectedIndex);
        Assert.Equal("3", scene.Text("MaxPlayersLabel"));
        var name = scene.Find<InputField>("GameName").text;
        Assert.Matches("^game[a-z0-9]{5}$", name);

        // The slider clamps the value to its range and fires onValueChanged only when the value
        // changes, so the label update relies on 2 being inside the range the screen set and
        // differing from the restored 3.
        scene.Find<Slider>("MaxPlayers").value = 2;
        Assert.Equal("2", scene.Text("MaxPlayersLabel"));
        scene.Find<ComboBox>("Size").SelectedIndex = 1;
        scene.Click("CreateGame");
        scene.Frames(3);

        var room = PhotonNetwork.room;
        Assert.Equal(name, room.name);
        Assert.Equal(2, room.maxPlayers);
        Assert.Equal(BotsType.PlayerReplaceBot, room.customProperties["BotsKey"]);
        Assert.Equal(ArenaSizeType.Small, room.customProperties["SizeKey"]);
        Assert.Equal(SpeedType.High, room.customProperties["SpeedKey"]);
        Assert.Equal("Small", PlayerPrefs.GetString("KeySize"));
        Assert.Equal(2, PlayerPrefs.GetInt("KeyPlCount"));
        Assert.StartsWith("Prepare: ", scene.Text("Label"));
    }

    [Fact]
    public void CreateWithoutConnectionOrWithATakenNameNotesIt()
    {
        var scene = new TestScene();
        scene.Frames(1);
        scene.Click("Create");
        var speed = scene.Find<ComboBox>("Speed");
        // With no saved speed, the combo selects the Medium item.
        Assert.Equal(SpeedType.Medium, speed.Items[speed.SelectedIndex].Tag);
        scene.Click("CreateGame");
        Assert.Contains("No connection to the server. Check your Internet connection.", scene.Text("Messages"));

        // Opening this room on the server before connecting makes the later create collide on the
        // name.
        PhotonServer.OpenRoom("taken", 2, null);
        scene.Connect();
        scene.Find<InputField>("GameName").text = "taken";
        scene.Click("CreateGame");
        scene.Frames(2);

        Assert.Contains("Create room filed: ", scene.Text("Messages"));
        Assert.False(PhotonNetwork.inRoom);
    }
}

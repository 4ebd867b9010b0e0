/*
 * Checks the settings screen. It opens showing the Photon player name, saves the sound toggle and
 * region to PlayerPrefs and applies the region to PhotonNetwork, and on the back button saves the
 * name and returns to the join screen. A saved region the combo box does not know shows its first
 * item.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings screen (name, sound, region).
/// </summary>
public class SettingsTests
{
    [Fact]
    public void SettingsSaveTheNameTheSoundAndTheRegion()
    {
        var scene = new TestScene();
        scene.Connect();
        scene.Click("Settings");
        var name = scene.Find<InputField>("PlayerName");
        Assert.Equal(PhotonNetwork.playerName, name.text);

        scene.Find<Toggle>("Sound").isOn = false;
        // Item 5 of the region list is saved as "jp".
        scene.Find<ComboBox>("Region").SelectedIndex = 5;
        // Five frames give the region change time to reconnect and reach the lobby again.
        scene.Frames(5);
        // Sound switched off is stored as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("KeySound"));
        Assert.Equal("jp", PlayerPrefs.GetString("KeyRegion"));
        Assert.Equal(CloudRegionCode.jp, PhotonNetwork.CloudRegion);
        Assert.True(PhotonNetwork.insideLobby);

        name.text = "Rider7";
        scene.Click("SettingsBack");
        // The edited name is saved and applied once SettingsBack is clicked.
        Assert.Equal("Rider7", PlayerPrefs.GetString("KeyPlayerName"));
        Assert.Equal("Rider7", PhotonNetwork.playerName);
        Assert.True(scene.Find<Transform>("JoinScreen").gameObject.activeSelf);
    }

    [Fact]
    public void AnUnknownSavedRegionShowsTheFirstItem()
    {
        var scene = new TestScene();
        // "none" is not a region code, so no item matches it.
        PlayerPrefs.SetString("KeyRegion", "none");
        scene.Frames(1);
        scene.Click("Settings");

        Assert.Equal(0, scene.Find<ComboBox>("Region").SelectedIndex);
    }
}

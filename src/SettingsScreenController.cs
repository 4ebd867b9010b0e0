/*
 * Loads player settings from PlayerPrefs into the settings screen controls and writes changes
 * back. A random player name is made when none is saved, and the name is passed to PhotonMy at
 * start and again when Back is clicked. The sound toggle saves at once, and picking a region saves
 * its code and reconnects through PhotonMy.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreenController : MonoBehaviour
{
    public const string KeyPlayerName = "KeyPlayerName";
    public const string KeySound = "KeySound";
    public const string KeyRegion = "KeyRegion";
    public const string RegionsBest = "best";

    public InputField InputPlayerName;
    public Button BackButton;
    public UnityEngine.UI.Toggle SoundToggle;
    public ComboBox RegionCombo;
    public Dictionary<string, string> RegionsNameMap = new Dictionary<string, string>()
                                                       {
                                                           {"Best region", RegionsBest},
                                                           {"America", "us"},
                                                           {"Europe", "eu"},
                                                           {"Asia", "asia"},
                                                           {"Japan", "jp"},
                                                           {"Australia", "au"},
                                                       };
    public PhotonMy PhotonMy;

    void Start()
    {
        var playerName = PlayerPrefs.GetString(KeyPlayerName);
        if (string.IsNullOrEmpty(playerName))
        {
            playerName = "Player" + ValsHelper.GetRandName(3);
            PlayerPrefs.SetString(KeyPlayerName, playerName);
        }
        InputPlayerName.text = playerName;
        PhotonMy.SetPlayerName(playerName);

        BackButton.onClick.AddListener(OnBackClick);

        // Sound is stored inverted, with 0 meaning on, so a missing key, which reads as 0, turns
        // sound on by default.
        var isSound = PlayerPrefs.GetInt(KeySound) == 0;
        SoundToggle.isOn = isSound;
        SoundToggle.onValueChanged.AddListener(OnSoundChange);


        RegionCombo.ClearItems();
        List<object> lst = new List<object>();
        
        // The first entry the map enumerates is added here and again by the full list below. The
        // combo therefore holds one more item than the map has entries: seven here.
        var first = RegionsNameMap.First();
        lst.Add(new ComboBoxItem(first.Key) {Tag = first.Value});
        lst.AddRange(RegionsNameMap.Select(pair => new ComboBoxItem(pair.Key) {Tag = pair.Value}));
        RegionCombo.AddItems(lst.ToArray());
        var regSave = PlayerPrefs.GetString(KeyRegion, RegionsBest);
        // Finds the first item whose Tag equals the saved region code, so a duplicated entry
        // resolves to its first copy. An unknown code falls back to item 0.
        var ind = System.Array.FindIndex(RegionCombo.Items, x => regSave.Equals(x.Tag));
        RegionCombo.SelectedIndex = ind >= 0 ? ind : 0;
        RegionCombo.OnSelectionChanged += OnRegionChanged;
    }


    void Awake()
    {
    }

    public void OnEnable()
    {
    }

    void OnRegionChanged(int i)
    {
        // Tags hold the region codes set in Start, such as "eu" for Europe. The code is saved
        // before ConnectToPhoton is called.
        var regionKey = (string) RegionCombo.Items[i].Tag;
        PlayerPrefs.SetString(KeyRegion, regionKey);
        PhotonMy.ConnectToPhoton();
    }

    void OnSoundChange(bool arg)
    {
        PlayerPrefs.SetInt(KeySound, arg ? 0 : 1);
    }

    void OnBackClick()
    {
        var text = InputPlayerName.text;
        PlayerPrefs.SetString(KeyPlayerName, text);
        PhotonMy.SetPlayerName(text);
    }

    void Update()
    {
    }
}

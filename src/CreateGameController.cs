/*
 * Runs the create-game form. Init fills the speed, arena size and bots combo boxes from their
 * enums and restores the last choices and player count from PlayerPrefs. While in the lobby, the
 * Create button opens a room with those settings as room properties and saves them for next time.
 * Once the room is joined, a one-shot handler passes control to ServerGameState to prepare the
 * game. Init must run before Create, since Create reads each combo's selected item.
 */
using System;
using System.Collections.Generic;
using Assets;
using Assets.Code.Enums;
using Assets.Code.Helpers;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Globalization;


public class CreateGameController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys: the three combo keys hold enum names written by ToString, and KeyPlCount
    /// holds the player count.
    /// </summary>
    private const string KeySpeed = "KeySpeed";
    private const string KeySize = "KeySize";
    private const string KeyBots = "KeyBots";
    private const string KeyPlCount = "KeyPlCount";

    
    private ArenaSizeType m_Size;
    private SpeedType m_Speed;
    private BotsType m_BotsType;

    public InputField InputName;
    public ComboBox ComboSpeed;
    public ComboBox ComboSize;
    public ComboBox ComboBots;
    public Button ButtonCreate;
    public PhotonMy PhotonMy;
    public Text Text;
    public Slider Slider;
    
    void Start()
    {
        ButtonCreate.onClick.AddListener(Create);
        PhotonMy.JoinLobbyHandler += JoinLobbyHandler;
        
        UpdateMaxPlayersText();
        // The label follows the slider on every change, as well as once at start.
        Slider.onValueChanged.AddListener(v => UpdateMaxPlayersText());
    }

    private void JoinLobbyHandler(object sender, EventArgs eventArgs)
    {
    }

    private void UpdateMaxPlayersText()
    {
        // Convert.ToInt32 rounds to the nearest whole number, with halves going to even (2.5 gives
        // 2, 3.5 gives 4); the invariant culture keeps the digits plain.
        Text.text = Convert.ToInt32(Slider.value).ToString(CultureInfo.InvariantCulture);
    }

    public void Init()
    {
        InitComboByEnum(ComboSpeed, typeof(SpeedType), KeySpeed, (int)SpeedType.Medium);
        InitComboByEnum(ComboSize, typeof(ArenaSizeType), KeySize, (int)ArenaSizeType.Medium);
        InitComboByEnum(ComboBots, typeof(BotsType), KeyBots, (int)BotsType.NoBots);

        InputName.text = "game" + ValsHelper.GetRandName(5);

        // GetInt returns 0 when nothing is saved, and the range check then leaves the slider at
        // its current value unless 0 lies within its range.
        var plCount = PlayerPrefs.GetInt(KeyPlCount);
        if (Slider.minValue <= plCount && plCount <= Slider.maxValue) Slider.value = plCount;
    }
    
    private void RestoreCombo(ComboBox ctr, Type eType, string key, int def)
    {
        var val = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(val))
        {
            object tmp = null;
            // A saved name that TryParseEnum rejects falls back to the default index in the else
            // branch below.
            if (ValsHelper.TryParseEnum(eType, val, out tmp))
            {
                // FindIndex returns the first item whose Tag equals the parsed value; boxed enums
                // are equal only when both type and value match, so the first enum member selects
                // index 0 rather than its duplicate.
                var index = Array.FindIndex(ctr.Items, i => i.Tag.Equals(tmp));
                ctr.SelectedIndex = index;
            }
            else
            {
                // The default is an item index, as InitComboByEnum finds it.
                ctr.SelectedIndex = def;    
            }

        }
        else
        {
            ctr.SelectedIndex = def;
        }
    }

    private void InitComboByEnum(ComboBox ctr, Type eType, string key, int def)
    {
        ctr.ClearItems();
        var items = new List<ComboBoxItem>();
        var firstTime = true;

        foreach (var en in Enum.GetNames(eType))
        {
            // The first enum name is added here and again below, so an enum with names A, B, C
            // gives items A, A, B, C.
            if (firstTime)
            {
                items.Add(new ComboBoxItem(en) { Tag = Enum.Parse(eType, en) });
                firstTime = false;
            }

            items.Add(new ComboBoxItem(en) { Tag = Enum.Parse(eType, en) });
        }
        ctr.AddItems(items.ToArray());
        
        // The default enum value is looked up by tag, since the item indexes are shifted.
        RestoreCombo(ctr, eType, key, Array.FindIndex(ctr.Items, i => i.Tag.Equals(Enum.ToObject(eType, def))));
    }

    private void Create()
    {
        if (PhotonMy.InLobby())
        {
            var name = InputName.text;
            var pCount = Slider.value;
            // Each combo item's Tag holds the boxed enum value, so the cast recovers it directly.
            m_Size = (ArenaSizeType)ComboSize.Items[ComboSize.SelectedIndex].Tag;
            m_Speed = (SpeedType)ComboSpeed.Items[ComboSpeed.SelectedIndex].Tag;
            m_BotsType = (BotsType)ComboBots.Items[ComboBots.SelectedIndex].Tag;

            // Subscribes once before creating the room; the handler removes itself once it has run.
            PhotonMy.JoinGameHandler -= JoinGameHandler;
            PhotonMy.JoinGameHandler += JoinGameHandler;
            // The three settings go in as room properties under BotsKey, SizeKey and SpeedKey, and
            // CreateGame also exposes those keys to the lobby.
            PhotonMy.CreateGame(name, (int)pCount,
                                new Dictionary<string, object>
                                    {
                                        {"BotsKey", m_BotsType}, 
                                        {"SizeKey", m_Size},
                                        {"SpeedKey", m_Speed}
                                    }
                    );

            // The choices are saved right after the create request is sent, whether or not the
            // room is actually created.
            PlayerPrefs.SetInt(KeyPlCount, (int)Slider.value);

            PlayerPrefs.SetString(KeySize, m_Size.ToString());
            PlayerPrefs.SetString(KeySpeed, m_Speed.ToString());
            PlayerPrefs.SetString(KeyBots, m_BotsType.ToString());
        }
        else
        {
            // Requires a MessagesController on the same GameObject.
            GetComponent<MessagesController>().AddNoteText("No connection to the server. Check your Internet connection.");
        }
    }

    private void JoinGameHandler(object sender, EventArgs eventArgs)
    {
        // Unsubscribing first means only the first join after a Create starts game preparation.
        PhotonMy.JoinGameHandler -= JoinGameHandler;
        GetComponent<ServerGameState>().StartPrepareGame();
    }


	
	void Update ()
    {
    }
}

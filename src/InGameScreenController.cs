/*
 * Drives the in-game overlay. PhotonMy's send and receive events set flags, which Update turns
 * into a red or green flash of two indicator images. Player connect and disconnect events become
 * note messages. Menu or Tab toggles a stats screen, but only while MenuSlideController reports
 * the InGame state.
 */
using System;
using Assets.Code.Net;
using UnityEngine;
using UnityEngine.UI;

public class InGameScreenController : MonoBehaviour
{
    /// <summary>
    /// Set by network callbacks and cleared by Update, so each send or receive colours its image
    /// for a single frame.
    /// </summary>
    bool m_SendFlag;
    bool m_RecieveFlag;

    public Image ImageSend;
    public Image ImageRecieve;
    public PhotonMy PhotonMy;
    public Text TextLabel;
    public GameObject GameStatScreen;
    public Tacticsoft.TableView StatTable;
    public StatCell StatCellPrefab;

    bool m_StatMenu;


    public void SetLabel(string str)
    {
        TextLabel.text = str;
    }

	// Use this for initialization
	void Start ()
    {
        PhotonMy.SendMessageHandler += SendMessage;
        PhotonMy.RecieveMessageHandler += RecieveMessage;
        PhotonMy.PlayerConnectedHandler += PlayerConnectedHandler;
        PhotonMy.PlayerDisconnectedHandler += PlayerDisconnectedHandler;
	}

    private void PlayerDisconnectedHandler(object sender, PhotonMy.PlayerArgs args)
    {
        gameObject.GetComponent<MessagesController>()
                  .AddNoteText(string.Format("Player disconnected: {0}", args.Player.name));
    }

    private void PlayerConnectedHandler(object sender, PhotonMy.PlayerArgs args)
    {
        gameObject.GetComponent<MessagesController>()
                    .AddNoteText(string.Format("Player connected: {0}", args.Player.name));

    }

    private void RecieveMessage(object sender, EventArgs arg)
    {
        m_RecieveFlag = true;
    }

    private void SendMessage(object sender, EventArgs arg)
    {
        m_SendFlag = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // An image stays coloured only on a frame where its event arrived since the last Update;
        // otherwise it returns to white.
        if (m_SendFlag)
        {
            ImageSend.color = Color.red;
            m_SendFlag = false;
        }
        else
        {
            ImageSend.color = Color.white;
        }

        if (m_RecieveFlag)
        {
            ImageRecieve.color = Color.green;
            m_RecieveFlag = false;
        }
        else
        {
            ImageRecieve.color = Color.white;
        }

        // Requires a MenuSlideController on this GameObject; the key check runs only in the InGame
        // state.
        if (gameObject.GetComponent<MenuSlideController>().GetMenuState() == MenuSlideController.MenuState.InGame)
        {
            if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Tab))
            {
                // The table data is rebuilt from the room's GameStat only when the screen opens,
                // so it shows a snapshot taken at that moment rather than live updates.
                if (!m_StatMenu)
                {
                    StatTable.dataSource = new StatTableDataSource(PhotonMy.GetGameStat(), StatCellPrefab);
                }

                // Each key press flips the flag, and the screen's active state follows it: the
                // first press opens the screen, the second closes it.
                m_StatMenu = !m_StatMenu;
                GameStatScreen.SetActive(m_StatMenu);
            }
        }
    }
}

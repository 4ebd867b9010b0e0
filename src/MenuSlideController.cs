/*
 * Switches which menu canvas is visible and tracks whether the player is in the main menu or in a
 * match. Button clicks and PhotonMy events drive the changes: joining a game shows the in-game
 * screen and sets InGame. Leaving the room, or a disconnect during a match, tells the
 * ServerGameState and ClientGameState components on this object to leave the match and returns to
 * the join screen. While InGame, Escape toggles an in-game menu overlay that is handled apart from
 * screen switching.
 */
using System;
using Assets;
using UnityEngine;
using UnityEngine.UI;

public class MenuSlideController : MonoBehaviour
{
    public Button JoinScreenCreateButton;
    public Button JoinScreenJoinButton;
    public Button JoinScreenSettingsButton;


    public Button CreateScreenBackButton;
    public Button CreateScreenCreateButton;

    public Button InGameScreenReturnButton;
    public Button InGameScreenLeaveButton;
    public Button InGameScreenExitButton;

    public Button SettingsScreenBackButton;

    public GameObject JoinScreeen;
    public GameObject CreateScreeen;
    public GameObject ConsoleScreen;
    public GameObject InGameMenuScreen;
    public GameObject InGameScreen;
    public GameObject SettingsScreen;

    public PhotonMy PhotonMy;

    private GameObject[] m_Canvases;
    private GameObject m_ActiveScreen;
    private bool m_ConsoleShow;
    private MenuState m_MenuState;

    public enum MenuState
    {
        MainMenu,
        InGame
    }

    

    private bool m_InGameMenu;

    public bool IsInGameMenu { get { return m_InGameMenu; } }

    public MenuState GetMenuState()
    {
        return m_MenuState;
    }

    void Start()
    {
        m_ActiveScreen = JoinScreeen;
        // InGameMenuScreen is left out of this array, so ShowScreen never hides it; only
        // ReturnClick and the Escape toggle do.
        m_Canvases = new[] {JoinScreeen, CreateScreeen, ConsoleScreen, InGameScreen, SettingsScreen};
        
        JoinScreenCreateButton.onClick.AddListener(() =>
        {
            ShowScreen(CreateScreeen);
            // Init runs after the screen is shown, on the CreateGameController found on this same
            // object.
            gameObject.GetComponent<CreateGameController>().Init();
        });

        CreateScreenBackButton.onClick.AddListener((() => { ShowScreen(JoinScreeen); }));


        PhotonMy.JoinGameHandler += JoinGameHandler;
        PhotonMy.LeftRoomHandler += LeftRoomHandler;

        PhotonMy.DisconnectHandler += DisconnectHandler;


        InGameScreenReturnButton.onClick.AddListener(ReturnClick);
        InGameScreenLeaveButton.onClick.AddListener(LeaveButtonClick);
        InGameScreenExitButton.onClick.AddListener(ExitButtonClick);

        SettingsScreenBackButton.onClick.AddListener(() => { ShowScreen(JoinScreeen); });
        JoinScreenSettingsButton.onClick.AddListener(() => { ShowScreen(SettingsScreen); });
        
        ShowScreen(JoinScreeen);

    }

    void DisconnectHandler(object sender, EventArgs eventArgs)
    {
        // A disconnect while in the main menu changes nothing; only a match in progress is torn
        // down.
        if (m_MenuState == MenuState.InGame)
        {
            OnLeftMatch();
        }
    }

    void LeftRoomHandler(object sender, EventArgs eventArgs)
    {
        OnLeftMatch();
    }

    void OnLeftMatch()
    {
        // Closes the overlay first, because ShowScreen does not touch it.
        ReturnClick();
        gameObject.GetComponent<ServerGameState>().LeaveMatch();
        gameObject.GetComponent<ClientGameState>().LeaveMatch();
        ShowScreen(JoinScreeen);
        m_MenuState = MenuState.MainMenu;
    }

    void OnApplicationFocus(bool pauseStatus)
    {
        
    }

    void ReturnClick()
    {
        InGameMenuScreen.SetActive(false);
        m_InGameMenu = false;
    }

    void LeaveButtonClick()
    {
        PhotonMy.LeaveMatch();
    }

    void ExitButtonClick()
    {
        PhotonMy.Disconnect();
        Application.Quit();
    }

    void JoinGameHandler(object sender, EventArgs eventArgs)
    {
        ToGame();

    }

    void ToGame()
    {
        ShowScreen(InGameScreen);
        m_MenuState = MenuState.InGame;
        m_InGameMenu = false;
    }
    
    /// <summary>
    /// A true flag shows only ConsoleScreen; false restores the last screen passed to ShowScreen.
    /// </summary>
    void ShowConsole(bool flag)
    {
        if (flag)
        {
            Array.ForEach(m_Canvases, c => { c.SetActive(false); });
            ConsoleScreen.SetActive(true);
        }
        else
        {
            Array.ForEach(m_Canvases, c => { c.SetActive(false); });
            if (m_ActiveScreen != null)
            {
                m_ActiveScreen.SetActive(true);
            }
        }
    }

    void ShowScreen(GameObject canv)
    {
        // Hides every listed canvas before showing one. A null argument leaves none visible but is
        // still stored as the active screen.
        Array.ForEach(m_Canvases, c => { c.SetActive(false); });
        m_ActiveScreen = canv;
        if (canv != null)
        {
            canv.SetActive(true);    
        }
    }


    void Update()
    {
        if (m_MenuState == MenuState.InGame && Input.GetKeyDown(KeyCode.Escape))
        {
            m_InGameMenu = !m_InGameMenu;
            InGameMenuScreen.SetActive(m_InGameMenu);
        }
    }
}

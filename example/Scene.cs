/*
 * Builds the whole test scene from nothing. It resets the engine loop, the Photon test server and
 * the message processors and sets the PlayerPrefs file. Then it creates a camera, one Game object
 * carrying every controller, and a Canvas of screens whose widgets it assigns to those
 * controllers' public fields. Add makes each named widget, NewScreen makes each screen start
 * inactive, and cell templates and the moto model are taken out of the scene as assets. The object
 * names given here are what Program's commands look up.
 */
using System;
using Assets;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays out the game's scene as the Unity scene holds it and wires the public fields as the scene
/// does. The tests build this very scene.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Starts over with an empty scene and lays it out; prefsFile (or null) keeps PlayerPrefs.
    /// </summary>
    public static GameObject Build(string prefsFile)
    {
        EngineLoop.Reset();
        PhotonServer.Reset();
        Assets.Code.Messages.MessageManagerSingleton.Instance.Reset();
        PlayerPrefs.FilePath = prefsFile;

        var camera = new GameObject("Main Camera").AddComponent<Camera>();

        // All controllers sit on this one object and are linked through the public fields set
        // below.
        var game = new GameObject("Game");
        game.AddComponent<PhotonView>();
        var photon = game.AddComponent<PhotonMy>();
        var messages = game.AddComponent<MessagesController>();
        var menu = game.AddComponent<MenuSlideController>();
        var create = game.AddComponent<CreateGameController>();
        var join = game.AddComponent<JoinScreenController>();
        var settings = game.AddComponent<SettingsScreenController>();
        var inGame = game.AddComponent<InGameScreenController>();
        var client = game.AddComponent<ClientGameState>();
        var server = game.AddComponent<ServerGameState>();
        game.AddComponent<AdMobMy>();
        game.AddComponent<FPSDisplay>();
        var console = game.AddComponent<GameConsole>();
        console.IsDebug = true;

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        // These three texts hang straight off the Canvas, outside any screen, so they stay active
        // whichever screen is up.
        messages.TextMsg = Add<Text>(canvas, "Messages");
        console.DebugText = Add<Text>(canvas, "DebugText");
        console.NoteText = Add<Text>(canvas, "NoteText");

        // The join screen: the room list and its buttons.
        var joinScreen = NewScreen(canvas, "JoinScreen");
        var gamesTable = Add<TableView>(joinScreen, "GamesTable");
        var gamesSource = gamesTable.gameObject.AddComponent<GamesTableViewDataSource>();
        gamesSource.TableView = gamesTable;
        // A null parent leaves the template a root object, ready for Asset to take out of the
        // scene.
        var gamesCell = Add<GamesCell>(null, "GamesCell");
        gamesCell.reuseIdentifier = "GamesCell";
        gamesCell.gameObject.AddComponent<Image>();
        gamesCell.gameObject.AddComponent<GamesCellSelectable>();
        // Name, Players and Type are children of the cell template, so each row built from it
        // carries its own three texts.
        gamesCell.Name = Add<Text>(gamesCell.gameObject, "Name");
        gamesCell.Players = Add<Text>(gamesCell.gameObject, "Players");
        gamesCell.Type = Add<Text>(gamesCell.gameObject, "Type");
        gamesSource.CellPrefab = Asset(gamesCell);
        join.JoinSource = gamesSource;
        join.PhotonMy = photon;
        // The join controller and the menu hold the same Button instance.
        join.ButtonJoin = Add<Button>(joinScreen, "Join");
        menu.JoinScreenJoinButton = join.ButtonJoin;
        menu.JoinScreenCreateButton = Add<Button>(joinScreen, "Create");
        menu.JoinScreenSettingsButton = Add<Button>(joinScreen, "Settings");

        // The create screen.
        var createScreen = NewScreen(canvas, "CreateScreen");
        create.InputName = Add<InputField>(createScreen, "GameName");
        create.ComboSpeed = Add<ComboBox>(createScreen, "Speed");
        create.ComboSize = Add<ComboBox>(createScreen, "Size");
        create.ComboBots = Add<ComboBox>(createScreen, "Bots");
        create.Slider = Add<Slider>(createScreen, "MaxPlayers");
        // With max 6 and min 2 the slider spans player limits from 2 to 6.
        create.Slider.maxValue = 6;
        create.Slider.minValue = 2;
        create.Text = Add<Text>(createScreen, "MaxPlayersLabel");
        // Named CreateGame, not Create, so it differs from the join screen's button for click
        // commands.
        create.ButtonCreate = Add<Button>(createScreen, "CreateGame");
        create.PhotonMy = photon;
        menu.CreateScreenCreateButton = create.ButtonCreate;
        menu.CreateScreenBackButton = Add<Button>(createScreen, "CreateBack");

        // The settings screen.
        var settingsScreen = NewScreen(canvas, "SettingsScreen");
        settings.InputPlayerName = Add<InputField>(settingsScreen, "PlayerName");
        settings.SoundToggle = Add<Toggle>(settingsScreen, "Sound");
        settings.RegionCombo = Add<ComboBox>(settingsScreen, "Region");
        settings.BackButton = Add<Button>(settingsScreen, "SettingsBack");
        settings.PhotonMy = photon;
        menu.SettingsScreenBackButton = settings.BackButton;

        // The in-game screen with its stats table, and the in-game menu.
        var inGameScreen = NewScreen(canvas, "InGameScreen");
        inGame.ImageSend = Add<Image>(inGameScreen, "Send");
        inGame.ImageRecieve = Add<Image>(inGameScreen, "Receive");
        inGame.TextLabel = Add<Text>(inGameScreen, "Label");
        // StatScreen sits inside InGameScreen and starts inactive itself, so Print shows it only
        // once both are active.
        inGame.GameStatScreen = NewScreen(inGameScreen, "StatScreen");
        inGame.StatTable = Add<TableView>(inGame.GameStatScreen, "StatTable");
        var statCell = Add<StatCell>(null, "StatCell");
        statCell.reuseIdentifier = "StatCell";
        statCell.TextName = Add<Text>(statCell.gameObject, "Name");
        statCell.TextScore = Add<Text>(statCell.gameObject, "Score");
        inGame.StatCellPrefab = Asset(statCell);
        inGame.PhotonMy = photon;

        var inGameMenu = NewScreen(canvas, "InGameMenu");
        menu.InGameScreenReturnButton = Add<Button>(inGameMenu, "Return");
        menu.InGameScreenLeaveButton = Add<Button>(inGameMenu, "Leave");
        menu.InGameScreenExitButton = Add<Button>(inGameMenu, "Exit");

        // The console screen.
        var consoleScreen = NewScreen(canvas, "ConsoleScreen");
        // Unlike every other controller, this one sits on its screen rather than on Game.
        var consoleController = consoleScreen.AddComponent<ConsoleController>();
        consoleController.Table = Add<TableView>(consoleScreen, "ConsoleTable");
        var consoleCell = Add<ConsoleCell>(null, "ConsoleCell");
        consoleCell.reuseIdentifier = "ConsoleCell";
        consoleCell.Text = Add<Text>(consoleCell.gameObject, "Text");
        consoleController.Cell = Asset(consoleCell);

        // The menu holds every screen object, ConsoleScreen included.
        menu.JoinScreeen = joinScreen;
        menu.CreateScreeen = createScreen;
        menu.SettingsScreen = settingsScreen;
        menu.InGameScreen = inGameScreen;
        menu.InGameMenuScreen = inGameMenu;
        menu.ConsoleScreen = consoleScreen;
        menu.PhotonMy = photon;

        // The arena's materials, sounds and the moto model are blank placeholders.
        client.PhotonMy = photon;
        // Client and server state share the one PhotonMy.
        server.PhotonMy = photon;
        client.MaterialDs = new Material("MaterialDs");
        client.WallsMat = new Material("WallsMat");
        client.FloorMat = new Material("FloorMat");
        client.SoundMoto = new AudioClip { name = "SoundMoto" };
        client.SoundCrash = new AudioClip { name = "SoundCrash" };
        var moto = new GameObject("Moto");
        var body = new GameObject("Body").AddComponent<MeshRenderer>();
        body.transform.SetParent(moto.transform);
        body.materials = new[] { new Material("No Name"), new Material("Wheels") };
        // Made an asset through EngineLoop directly, because moto is a GameObject and Asset takes
        // a component.
        EngineLoop.ToAsset(moto);
        client.MotoPrefab = moto;

        camera.transform.position = new Vector3(0, 16, -40);
        return game;
    }

    /// <summary>
    /// Screens begin inactive, so Print skips their widgets until the screen is turned on.
    /// </summary>
    private static GameObject NewScreen(GameObject parent, string name)
    {
        var screen = new GameObject(name, typeof(RectTransform));
        screen.transform.SetParent(parent.transform);
        screen.SetActive(false);
        return screen;
    }

    /// <summary>
    /// Each widget gets a RectTransform with a 400 by 30 rect; a null parent leaves it a root
    /// object, as the templates need.
    /// </summary>
    private static T Add<T>(GameObject parent, string name) where T : Component
    {
        var obj = new GameObject(name, typeof(RectTransform), typeof(T));
        ((RectTransform)obj.transform).rect = new Rect(0, 0, 400, 30);
        if (parent != null)
        {
            obj.transform.SetParent(parent.transform);
        }
        return obj.GetComponent<T>();
    }

    /// <summary>
    /// A cell template is a prefab: an asset out of the scene that the tables instantiate.
    /// </summary>
    private static T Asset<T>(T template) where T : Component
    {
        // Returns the same template so the prefab field can be assigned in one expression.
        EngineLoop.ToAsset(template.gameObject);
        return template;
    }
}

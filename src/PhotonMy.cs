/*
 * Wraps Photon Unity Networking for the game. It connects, either to the best cloud server or to a
 * region saved in PlayerPrefs, under a stored player name. It creates and joins rooms, keeps the
 * level colour and the serialized GameStat as room custom properties, and turns PUN callbacks into
 * C# events and console notes. Turns travel by RPC to the master client, which raises
 * ClientTurnHandler, while the owner's buffered message is written on every serialize tick and
 * read back elsewhere through MessageManagerSingleton. Every disconnect or connection failure
 * starts a fresh connect at once.
 */
using System;
using System.Linq;
using Assets.Code.Enums;
using Assets.Code.Messages;
using UnityEngine;
using Assets.Code.Helpers;
using Assets.Code.Net;

public class PhotonMy : MonoBehaviour
{
    public class TurnEventArg : EventArgs
    {
        public int PlayerId;
        public int Direction;
    }

    public class PlayerArgs : EventArgs
    {
        public PhotonPlayer Player;
    }

    /// <summary>
    /// Room custom property keys for the serialized GameStat and the level colour.
    /// </summary>
    private const string s_KeyGameStat = "KeyGameStat";
    private const string s_KeyLevelColor = "KeyLevelColor";
    /// <summary>
    /// Passed as the game version when connecting; PUN matches only clients that use the same
    /// version string.
    /// </summary>
    const string s_GameVersion = "v0.5";

    /// <summary>
    /// Start sets both the send rate and the serialize rate to this many per second.
    /// </summary>
    const int s_SendRate = 100;
    /// <summary>
    /// Seconds without an Update after which the Android background check disconnects.
    /// </summary>
    const int s_InactiveTimeout = 10;

    /// <summary>
    /// Stamped every frame in Update, so the background check can tell when frames have stopped.
    /// </summary>
    DateTime m_CurrentTime;

    bool m_InLobby;
    /// <summary>
    /// Latest message to broadcast; it stays set and is written again on every serialize tick until
    /// replaced.
    /// </summary>
    object m_MsgBuf;


    public EventHandler GameListUpdateHandler;
    public EventHandler JoinLobbyHandler;
    public EventHandler SendMessageHandler;
    public EventHandler RecieveMessageHandler;
    public EventHandler CreateGameHandler;
    public EventHandler JoinGameHandler;
    public EventHandler LeftRoomHandler;
    public EventHandler DisconnectHandler;
    public EventHandler<TurnEventArg> ClientTurnHandler;
    public EventHandler<PlayerArgs> PlayerConnectedHandler;
    public EventHandler<PlayerArgs> PlayerDisconnectedHandler;
    public EventHandler<PlayerArgs> ServerSwitchedHandler;


    public void SetLevelColor(Color col)
    {
        var h = new ExitGames.Client.Photon.Hashtable();
        // Stored as a float array of r, g, b, a, which Color's indexer gives for 0 to 3.
        h[s_KeyLevelColor] = ColorToFloatArr(col);
        PhotonNetwork.room.SetCustomProperties(h);
    }

    public Color GetLevelColor()
    {
        var arr = PhotonNetwork.room.customProperties[s_KeyLevelColor];

        // A missing property gives white.
        if (arr == null || arr == String.Empty) return Color.white;

        // The cast throws if the property holds anything other than a float array.
        return FloatArrToColor((float[]) arr);
    }

    private float[] ColorToFloatArr(Color c)
    {
        var arr = new float[4];
        for (int i = 0; i < 4; i++)
        {
            arr[i] = c[i];
        }
        return arr;
    }

    private Color FloatArrToColor(float[] arr)
    {
        var c = new Color();
        for (int i = 0; i < 4; i++)
        {
            c[i] = arr[i];
        }
        return c;
    }

    public void SetGameStat(GameStat st)
    {
        var h = new ExitGames.Client.Photon.Hashtable();
        h[s_KeyGameStat] = st.Serialize();
        PhotonNetwork.room.SetCustomProperties(h);
    }

    public GameStat GetGameStat()
    {
        // Requires being in a room; a missing property makes str null, which Deserialize treats as
        // empty, giving a GameStat with no entries.
        var str = PhotonNetwork.room.customProperties[s_KeyGameStat] as string;

        var res = new GameStat();
        res.Deserialize(str);
        return res;
    }

    public bool InLobby()
    {
        return m_InLobby;
    }

    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // BackGround always returns true, which keeps Photon's background loop calling it
            // every 1000 ms.
            Func<bool> back = BackGround;
            ExitGames.Client.Photon.SupportClass.CallInBackground(back, 1000);
        }

        // Makes this component the PhotonView's observed object, so PUN calls
        // OnPhotonSerializeView on it.
        GetComponent<PhotonView>().observed = this;
        PhotonNetwork.sendRate = s_SendRate;
        PhotonNetwork.sendRateOnSerialize = s_SendRate;

        ConnectToPhoton();
    }

    bool BackGround()
    {
        // Example: if Update last ran 12 s ago, which is more than 10, while still connected, the
        // client disconnects.
        if ((DateTime.Now - m_CurrentTime).TotalSeconds > s_InactiveTimeout && PhotonNetwork.connected)
        {
            Disconnect();
        }
        return true;
    }
    void Update()
    {
        m_CurrentTime = DateTime.Now;
    }

    public void ConnectToPhoton()
    {
        var nPl = PlayerPrefs.GetString("KeyPlayerName");

        // A random name is created once and saved, so later runs reuse the same name.
        if (string.IsNullOrEmpty(nPl))
        {
            nPl = "Player" + ValsHelper.GetRandName(3);
            PlayerPrefs.SetString("KeyPlayerName", nPl);
        }

        SetPlayerName(nPl);

        // Any open connection is dropped before connecting again.
        PhotonNetwork.Disconnect();
        var region = PlayerPrefs.GetString("KeyRegion");

        // An empty or "best" region picks the best cloud server; any other value is parsed
        // case-insensitively into CloudRegionCode, and an unknown name makes Enum.Parse throw.
        if (string.IsNullOrEmpty(region) || region == "best")
        {
            PhotonNetwork.ConnectToBestCloudServer(s_GameVersion);
        }
        else
        {
            var curRegion = (CloudRegionCode)Enum.Parse(typeof(CloudRegionCode), region, true);
            PhotonNetwork.ConnectToRegion(curRegion, s_GameVersion);
        }
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public void LeaveMatch()
    {
        PhotonNetwork.LeaveRoom();
    }


    public void OnClientTurn(int plId, int dir)
    {
        if (ClientTurnHandler != null)
            ClientTurnHandler(this, new TurnEventArg {Direction = dir, PlayerId = plId});
    }

    [PunRPC]
    void OnClientTurnRpc(int dir, PhotonMessageInfo info)
    {
        // The sender's actor ID tells the master which player turned.
        OnClientTurn(info.sender.ID, dir);
    }

    public void ClientDoTurn(int dir)
    {
        // Targets only the master client, so OnClientTurnRpc and ClientTurnHandler run there and
        // nowhere else.
        GetComponent<PhotonView>().RPC("OnClientTurnRpc", PhotonTargets.MasterClient, dir);        
    }

    public void MessageToClients(object msg)
    {
        // Nothing is sent here; the message goes out on the next serialize write.
        m_MsgBuf = msg;
    }

    public Assets.Code.Game.GameProps GetGameProps()
    {
        return Assets.Code.Game.GameProps.GetProps(PhotonNetwork.room);
    }

    public void SetGameProps(BotsType bType, ArenaSizeType size, SpeedType speed)
    {
        Assets.Code.Game.GameProps.SetProps(PhotonNetwork.room, bType, size, speed);
    }
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // On the writing side SendMessageHandler fires every tick, even when no message is
            // buffered.
            if (SendMessageHandler != null)
                SendMessageHandler(this, new EventArgs());

            if (m_MsgBuf != null)
            {
                MessageManagerSingleton.Instance.SerializeMessage(m_MsgBuf, stream);
            }
        }
        else
        {
            // Incoming data is ignored while not in a room.
            if (!PhotonNetwork.inRoom) return;
            
            if (RecieveMessageHandler != null)
                RecieveMessageHandler(this, new EventArgs());
            MessageManagerSingleton.Instance.ProcessMessage(stream);
        }
    }


    public bool IsServer()
    {
        return PhotonNetwork.isMasterClient;
    }


    public PhotonPlayer[] GetPlayers()
    {
        // Sorted by actor ID, so every client sees players in the same order.
        return PhotonNetwork.playerList.OrderBy(x => x.ID).ToArray();
    }

    public PhotonPlayer GetOwnPlayer()
    {
        return PhotonNetwork.player;
    }
    
    void OnConnectedToPhoton()
    {
        GetComponent<MessagesController>().AddNoteText("Connected to Photon server");
    }

    void OnLeftRoom()
    {
        if (LeftRoomHandler != null)
            LeftRoomHandler(this, new EventArgs());
        GetComponent<MessagesController>().AddNoteText("Left the room");
    }

    void OnPhotonCreateRoomFailed(object[] arg)
    {
        // arg[1] holds the error message from PUN's failure callback.
        GetComponent<MessagesController>().AddNoteText("Create room filed: " + arg[1]);
    }

    void OnPhotonJoinRoomFailed(object[] arg)
    {
        GetComponent<MessagesController>().AddNoteText("Join room filed: " + arg[1]);
    }

    void OnLeftLobby()
    {
        m_InLobby = false;
        GetComponent<MessagesController>().AddNoteText("Left lobby");
    }

    void OnDisconnectedFromPhoton()
    {
        if (DisconnectHandler != null)
            DisconnectHandler(this, new EventArgs());
        // Reconnects immediately on every disconnect, including those from Disconnect() and the
        // Android inactivity check.
        ConnectToPhoton();
        GetComponent<MessagesController>().AddNoteText("Disconnected from Photon server");
    }

    void OnConnectionFail(DisconnectCause cause)
    {
        ConnectToPhoton();
        GetComponent<MessagesController>().AddNoteText("Connection fail: " + cause);
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        ConnectToPhoton();
        GetComponent<MessagesController>().AddNoteText("Failed to connect to Photon server: " + cause);
    }

    void OnPhotonMaxCccuReached()
    {
        GetComponent<MessagesController>().AddNoteText("Max ccu reached");
    }

    void OnReceivedRoomListUpdate()
    {
        if (GameListUpdateHandler != null)
            GameListUpdateHandler(this, new EventArgs());
    }

    void OnJoinedLobby()
    {
        // InLobby reads this flag; it becomes true only here and false only in OnLeftLobby.
        m_InLobby = true;
        if (JoinLobbyHandler != null)
            JoinLobbyHandler(this, new EventArgs());
        GetComponent<MessagesController>().AddNoteText("Joined lobby");
    }

    void OnPhotonPlayerConnected(PhotonPlayer pl)
    {
        if (PlayerConnectedHandler != null)
            PlayerConnectedHandler(this, new PlayerArgs { Player = pl});
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer pl)
    {
        if (PlayerDisconnectedHandler != null)
            PlayerDisconnectedHandler(this, new PlayerArgs { Player = pl });
    }

    void OnMasterClientSwitched(PhotonPlayer pl)
    {
        if (ServerSwitchedHandler != null)
            ServerSwitchedHandler(this, new PlayerArgs { Player = pl });
    }

    void OnCreatedRoom()
    {
        GetComponent<MessagesController>().AddNoteText("Room created");
        if (CreateGameHandler != null)
            CreateGameHandler(this, new EventArgs());
    }

    void OnJoinedRoom()
    {
        GetComponent<MessagesController>().AddNoteText("Joined room");
        if (JoinGameHandler != null)
            JoinGameHandler(this, new EventArgs());
    }

    public void CreateGame(string name, int mPlayers, System.Collections.Generic.Dictionary<string, object> props)
    {
        var h = new ExitGames.Client.Photon.Hashtable();
        foreach (var prop in props)
        {
            h.Add(prop.Key, prop.Value);
        }
        // The room is open and visible, and the same property keys are listed for the lobby, so
        // room lists can read them without joining.
        PhotonNetwork.CreateRoom(name, new RoomOptions { isOpen = true, isVisible = true, maxPlayers = (byte)mPlayers, customRoomProperties = h, customRoomPropertiesForLobby = props.Keys.ToArray()}, new TypedLobby());
    }

    public void JoinGame(string name)
    {
        PhotonNetwork.JoinRoom(name);
    }

    public RoomInfo[] GetGames()
    {
        return PhotonNetwork.GetRoomList();
    }
    
    public void SetPlayerName(string plName)
    {
        PhotonNetwork.playerName = plName;
    }
}

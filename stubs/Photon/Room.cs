// Stands in for Photon PUN (rooms, players, options): no real server, everything runs in-process.
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    /// <summary>Actor number in the room, in join order from 1; -1 outside a room.</summary>
    public int ID { get; internal set; }
    public string name { get; set; }

    public PhotonPlayer(int id, string playerName)
    {
        ID = id;
        name = playerName;
    }
}

public class TypedLobby
{
    public string name = "";
    public LobbyType type = LobbyType.Default;
}

public class RoomOptions
{
    public bool isOpen = true;
    public bool isVisible = true;
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

/// <summary>A room as the lobby lists it, with only the properties listed for the lobby.</summary>
public class RoomInfo
{
    public string name { get; protected set; }
    public int playerCount { get; protected set; }
    /// <summary>0 means no limit.</summary>
    public byte maxPlayers { get; protected set; }
    public Hashtable customProperties { get; protected set; }

    internal RoomInfo(string roomName, int count, byte max, Hashtable props)
    {
        name = roomName;
        playerCount = count;
        maxPlayers = max;
        customProperties = props;
    }
}

/// <summary>A room on the in-process server; PhotonNetwork.room is the one we are in.</summary>
public class Room : RoomInfo
{
    private readonly string[] m_LobbyKeys;

    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    internal readonly bool IsOpen;
    internal readonly bool IsVisible;
    internal int MasterId = -1;
    private int m_NextId = 1;

    internal Room(string roomName, RoomOptions options) : base(roomName, 0, options.maxPlayers, new Hashtable())
    {
        IsOpen = options.isOpen;
        IsVisible = options.isVisible;
        m_LobbyKeys = options.customRoomPropertiesForLobby ?? new string[0];
        SetCustomProperties(options.customRoomProperties ?? new Hashtable());
    }

    internal bool IsFull
    {
        get { return maxPlayers > 0 && Players.Count >= maxPlayers; }
    }

    /// <summary>Merges into customProperties; a null value removes the key.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null)
            {
                customProperties.Remove(pair.Key);
            }
            else
            {
                customProperties[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>Gives the player the next ID; the first one in is the master client.</summary>
    internal PhotonPlayer AddPlayer(string playerName, PhotonPlayer player = null)
    {
        player = player ?? new PhotonPlayer(0, playerName);
        player.ID = m_NextId++;
        Players.Add(player);
        MasterId = MasterId < 0 ? player.ID : MasterId;
        playerCount = Players.Count;
        return player;
    }

    /// <summary>Gives back the new master client when the master left, else null.</summary>
    internal PhotonPlayer RemovePlayer(PhotonPlayer player)
    {
        Players.Remove(player);
        playerCount = Players.Count;
        if (player.ID != MasterId || Players.Count == 0)
        {
            return null;
        }
        var master = Players.OrderBy(p => p.ID).First();
        MasterId = master.ID;
        return master;
    }

    internal RoomInfo ToListing()
    {
        var props = new Hashtable();
        foreach (var key in m_LobbyKeys.Where(k => customProperties.ContainsKey(k)))
        {
            props[key] = customProperties[key];
        }
        return new RoomInfo(name, playerCount, maxPlayers, props);
    }
}

// Stands in for Photon PUN's cloud server: no real server, everything runs in-process. This is
// the other side, for the example and the tests (not PUN API): other players and the server act
// through it, and the news reaches us, with its callbacks, on the next frame.
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonServer
{
    /// <summary>What the master client last wrote through OnPhotonSerializeView (null before).</summary>
    public static object[] LastSent;

    /// <summary>
    /// Another player (hostName) opens a room with these properties, all listed for the lobby. A
    /// taken name is ignored.
    /// </summary>
    public static void OpenRoom(string name, int maxPlayers, Hashtable customProperties, string hostName = "Host")
    {
        var props = customProperties ?? new Hashtable();
        PhotonNetwork.Enqueue(() =>
        {
            if (PhotonNetwork.Rooms.Any(r => r.name == name))
            {
                return;
            }
            var options = new RoomOptions
            {
                maxPlayers = (byte)maxPlayers,
                customRoomProperties = props,
                customRoomPropertiesForLobby = props.Keys.Select(k => k.ToString()).ToArray()
            };
            var opened = new Room(name, options);
            opened.AddPlayer(hostName);
            PhotonNetwork.Rooms.Add(opened);
            if (PhotonNetwork.insideLobby)
            {
                PhotonNetwork.Send("OnReceivedRoomListUpdate");
            }
        });
    }

    /// <summary>Another player joins our room, if we are in one and it has space.</summary>
    public static void Arrive(string playerName)
    {
        PhotonNetwork.Enqueue(() =>
        {
            var ours = PhotonNetwork.room;
            if (ours == null || ours.IsFull)
            {
                return;
            }
            PhotonNetwork.Send("OnPhotonPlayerConnected", ours.AddPlayer(playerName));
        });
    }

    /// <summary>
    /// The other player of that name leaves our room; if it was the master, the player with the
    /// lowest ID becomes master.
    /// </summary>
    public static void Depart(string playerName)
    {
        PhotonNetwork.Enqueue(() =>
        {
            var ours = PhotonNetwork.room;
            var leaving = ours == null ? null : ours.Players.FirstOrDefault(p => p.name == playerName && p != PhotonNetwork.player);
            if (leaving == null)
            {
                return;
            }
            var master = ours.RemovePlayer(leaving);
            PhotonNetwork.Send("OnPhotonPlayerDisconnected", leaving);
            if (master != null)
            {
                PhotonNetwork.Send("OnMasterClientSwitched", master);
            }
        });
    }

    /// <summary>The server drops our connection: OnConnectionFail, then OnDisconnectedFromPhoton.</summary>
    public static void DropConnection(DisconnectCause cause = DisconnectCause.DisconnectByServer)
    {
        PhotonNetwork.Enqueue(() =>
        {
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                return;
            }
            PhotonNetwork.Drop();
            PhotonNetwork.Send("OnConnectionFail", cause);
            PhotonNetwork.Send("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// Starts over: no rooms, no connection, no queued calls or callbacks; CallInBackground's
    /// threads stop. A new handler object is made in the scene when next needed.
    /// </summary>
    public static void Reset()
    {
        PhotonNetwork.Clear();
        LastSent = null;
    }
}

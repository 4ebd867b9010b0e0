// Stands in for Photon PUN (PhotonNetwork): no real server, everything runs in-process. Requests
// and the server's news are queued and carried out, with their callbacks, on the next frames by
// the PhotonMono handler object that this stand-in puts into the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class PhotonNetwork
{
    private static readonly object s_Lock = new object();
    private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
    private static List<Action> s_Queue = new List<Action>();
    private static volatile ConnectionState s_State;
    private static int s_Attempt;
    private static PhotonHandler s_Handler;
    private static float s_LastSerialize;

    /// <summary>Raised by each Reset; CallInBackground's threads run while theirs is current.</summary>
    internal static volatile int Generation;
    /// <summary>On CallInBackground's threads, the generation they belong to; 0 elsewhere.</summary>
    [ThreadStatic] internal static int ThreadGeneration;
    internal static readonly List<Room> Rooms = new List<Room>();

    public static int sendRate;
    public static int sendRateOnSerialize;

    static PhotonNetwork()
    {
        Clear();
    }

    public static PhotonPlayer player { get; private set; }
    /// <summary>The region of the last connect; the best region is eu here.</summary>
    public static CloudRegionCode CloudRegion { get; private set; }
    public static ConnectionState connectionState { get { return s_State; } }
    public static bool connected { get { return s_State == ConnectionState.Connected; } }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static bool isMasterClient { get { return room != null && room.MasterId == player.ID; } }
    public static PhotonPlayer[] playerList { get { return room != null ? room.Players.ToArray() : new[] { player }; } }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        return ConnectToRegion(CloudRegionCode.eu, gameVersion);
    }

    /// <summary>Accepted only while disconnected.</summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if (s_State != ConnectionState.Disconnected)
        {
            return false;
        }
        s_State = ConnectionState.Connecting;
        s_Attempt++;
        CloudRegion = region;
        Later(() =>
        {
            s_State = ConnectionState.Connected;
            Send("OnConnectedToPhoton");
            Later(JoinLobby);
        });
        return true;
    }

    /// <summary>From a background thread it only queues itself for the frame loop.</summary>
    public static void Disconnect()
    {
        if (ThreadGeneration != 0)
        {
            lock (s_Lock)
            {
                if (ThreadGeneration == Generation)
                {
                    s_Queue.Add(Disconnect);
                }
            }
        }
        else if (s_State == ConnectionState.Connecting || s_State == ConnectionState.Connected)
        {
            s_State = ConnectionState.Disconnecting;
            s_Attempt++;
            Later(() =>
            {
                Drop();
                Send("OnDisconnectedFromPhoton");
            });
        }
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return RoomRequest(() =>
        {
            if (Rooms.Any(r => r.name == roomName))
            {
                Send("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game named " + roomName + " exists already." });
                return;
            }
            var created = new Room(roomName, roomOptions ?? new RoomOptions());
            Rooms.Add(created);
            Enter(created, "OnCreatedRoom");
        });
    }

    public static bool JoinRoom(string roomName)
    {
        return RoomRequest(() =>
        {
            var found = Rooms.FirstOrDefault(r => r.name == roomName);
            var fail = found == null ? new object[] { (short)32758, "Game does not exist." }
                     : !found.IsOpen ? new object[] { (short)32764, "Game closed." }
                     : found.IsFull ? new object[] { (short)32765, "Game full." } : null;
            if (fail != null)
            {
                Send("OnPhotonJoinRoomFailed", (object)fail);
                return;
            }
            Enter(found, null);
        });
    }

    /// <summary>OnLeftRoom, then back into the lobby on the next frame.</summary>
    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            return false;
        }
        Later(() =>
        {
            if (!inRoom)
            {
                return;
            }
            Leave();
            Send("OnLeftRoom");
            Later(JoinLobby);
        });
        return true;
    }

    /// <summary>The open, visible rooms, with the properties listed for the lobby.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return Rooms.Where(r => r.IsOpen && r.IsVisible).Select(r => r.ToListing()).ToArray();
    }

    private static bool RoomRequest(Action request)
    {
        if (!connected || inRoom)
        {
            return false;
        }
        Later(() =>
        {
            if (!inRoom)
            {
                request();
            }
        });
        return true;
    }

    private static void JoinLobby()
    {
        insideLobby = true;
        Send("OnJoinedLobby");
        Send("OnReceivedRoomListUpdate");
    }

    private static void Enter(Room target, string firstCallback)
    {
        if (insideLobby)
        {
            insideLobby = false;
            Send("OnLeftLobby");
        }
        target.AddPlayer(player.name, player);
        room = target;
        if (firstCallback != null)
        {
            Send(firstCallback);
        }
        Send("OnJoinedRoom");
    }

    private static void Leave()
    {
        room.RemovePlayer(player);
        if (room.Players.Count == 0)
        {
            Rooms.Remove(room);
        }
        room = null;
        player.ID = -1;
    }

    /// <summary>Out of room and lobby, disconnected, no callbacks; queued work of the connection is dropped.</summary>
    internal static void Drop()
    {
        if (inRoom)
        {
            Leave();
        }
        insideLobby = false;
        s_State = ConnectionState.Disconnected;
        s_Attempt++;
    }

    /// <summary>Queues work for the next frame, making the handler object if the scene has none.</summary>
    internal static void Enqueue(Action action)
    {
        if (s_Handler == null || Array.IndexOf(UnityEngine.Object.FindObjectsOfType<PhotonHandler>(), s_Handler) < 0)
        {
            s_Handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
        }
        lock (s_Lock)
        {
            s_Queue.Add(action);
        }
    }

    /// <summary>Queues work that is dropped if the connection changes before it runs.</summary>
    private static void Later(Action action)
    {
        var attempt = s_Attempt;
        Enqueue(() =>
        {
            if (attempt == s_Attempt)
            {
                action();
            }
        });
    }

    internal static void Clear()
    {
        lock (s_Lock)
        {
            Generation++;
            s_Queue = new List<Action>();
        }
        Rooms.Clear();
        room = null;
        insideLobby = false;
        s_State = ConnectionState.Disconnected;
        s_Attempt++;
        s_Handler = null;
        s_LastSerialize = float.NegativeInfinity;
        player = new PhotonPlayer(-1, "");
        CloudRegion = CloudRegionCode.none;
        sendRate = 20;
        sendRateOnSerialize = 10;
    }

    /// <summary>One frame: the work queued before it, then the master client's serialization.</summary>
    internal static void FrameUpdate(PhotonHandler handler)
    {
        if (handler != s_Handler)
        {
            return;
        }
        List<Action> batch;
        var generation = Generation;
        lock (s_Lock)
        {
            batch = s_Queue;
            s_Queue = new List<Action>();
        }
        foreach (var action in batch.TakeWhile(a => generation == Generation))
        {
            action();
        }
        if (connected && isMasterClient && sendRateOnSerialize > 0 && Time.time - s_LastSerialize >= 1f / sendRateOnSerialize - 0.001f)
        {
            s_LastSerialize = Time.time;
            foreach (var view in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.observed != null))
            {
                view.Serialize();
            }
        }
    }

    /// <summary>Calls the method of that name on every MonoBehaviour in the scene that has it.</summary>
    internal static void Send(string methodName, params object[] args)
    {
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            var method = mb == null ? null : FindMethod(mb.GetType(), methodName);
            var count = method == null ? -1 : method.GetParameters().Length;
            if (count == 0 || count == args.Length)
            {
                Invoke(mb, method, count == 0 ? null : args);
            }
        }
    }

    /// <summary>An instance method of that name, public or private, on the type or a base type.</summary>
    internal static MethodInfo FindMethod(Type type, string methodName)
    {
        lock (s_Methods)
        {
            MethodInfo found;
            var key = type.FullName + "." + methodName;
            if (!s_Methods.TryGetValue(key, out found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(flags).FirstOrDefault(m => m.Name == methodName);
                }
                s_Methods[key] = found;
            }
            return found;
        }
    }

    /// <summary>As in Unity, a script's exception is logged and the others still get their call.</summary>
    internal static void Invoke(object target, MethodInfo method, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
        }
    }
}

/// <summary>The object PUN keeps in the scene; each frame it hands over to PhotonNetwork.</summary>
public class PhotonHandler : MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.FrameUpdate(this);
    }
}

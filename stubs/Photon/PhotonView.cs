// Stands in for Photon PUN (views, streams, RPCs): no real server, everything runs in-process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient
}

public enum DisconnectCause
{
    DisconnectByServer,
    TimeoutDisconnect
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonMessageInfo
{
    public readonly PhotonPlayer sender;

    public PhotonMessageInfo(PhotonPlayer player)
    {
        sender = player;
    }
}

/// <summary>
/// The values of one serialization, in order. new PhotonStream(true) writes; new
/// PhotonStream(false, writer.ToArray()) reads back what a writing stream wrote.
/// </summary>
public class PhotonStream
{
    private readonly List<object> m_Data;
    private int m_ReadPos;

    public bool isWriting { get; private set; }
    public bool isReading { get { return !isWriting; } }
    public int Count { get { return m_Data.Count; } }

    public PhotonStream(bool write, object[] incomingData = null)
    {
        isWriting = write;
        m_Data = new List<object>(incomingData ?? new object[0]);
    }

    public void SendNext(object obj)
    {
        m_Data.Add(obj);
    }

    /// <summary>The next value written, or null past the end.</summary>
    public object ReceiveNext()
    {
        return m_ReadPos < m_Data.Count ? m_Data[m_ReadPos++] : null;
    }

    public object[] ToArray()
    {
        return m_Data.ToArray();
    }
}

public class PhotonView : MonoBehaviour
{
    /// <summary>The component whose OnPhotonSerializeView the master client calls.</summary>
    public Component observed;

    /// <summary>
    /// Runs the [PunRPC] method of that name on this object when the call is for us (All, or
    /// MasterClient while we are the master), with a PhotonMessageInfo from our player. Calls
    /// for other players go nowhere: they run no code here.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom || (target != PhotonTargets.All && !(target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient)))
        {
            return;
        }
        var args = (parameters ?? new object[0]).Concat(new object[] { new PhotonMessageInfo(PhotonNetwork.player) }).ToArray();
        foreach (var mb in GetComponents<MonoBehaviour>())
        {
            var method = PhotonNetwork.FindMethod(mb.GetType(), methodName);
            if (method != null && method.GetCustomAttribute<PunRPC>() != null)
            {
                PhotonNetwork.Invoke(mb, method, args.Take(method.GetParameters().Length).ToArray());
            }
        }
    }

    /// <summary>Has the observed component write; what it wrote is what the other players get.</summary>
    internal void Serialize()
    {
        var stream = new PhotonStream(true);
        var info = new PhotonMessageInfo(PhotonNetwork.player);
        var method = PhotonNetwork.FindMethod(observed.GetType(), "OnPhotonSerializeView");
        if (observed is IPunObservable)
        {
            ((IPunObservable)observed).OnPhotonSerializeView(stream, info);
        }
        else if (method != null)
        {
            PhotonNetwork.Invoke(observed, method, new object[] { stream, info });
        }
        if (stream.Count > 0)
        {
            PhotonServer.LastSent = stream.ToArray();
        }
    }
}

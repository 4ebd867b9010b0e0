using System;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.Code.Game;
using Assets.Code.Messages;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The server's messages go through the Photon stream to the clients; a non-master's turn goes to the master by RPC.
/// </summary>
public class NetMessagesTests
{
    [Fact]
    public void MessagesCrossTheStreamIntactAndTurnsGoToTheMaster()
    {
        var scene = new TestScene();
        JoinHostRoom(scene);
        var photon = scene.Get<PhotonMy>();
        var turns = new List<PhotonMy.TurnEventArg>();
        photon.ClientTurnHandler += (s, e) => turns.Add(e);
        var got = new List<ServerInGameMessage>();
        MessageManagerSingleton.Instance.AddMessageProcessor<ServerInGameMessage>(got.Add);

        // Not the master: the turn is an RPC for the master and runs nothing here.
        photon.ClientDoTurn(PlayerMoto.TurnLeft);
        Assert.Empty(turns);

        Relay(photon, new ServerPrepareGameMessage { MsgNumber = 4, PrepareToStart = true, TimeToStart = 2.46f, WinnerName = "Bob" });
        Assert.Equal("Winner: Bob" + Environment.NewLine + "Prepare: 2.5", scene.Text("Label"));

        var ownId = PhotonNetwork.player.ID;
        Relay(photon, new ServerInGameMessage
        {
            MsgNumber = 5,
            Players = new[]
            {
                Rider(1, "Host", 3, 0, PlayerStateEnum.Dying, 0, 10, 20, 40, 20),
                Rider(ownId, "Me", 2, 2, PlayerStateEnum.Live, 30, 0, 10, 0, 5, -7, 5)
            }
        });
        scene.Frames(1);

        Assert.Contains("Host crashed", scene.Text("Messages").Split(Environment.NewLine));
        var moto = EngineLoop.SceneObjects().Single(g => g.name == "Moto");
        Assert.Equal(-7.98, moto.transform.position.x, 2);
        Assert.Equal(5, moto.transform.position.z, 2);
        Assert.Equal(new Color(0.75f, 0.02f, 0.02f, 1f), moto.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].color);
        // The camera follows our rider and draws back with its speed (30, less one frame's slowing, at base 10).
        Assert.Equal(30.75, Camera.main.fieldOfView, 2);
        Assert.Equal(5, got[0].MsgNumber);
        Assert.Equal(new[] { 1, ownId }, got[0].Players.Select(p => p.Id));
        Assert.Equal(new[] { 3, 2 }, got[0].Players.Select(p => p.Direction));

        // The host leaves and we become master: our turn now reaches the handler.
        PhotonServer.Depart("Host");
        scene.Frames(2);
        photon.ClientDoTurn(PlayerMoto.TurnRight);
        var turn = Assert.Single(turns);
        Assert.Equal(ownId, turn.PlayerId);
        Assert.Equal(PlayerMoto.TurnRight, turn.Direction);
    }

    /// <summary>
    /// Joins the room that another player ("Host") opened: small, slow, no bots.
    /// </summary>
    internal static void JoinHostRoom(TestScene scene)
    {
        scene.JoinHostedRoom(4, new Hashtable { { "BotsKey", 0 }, { "SizeKey", 0 }, { "SpeedKey", 0 } });
    }

    /// <summary>
    /// A rider's data; xy holds the trail's points as X, Y pairs.
    /// </summary>
    internal static ServerInGameMessage.ServerPlayerData Rider(int id, string name, int direction, int colour, PlayerStateEnum state, float speed, params float[] xy)
    {
        return new ServerInGameMessage.ServerPlayerData
        {
            Id = id,
            Name = name,
            Direction = direction,
            ColorIndex = colour,
            State = state,
            Speed = speed,
            Positions = Enumerable.Range(0, xy.Length / 2).Select(i => new ServerInGameMessage.Position { X = xy[2 * i], Y = xy[2 * i + 1] }).ToArray()
        };
    }

    /// <summary>
    /// The master's PhotonMy writes the message; ours reads what was written, as Photon carries it.
    /// </summary>
    private static void Relay(PhotonMy photon, object msg)
    {
        var info = new PhotonMessageInfo(PhotonNetwork.player);
        var written = new PhotonStream(true);
        photon.MessageToClients(msg);
        photon.OnPhotonSerializeView(written, info);
        Assert.All(written.ToArray(), v => Assert.True(v is string || v is float[] || v.GetType().IsPrimitive));
        photon.OnPhotonSerializeView(new PhotonStream(false, written.ToArray()), info);
    }
}

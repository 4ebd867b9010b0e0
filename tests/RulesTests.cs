using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.Code.Enums;
using Assets.Code.Game;
using Assets.Code.Messages;
using Assets.Code.Net;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the game rests on, one test a rule group.
/// </summary>
public class RulesTests
{
    private static readonly GameProps s_Props = new GameProps { MaxPlayers = 2, Size = 100, Speed = 20 };

    /// <summary>
    /// A segment from (x, y) along (dx, dy).
    /// </summary>
    private static Segment Seg(float x, float y, float dx, float dy)
    {
        return new Segment { VecStart = new Vector3(x, y), VecDirection = new Vector3(dx, dy) };
    }

    /// <summary>
    /// The arena border of size 100, centred on the origin, as the server builds it.
    /// </summary>
    private static Segment[] Walls()
    {
        return new[] { Seg(-50, -50, 100, 0), Seg(50, -50, 0, 100), Seg(50, 50, -100, 0), Seg(-50, 50, 0, -100) };
    }

    /// <summary>
    /// A server rider whose trail is one segment from (x, y) along (dx, dy), heading the given way.
    /// </summary>
    private static PlayerMoto Rider(int direction, float x, float y, float dx = 0, float dy = 0)
    {
        var pl = new PlayerMoto(s_Props, 0, 1) { Direction = direction };
        pl.Trails[0] = Seg(x, y, dx, dy);
        return pl;
    }

    [Fact]
    public void SegmentIntersect()
    {
        var crossing = Seg(0, 10, 10, 0);
        Assert.Equal(new Vector3(4, 10), crossing.Intersect(Seg(4, 5, 0, 20)));
        Assert.Equal(0.4f, crossing.T1, 4);
        Assert.Equal(0.25f, crossing.T2, 4);

        var overlap = Seg(0, 10, 10, 0);
        Assert.Equal(new Vector3(5, 10), overlap.Intersect(Seg(5, 10, 10, 0)));
        Assert.Equal(0.5f, overlap.T1, 4);
        Assert.Equal(0f, overlap.T2, 4);

        var apart = Seg(0, 10, 10, 0);
        Assert.Equal(Vector3.zero, apart.Intersect(Seg(0, 13, 10, 0)));
        Assert.Equal(Vector3.zero, apart.Intersect(Seg(12, 10, 5, 0)));
        Assert.Equal(0f, apart.T1);
        Assert.Equal(0f, apart.T2);
    }

    [Fact]
    public void PlayerMotoCrashesSpeedsUpAndTurns()
    {
        new TestScene().Frames(1);
        var walls = Walls();

        // One frame moves 2/3 of a unit: from 48.5 a rider stays inside, from 49.5 it hits the wall at 50.
        var inside = Rider(3, 48.5f, 10);
        var atWall = Rider(3, 49.5f, 10);
        inside.DoMovement(walls, new[] { inside }, true);
        atWall.DoMovement(walls, new[] { atWall }, true);
        Assert.Equal(PlayerStateEnum.Live, inside.State);
        Assert.Equal(PlayerStateEnum.Dying, atWall.State);
        Assert.Equal(0, atWall.Speed);

        // Another rider's trail runs along x = 10.
        var other = Rider(2, 10, -10, 0, 20);
        var atTrail = Rider(3, 9.5f, 5);
        atTrail.DoMovement(walls, new[] { other, atTrail }, true);
        Assert.Equal(PlayerStateEnum.Dying, atTrail.State);

        // No crash on the corner of its own last turn, after moving frame by frame as in a round.
        var turned = Rider(3, 25.5f, 2);
        for (var i = 0; i < 7; i++)
        {
            turned.DoMovement(walls, new[] { turned }, true);
        }
        turned.DoTurn(PlayerMoto.TurnRight, 1000);
        turned.DoMovement(walls, new[] { turned }, true);
        Assert.Equal(PlayerStateEnum.Live, turned.State);

        // 3 from the wall at 50 and parallel to it: 15 a second faster; in the open, back toward the base speed.
        var beside = Rider(2, 47, 0, 0, 5);
        var open = Rider(2, 0, 0, 0, 5);
        beside.ProcessSpeed(walls, new[] { beside, open });
        open.ProcessSpeed(walls, new[] { beside, open });
        Assert.True(beside.IsAccelerate);
        Assert.Equal(20.5f, beside.Speed, 3);
        Assert.False(open.IsAccelerate);
        Assert.Equal(19.5f, open.Speed, 3);

        // A turn starts a new segment where the rider is; the direction is relative.
        var pl = Rider(0, 5, 5, 0, -3);
        pl.DoTurn(PlayerMoto.TurnRight, 1000);
        Assert.Equal(1, pl.TrailOffset);
        Assert.Equal(new Vector3(5, 2), pl.Trails[1].VecStart);
        Assert.Equal(Vector3.zero, pl.Trails[1].VecDirection);
        Assert.Equal(1, pl.Direction);
        pl.DoTurn(PlayerMoto.TurnLeft, 1100);
        pl.DoTurn(PlayerMoto.TurnLeft, 1200);
        Assert.Equal(3, pl.Direction);
        Assert.Equal(3, pl.TrailOffset);
    }

    [Fact]
    public void TrailMeshSizes()
    {
        var pl = Rider(0, 0, 0, 10, 0);
        pl.Trails.AddRange(new[] { Seg(10, 0, 0, 10), Seg(10, 10, -10, 0), Seg(0, 10, 0, -5) });
        pl.TrailOffset = 3;

        var mesh = new TrailMesh(pl);
        Assert.Equal(42, mesh.Vertices.Length);
        Assert.Equal(42, mesh.Normals.Length);
        Assert.Equal(42, mesh.Uv.Length);
        Assert.Equal(42, mesh.Colors.Length);
        Assert.Equal(96, mesh.Triangles.Length);
        Assert.Equal(41, mesh.Triangles.Max());
        Assert.Equal(PlayerMoto.MaxTrailHeight, mesh.Vertices[1].y);
    }

    [Fact]
    public void GameStatStringAndBack()
    {
        var stat = new GameStat();
        stat.Stats.Add(new GameStat.PlayerStat { Id = 3, Name = "Bob", Win = 2, Lose = 1 });
        stat.Stats.Add(new GameStat.PlayerStat { Id = 7, Name = "Ann", Win = 0, Lose = 4 });
        Assert.Equal("3;Bob;2;1.7;Ann;0;4.", stat.Serialize());

        var back = new GameStat();
        back.Deserialize(stat.Serialize());
        Assert.Equal(new[] { "3 Bob 2 1", "7 Ann 0 4" }, back.Stats.Select(s => s.Id + " " + s.Name + " " + s.Win + " " + s.Lose));
        back.Deserialize(null);
        Assert.Equal(2, back.Stats.Count);
    }

    [Fact]
    public void ComputerAiTurnsAwayFromAWallAhead()
    {
        new TestScene();
        // Heading +x, 5 short of the wall at 50; more room on the right (down to -50) than on the left (up to 50).
        // With 70 clear ahead a bot keeps straight, though there is more room on its right.
        var bot = Rider(3, 45, 20);
        var open = Rider(3, -20, 40);
        // Both are player 0, whose turns are at least 0.2 s apart.
        new ComputerAi(s_Props, Walls(), new[] { open }, null).DoComputer(0, 0, 1);
        new ComputerAi(s_Props, Walls(), new[] { bot }, null).DoComputer(0, 0, 2);

        Assert.Equal(0, bot.Direction);
        Assert.Equal(1, bot.TrailOffset);
        Assert.Equal(3, open.Direction);
        Assert.Equal(0, open.TrailOffset);
    }

    [Fact]
    public void BotsManagerBotCountPerBotsType()
    {
        var scene = new TestScene();
        scene.CreateGame(4, 0);
        var photon = scene.Get<PhotonMy>();

        foreach (var c in new[] { (BotsType.NoBots, 1, 1), (BotsType.NoBots, 2, 2), (BotsType.BotsClearIfPlayerConnect, 1, 4),
                                  (BotsType.BotsClearIfPlayerConnect, 2, 2), (BotsType.PlayerReplaceBot, 1, 4), (BotsType.PlayerReplaceBot, 3, 4) })
        {
            photon.SetGameProps(c.Item1, ArenaSizeType.Small, SpeedType.Low);
            var riders = Enumerable.Range(0, c.Item2).Select(i => new PlayerMoto(s_Props, i, i + 1)).ToList();
            new BotsManager(photon).InitBots(riders, Walls());
            Assert.Equal(c.Item3, riders.Count);
            Assert.All(riders.Skip(c.Item2), b => Assert.True(b.IsBot));
        }
    }

    [Fact]
    public void ClientGameStateDropsAMessageOlderThanTheLast()
    {
        var scene = new TestScene();
        NetMessagesTests.JoinHostRoom(scene);
        Deliver(new ServerPrepareGameMessage { MsgNumber = 1 });
        Deliver(InGame(5, 10));
        Deliver(InGame(4, 20));
        scene.Frames(1);
        Assert.Equal(10, Moto().transform.position.x);

        // One of the same number is no older.
        Deliver(InGame(5, 30));
        scene.Frames(1);
        Assert.Equal(30, Moto().transform.position.x);
    }

    private static void Deliver(object msg)
    {
        MessageManagerSingleton.Instance.DeliverMessage(msg);
    }

    /// <summary>
    /// One stopped rider, ours, whose trail ends at (x, 0).
    /// </summary>
    private static ServerInGameMessage InGame(int number, float x)
    {
        return new ServerInGameMessage
        {
            MsgNumber = number,
            Players = new[] { NetMessagesTests.Rider(PhotonNetwork.player.ID, "Me", 3, 0, PlayerStateEnum.Live, 0, 0, 0, x, 0) }
        };
    }

    private static GameObject Moto()
    {
        return EngineLoop.SceneObjects().Single(g => g.name == "Moto");
    }

    [Fact]
    public void CreateScreenFallsBackOnASavedValueThatIsNoMembersName()
    {
        var scene = new TestScene();
        scene.Connect();
        PlayerPrefs.SetString("KeySpeed", "Fast");
        PlayerPrefs.SetString("KeySize", "2");
        PlayerPrefs.SetString("KeyBots", "Bots");
        scene.Click("Create");

        // Each box takes its default item (Medium, Medium, NoBots), as with nothing saved.
        Assert.Equal(2, scene.Find<ComboBox>("Speed").SelectedIndex);
        Assert.Equal(2, scene.Find<ComboBox>("Size").SelectedIndex);
        Assert.Equal(0, scene.Find<ComboBox>("Bots").SelectedIndex);
        scene.Click("CreateGame");
        scene.Frames(3);
        Assert.True(PhotonNetwork.inRoom);
    }
}

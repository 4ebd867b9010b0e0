/*
 * Plays rounds as the master and as a late joiner and checks what the scene shows. FromMaster
 * serializes a message into a writing stream and hands the written values to PhotonMy as a reading
 * stream. OnScreen projects a moto's floor point through the main camera, while Heading and Turn
 * measure one frame's movement and the sign of its turn. Objects searches the scene by name on
 * each call, so it reflects any spawns and removals.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Assets;
using Assets.Code.Game;
using Assets.Code.Messages;
using UnityEngine;
using Xunit;
using Player = Assets.ServerInGameMessage.ServerPlayerData;
using Position = Assets.ServerInGameMessage.Position;

/// <summary>
/// What every client shows of a round: arena, riders, trails, camera, taps, crashes.
/// </summary>
public class PlayMatchTests
{
    internal static GameObject[] Objects(string name)
    {
        return EngineLoop.SceneObjects().Where(g => g.name == name).ToArray();
    }

    /// <summary>
    /// The master's message as this client reads it from Photon.
    /// </summary>
    internal static void FromMaster(TestScene scene, object msg)
    {
        var stream = new PhotonStream(true);
        MessageManagerSingleton.Instance.SerializeMessage(msg, stream);
        scene.Get<PhotonMy>().OnPhotonSerializeView(new PhotonStream(false, stream.ToArray()), new PhotonMessageInfo(PhotonNetwork.player));
    }

    /// <summary>
    /// Where a point of the floor shows on the screen.
    /// </summary>
    private static Vector3 OnScreen(GameObject moto)
    {
        // Setting y to 0 puts the point on the floor under the moto; the tests expect the followed
        // rider to land at x 640 and y 360.
        return Camera.main.WorldToScreenPoint(new Vector3(moto.transform.position.x, 0, moto.transform.position.z));
    }

    /// <summary>
    /// Positive when the rider turned left between the two headings (x, z).
    /// </summary>
    private static float Turn(Vector3 before, Vector3 after)
    {
        // This is the y part of the cross product of the two floor headings. For example, before
        // (0,0,1) and after (-1,0,0) give 0*0 - 1*(-1) = 1, a left turn.
        return before.x * after.z - before.z * after.x;
    }

    private static Vector3 Heading(TestScene scene, GameObject moto)
    {
        var from = moto.transform.position;
        // This runs a frame, so each call to Heading also moves the game on.
        scene.Frames(1);
        return moto.transform.position - from;
    }

    [Fact]
    public void ARoundShowsTheArenaAndTheRidersAndTapsTurnOurRider()
    {
        var scene = new TestScene();
        scene.CreateGame(2, 3);
        scene.Seconds(3);

        var level = scene.Get<PhotonMy>().GetLevelColor();
        Assert.NotEqual(Color.white, level);
        Assert.All(Objects("Plane"), p => Assert.Equal(level, p.GetComponent<MeshRenderer>().material.color));
        var motos = Objects("Moto");
        Assert.Equal(new Color(0f, 0.1f, 0.9f, 1f), motos[0].transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].color);
        Assert.Equal(new Color(1f, 0.55f, 0.14f, 1f), motos[1].transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].color);
        Assert.True(motos[0].GetComponent<AudioSource>().isPlaying);
        Assert.Equal(2, Objects("Trail").Length);
        var trail = Objects("Trail")[0].GetComponent<MeshFilter>().mesh;
        Assert.Equal(30, trail.vertices.Length);
        Assert.Equal(new Color(0f, 0.1f, 0.9f, 0.6f), trail.colors[0]);
        Assert.Equal(640, OnScreen(motos[0]).x, 1);
        Assert.Equal(360, OnScreen(motos[0]).y, 1);

        var before = Heading(scene, motos[0]);
        // A tap left of the centre x of 640 turns our rider left; the later tap at 1200 is right
        // of centre and turns it right.
        Input.Tap(new Vector3(100, 360, 0));
        scene.Frames(2);
        var left = Heading(scene, motos[0]);
        // The first turn grows the trail mesh from 30 to 34 vertices.
        Assert.Equal(34, trail.vertices.Length);
        Input.Tap(new Vector3(1200, 360, 0));
        scene.Frames(2);
        var right = Heading(scene, motos[0]);

        Assert.True(Turn(before, left) > 0);
        Assert.True(Turn(left, right) < 0);
    }

    [Fact]
    public async Task ALateJoinerWatchesAndTapsSwitchTheWatchedRider()
    {
        var scene = new TestScene();
        scene.JoinHostedRoom(2, JoinGameTests.Props());

        // Neither rider is the joiner, so it waits and the camera follows the first rider, Host.
        FromMaster(scene, Round(1, PlayerStateEnum.Live));
        scene.Frames(1);
        Assert.Equal("Wait for the end of the match", scene.Text("Label"));
        var motos = Objects("Moto");
        Assert.Equal(640, OnScreen(motos[0]).x, 1);
        Assert.Contains("Host", GUI.Labels);

        // While the joiner is watching, a tap switches the followed rider, so the second moto
        // moves to the screen centre.
        Input.Tap(new Vector3(100, 360, 0));
        scene.Frames(1);
        Assert.Equal(640, OnScreen(motos[1]).x, 1);

        FromMaster(scene, Round(2, PlayerStateEnum.Dying));
        scene.Frames(1);
        Assert.Contains("Bot1 crashed", scene.Text("Messages"));
        Assert.Single(Objects("Expl"));
        Assert.True(Objects("TempAudio").Single().GetComponent<AudioSource>().isPlaying);

        // Both out and no news from the master until their crashes are over: nobody to watch.
        FromMaster(scene, new ServerInGameMessage { MsgNumber = 3, Players = new[] { Rider(1, "Host", 0, PlayerStateEnum.Dying), Rider(9, "Bot1", 50, PlayerStateEnum.Dying) } });
        // Seconds runs on another thread with a ten-second limit, so a hang while both riders are
        // dying fails the test instead of blocking it.
        await Task.Run(() => scene.Seconds(4)).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Empty(Objects("Trail"));
    }

    private static ServerInGameMessage Round(int number, PlayerStateEnum botState)
    {
        return new ServerInGameMessage { MsgNumber = number, Players = new[] { Rider(1, "Host", 0, PlayerStateEnum.Live), Rider(9, "Bot1", 50, botState) } };
    }

    private static Player Rider(int id, string name, float x, PlayerStateEnum state)
    {
        // Each rider gets a two-point path from Y -50 to Y -40 at the given X.
        var path = new[] { new Position { X = x, Y = -50 }, new Position { X = x, Y = -40 } };
        return new Player { Id = id, Name = name, Direction = 2, State = state, Speed = 25, Positions = path };
    }
}

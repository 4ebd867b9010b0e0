/*
 * Runs a created game as master client and checks how it serves matches: the countdown, rounds
 * that go on until someone wins, crash messages, and the stats table. It also covers a player who
 * leaves mid-round being counted as crashed, and us taking over serving when the host leaves. Each
 * test builds a fresh TestScene, steps it frame by frame, and reads the Label, Messages and
 * StatTable texts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The master client serves the match (countdown, round, crashes, winner, stats).
/// </summary>
public class ServeMatchTests
{
    [Fact]
    public void ACreatedGameWithABotPlaysRoundsToAWinnerAndKeepsStats()
    {
        var scene = new TestScene();
        PlayerPrefs.SetString("KeySpeed", "High");
        PlayerPrefs.SetString("KeySize", "Small");
        scene.CreateGame(2, 3);
        // Straight after creation the Label shows the countdown with one decimal, such as
        // "Prepare: 2.9".
        Assert.Matches(@"^Prepare: 2\.\d$", scene.Text("Label"));

        // Our rider, never turned, crashes into a wall; rounds go on until the bot has turned
        // (a second segment on its trail) and that round has ended.
        var botTurned = false;
        // 3000 frames is 100 seconds at 30 frames a second and caps the wait. The loop ends once
        // the bot has turned and the Label shows text again, which marks the round's end.
        for (var frame = 0; frame < 3000 && !(botTurned && scene.Text("Label") != null); frame++)
        {
            scene.Frames(1);
            var trails = PlayMatchTests.Objects("Trail");
            // The |= keeps the flag set once a turn has been seen in any frame.
            botTurned |= trails.Length == 2 && trails[1].GetComponent<MeshFilter>().mesh.vertices.Length > 30;
        }
        Assert.True(botTurned);
        Assert.Contains(" crashed", scene.Text("Messages"));
        // The first Label line, such as "Winner: Bot1", is matched against the stat rows below.
        var winner = scene.Text("Label").Split('\n')[0].Trim();

        Input.PressKey(KeyCode.Tab);
        scene.Frames(1);
        var rows = JoinGameTests.Rows<StatCell>(scene, "StatTable");
        Assert.Equal(new[] { PhotonNetwork.playerName, "Bot1" }, rows.Select(r => r.TextName.text));
        // The winner's score must have a nonzero first number before the slash.
        Assert.Matches(@"^[1-9]\d*/\d+$", rows.Single(r => "Winner: " + r.TextName.text == winner).TextScore.text);
    }

    [Fact]
    public void APlayerWhoLeavesMidRoundCrashes()
    {
        var scene = new TestScene();
        scene.CreateGame(2, 0);
        Assert.Equal("Waiting for players", scene.Text("Label"));

        PhotonServer.Arrive("Ann");
        // Once 3.5 seconds have passed the countdown is over, and a null Label means the round is
        // running.
        scene.Seconds(3.5f);
        Assert.Null(scene.Text("Label"));
        PhotonServer.Depart("Ann");
        scene.Frames(3);

        Assert.Contains("Ann crashed", scene.Text("Messages"));
        Assert.Equal("Waiting for players", scene.Text("Label"));
    }

    [Fact]
    public void WeTakeOverWhenTheMasterLeaves()
    {
        var scene = new TestScene();
        scene.JoinHostedRoom(2, JoinGameTests.Props());

        // After the host leaves, our client has to start serving, so a new countdown appears.
        PhotonServer.Depart("Host");
        scene.Frames(3);

        Assert.StartsWith("Prepare: ", scene.Text("Label"));
    }
}

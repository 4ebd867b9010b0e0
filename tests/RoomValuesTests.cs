/*
 * Creates a three-player room and checks that the level colour, game stats and game properties
 * come back unchanged through PhotonMy's setters and getters.
 */
using System.Linq;
using Assets.Code.Enums;
using Assets.Code.Net;
using UnityEngine;
using Xunit;

/// <summary>
/// The level colour, game stats and game properties, set and read back through the room.
/// </summary>
public class RoomValuesTests
{
    [Fact]
    public void RoomValuesAreSetAndReadBack()
    {
        var scene = new TestScene();
        scene.CreateGame(3, 0);
        var photon = scene.Get<PhotonMy>();

        // Before any value is set, the level colour reads as white.
        Assert.Equal(Color.white, photon.GetLevelColor());
        var colour = new Color(0.2f, 0.4f, 0.6f, 0.8f);
        photon.SetLevelColor(colour);
        Assert.Equal(colour, photon.GetLevelColor());

        var stat = new GameStat();
        stat.Stats.Add(new GameStat.PlayerStat { Id = 1, Name = "Ann", Win = 2, Lose = 1 });
        stat.Stats.Add(new GameStat.PlayerStat { Id = 2147483646, Name = "Bot1", Win = 0, Lose = 3 });
        // The large Id and a name with spaces, a semicolon and a percent sign must all come back
        // unchanged.
        stat.Stats.Add(new GameStat.PlayerStat { Id = 3, Name = "Dr. Who;2 100%", Win = 1, Lose = 0 });
        photon.SetGameStat(stat);
        Assert.Equal(new[] { "1 Ann 2 1", "2147483646 Bot1 0 3", "3 Dr. Who;2 100% 1 0" }, photon.GetGameStat().Stats.Select(s => s.Id + " " + s.Name + " " + s.Win + " " + s.Lose));

        photon.SetGameProps(BotsType.PlayerReplaceBot, ArenaSizeType.Large, SpeedType.Medium);
        var props = photon.GetGameProps();
        // MaxPlayers reads 3 from the room created for three, and Large and Medium come back as a
        // size of 480 and a speed of 20.
        Assert.Equal(3, props.MaxPlayers);
        Assert.Equal(BotsType.PlayerReplaceBot, props.BotsType);
        Assert.Equal(480, props.Size);
        Assert.Equal(20, props.Speed);
    }
}

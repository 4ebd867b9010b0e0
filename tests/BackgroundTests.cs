using System.Threading;
using Xunit;

/// <summary>
/// More than 10 seconds without a frame while connected disconnects, then the game reconnects.
/// </summary>
public class BackgroundTests
{
    [Fact]
    public void TenSecondsWithoutFramesDisconnectsAndTheGameReconnects()
    {
        var scene = new TestScene();
        scene.Connect();

        // No frames, as an app sent to the background; PhotonMy's background thread still runs.
        Thread.Sleep(12000);
        scene.Frames(1);
        Assert.NotEqual(ConnectionState.Connected, PhotonNetwork.connectionState);
        scene.Frames(4);

        Assert.Contains("Disconnected from Photon server", scene.Text("Messages"));
        Assert.True(PhotonNetwork.connected);
        Assert.True(scene.Get<PhotonMy>().InLobby());
    }
}

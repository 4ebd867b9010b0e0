using GoogleMobileAds.Api;
using Xunit;

/// <summary>
/// The interstitial ad shows once the match begins, and only once.
/// </summary>
public class AdTests
{
    [Fact]
    public void TheInterstitialShowsOnceWhenTheMatchBegins()
    {
        var scene = new TestScene();
        scene.Connect();
        scene.Seconds(1);
        Assert.Equal(0, InterstitialAd.ShownCount);

        scene.CreateGame(2, 0);
        Assert.Equal(1, InterstitialAd.ShownCount);
        scene.Seconds(2);
        Assert.Equal(1, InterstitialAd.ShownCount);
    }
}

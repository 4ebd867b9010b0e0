/*
 * Loads an interstitial ad at start and shows it once play begins. The AdLoaded handler only sets
 * a flag. Update checks that flag each frame against the MenuSlideController on this GameObject
 * and shows the ad in the InGame state.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMobMy : MonoBehaviour
{
    private const string AdUnitId = "ca-app-pub-0000000000000000/0000000000";

    private InterstitialAd m_Interstitial;
    private bool m_NeedShow;

    private void Start()
    {
        RequestInterstitial();
    }

    private void Update()
    {
        // Needs a MenuSlideController on the same GameObject, looked up every frame while an ad is
        // pending.
        if (m_NeedShow && gameObject.GetComponent<MenuSlideController>().GetMenuState() == MenuSlideController.MenuState.InGame)
        {
            m_Interstitial.Show();

            // Clearing the flag keeps one loaded ad from being shown again on later frames.
            m_NeedShow = false;
        }
    }

    private void RequestInterstitial()
    {
        try
        {
            m_Interstitial = new InterstitialAd(AdUnitId);

            var request = new AdRequest.Builder().Build();
            m_Interstitial.LoadAd(request);

            m_Interstitial.AdLoaded += InterstitialAdLoaded;
        }
        catch (System.Exception)
        {

        }

    }

    private void RequestBanner()
    {
        var bv = new BannerView(AdUnitId, AdSize.Banner, AdPosition.Top);

        var request = new AdRequest.Builder()
            .Build();
        bv.LoadAd(request);
    }

    private void InterstitialAdLoaded(object sender, System.EventArgs e)
    {
        m_NeedShow = true;
    }
}

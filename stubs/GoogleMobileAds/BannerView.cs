// Stand-in for the Google Mobile Ads SDK's BannerView, AdSize and AdRequest. Not the SDK's code:
// written from AdMobMy. The banner is blank (it loads and shows nothing); requests carry nothing.
namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}

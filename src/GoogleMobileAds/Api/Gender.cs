/*
 * Gender values; Unknown is pinned to 0, so Male is 1 and Female 2.
 */
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown = 0,

        Male,

        Female
    }
}

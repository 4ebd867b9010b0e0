namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the possible positions for an AdView banner.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Values are implicit, starting at 0 for Top in declaration order.
        /// </summary>
        Top,

        Bottom,

        TopLeft,

        TopRight,

        BottomLeft,

        BottomRight
    }
}

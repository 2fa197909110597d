namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The anchor positions used when constructing a BannerView.
    /// </summary>
    public enum AdPosition
    {
        // Anchors the BannerView at the top of the screen.
        Top,

        // Anchors the BannerView at the bottom of the screen.
        Bottom,

        // Anchors the BannerView at the top-left of the screen.
        TopLeft,

        // Anchors the BannerView at the top-right of the screen.
        TopRight,

        // Anchors the BannerView at the bottom-left of the screen.
        BottomLeft,

        // Anchors the BannerView at the bottom-right of the screen.
        BottomRight
    }
}

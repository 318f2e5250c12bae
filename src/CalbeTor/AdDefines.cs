namespace CalbeTor
{
    public enum BannerAlign
    {
        BOTTOM_Y_0,
    }

    /// <summary>
    /// The ad network that TrackEvent.TrackVideoShow/TrackInterShow report as "ad_name". Nothing
    /// calls them, so no network is named here.
    /// </summary>
    public enum AdType
    {
    }

    /// <summary>
    /// Called before the ad-break overlay shows and after it hides (InterTiming).
    /// </summary>
    public delegate void AdBreakCallback();
}

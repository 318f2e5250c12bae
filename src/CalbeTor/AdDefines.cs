namespace CalbeTor
{
    public enum BannerAlign
    {
        BOTTOM_Y_0,
    }

    /// <summary>
    /// The ad kind reported by TrackEvent.TrackVideoShow/TrackInterShow.
    /// </summary>
    public enum AdType
    {
        Banner,
        Inter,
        Video,
    }

    /// <summary>
    /// Called before the ad-break overlay shows and after it hides (InterTiming).
    /// </summary>
    public delegate void AdBreakCallback();
}

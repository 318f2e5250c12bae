// Stand-in settings for the ad network: the host's --no-fill sets NoFill, and then no ad is ever
// ready (the "No resources" branches); --skip-video sets SkipVideo, and a shown rewarded video is
// closed before its end (the fail callbacks).
public static class ServiceSettings
{
    public static bool NoFill;
    public static bool SkipVideo;
}

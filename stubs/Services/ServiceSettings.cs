// Stand-in setting for the ad network: the host's --no-fill sets NoFill, and then no ad is ever
// ready (the "No resources" branches).
public static class ServiceSettings
{
    public static bool NoFill;
}

// Stand-in for the ad network SDK's front object (the SDK is not here). Its ads go through the
// AdsManager and VideoAD stand-ins; its events go to the AnalyticsSdk stand-in.
using UnityEngine;

namespace CalbeTor
{
    public class LantaraSetup
    {
        public static LantaraSetup instance { get; } = new LantaraSetup();

        public void TrackEvent(string eventName, string label)
        {
            AnalyticsSdk.CustomEvent(eventName, label);
        }

        public void ShowBanner()
        {
            AdsManager.instance.ShowADBanner(BannerAlign.BOTTOM_Y_0);
        }

        public void HiddenFeedAd()
        {
            Debug.Log("[ads] feed ad hidden");
        }

        public void PreloadVideo()
        {
            VideoAD.instance.PreLoadVideo();
        }

        public void ShowVideo()
        {
            VideoAD.instance.ShowADVideo("LantaraVideo");
        }

        public void PreloadInter()
        {
            AdsManager.instance.PreLoadInter();
        }

        public void ShowInter()
        {
            AdsManager.instance.ShowADInter();
        }
    }
}

// Stand-in for the ad network's interstitial and banner manager (the SDK is not here).
// Ads are ready at once and "show" as a log line; with ServiceSettings.NoFill nothing is ready.
// The ad removal is kept in PlayerPrefs under "ad_removed".
using UnityEngine;

namespace CalbeTor
{
    public class AdsManager
    {
        const string AD_REMOVED_KEY = "ad_removed";

        public static AdsManager instance { get; } = new AdsManager();

        public bool ad_removed
        {
            get { return PlayerPrefs.GetInt(AD_REMOVED_KEY) == 1; }
            set { PlayerPrefs.SetInt(AD_REMOVED_KEY, value ? 1 : 0); }
        }

        public void SaveAdRemove()
        {
            ad_removed = true;
            Debug.Log("[ads] ads removed");
        }

        public bool IsInterReady()
        {
            return !ServiceSettings.NoFill;
        }

        public void PreLoadInter()
        {
            Debug.Log(IsInterReady() ? "[ads] inter loaded" : "[ads] inter: no fill");
        }

        public void ShowADInter()
        {
            if (ad_removed)
            {
                Debug.Log("[ads] inter skipped: ads removed");
            }
            else if (!IsInterReady())
            {
                Debug.Log("[ads] inter not shown: no fill");
            }
            else
            {
                Debug.Log("[ads] inter shown");
            }
        }

        public void ShowADBanner(BannerAlign align)
        {
            if (ad_removed)
            {
                Debug.Log("[ads] banner skipped: ads removed");
            }
            else if (ServiceSettings.NoFill)
            {
                Debug.Log("[ads] banner not shown: no fill");
            }
            else
            {
                Debug.Log("[ads] banner shown " + align);
            }
        }

        public void RemoveADBanner()
        {
            Debug.Log("[ads] banner removed");
        }

        public void SetAdValue(AdItem[] items)
        {
            foreach (AdItem item in items)
            {
                Debug.LogFormat("[ads] distribution {0}: {1}", item.adName, item.weight);
            }
        }
    }
}

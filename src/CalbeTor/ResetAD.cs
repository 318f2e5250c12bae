/*
 * Turns the removed-ads state back off and toggles a log mode. ResetRemoveAd acts only while
 * AdsManager.instance.ad_removed is true. It clears the flag, shows the bottom banner, and
 * reactivates whichever of the remove-ad and restore buttons are assigned. AdLogSwitch flips
 * Common.instance.logOpen and shows or hides build info, then always resets ad removal and deletes
 * the "CommentDone" preference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalbeTor
{
    public class ResetAD : MonoBehaviour
    {
        /// <summary>
        /// 恢复广告
        /// </summary>
        public void ResetRemoveAd()
        {
            //去广告过，恢复去广告为false
            if (AdsManager.instance.ad_removed)
            {
                AdsManager.instance.ad_removed = false;
                AdsManager.instance.ShowADBanner(BannerAlign.BOTTOM_Y_0);
                if (removeADButton != null)
                {
                    removeADButton.gameObject.SetActive(true);
                    // The parent is activated too, since an inactive parent would keep the button
                    // hidden.
                    removeADButton.transform.parent.gameObject.SetActive(true);
                }

                if (restoreButton != null)
                {
                    restoreButton.gameObject.SetActive(true);
                }
            }
        }

        public Button removeADButton;
        public Button restoreButton;

        /// <summary>
        /// 日志开关
        /// </summary>  
        public void AdLogSwitch()
        {
            Common.instance.logOpen = !Common.instance.logOpen;

            if (Common.instance.logOpen)
            {
                //设置版本信息
                if (BuildDate.instance != null)
                {
                    BuildDate.instance.OnShow();
                }

                //广告日志信息
                if (AdsManager.instance.ad_removed)
                {
                    // This runs only while ads are marked removed, and the check comes before
                    // ResetRemoveAd below clears that flag.
                    AdsManager.instance.ShowADInter();
                }

                if (Common.instance.adTestOpen)
                {
                   ZenAdRequest.instance.GetAdConfigTest();
                }
            }
            else
            {
                if (BuildDate.instance != null)
                {
                    BuildDate.instance.NotShow();
                }
            }

            ResetRemoveAd();

            PlayerPrefs.DeleteKey("CommentDone");
        }

    }
}

/*
 * Scene helper whose static instance, set in Awake, opens a fixed external page after the click
 * sound and shows a bottom-aligned banner ad.
 */
using UnityEngine;

namespace CalbeTor
{
    public class MoreGame : MonoBehaviour
    {
        public static MoreGame instance { get; private set; }
        void Awake()
        {
            instance = this;
        }

        public void MoreGameLink(){
            Configuration.instance.PlayButtonClicked();
            Application.OpenURL("http://studio.example");
        }

        public void ShowBanner()
        {
            AdsManager.instance.ShowADBanner(BannerAlign.BOTTOM_Y_0);
        }
    }
}

/*
 * Share plays the button click through Configuration.instance.PlayButtonClicked, then sends a
 * fixed store URL with a promotional line. The English line is used when isChineseLanguge()
 * returns 0, and the Chinese line otherwise.
 */
using UnityEngine;

namespace CalbeTor
{
    /// <summary>
    /// 分享游戏类
    /// </summary>
    public class SocialShare : MonoBehaviour
    {
        public static SocialShare instance { get; private set; }

        void Awake()
        {
            instance = this;
        }

        public void SendShareMsg(string text, string url)
        {
            // Text and URL are joined with no separator, under the fixed title "My Share".
            GPShare.instance.Share("My Share", text + url);
        }

        /// <summary>
        /// 分享游戏
        /// </summary>
        public void Share()
        {
            Configuration.instance.PlayButtonClicked();
            string url = "https://play.google.com/store/apps/details?id=com.example.numbergame";
            if (Common.instance.isChineseLanguge() == 0)
            {
                SendShareMsg("Crazy Plus”——Simple and fun number game. How high can you reach？ ",url);
            }
            else
            {
                SendShareMsg("《疯狂合数》—简单有趣的数字游戏，看看您最大能合成多少？", url);
            }
        }
    }
}

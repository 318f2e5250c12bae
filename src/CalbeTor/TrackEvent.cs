/*
 * Static helpers that send custom analytics events through AnalyticsSdk.CustomEvent, each named by
 * prefixing "xx-" to an event id. The one-argument overload sends only the name, and the
 * three-argument one also passes content. The named helpers fix the event id and supply content
 * from an ad type, a level string or an app name.
 */
using UnityEngine;

namespace CalbeTor
{
    /// <summary>
    /// 埋点
    /// </summary>
    public class TrackEvent
    {
        public static void Track(string eventId)
        {
            string eventName = "xx-" + eventId;
            AnalyticsSdk.CustomEvent(eventName);
        }

        public static void Track(string eventId, string paramName, string content)
        {
            string eventName = "xx-" + eventId;
            // For example, TrackEnterLevel("5") sends the name "xx-enter_level" with content "5".
            AnalyticsSdk.CustomEvent(eventName, content);
        }

        public static void TrackVideoShow(AdType ad)
        {
            //展示视频
            string evtName = "show_video";
            string paramName = "ad_name";
            // ad.ToString() yields the enum member's name, so the content is that name rather than
            // its numeric value.
            Track(evtName, paramName, ad.ToString());
            
        }

        public static void TrackEnterLevel(string level)
        {
            //进入关卡
            string evtName = "enter_level";
            string paramName = "level";
            Track(evtName, paramName, level);
        }

        public static void TrackEnterMoreGame()
        {
            //进入更多游戏统计
            string evtName = "enter_moregame";
            Track(evtName);
        }

        public static void TrackClickMoreGame(string appName)
        {
            //点击更多游戏统计
            string evtName = "click_moregame";
            string paramName = "app_name";
            Track(evtName, paramName, appName);

        }

        public static void TrackInterShow(AdType ad)
        {
            //展示插屏
            string evtName = "show_inter";
            string paramName = "ad_name";
            Track(evtName, paramName, ad.ToString());
        }

        /// <summary>
        /// 埋点-领取礼物
        /// </summary>
        
        public static void TrackReceiveGift()
        {
            //领取礼物统计
            string evtName = "receive_gift";
            Track(evtName);
        }
        
    }
}

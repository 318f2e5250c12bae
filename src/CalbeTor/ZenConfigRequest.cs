/*
 * Fetches a key/value config list from a fixed URL and spreads the values into static settings and
 * other singletons. The JSON array response is wrapped as {"Items": ...} and parsed into
 * ConfigItem entries. Each entry is then dispatched by conKey to Configuration, Common.instance or
 * InterTiming.Instance. If the request fails, nothing changes beyond a log line. A value that does
 * not parse is skipped, and a key that appears twice lets the later entry win.
 */
using System.Collections;
using System.Collections.Generic; 
using System.Globalization;
using UnityEngine;

namespace CalbeTor
{
    public class ZenConfigRequest : MonoBehaviour
    {

        /// <summary>
        /// Both stay empty until a successful response carries "marketid" or "shutdown".
        /// </summary>
        public static string MarketId = string.Empty;
        public static string Shutdown = string.Empty;


        /// <summary>
        /// The position of a key here is the index written in Configuration.CrazyTimeScoreRate. For
        /// example, "CrazyTimeScore_Mode_7" writes slot 3 and "CrazyTimeScore_Mode_2N" writes slot
        /// 5.
        /// </summary>
        string[] crazyTimeScoreRateKeys = new string[]{
            "CrazyTimeScore_Mode_1",
            "CrazyTimeScore_Mode_2",
            "CrazyTimeScore_Mode_3",
            "CrazyTimeScore_Mode_7",
            "CrazyTimeScore_Mode_10",
            "CrazyTimeScore_Mode_2N",
        };

        IEnumerator GetRequest()
        {
            string url = string.Format("https://adconfig.example/client/configitem/{0}/{1}",
                "crazyplus", 
                "baban");

            DownloadHandlerJson downloader = new DownloadHandlerJson();

            var request = new UnityEngine.Networking.UnityWebRequest(url, "GET");
            request.downloadHandler = downloader;

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("zen request error " + request.error);
            }
            else
            {
                string result = DownloadHandlerJson.GetContent(request);
                // No brackets are added here, because this response is already an array, unlike
                // the ad config.
                result = "{\"Items\":"  + result + "}";
                 
                ConfigItem[] items = JsonArrayHelper.FromJson<ConfigItem>(result);
                for (int i = 0; i < items.Length; ++i)
                {
                    // Keys are compared with case-sensitive Equals, so "Shutdown" would fall
                    // through to the score-rate loop and match nothing.
                    if (items[i].conKey.Equals("shutdown"))
                    {
                        Shutdown = items[i].conValue;
                    }
                    else if (items[i].conKey.Equals("marketid"))
                    {
                        MarketId = items[i].conValue;
                    }
                    else if (items[i].conKey.Equals("InterPeriod"))
                    {
                        // A malformed value keeps the existing setting; the later keys still
                        // apply. Numbers are read with a dot whatever the device's locale.
                        var interPeriod = 0f;
                        if (float.TryParse(items[i].conValue, NumberStyles.Float, CultureInfo.InvariantCulture, out interPeriod))
                        {
                            Configuration.InterShowPeriod = interPeriod;
                        }
                        // Logs the current value, which is the old one if parsing failed.
                        Debug.Log(Configuration.InterShowPeriod);
                    }
                    else if (items[i].conKey.Equals("AdTest"))
                    {
                        var adTest = 0;
                        if (int.TryParse(items[i].conValue, out adTest))
                        {
                            // Any positive number turns the flag on and zero or a negative number
                            // turns it off. Text that is not a number leaves it as it was.
                            Common.instance.adTestOpen = adTest > 0;
                        }
                        Debug.Log(Common.instance.adTestOpen);
                    }
                    else if (items[i].conKey.Equals("AdTimeStore"))
                    {
                        var adTimeStore = 0;
                        if (int.TryParse(items[i].conValue, out adTimeStore) && adTimeStore > 0)
                        {
                            // Called once for each positive "AdTimeStore" entry. A zero or
                            // unparsable value triggers nothing.
                            InterTiming.Instance.AddTimeStore();
                        }
                    }
                    else if (items[i].conKey.Equals("CrazyAdWaitTimes"))
                    {
                        var crazyWaitTimes = 3.0f;
                        // Only values above 1 are taken; "1" or "0.5" leave the current setting.
                        if (float.TryParse(items[i].conValue, NumberStyles.Float, CultureInfo.InvariantCulture, out crazyWaitTimes) && crazyWaitTimes > 1.0f)
                        {
                            Configuration.CrazyAdWaitTimes = crazyWaitTimes;
                        }
                    }
                    else if(items[i].conKey.Equals("CrazyFirstCheck"))
                    {
                        var crazyFirstCheck = 0;
                        if (int.TryParse(items[i].conValue, out crazyFirstCheck))
                        {
                            // Any integer is accepted, including zero and negatives.
                            Configuration.CrazyFirstCheck = crazyFirstCheck;
                        }
                    }
                    else
                    {
                        // At most one of the six keys can equal conKey. Keys not in the list are
                        // ignored without a log.
                        for (int k = 0; k < crazyTimeScoreRateKeys.Length; ++k)
                        {
                            var t = 1.0f;
                            if (items[i].conKey.Equals(crazyTimeScoreRateKeys[k])
                                && float.TryParse(items[i].conValue, NumberStyles.Float, CultureInfo.InvariantCulture, out t))
                            {
                                Configuration.CrazyTimeScoreRate[k] = t;
                            }
                        }
                    }
                }
            }
        }

        private void Start()
        {
            StartCoroutine(GetRequest());
        }
    }
}

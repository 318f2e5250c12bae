/*
 * Fetches an ad-distribution config over HTTP and hands it to the ad system. Start registers the
 * instance and runs GetRequest. GetRequest wraps the response body as the single element of an
 * "Items" array, saves that string to PlayerPrefs under "AdDistSave", parses it into AdItem
 * records and passes them to AdsManager.instance.SetAdValue. GetAdConfigTest does the same against
 * a second endpoint and also pops a success or fail tip. Request errors are only logged and
 * nothing is retried.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalbeTor
{
   


    public class ZenAdRequest : MonoBehaviour
    {
        static ZenAdRequest _instance;
        /// <summary>
        /// Stays null until Start has run on this component.
        /// </summary>
        public static ZenAdRequest instance { get { return _instance; } } 

        IEnumerator GetRequest()
        {
            // The three trailing 1s are joined with dashes, so the path ends in
            // ".../crazyplus/baban/1-1-1".
            string url = string.Format("https://adconfig.example/client/versionitem/v2/{0}/{1}/{2}-{3}-{4}",
                "crazyplus", "baban", 1, 1, 1);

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
                Debug.Log("zen request success");
                string result = DownloadHandlerJson.GetContent(request);
                // The body is one object, so brackets make it a one-element array in the
                // {"Items":[...]} shape that JsonArrayHelper is given.
                result = "{\"Items\":[" + result + "]}";
                Debug.Log(result); 
                // The wrapped form is what gets saved, so anything reading "AdDistSave" sees the
                // same shape.
                PlayerPrefs.SetString("AdDistSave", result);
                var items = JsonArrayHelper.FromJson<AdItem>(result);
                AdsManager.instance.SetAdValue(items);
            }
        }

        /// <summary>
        /// Set only by GetAdConfigTest and never cleared, so once it is true every later test
        /// request shows a tip.
        /// </summary>
        bool adTestGet;

        IEnumerator GetTestRequest()
        {
            string url = string.Format("https://adconfig.example/client/versionitemTest/{0}/{1}",
                "crazyplus", "baban");

            DownloadHandlerJson downloader = new DownloadHandlerJson();

            var request = new UnityEngine.Networking.UnityWebRequest(url, "GET");
            request.downloadHandler = downloader;

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("zen request error " + request.error);
                if(adTestGet)
                {
                    BuyUICallback.instance.PopTip("fail");
                }
            }
            else
            {
                Debug.Log("zen request success");
                string result = DownloadHandlerJson.GetContent(request);
                result = "{\"Items\":[" + result + "]}";
                Debug.Log(result);
                PlayerPrefs.SetString("AdDistSave", result);
                var items = JsonArrayHelper.FromJson<AdItem>(result);
                AdsManager.instance.SetAdValue(items);
                if (adTestGet)
                {
                    BuyUICallback.instance.PopTip("success");
                }
            }
        }

        private void Start()
        {
            _instance = this;
            StartCoroutine(GetRequest());
        }

        public void GetAdConfigTest()
        {
            adTestGet = true;
            StartCoroutine(GetTestRequest());
        }
    }

}

// Stand-in for the analytics SDK (TalkingData-style; the SDK is not here): logs what it is given.
using UnityEngine;

namespace CalbeTor
{
    public static class AnalyticsSdk
    {
        public static void SetLogEnabled(bool enabled)
        {
            Debug.Log("[analytics] log enabled " + enabled);
        }

        public static void InitWithAppIDAndChannel(string appId, string channel)
        {
            Debug.Log("[analytics] init " + appId + " " + channel);
        }

        public static void CustomEvent(string eventName)
        {
            Debug.Log("[analytics] event " + eventName);
        }

        public static void CustomEvent(string eventName, string value)
        {
            Debug.Log("[analytics] event " + eventName + " " + value);
        }

        public static void CloseSdk()
        {
            Debug.Log("[analytics] closed");
        }
    }
}

/*
 * Starts the analytics SDK with logging on during the first Awake in the process, guarded by the
 * static started flag. The SDK is closed whenever any instance is destroyed.
 */
using UnityEngine;

namespace CalbeTor
{
    public class Statistics : MonoBehaviour
    {
        public static Statistics instance { get; private set; }

        void Awake()
        {
            // The newest instance always takes the static reference, even though only the first
            // one initializes.
            instance = this;
            if (!started)
            {
                initStatTracker();
                Debug.Log("talking data start...!!!!!!!!!!");
            
                AnalyticsSdk.SetLogEnabled(true);
                AnalyticsSdk.InitWithAppIDAndChannel("YOUR_TALKINGDATA_APP_ID", "baban");
                started = true;
            }
        }
        
        void OnDestroy()
        {
            AnalyticsSdk.CloseSdk();
            Debug.Log("onDestroy");
        }

        static bool started = false;

        private void initStatTracker ()
        {
        }
        
    }
}

/*
 * Decides when an interstitial ad may appear, based on play time kept in a Timing object and
 * persisted under the "countTime" PlayerPrefs key. InterShowTiming checks that time against
 * Configuration.InterShowPeriod and shows an "AdBreak" overlay. A Timer started with 1 then calls
 * InterShow, which shows the ad, resets the stored time and schedules the overlay's removal. One
 * instance survives scene loads, and later copies destroy themselves in Awake. Optional before and
 * after callbacks run when the overlay is shown and hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalbeTor
{
    public class InterTiming : MonoBehaviour
    {
        /// <summary>
        /// Starts at 1/60 and is replaced in Start by that frame's Time.deltaTime.
        /// </summary>
        public float deltaTimeNormal = 1f / 60;
        public static InterTiming Instance;
        const string COUNT_TIME = "countTime";
        protected Timing timing;
        /// <summary>
        /// ShowLog refreshes the debug text once every this many frames.
        /// </summary>
        const int HALF_TARGET_FRAME = 30;
        int frame_count = 0;
        string timingName;
        AdBreakCallback beforeCall;
        AdBreakCallback afterCall;

        public InterTiming()
        {
        }

        void Awake()
        {
            Debug.Log("--inter timing awake");
            // Keeps the first instance; a duplicate from a reloaded scene destroys its whole
            // GameObject and returns before taking over Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            Instance = this;

            GameObject.DontDestroyOnLoad(this.gameObject);
        }

        private void Start()
        {
            Debug.Log("--inter timing start");
            // AddTimeStore may already have created the timer from the stored value, in which case
            // that timer is kept.
            if (timing == null)
            {
                timing = new Timing();
                timing.CurrTime = 0;
                timing.BeginTiming();

                timing.SaveTiming += SaveTime;

            }
            deltaTimeNormal = Time.deltaTime;
        }


        public void SetAdBreakBefore(AdBreakCallback callback){
            beforeCall = callback;
        }

        public void SetAdBreakAfter(AdBreakCallback callback){
            afterCall = callback;
        }

        /// <summary>
        /// Merges the persisted time into the timer. With no timer yet it starts from the stored
        /// value; otherwise the stored value is added, so 10 current plus 40 stored gives 50. A
        /// missing key is created with 0.
        /// </summary>
        public void AddTimeStore()
        {
            float lastTime = 0;
            if (PlayerPrefs.HasKey(COUNT_TIME))
            {
                lastTime = PlayerPrefs.GetFloat(COUNT_TIME);
            }
            else
            {
                lastTime = 0;
                PlayerPrefs.SetFloat(COUNT_TIME, 0);
            }

            if (timing == null)
            {
                timing = new Timing();
                timing.CurrTime = lastTime;
                timing.BeginTiming();
                timing.SaveTiming += SaveTime;
            }
            else
            {
                timing.CurrTime += lastTime;
            }
        }

        void ShowLog()
        {
            if (Common.instance.logOpen)
            {
                frame_count++;
                // The counter runs 1 to 30 and then resets, so the text changes every 30th frame
                // while logging is on; for example "12-60 i:1 v:0 0" means 12 elapsed, period 60,
                // interstitial ready, video not ready, ad test off.
                if (frame_count == HALF_TARGET_FRAME)
                {
                    var obj = GameObject.Find("LogShowText");
                    if (obj != null && obj.GetComponent<Text>() != null)
                    {
                        var interString = AdsManager.instance.IsInterReady() ? "1" : "0";
                        var videoString = VideoAD.instance.VideoReady() ? "1" : "0";
                        var adtestOpenString = Common.instance.adTestOpen ? "1" : "0";
                        obj.GetComponent<Text>().text = ((int)Instance.GetCurrTime()).ToString() + "-" + Configuration.InterShowPeriod + " i:" + interString + " v:" + videoString+ " " + adtestOpenString;
                    }
                    frame_count = 0;
                }
            }

        }


        // Update is called once per frame
        void Update()
        {
            // timing is created in Start, which Unity runs before the first Update.
            timing.TickTiming(Time.deltaTime);
            ShowLog();
        }

        void AdBreakHidden()
        {
            // FindObject also finds inactive children, so afterCall runs whenever the overlay
            // exists, whether or not it is still shown.
            var obj = FindObject("EvmetecUI", "AdBreak");
            if (obj != null)
            {
                if (afterCall != null) {
                    afterCall();
                }
                obj.SetActive(false);
            }
        }

        void InterShow()
        {
            // Hides the overlay through a second Timer started with 1; OnInterClosed hides it as
            // well.
            Timer adBreakHiddentimer = Timer.createTimer("HiddenTimer");
            adBreakHiddentimer.startTiming(1, AdBreakHidden);

            AdsManager.instance.ShowADInter();
            TrackEvent.Track("InterAdsPos", "Position", timingName);

            // Showing an ad restarts the interval: both the stored time and the current time go
            // back to 0.
            ResetSaveTime();

            //Resume
            if (timing.IfTimingPause())
            {
                timing.ContinueTiming();
            }
        }

        public GameObject FindObject(string parentName, string name)

        {

            // GameObject.Find only sees active objects, so the parent must be active; the child
            // search includes inactive objects and the parent itself, and returns the first name
            // match.
            GameObject obj = GameObject.Find(parentName);

            if (obj != null)
            {

                Transform[] sonTransforms = obj.GetComponentsInChildren<Transform>(true);

                foreach (Transform son in sonTransforms)

                {

                    if (son.name == name)

                    {

                        return son.gameObject;

                    }
                }
                return null;

            }
            else
            {

                return null;

            }
        }

        /// <summary>
        /// Returns true when an ad has been shown or scheduled, and false when the timer is missing
        /// or any condition fails; the name is kept so InterShow can tag its tracking event.
        /// </summary>
        public bool InterShowTiming(string interTimingName)
        {
            if (timing == null)
            {
                return false;
            }

            timingName = interTimingName;
            // All three must hold; with a period of 60, an elapsed 59.9 returns false even if an
            // ad is ready.
            if (timing.CurrTime >= Configuration.InterShowPeriod && AdsManager.instance.IsInterReady() && !AdsManager.instance.ad_removed)
            {
                
                var obj = FindObject("EvmetecUI", "AdBreak");
                if (obj != null)
                {
                    if (beforeCall != null){
                        beforeCall();
                    }
                    obj.SetActive(true);

                    // Works only because AdBreak was made active just above, since GameObject.Find
                    // skips inactive parents.
                    var txtObj = FindObject("AdBreak", "AdBreakText");
                    if (txtObj != null)
                    {
                        txtObj.SetActive(true);
                    }else{
                        Debug.Log("--ad break text null");
                    }

                    Timer showAdTimer = Timer.createTimer("InterShowTimer");
                    showAdTimer.startTiming(1, InterShow);
                }
                else{
                    // Without the overlay the ad is shown at once instead of after the timer.
                    Debug.Log("--ad break null");
                    InterShow();
                }

                return true;
            }
            return false;
        }

        void SaveTime()
        {
            // Writes only when the time has grown more than 20 past the stored value; with 30
            // stored, 50.1 is saved but 50 is not.
            if (timing.CurrTime > PlayerPrefs.GetFloat(COUNT_TIME) + 20)
            {
                PlayerPrefs.SetFloat(COUNT_TIME, timing.CurrTime);
            }
        }
        public void ResetSaveTime()
        {
            PlayerPrefs.SetFloat(COUNT_TIME, 0);
            timing.CurrTime = PlayerPrefs.GetFloat(COUNT_TIME);
            timing.RestartTiming();
        }

        public float GetCurrTime(){
            return timing.CurrTime;
        }

        public void OnInterClosed(){
            AdBreakHidden();
        }

        public void InterShowFail(){
            Debug.Log("--InterShowFail");
        }
    }
}

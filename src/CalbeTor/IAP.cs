/*
 * Drives the remove-ads buttons. A purchase or restore goes through the IAPInternal singleton,
 * which calls back into whichever IAP component registered its success and failure handlers last.
 * On success the removal is saved and the banner dropped, and other IAP components pick up the
 * change through the static Check flag polled in Update. At startup the buttons are hidden and the
 * Android panel shown, then Start hides everything when ads were already removed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalbeTor
{
    public class IAP : MonoBehaviour {

        public Button removeADButton;
        public Button restoreButton;

        public GameObject removeADAndroid;

        private BuyComplete buyCompleteCallBack;
        private BuyFailed buyFailedCallBack;
        /// <summary>
        /// Assigned from iapCount in Awake order, so the first IAP gets 0 and the next gets 1; it
        /// is only used in log lines to tell instances apart.
        /// </summary>
        public int nameIndex { get; private set; }
        private static int iapCount = 0;
        /// <summary>
        /// Set by a successful purchase or restore; the first IAP whose Update sees it hides its
        /// buttons and clears it.
        /// </summary>
        private static bool Check = false;

        public IAP()
        {
        }
        /// <summary>
        /// Looks up the scene object named "IAP" on every read and returns null when there is none.
        /// </summary>
        public static IAP instance
        {
            get
            {
                var obj = GameObject.Find("IAP");
                if (obj != null)
                {
                    var iapObject = obj.GetComponent<IAP>();
                    Debug.LogFormat("--current iap object {0}", iapObject.nameIndex);
                    return iapObject;
                }
                return null;
            }
        }

        void Awake()
        {
            IAPInternal iapInternal = IAPInternal.instance;
            nameIndex = iapCount++;
            // IAPInternal keeps one handler of each kind, so registering here replaces any earlier
            // IAP's handlers.
            iapInternal.SetRemoveSuccess(remove_ads_success_cb);
            iapInternal.SetBuyFailed(buy_fail_cb);
            Debug.LogFormat("--init iap object {0}", nameIndex);

            if (removeADButton != null){
                removeADButton.gameObject.SetActive(false);
            }
            if (restoreButton != null){
                restoreButton.gameObject.SetActive(false);
            }

            if (removeADAndroid != null){

                removeADAndroid.SetActive(true);

                var images = removeADAndroid.GetComponentsInChildren<Image>();
                // Index 1 is the second Image found, counting the panel itself if it has one; its
                // child Text gets the English label when isChineseLanguge() returns 0.
                if (images.Length > 1){
                    if (Common.instance.isChineseLanguge() == 0){
                        
                        Debug.Log("--img"+images[1].gameObject.name);
                        images[1].gameObject.GetComponentInChildren<Text>().text = "Remove AD";
                    }
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            // Runs after Awake, so a saved removal overrides the Awake setup that showed the
            // Android panel.
            if(AdsManager.instance.ad_removed)
            {
                if (buyCompleteCallBack != null) {
                    buyCompleteCallBack();
                }

                if (removeADButton != null){
                    removeADButton.gameObject.SetActive(false);
                }
                if (restoreButton != null){
                    restoreButton.gameObject.SetActive(false);
                }
                if (removeADAndroid != null){
                    removeADAndroid.SetActive(false);
                }

            }
        }

        void Update() {
            if (Check==true) {
                Check = false;
                if (removeADButton != null){
                    removeADButton.gameObject.SetActive(false);
                }
                if (restoreButton != null){
                    restoreButton.gameObject.SetActive(false);
                }
                if (removeADAndroid != null){
                    removeADAndroid.SetActive(false);
                }
            }
        }

        public void RemoveAds()
        {
            Configuration.instance.PlayButtonClicked();
            BuyUICallback.instance.LoadingActive();
            GameProgress.GetInstance().StartLoadingTimeout();

            // Registered again before buying because another IAP may have replaced the singleton's
            // handlers since this one's Awake.
            IAPInternal.instance.SetRemoveSuccess(remove_ads_success_cb);
            IAPInternal.instance.SetBuyFailed(buy_fail_cb);

            // IAPInternal answers synchronously, so remove_ads_success_cb or buy_fail_cb has
            // already run by the time this call returns.
            IAPInternal.instance.BuyProductID("com.zenbetix.crazyplus.removead");
        }

        public void Restore_IAP()
        {
            Configuration.instance.PlayButtonClicked();
            IAPInternal.instance.SetRemoveSuccess(remove_ads_success_cb);
            IAPInternal.instance.SetBuyFailed(buy_fail_cb);
            IAPInternal.instance.Restore_IAP();

        }


        private void remove_ads_success_cb()
        {
            Check = true;
            BuyUICallback.instance.LoadingInactive();

            AdsManager.instance.RemoveADBanner();
            AdsManager.instance.SaveAdRemove();
            if (buyCompleteCallBack != null) {
                buyCompleteCallBack();
            }

            if (removeADButton != null){
                Debug.Log("IAP remove button ");
                removeADButton.gameObject.SetActive(false);
            }else{
                Debug.Log("remove button is null");                
            }
            
            if (restoreButton != null){
                restoreButton.gameObject.SetActive(false);
            }
            if (removeADAndroid != null){
                removeADAndroid.SetActive(false);
            }
        }

        /// <summary>
        /// Only hides the loading indicator; the buttons stay as they were, so the user can try
        /// again.
        /// </summary>
        private void buy_fail_cb(){
            Debug.Log("IAP fail ");
            BuyUICallback.instance.LoadingInactive();
        }
    }
}

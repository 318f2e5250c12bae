using UnityEngine;
using UnityEngine.UI;

namespace CalbeTor
{
    /// <summary>
    /// The purchase UI: a loading overlay over the screen while a purchase runs, and a short tip
    /// ("fail", "success", ...) that rises and fades out.
    /// Scene fields:
    /// - loadingOverlay: the overlay object, hidden at rest.
    /// - popTip: the tip object with PoptipMove, hidden at rest (PoptipMove hides it again when
    ///   its rise ends).
    /// - popTipText: the tip's Text, with PoptipAlfa (on popTip or a child of it).
    /// </summary>
    public class BuyUICallback : MonoBehaviour
    {
        public GameObject loadingOverlay;
        public GameObject popTip;
        public Text popTipText;

        public static BuyUICallback instance { get; private set; }

        void Awake()
        {
            instance = this;
        }

        public void LoadingActive()
        {
            loadingOverlay.SetActive(true);
        }

        public void LoadingInactive()
        {
            loadingOverlay.SetActive(false);
        }

        /// <summary>
        /// A tip already on screen only changes its text (SetActive on an active object runs no
        /// OnEnable, so its rise and fade go on).
        /// </summary>
        public void PopTip(string tip)
        {
            popTipText.text = tip;
            popTip.SetActive(true);
        }
    }
}

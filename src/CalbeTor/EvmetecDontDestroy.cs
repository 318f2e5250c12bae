/*
 * Keeps a single copy of this behaviour alive across scene loads: the first one to run Awake
 * registers itself and survives loads, and any later copy destroys its own object. The two public
 * methods forward ad preloading to the AdsManager and VideoAD singletons.
 */
using UnityEngine;

namespace CalbeTor
{
    /// <summary>
    /// 不销毁类
    /// </summary>
    public class EvmetecDontDestroy : MonoBehaviour
    {
        static EvmetecDontDestroy instance = null;

        public static EvmetecDontDestroy Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            // Comparing with this lets the registered object run Awake again without destroying
            // itself.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void PreLoadInter()
        {
            AdsManager.instance.PreLoadInter();
        }

        public void PreLoadVideo()
        {
            VideoAD.instance.PreLoadVideo();
        }
    }
}

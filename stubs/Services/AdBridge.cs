// Stand-in for the native ad bridge (the platform plugin is not here).
using UnityEngine;

namespace CalbeTor
{
    public class AdBridge
    {
        public static AdBridge instance { get; } = new AdBridge();

        /// <summary>
        /// Lets the ad network show ads again after the game's first screens.
        /// </summary>
        public void UnlockAding()
        {
            Debug.Log("[ads] ads unlocked");
        }

        /// <summary>
        /// Screen width against the 1080-wide design (1 on the stand-in's 1080 x 1920 screen).
        /// </summary>
        public float GetScreenScale()
        {
            return Screen.width / 1080f;
        }
    }
}

// Stand-in for the ad network's rewarded video (the SDK is not here).
// A video is ready at once; showing it logs a line and runs the reward callback, as for a viewer
// who watched to the end, or with ServiceSettings.SkipVideo the fail callback, as for one who
// closed it before. With ServiceSettings.NoFill nothing is ready and showing runs the fail
// callback. The callbacks are dropped after each show.
using System;
using UnityEngine;

namespace CalbeTor
{
    public class VideoAD
    {
        public static VideoAD instance { get; } = new VideoAD();

        Action rewardCallback;
        Action failCallback;

        public bool VideoReady()
        {
            return !ServiceSettings.NoFill;
        }

        public void PreLoadVideo()
        {
            Debug.Log(VideoReady() ? "[ads] video loaded" : "[ads] video: no fill");
        }

        public void SetRewardCallback(Action callback)
        {
            rewardCallback = callback;
        }

        public void SetFailCallback(Action callback)
        {
            failCallback = callback;
        }

        public void ShowADVideo(string placement)
        {
            Action callback;
            if (VideoReady() && ServiceSettings.SkipVideo)
            {
                Debug.Log("[ads] video shown " + placement + ", closed before its end");
                callback = failCallback;
            }
            else if (VideoReady())
            {
                Debug.Log("[ads] video shown " + placement + ", watched to the end");
                callback = rewardCallback;
            }
            else
            {
                Debug.Log("[ads] video not shown " + placement + ": no fill");
                callback = failCallback;
            }
            rewardCallback = null;
            failCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}

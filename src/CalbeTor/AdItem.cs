using System;

namespace CalbeTor
{
    /// <summary>
    /// One entry of the ad distribution (ZenAdRequest, saved under "AdDistSave"): which ad
    /// network and its share.
    /// </summary>
    [Serializable]
    public class AdItem
    {
        public string adName;
        public int weight;
    }
}

using System;

namespace CalbeTor
{
    /// <summary>
    /// One remote setting of ZenConfigRequest.
    /// </summary>
    [Serializable]
    public class ConfigItem
    {
        public string conKey;
        public string conValue;
    }
}

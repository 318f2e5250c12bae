// Stand-in for the platform share sheet (the plugin is not here): logs what it is given.
using UnityEngine;

namespace CalbeTor
{
    public class GPShare
    {
        static GPShare _instance;
        public static GPShare instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GPShare();
                }
                return _instance;
            }
        }

        public void Share(string title, string text)
        {
            Debug.Log("[share] " + title + ": " + text);
        }
    }
}

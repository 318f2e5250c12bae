// Stand-in for the platform share sheet (the plugin is not here): logs what it is given.
using UnityEngine;

namespace CalbeTor
{
    public class GPShare
    {
        public static GPShare instance { get; } = new GPShare();

        public void Share(string title, string text)
        {
            Debug.Log("[share] " + title + ": " + text);
        }
    }
}

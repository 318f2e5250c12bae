using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace CalbeTor
{
    /// <summary>
    /// Shows the build time of the game in buildText while the log switch is on (ResetAD).
    /// buildText is a scene field, hidden at rest.
    /// </summary>
    public class BuildDate : MonoBehaviour
    {
        public Text buildText;

        public static BuildDate instance { get; private set; }

        void Awake()
        {
            instance = this;
        }

        public void OnShow()
        {
            buildText.text = "Build " + File.GetLastWriteTime(typeof(BuildDate).Assembly.Location).ToString("yyyy-MM-dd HH:mm");
            buildText.gameObject.SetActive(true);
        }

        public void NotShow()
        {
            buildText.gameObject.SetActive(false);
        }
    }
}

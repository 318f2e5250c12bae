/*
 * Awake stores this behaviour as the static instance, and a later Awake replaces an earlier one.
 * RateStar calls Configuration.instance.PlayButtonClicked and then opens a fixed store page URL.
 */
using UnityEngine;

namespace CalbeTor
{
    /// <summary>
    /// 评价游戏
    /// </summary>
    public class Rate : MonoBehaviour
    {
        //计数
        private const string REVIEW_COUNTER = "review_counter";

        public static Rate instance { get; private set; }
        
        void Awake()
        {
            instance = this;
        }

        public void RateStar()
        {
            Configuration.instance.PlayButtonClicked();
            Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.numbergame");
        }

    }
}

/*
 * Signs the local user in through Unity's Social API once per run, and forwards score reports and
 * the leaderboard and achievement screens to it.
 */
using UnityEngine;

namespace CalbeTor
{
    public class Leaderboard : MonoBehaviour
    {
        public static Leaderboard instance { get; private set; }

        /// <summary>
        /// Static, so later scene loads skip sign-in once it has succeeded; a failure leaves it
        /// false and the next Awake tries again.
        /// </summary>
        static bool autherticated = false;

        void Awake()
        {
            // The most recently awakened Leaderboard becomes the shared instance.
            instance = this;
            if (!autherticated)
            {

                AuthenticateToGameCenter(SocialAuthenticateCheckLeaderboard);

            }
        }

        public void AndroidShowToast(string toast)
        {
        }

        public void AuthenticateToGameCenter(AuthenticateCallBack callBack)
        {
            Debug.Log("--AuthenticateToGameCenter");
            Social.localUser.Authenticate(success => callBack(success));
        }

        void SocialAuthenticateCheckLeaderboard(bool success)
        {
            autherticated = success;
        }

        public void ReportScore(long score, string leaderboardID)
        {
			Debug.Log("--report score");
            // The report's success result is ignored.
            Social.ReportScore(score, leaderboardID, success => { });
        }

        public void ShowLeaderboard()
        {
            Configuration.instance.PlayButtonClicked();
			Debug.Log("--show leaderboard");
            Social.ShowLeaderboardUI();
        }

        public void ShowAchievement()
        {
            AndroidShowToast("show achievement!");
            Social.ShowAchievementsUI();
        }
    }
}

namespace CalbeTor
{
    /// <summary>
    /// Game-wide settings. The statics hold the defaults that ZenConfigRequest may overwrite from
    /// the remote config list.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// One leaderboard per mode, in mode order: PlusOne, MatchTwo, AddThree, MergeSeven,
        /// MakeTen, TwoN (GameProgress.Mode value − 1).
        /// </summary>
        public static string[] LEADERBOARD_ID = new string[]
        {
            "leaderboard_mode_1",
            "leaderboard_mode_2",
            "leaderboard_mode_3",
            "leaderboard_mode_7",
            "leaderboard_mode_10",
            "leaderboard_mode_2n",
        };

        /// <summary>
        /// Seconds of play time before InterTiming may show an interstitial ("InterPeriod").
        /// </summary>
        public static float InterShowPeriod = 60f;

        /// <summary>
        /// Crazy-time target score rate per mode, same order as LEADERBOARD_ID
        /// ("CrazyTimeScore_Mode_N").
        /// </summary>
        public static float[] CrazyTimeScoreRate = new float[] { 1f, 1f, 1f, 1f, 1f, 1f };

        /// <summary>
        /// "CrazyAdWaitTimes"; the remote value is taken only when above 1.
        /// </summary>
        public static float CrazyAdWaitTimes = 3f;

        /// <summary>
        /// "CrazyFirstCheck".
        /// </summary>
        public static int CrazyFirstCheck = 0;

        static Configuration _instance;
        public static Configuration instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Configuration();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The click sound of the social and store buttons, played by the persistent
        /// BtnMusicManager (silent when the Sound setting is off).
        /// </summary>
        public void PlayButtonClicked()
        {
            BtnMusicManager.Instance.PlayClickSound();
        }
    }
}

/*
 * Drives the UI of the plus-one mode. On load it picks language-specific tutorial art. On first
 * entry it shows the tutorial, and it either resumes a saved round or seeds a new one from
 * PlayerPrefs. Each frame, Update reads the PlayerPrefs flags Model1Health, RealEnd, StayRevive,
 * WatchCount and End as a state machine: when health reaches zero it either offers one revival
 * through a rewarded video with a per-second countdown, or saves the result and ends the game. The
 * revival button, the decline button, the countdown and the two video callbacks coordinate through
 * the StayRevive pref, the _cancelInvoke flag and the repeating CountWatchTime invoke, and they
 * end either in the same save-and-end sequence or in restored health.
 */
using CalbeTor;
using UnityEngine;
using UnityEngine.UI;

namespace OneUI
{
    public class OneUIManager : CommonUIManager
    {
        /// <summary>
        /// Set in Awake to the most recently awoken instance.
        /// </summary>
        public static OneUIManager Instance;
        public GameObject RevivalPanel;
        public GameObject Revival_CH;
        public GameObject Revival_EN;
        /// <summary>
        /// Holds the revival countdown as its displayed number. CountWatchTime parses and rewrites
        /// it each second, so it must contain an integer.
        /// </summary>
        public Text RevivalTimeTxt;

        [HideInInspector]
        public Image[] HealthArr = new Image[5];
        private Sprite m_oneSprite;
        private Sprite m_twoSprite;
        private Sprite m_onSprite;
        private Sprite m_offSprite;
        /// <summary>
        /// Once true, it stops Update from restarting the revival countdown while StayRevive is 1.
        /// This class only ever sets it to true.
        /// </summary>
        private bool _cancelInvoke;
        private string m_oneChPath = "Sprites/Chinese/jc1_1Ch";
        private string m_twoChPath = "Sprites/Chinese/jc1_2Ch";
        private string m_oneEnPath = "Sprites/English/jc1_1En";
        private string m_twoEnPath = "Sprites/English/jc1_2En";

        void Awake()
        {
            Instance = this;
            Application.targetFrameRate = 60;

            m_onSprite = Resources.Load<Sprite>("Sprites/icon/soundon");
            m_offSprite = Resources.Load<Sprite>("Sprites/icon/soundoff");

            InitializeUi(m_onSprite, m_offSprite);

            // The language choice also decides which of the two revival panel variants is
            // activated; the other keeps its scene state.
            if (GameProgress.GetInstance().Language == 1)//Chinese
            {
                m_oneSprite = Resources.Load<Sprite>(m_oneChPath);
                m_twoSprite = Resources.Load<Sprite>(m_twoChPath);
                Revival_CH.SetActive(true);
            }
            else//English And other
            {
                m_oneSprite = Resources.Load<Sprite>(m_oneEnPath);
                m_twoSprite = Resources.Load<Sprite>(m_twoEnPath);
                Revival_EN.SetActive(true);
            }
            // Assigned after InitializeUi; the tutorial panel that shows these images opens in
            // Init on first entry.
            TeachOnePic.sprite = m_oneSprite;
            TeachTwoPic.sprite = m_twoSprite;
        }

        void Init()
        {
            // The FirstEnterModel1 key only records that the tutorial was seen. When the key is
            // missing, the tutorial opens and the board and control objects stay inactive. Writing
            // the key here makes the next load go straight to the board.
            if (PlayerPrefs.HasKey("FirstEnterModel1"))
            {
                InitManager.SetActive(true);
                CtrlManager.SetActive(true);
            }
            else
            {
                TeachPanel.SetActive(true);
                InitManager.SetActive(false);
                CtrlManager.SetActive(false);
                PlayerPrefs.SetInt("FirstEnterModel1", 1);
            }
            // Lifetime tool totals and the best score are read on every load; GetInt returns 0 for
            // keys never written.
            TotalFreashTxt.text = PlayerPrefs.GetInt("TotalFreash").ToString();
            TotalScciorTxt.text = PlayerPrefs.GetInt("TotalPut").ToString();
            BestScoreTxt.text = PlayerPrefs.GetInt("Model1BestScore").ToString();
            GameProgress.Mode mode = GameProgress.Mode.PlusOne;
            // SaveModel1Panel equal to 1 means a round was saved, so the score and remaining tool
            // counts are restored and GameProgress loads the round. Any other value starts fresh
            // with score 0 and two uses of each tool.
            if (PlayerPrefs.GetInt("SaveModel1Panel") == 1)
            {
                ScoreTxt.text = PlayerPrefs.GetInt("Model1Score").ToString();
                RefreshToolButtons(PlayerPrefs.GetInt("Model1PutoffCount"), PlayerPrefs.GetInt("Model1FreashCount"));
                GameProgress.GetInstance().LoadRound(mode);
            }
            else//Start new game
            {
                PlayerPrefs.SetInt("Model1Score", 0);
                ScoreTxt.text = PlayerPrefs.GetInt("Model1Score").ToString();
                PlayerPrefs.SetInt("Model1PutoffCount", 2);	//刷新与放弃
                PlayerPrefs.SetInt("Model1FreashCount", 2);	//刷新与放弃
                GameProgress.GetInstance().ResetRound(mode);	//添加初始游戏模式
            }

            // Called once here so the progress colors are set even when crazy time is not running,
            // since Update refreshes them only while it is.
            UpdateProgressColors();
        }

        private void Start()
        {
            // Ad unlocking and interstitial timing run before Init, and only when GameProgress
            // reports the first entry into the mode.
            if (GameProgress.GetInstance().IsFirstEnterMode())
            {
                AdBridge.instance.UnlockAding();
                InterTiming.Instance.InterShowTiming(GameProgress.EntrySource);
            }

            Init();
            UpdateFreePanelTimer();
            ResetShakeTip();
        }

        private void Update()
        {
            // Nothing in this chain runs until Model1Health exists and is 0. RealEnd 0 means the
            // revival is still unused. RevivalVideoShow sets RealEnd to 1, so a second death takes
            // the outer else branch and ends the game directly.
            if (PlayerPrefs.HasKey("Model1Health"))
            {
                if (PlayerPrefs.GetInt("Model1Health") == 0)
                {
                    if (PlayerPrefs.GetInt("RealEnd") == 0)
                    {
                        if (PlayerPrefs.GetInt("StayRevive") == 0)
                        {
                            // WatchCount 1 together with End 1 triggers the offer once. WatchCount
                            // is cleared and StayRevive set to 1 in the same frame, so later
                            // frames go to the StayRevive branch instead.
                            if (PlayerPrefs.GetInt("WatchCount") == 1)
                            {
                                if (PlayerPrefs.GetInt("End") == 1)
                                {
                                    PlayerPrefs.SetInt("WatchCount", 0);
                                    PlayerPrefs.SetInt("StayRevive", 1);

                                    // With a video ready, the revival panel opens and
                                    // CountWatchTime starts after one second, repeating every
                                    // second. Without one, the round ends at once, and null is
                                    // passed where the other end paths pass the leaderboard id.
                                    if (VideoAD.instance.VideoReady())
                                    {
                                        PrepareReliveAd();

                                        RevivalPanel.SetActive(true);
                                        crazyParticle.SetActive(false);
                                        SetGameControlsActive(false);

                                        InvokeRepeating("CountWatchTime", 1f, 1f);
                                    }
                                    else
                                    {
                                        _cancelInvoke = true;
                                        PlayerPrefs.SetInt("StayRevive", 0);
                                        SetGameControlsActive(true);
                                        // Controls come back, but the control object's
                                        // BoxCollider2D is left disabled; only RevivalVideoShow
                                        // turns it on again.
                                        CtrlManager.GetComponent<BoxCollider2D>().enabled = false;

                                        SaveGameResult("SaveModel1Panel", "Model1MaxNum", "Model1Score", "Model1BestScore", OneInitManager.Instance.ChessArray, null);
                                        EndGame(OneInitManager.Instance.ChessArray);
                                    }
                                }
                            }

                        }
                        else if (PlayerPrefs.GetInt("StayRevive") == 1)//Have Click Revival Btn And Stay Revival Panel
                        {
                            // StayRevive can still be 1 after the panel was closed or the scene
                            // reloaded. In that case the panel is shown again here and the
                            // countdown resumes from the value RevivalTimeTxt currently shows.
                            if (!RevivalPanel.activeInHierarchy)
                            {
                                PrepareReliveAd();
                                Debug.Log("--revival panel show stay revival");
                                RevivalPanel.SetActive(true);
                                SetGameControlsActive(false);
                            }

                            if (IsInvoking("CountWatchTime"))
                            {
                                // This return also skips the shared per-frame calls at the end of
                                // Update for as long as the countdown is running.
                                return;
                            }
                            else
                            {
                                // With _cancelInvoke set, the countdown stays stopped; otherwise
                                // it restarts with the same one-second delay and period.
                                if (_cancelInvoke)
                                {
                                    CancelInvoke("CountWatchTime");
                                }
                                else
                                {
                                    InvokeRepeating("CountWatchTime", 1f, 1f);
                                }
                            }
                        }
                    }
                    else
                    {
                        // After a used revival, the next End of 1 is consumed once. End and
                        // RealEnd go back to 0 so this block does not repeat, and the result is
                        // saved with the first leaderboard id.
                        if (PlayerPrefs.GetInt("End") == 1)
                        {
                            PlayerPrefs.SetInt("End", 0);
                            PlayerPrefs.SetInt("RealEnd", 0);
                            SaveGameResult("SaveModel1Panel", "Model1MaxNum", "Model1Score", "Model1BestScore", OneInitManager.Instance.ChessArray, Configuration.LEADERBOARD_ID[0]);
                            EndGame(OneInitManager.Instance.ChessArray);
                        }
                    }
                }
            }
            UpdateFreePanelTimer();
            HidePopAfterAnimation(Good);
            ShowToolShakeTip();
            UpdateCrazyTimer();

            TrackPlayTime();
            // The progress colors and scroll decor update only while crazy time is running.
            if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
            {
                UpdateProgressColors();
                if (!ScciorCamera.GetComponent<Camera>().enabled)
                {
                    SpawnScrollDecor();
                }
            }
        }

        /// <summary>
        /// Sound
        /// </summary>
        public void PrssSoundBtn()
        {
            // Uses the sound icons loaded in Awake.
            ToggleSound(m_onSprite, m_offSprite);
        }

        /// <summary>
        /// Restart current level
        /// </summary>
        public void PressRestart()
        {
            LantaraSetup.instance.HiddenFeedAd();
            LantaraSetup.instance.ShowBanner();

            // Music restarts with a fade only once CrazyTimeElapsed is positive. The keys passed
            // to Restart are this mode's save flag, Model1PlayCount and Count.
            if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
            {
                MusicManager.Instance.PlayWithFadeIn(0, true, 0.5f, 0.5f);
            }
            Restart("SaveModel1Panel", "Model1PlayCount", "Count");
        }

        /// <summary>
        ///点击复活广告按钮处理 
        /// </summary>
        public void WatchVideoForRevival()
        {
            BtnMusicManager.Instance.PlayClickSound();
            if (VideoAD.instance.VideoReady())
            {
                // The countdown is stopped before the ad shows so it cannot end the game
                // mid-video. _cancelInvoke keeps Update from restarting it while StayRevive is
                // still 1. The outcome is then left to RevivalVideoShow or RevivalVideoNotShow.
                CancelInvoke("CountWatchTime");
                _cancelInvoke = true;

                VideoAD.instance.SetRewardCallback(RevivalVideoShow);
                VideoAD.instance.SetFailCallback(RevivalVideoNotShow);
                VideoAD.instance.ShowADVideo("RewardedRelive");
            }
            else
            {
                // Without a video, the panel stays open and the countdown keeps running.
                ShowPopUp("No resources", "暂无广告资源");
            }
        }

        /// <summary>
        /// Not Watch Video
        /// </summary>
        public void NotWatchVideoBtn()
        {
            // Declining follows the same order as the countdown reaching zero: block restarts,
            // clear StayRevive, hide the panel, restore particles and controls with the collider
            // off, stop the countdown, then save with the leaderboard id and end.
            _cancelInvoke = true;
            PlayerPrefs.SetInt("StayRevive", 0);

            RevivalPanel.SetActive(false);

            crazyParticle.SetActive(true);
            SetGameControlsActive(true);
            CtrlManager.GetComponent<BoxCollider2D>().enabled = false;

            CancelInvoke("CountWatchTime");

            SaveGameResult("SaveModel1Panel", "Model1MaxNum", "Model1Score", "Model1BestScore", OneInitManager.Instance.ChessArray, Configuration.LEADERBOARD_ID[0]);
            EndGame(OneInitManager.Instance.ChessArray);
        }

        /// <summary>
        ///动作音效播放 放棋子和合并时触发 
        /// </summary>
        public void ClickMusic(bool add)
        {
            // add selects ClipArray[0]; otherwise the mode1click clip is loaded from Resources on
            // every call. Nothing plays unless the Sound pref is 1.
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                if (add)
                {
                    OprationMusicManager.GetComponent<AudioSource>().clip = ClipArray[0];
                    OprationMusicManager.GetComponent<AudioSource>().Play();
                }
                else
                {
                    OprationMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/mode1click");
                    OprationMusicManager.GetComponent<AudioSource>().Play();
                }
            }
        }

        /// <summary>
        /// Combo Piont
        /// </summary>
        /// <param name="combo"></param>
        public void ComboPlusMusic(int combo)
        {
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                // Combos of 9 or more all use ClipArray[8], and lower values index the array
                // directly. For example, combo 4 plays ClipArray[4] and combo 12 plays
                // ClipArray[8].
                if (combo >= 9)
                {
                    OprationMusicManager.GetComponent<AudioSource>().clip = ClipArray[8];
                    OprationMusicManager.GetComponent<AudioSource>().Play();
                }
                else
                {
                    OprationMusicManager.GetComponent<AudioSource>().clip = ClipArray[combo];
                    OprationMusicManager.GetComponent<AudioSource>().Play();
                }
            }
        }

        /// <summary>
        /// Good Combo Show
        /// </summary>
        public void ShowScoreMusic(int combo)
        {
            // Praise tiers are 3 to 4 good, 5 to 6 cool, and 7 and up wonderful; below 3 nothing
            // shows. The Sound pref only mutes the clip, so the pop-up still appears, and the
            // sprites always come from the English folder.
            if (combo >= 3 && combo <= 4)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/good");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/good");
                Good.SetActive(true);
            }
            else if (combo >= 5 && combo <= 6)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/nice");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/cool");
                Good.SetActive(true);
            }
            else if (combo >= 7)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/excellent");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/wonderful");
                Good.SetActive(true);
            }
        }

        /// <summary>
        /// Each tick lowers the displayed number by one, and only the tick after it reads 0 ends
        /// the round. A text of 5 goes 4, 3, 2, 1, 0 and ends on the sixth tick.
        /// </summary>
        void CountWatchTime()
        {
            if (int.Parse(RevivalTimeTxt.text) != 0)
            {
                RevivalTimeTxt.text = (int.Parse(RevivalTimeTxt.text) - 1).ToString();
            }
            else
            {
                _cancelInvoke = true;
                PlayerPrefs.SetInt("StayRevive", 0);

                RevivalPanel.SetActive(false);
                crazyParticle.SetActive(true);
                SetGameControlsActive(true);
                CtrlManager.GetComponent<BoxCollider2D>().enabled = false;

                CancelInvoke("CountWatchTime");

                SaveGameResult("SaveModel1Panel", "Model1MaxNum", "Model1Score", "Model1BestScore", OneInitManager.Instance.ChessArray, Configuration.LEADERBOARD_ID[0]);
                EndGame(OneInitManager.Instance.ChessArray);
            }
        }

        /// <summary>
        /// Reward path: health is refilled to 5 and the icons redrawn. RealEnd is set to 1 so the
        /// next death skips the revival offer. IsReady and the collider are turned back on so play
        /// resumes.
        /// </summary>
        void RevivalVideoShow()
        {
            Debug.Log("--relive call back RevivalVideoShow");
            GameProgress.ReportWatchVideo("Relive_01");

            if (IsInvoking("CountWatchTime"))
            {
                CancelInvoke("CountWatchTime");
            }

            PlayerPrefs.SetInt("Model1Health", 5);
            PlayerPrefs.SetInt("StayRevive", 0);

            TextFontScaler.SetImageColorsByState(HealthArr, PlayerPrefs.GetInt("Model1Health"));
            PlayerPrefs.SetInt("RealEnd", 1);

            RevivalPanel.SetActive(false);
            crazyParticle.SetActive(true);
            SetGameControlsActive(true);
            GameProgress.GetInstance().IsReady = true;
            CtrlManager.GetComponent<BoxCollider2D>().enabled = true;
        }

        /// <summary>
        /// The failure path mirrors the decline button: it ends the round and passes the
        /// leaderboard id.
        /// </summary>
        void RevivalVideoNotShow()
        {
            if (IsInvoking("CountWatchTime"))
            {
                CancelInvoke("CountWatchTime");
            }

            _cancelInvoke = true;
            PlayerPrefs.SetInt("StayRevive", 0);


            RevivalPanel.SetActive(false);
            crazyParticle.SetActive(true);
            SetGameControlsActive(true);
            CtrlManager.GetComponent<BoxCollider2D>().enabled = false;

            SaveGameResult("SaveModel1Panel", "Model1MaxNum", "Model1Score", "Model1BestScore", OneInitManager.Instance.ChessArray, Configuration.LEADERBOARD_ID[0]);
            EndGame(OneInitManager.Instance.ChessArray);
        }
    }
}

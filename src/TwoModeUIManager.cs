/*
 * Drives the UI scene for the MakeTen and TwoN modes, picking every mode-specific asset and
 * PlayerPrefs key set from GameProgress's CurrentMode. Awake loads language- and mode-dependent
 * teaching sprites and labels, and hands the sound icons to the inherited InitializeUi. Start runs
 * the first-entry ad unlock, then restores or resets the round. Update drives the shared timers
 * and the crazy-time visuals each frame. Public methods serve as button handlers and as feedback
 * calls for sounds, the sum badge and the praise popup.
 */
using UnityEngine;
using UnityEngine.UI;
using CalbeTor;

public class TwoModeUIManager : CommonUIManager {

    /// <summary>
    /// Static handle assigned in Awake, so it points at whichever instance woke last and is unset
    /// before any Awake runs.
    /// </summary>
    public static TwoModeUIManager Instance;

    /// <summary>
    /// Teaching images chosen in Awake by language and mode. If CurrentMode is neither MakeTen nor
    /// TwoN, both stay null and the teach pictures are cleared.
    /// </summary>
    private Sprite TeachSpriteOne;
    private Sprite TeachSpriteTwo;
    private Sprite SoundOnSprite;
    private Sprite SoundOffSprite;

    private const string TeachOnePicCh = "Sprites/Chinese/jc5_1Ch";
    private const string TeachTwoPicCh = "Sprites/Chinese/jc5_2Ch";

    private const string TeachOnePicEn = "Sprites/English/jc5_1En";
    private const string TeachTwoPicEn = "Sprites/English/jc5_2En";

    private const string TeachOnePicTwoNCh = "Sprites/Chinese/jc6_1Ch";
    private const string TeachTwoPicTwoNCh = "Sprites/Chinese/jc6_2Ch";

    private const string TeachOnePicTwoNEn = "Sprites/English/jc6_1En";
    private const string TeachTwoPicTwoNEn = "Sprites/English/jc6_2En";

    public Text SumNumberTxt;

    public Image SumNumberImg;
    private void Awake()
    {
        Instance = this;

        // Application.targetFrameRate is global, so the 60 cap applies to the whole app, not just
        // this scene.
        Application.targetFrameRate = 60;

        SoundOnSprite = Resources.Load<Sprite>("Sprites/icon/soundon");

        SoundOffSprite = Resources.Load<Sprite>("Sprites/icon/soundoff"); ;

        // Language 1 selects the Chinese assets and the ModeCh label. Every other value falls
        // through to the English assets and the ModeEn label.
        if (GameProgress.GetInstance().Language == 1)
        {
            //判断啊串模式，是则设置文字
            if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.MakeTen)
            {
                ModeCh.GetComponentInChildren<Text>().text = "串十";
                TeachSpriteOne = Resources.Load<Sprite>(TeachOnePicCh);
                TeachSpriteTwo = Resources.Load<Sprite>(TeachTwoPicCh);
            }
            else if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)              //判断啊2n模式，是则设置文字
            {
                ModeCh.GetComponentInChildren<Text>().text = "2N";
                TeachSpriteOne = Resources.Load<Sprite>(TeachOnePicTwoNCh);
                TeachSpriteTwo = Resources.Load<Sprite>(TeachTwoPicTwoNCh);
            }
        }
        else
        {
            //判断啊串模式，是则设置文字
            if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.MakeTen)
            {
                ModeEn.GetComponentInChildren<Text>().text = "Make Ten";
                TeachSpriteOne = Resources.Load<Sprite>(TeachOnePicEn);
                TeachSpriteTwo = Resources.Load<Sprite>(TeachTwoPicEn);
            }
            else if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)              //判断啊2n模式，是则设置文字
            {
                ModeEn.GetComponentInChildren<Text>().text = "2N";
                TeachSpriteOne = Resources.Load<Sprite>(TeachOnePicTwoNEn);
                TeachSpriteTwo = Resources.Load<Sprite>(TeachTwoPicTwoNEn);
            }
        }
        // Runs after the sound sprites are loaded, because it receives them as arguments.
        InitializeUi(SoundOnSprite, SoundOffSprite);

        TeachOnePic.sprite = TeachSpriteOne;
        TeachTwoPic.sprite = TeachSpriteTwo;

        // GetInt returns 0 for a missing key, so a fresh install shows 0 for both totals.
        TotalFreashTxt.text = PlayerPrefs.GetInt("TotalFreash").ToString();
        TotalScciorTxt.text = PlayerPrefs.GetInt("TotalPut").ToString();
    }

    /// <summary>
    /// Maps the current mode to its PlayerPrefs key set. Any other mode leaves the panel
    /// uninitialised.
    /// </summary>
    private void LoadModeProgress()
    {
        if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.MakeTen)
        {
            // The same key is passed as both the new and the saved scissor key, and likewise for
            // refresh. Counts seeded on a fresh round are therefore the ones read back on the next
            // load.
            InitModePanel("ModeTenFirst", "ModeTenBest", "ModeTenInit", "ModeTenScore", "ModeTenSccior", "ModeTenFreash", "ModeTenSccior", "ModeTenFreash");
        }
        else if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)
        {
            InitModePanel("ModeTwonFirst", "ModeTwonBest", "ModeTwonInit", "ModeTwonScore", "ModeTwonSccior", "ModeTwonFreash", "ModeTwonSccior", "ModeTwonFreash");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        //判断是否解锁
        if (GameProgress.GetInstance().IsFirstEnterMode())
        {
            AdBridge.instance.UnlockAding();
            InterTiming.Instance.InterShowTiming(GameProgress.EntrySource);

        }
        // Runs in Start, after Awake has assigned the teach pictures that InitModePanel may
        // reveal.
        LoadModeProgress();
        UpdateFreePanelTimer();

        ResetShakeTip();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateFreePanelTimer();

        HidePopAfterAnimation(Good);
        ShowToolShakeTip();
        UpdateCrazyTimer();
        TrackPlayTime();
        // The colour update and the scroll decor run only while CrazyTimeElapsed is above zero.
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
        {
            UpdateProgressColors();
            // Decor spawns only while the ScciorCamera's Camera component is disabled. The
            // component is looked up again every frame.
            if (!ScciorCamera.GetComponent<Camera>().enabled)
            {
                SpawnScrollDecor();
            }
        }
    }

    public void PressSoundBtn()
    {
        ToggleSound(SoundOnSprite, SoundOffSprite);
    }
    /// <summary>
    /// Hides the feed ad and shows the banner before restarting. Music is restarted with a fade
    /// only if crazy time has elapsed above zero.
    /// </summary>
    public void PressRestart()
    {
        //显示banner
        CalbeTor.LantaraSetup.instance.HiddenFeedAd();
        CalbeTor.LantaraSetup.instance.ShowBanner();
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
        {
            MusicManager.Instance.PlayWithFadeIn(0, true, 0.5f, 0.5f);
        }
        //判断是啊串模式
        if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.MakeTen)
        {
            // The first argument is the same key that InitModePanel reads as its save-panel flag,
            // and the second is a per-mode count key.
            Restart("ModeTenInit", "ModeTenCount", "Count");
        }
        else if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)      //判断是2n模式
        {
            Restart("ModeTwonInit", "ModeTwonCount", "Count");
        }
    }

    /// <summary>
    /// clipIndex must be a valid index into ClipArray. The clip plays only when Sound is exactly 1;
    /// a missing key reads as 0, so it stays silent until the preference is set.
    /// </summary>
    public void PlayOperationClip(int clipIndex)
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            OprationMusicManager.GetComponent<AudioSource>().clip = ClipArray[clipIndex];
            OprationMusicManager.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// 显示第一次教学
    /// </summary>
    /// <param name="initKey">判断是否是第一次进入的key</param>
    /// <param name="bestKey">获取最好成绩的key</param>
    /// <param name="savePanelKey">判断是否存储过游戏key</param>
    /// <param name="scoreKey">存储分数的key</param>
    /// <param name="newScissorKey">初始化撤销次数的key</param>
    /// <param name="newRefreshKey">初始化刷新次数的key</param>
    /// <param name="savedScissorKey">读取撤销次数的key</param>
    /// <param name="savedRefreshKey">读取刷新次数的key</param>
    private void InitModePanel(string initKey, string bestKey, string savePanelKey, string scoreKey, string newScissorKey, string newRefreshKey, string savedScissorKey, string savedRefreshKey)
    {
        // On a first visit the key is missing and reads 0, so the teach panel opens, both managers
        // are hidden and the key is set to 1. From the next entry on, the managers are shown
        // directly, so the tutorial appears once per mode.
        if (PlayerPrefs.GetInt(initKey) == 1)
        {
            InitManager.SetActive(true);
            CtrlManager.SetActive(true);
        }
        else
        {
            TeachPanel.SetActive(true);
            InitManager.SetActive(false);
            CtrlManager.SetActive(false);

            PlayerPrefs.SetInt(initKey, 1);
        }
        // A missing best-score key reads 0, which is displayed as is.
        BestScoreTxt.text = PlayerPrefs.GetInt(bestKey).ToString();

        //判断是否存储过游戏
        if (PlayerPrefs.GetInt(savePanelKey) == 1)
        {
            // Restoring a saved round: score and tool counts come from PlayerPrefs before
            // GameProgress rebuilds the round with LoadRound.
            ScoreTxt.text = PlayerPrefs.GetInt(scoreKey).ToString();
            RefreshToolButtons(PlayerPrefs.GetInt(savedScissorKey), PlayerPrefs.GetInt(savedRefreshKey));
            GameProgress.GetInstance().LoadRound(GameProgress.GetInstance().CurrentMode);
        }
        else
        {
            // Fresh round: the score is zeroed and each tool is granted 2 uses before ResetRound
            // builds a new round.
            PlayerPrefs.SetInt(scoreKey, 0);
            ScoreTxt.text = PlayerPrefs.GetInt(scoreKey).ToString();
            PlayerPrefs.SetInt(newScissorKey, 2);
            PlayerPrefs.SetInt(newRefreshKey, 2);

            GameProgress.GetInstance().ResetRound(GameProgress.GetInstance().CurrentMode);
        }
        // Colours are refreshed after both branches so they match the loaded or reset round.
        UpdateProgressColors();
    }

    public void HideSumNumber()
    {
        SumNumberTxt.gameObject.SetActive(false);
        SumNumberImg.gameObject.SetActive(false);
    }
    /// <summary>
    /// The sprite and text are set before the objects are activated, so the badge never appears
    /// with stale values.
    /// </summary>
    public void ShowSumNumber(int sum, Sprite sprite)
    {
        SumNumberImg.sprite = sprite;
        SumNumberTxt.text = sum.ToString();
        SumNumberTxt.gameObject.SetActive(true);
        SumNumberImg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Praise tiers by chainCount, with nothing shown below the lowest tier. MakeTen: 5 gives good,
    /// 6 cool, 7 or more wonderful; since chainCount is an int, each of the first two ranges holds a
    /// single value. TwoN: 7–8 good, 9–10 cool, 11 or more wonderful.
    /// </summary>
    public void PlayModeScoreEffect(int chainCount)
    {
        // Sound follows the Sound preference, but the popup is shown either way. The clip names
        // differ from the sprite names: the nice clip pairs with the cool sprite and excellent
        // with wonderful. English sprites are used for every language. Update passes Good to
        // HidePopAfterAnimation each frame.
        if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.MakeTen)
        {
            if (chainCount >= 5 && chainCount < 6)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/good");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.SetActive(true);
                // Good is activated first because GetComponentInChildren without includeInactive
                // skips inactive objects.
                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/good");
            }

            else if (chainCount >= 6 && chainCount < 7)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/nice");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.SetActive(true);

                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/cool");
            }

            else if (chainCount >= 7)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/excellent");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.SetActive(true);

                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/wonderful");
            }
        }
        else if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)
        {
            // Example: a TwoN chain of 10 fails the first test, passes 9 to 10, and shows cool
            // with the nice clip. A chain of 6 matches no branch and shows nothing.
            if (chainCount >= 7 && chainCount < 9)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/good");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.SetActive(true);
                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/good");
            }

            else if (chainCount >= 9 && chainCount < 11)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/nice");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.SetActive(true);

                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/cool");
            }

            else if (chainCount >= 11)
            {
                if (PlayerPrefs.GetInt("Sound") == 1)
                {
                    ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/excellent");
                    ScoreMusicManager.GetComponent<AudioSource>().Play();
                }
                Good.SetActive(true);

                Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/wonderful");
            }
        }
    }
}

/*
 * Drives the UI of the merge-seven mode. Awake loads the sound icons and language-specific
 * tutorial art. Init shows the tutorial on first entry, or registers ad-break hooks and then
 * resumes or seeds the round from PlayerPrefs. Update runs the shared per-frame timers. During an
 * ad break, the NewChessPlace object is hidden and later restored through m_newBlock. The class
 * also plays combo clips, shows the praise or clear pop-up, and unlocks a new block through a
 * rewarded video.
 */
using CalbeTor;
using UnityEngine;
using UnityEngine.UI;

public class SevenUIManager : CommonUIManager
{
    public static SevenUIManager Instance;
    //中文教程
    private const string m_chTeachOneSpritePath = "Sprites/Chinese/jc4_1Ch";
    private const string m_chTeachTwoSpritePath = "Sprites/Chinese/jc4_2Ch";
    //英文教程
    private const string m_enTeachOneSpritePath = "Sprites/English/jc4_1En";
    private const string m_enTeachTwoSpritePath = "Sprites/English/jc4_2En";

    private Sprite m_teachOne;
    private Sprite m_teachTwo;
    private Sprite m_soundOnSprite;
    private Sprite m_soundOffSprite;
    /// <summary>
    /// Pop-up position captured at the end of Init. ShowGoodEffect moves the pop-up back here for
    /// praise after it was placed on a cleared object.
    /// </summary>
    private Vector3 m_goodPos;
    /// <summary>
    /// Kept from BlockAdBreakBefore so BlockAdBreakAfter can reactivate it. GameObject.Find does
    /// not return inactive objects, so the object could not be found again by name once hidden.
    /// </summary>
    private GameObject m_newBlock;

    private void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 60;

        m_soundOnSprite = Resources.Load<Sprite>("Sprites/icon/soundon");
        m_soundOffSprite = Resources.Load<Sprite>("Sprites/icon/soundoff");
        InitializeUi(m_soundOnSprite, m_soundOffSprite);

        // Language 1 picks the Chinese tutorial images; any other value uses English.
        if (GameProgress.GetInstance().Language == 1)
        {
            m_teachOne = Resources.Load<Sprite>(m_chTeachOneSpritePath);
            m_teachTwo = Resources.Load<Sprite>(m_chTeachTwoSpritePath);
        }
        else
        {
            m_teachOne = Resources.Load<Sprite>(m_enTeachOneSpritePath);
            m_teachTwo = Resources.Load<Sprite>(m_enTeachTwoSpritePath);
        }

        TeachOnePic.sprite = m_teachOne;
        TeachTwoPic.sprite = m_teachTwo;
    }

    void Init()
    {
        // The ad-break hooks and first-entry ad timing are set up only on a returning visit. On
        // first entry the tutorial opens instead, and the key is written so the next load skips
        // it.
        if (PlayerPrefs.HasKey("ModeSevenFirst"))
        {
            InitManager.SetActive(true);
            CtrlManager.SetActive(true);

            InterTiming.Instance.SetAdBreakBefore(BlockAdBreakBefore);
            InterTiming.Instance.SetAdBreakAfter(BlockAdBreakAfter);
            if (GameProgress.GetInstance().IsFirstEnterMode())
            {
                AdBridge.instance.UnlockAding();
                InterTiming.Instance.InterShowTiming(GameProgress.EntrySource);
            }
        }
        else
        {
            TeachPanel.SetActive(true);
            InitManager.SetActive(false);
            CtrlManager.SetActive(false);
            PlayerPrefs.SetInt("ModeSevenFirst", 1);
        }

        TotalFreashTxt.text = PlayerPrefs.GetInt("TotalFreash").ToString();
        TotalScciorTxt.text = PlayerPrefs.GetInt("TotalPut").ToString();
        TotalNextOneTxt.text = PlayerPrefs.GetInt("TotalNextOne").ToString();
        BestScoreTxt.text = PlayerPrefs.GetInt("ModeSevenBest").ToString();
        GameProgress.Mode mode = GameProgress.Mode.MergeSeven;
        // ModeSevenInit equal to 1 resumes the saved score and round. Otherwise the score is reset
        // and both tools get two uses before GameProgress starts a new round.
        if (PlayerPrefs.GetInt("ModeSevenInit") == 1)
        {
            ScoreTxt.text = PlayerPrefs.GetInt("ModeSevenScore").ToString();
            GameProgress.GetInstance().LoadRound(mode);	//设置游戏模式
        }
        else//Start new game
        {
            PlayerPrefs.SetInt("ModeSevenScore", 0);
            ScoreTxt.text = PlayerPrefs.GetInt("ModeSevenScore").ToString();
            PlayerPrefs.SetInt("ModeSevenSccior", 2);	//放弃
            PlayerPrefs.SetInt("ModeSevenFreash", 2);	//刷新
            GameProgress.GetInstance().ResetRound(mode);	//添加初始游戏模式
        }


        // Read after the round is loaded, so the stored spot is the pop-up's scene position before
        // any clear moves it.
        m_goodPos = Good.transform.position;
        UpdateProgressColors();
    }

    private void BlockAdBreakBefore()
    {
        // Looked up by name at each ad break. If no active object has that name, the field stays
        // null and the after-hook does nothing.
        m_newBlock = GameObject.Find("NewChessPlace");
        if (m_newBlock != null)
        {
            m_newBlock.SetActive(false);
        }
    }

    private void BlockAdBreakAfter()
    {
        if (m_newBlock != null)
        {
            m_newBlock.SetActive(true);
        }
    }

    void Start()
    {
        Init();
        UpdateFreePanelTimer();
        ResetShakeTip();
    }

    void Update()
    {
        UpdateFreePanelTimer();
        HidePopAfterAnimation(Good);
        ShowToolShakeTip();
        UpdateCrazyTimer();

        TrackPlayTime();
        // As in the plus-one mode, progress colors refresh only while crazy time runs, and scroll
        // decor spawns only while ScciorCamera is disabled.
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
    public void PressSoundBtn()
    {
        ToggleSound(m_soundOnSprite, m_soundOffSprite);
    }

    /// <summary>
    /// 重新开始当前关卡
    /// </summary>
    public void PressRestart()
    {
        LantaraSetup.instance.HiddenFeedAd();
        LantaraSetup.instance.ShowBanner();

        // The fade-in music restart happens only after crazy time has started. The keys passed to
        // Restart are ModeSevenInit, ModeSevenCount and Count.
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
        {
            MusicManager.Instance.PlayWithFadeIn(0, true, 0.5f, 0.5f);
        }
        Restart("ModeSevenInit", "ModeSevenCount", "Count");
    }

    /// <summary>
    ///动作音效播放 放棋子和合并时触发 
    /// </summary>
    public void PlayComboClip(int clip)
    {
        // The caller's value is the ClipArray index itself; nothing plays unless the Sound pref is
        // 1.
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            OprationMusicManager.GetComponent<AudioSource>().clip = ClipArray[clip];
            OprationMusicManager.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Good Combo Show
    /// </summary>
    public void ShowGoodEffect(int? combo, GameObject obj)
    {
        // A null obj means combo praise at the stored position. A non-null obj means a cleared
        // selection, shown at that object's position with the clear sprite and sound.
        if (obj == null)//没有选中解锁
        {
            Good.transform.position = m_goodPos;
            // Praise levels here: 2 is good, 3 is cool, 4 and up is wonderful. Combos below 2, and
            // a null combo, return before the pop-up shows.
            if (combo == null || combo < 2)
            {
                return;
            }
            else
            {
                // Example: combo 3 takes case 3 only. Combo 5 matches no case, so the check below
                // gives it the wonderful sprite and excellent sound.
                switch (combo)
                {
                    case 2:
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/good");
                            ScoreMusicManager.GetComponent<AudioSource>().Play();
                        }
                        Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/good");
                        break;
                    case 3:
                        if (PlayerPrefs.GetInt("Sound") == 1)
                        {
                            ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/nice");
                            ScoreMusicManager.GetComponent<AudioSource>().Play();
                        }
                        Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/cool");
                        break;
                }
            }

            if (combo != null)
            {
                if (combo >= 4)
                {
                    Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/wonderful");
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/excellent");
                        ScoreMusicManager.GetComponent<AudioSource>().Play();
                    }
                }
            }

            Good.SetActive(true);
        }
        else//选中状态成功解除
        {
            Good.transform.position = obj.transform.position;
            Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/clear");
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Clear");
                ScoreMusicManager.GetComponent<AudioSource>().Play();
            }
            Good.SetActive(true);
        }
    }

    void OpenNewBlock()
    {
        SevenCtrlManager.Instance.OpenNewBlock();
    }

    /// <summary>
    /// On failure the callback is PreloadVideoAd. On reward, OpenNewBlock passes the request on to
    /// SevenCtrlManager.
    /// </summary>
    public void VideoRewardNewChess()
    {
        if (VideoAD.instance.VideoReady())
        {
            VideoAD.instance.SetFailCallback(PreloadVideoAd);
            VideoAD.instance.SetRewardCallback(OpenNewBlock);
            VideoAD.instance.ShowADVideo("RewardNewBlock");
        }
        else
        {
            // Shows an English and a Chinese message when no video is ready.
            ShowPopUp("No resources", "暂无广告资源");
        }
    }
}

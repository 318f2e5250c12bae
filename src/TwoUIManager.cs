/*
 * Runs the UI for the MatchTwo mode, whose progress lives under fixed Model2 PlayerPrefs keys
 * rather than keys chosen by mode. Awake loads the number atlas, the sound icons and the
 * language-specific teaching images. Start unlocks ads on first entry, restores or resets the
 * round, and fills the next-number preview. The preview maps a value to an atlas sprite by its
 * base-2 logarithm plus one. Update shares the per-frame timer and crazy-time work with the other
 * mode managers.
 */
using UnityEngine;
using UnityEngine.UI;
using CalbeTor;
using DG.Tweening;

public class TwoUIManager : CommonUIManager
{
    public static TwoUIManager Instance;


    private Sprite TeachSpriteOne;
    private Sprite TeachSpriteTwo;
    private Sprite SoundOnSprite;
    private Sprite SoundOffSprite;
    //存储数字的数组
    private Sprite[] spriteNumberArray;

    //下一步的数字text
    public Text NextNumberTxt;
    //显示提示数字如：下一个
    public Text NextLanguageTxt;
    //显示下一个数字的图片：用于2048提示板
    public Image NextNumberImage;

    private const string TeachPicCh = "Sprites/Chinese/jc2_1Ch";
    private const string TeachPicCh2 = "Sprites/Chinese/jc2_2Ch";

    private const string TeachPicEn = "Sprites/English/jc2_1En";
    private const string TeachPicEn2 = "Sprites/English/jc2_2En";

    private void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 60;

        spriteNumberArray = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");

        SoundOnSprite = Resources.Load<Sprite>("Sprites/icon/soundon");

        SoundOffSprite = Resources.Load<Sprite>("Sprites/icon/soundoff"); ;

        // Called before the teach sprites are chosen; it only needs the sound icons.
        InitializeUi(SoundOnSprite, SoundOffSprite);
        //判断是否需要语言切换
        if (GameProgress.GetInstance().Language==1)
        {
            TeachSpriteOne = Resources.Load<Sprite>(TeachPicCh);
            TeachSpriteTwo = Resources.Load<Sprite>(TeachPicCh2);
            //将下一个设置为中文
            NextLanguageTxt.text = "下一个";
        }
        else
        {
            TeachSpriteOne = Resources.Load<Sprite>(TeachPicEn);
            TeachSpriteTwo = Resources.Load<Sprite>(TeachPicEn2);
            //将下一个设置为英文
            NextLanguageTxt.text = "Next";
        }
        TeachOnePic.sprite = TeachSpriteOne;
        TeachTwoPic.sprite = TeachSpriteTwo;
    }

    //设置读取模式下的：最好成绩，分数，刷新次数，撤销次数
    private void LoadSavedProgress()
    {
        // Uses HasKey, so any stored value, not just 1, counts as a previous visit.
        if (PlayerPrefs.HasKey("FirstEnterModel2"))
        {
            InitManager.SetActive(true);
            CtrlManager.SetActive(true);
        }
        else
        {
            TeachPanel.SetActive(true);
            InitManager.SetActive(false);
            CtrlManager.SetActive(false);

            PlayerPrefs.SetInt("FirstEnterModel2", 1);
        }
        TotalFreashTxt.text = PlayerPrefs.GetInt("TotalFreash").ToString();

        TotalScciorTxt.text = PlayerPrefs.GetInt("TotalPut").ToString();

        BestScoreTxt.text = PlayerPrefs.GetInt("Model2BestScore").ToString();

        // The mode passed to LoadRound and ResetRound is fixed to MatchTwo, whatever CurrentMode
        // holds.
        GameProgress.Mode nowMode = GameProgress.Mode.MatchTwo;

        //判断是否存储过游戏
        if (PlayerPrefs.GetInt("SaveModel2Panel") == 1)
        {
            ScoreTxt.text = PlayerPrefs.GetInt("Model2Score").ToString();

            // Model2PutoffCount feeds the scissor slot and Model2FreashCount the refresh slot.
            // Both are seeded to 2 in the fresh-round branch.
            RefreshToolButtons(PlayerPrefs.GetInt("Model2PutoffCount"), PlayerPrefs.GetInt("Model2FreashCount"));

            GameProgress.GetInstance().LoadRound(nowMode);
        }
        else
        {
            PlayerPrefs.SetInt("Model2Score", 0);
            ScoreTxt.text = PlayerPrefs.GetInt("Model2Score").ToString();
            PlayerPrefs.SetInt("Model2PutoffCount", 2);
            PlayerPrefs.SetInt("Model2FreashCount", 2);

            GameProgress.GetInstance().ResetRound(nowMode);
        }
        UpdateProgressColors();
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

        LoadSavedProgress();

        // InitManager is active only when the tutorial was skipped, so the preview comes from
        // TwoCtrlManager. Otherwise it comes from the local random picker.
        if (InitManager.activeInHierarchy)
        {
            UpdateNextNumberFromControl();
        }
        else
        {
            int iRandom = GetNextNumber();
            NextNumberTxt.text = iRandom.ToString();
            // Example: a value of 2 gives f = 1, so sprite 2 is requested; 1 gives f = 0 and
            // sprite 1.
            float f = Mathf.Log(iRandom, 2);
            NextNumberImage.sprite = ResourcesManager.FindSpriteByName(spriteNumberArray, (int)f + 1);
            TextFontScaler.ApplyTextFontSize(NextNumberTxt);
        }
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
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
        {
            UpdateProgressColors();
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

    public void PressReStart()
    {
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
        {
            MusicManager.Instance.PlayWithFadeIn(0, true, 0.5f, 0.5f);
        }
        // The first key is the save flag read in LoadSavedProgress, so the restart is tied to the
        // same saved-panel state.
        Restart("SaveModel2Panel", "Model2PlayCount", "Count");
    }

    public void PlayOperationClip(int clipIndex)
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            OprationMusicManager.GetComponent<AudioSource>().clip = ClipArray[clipIndex];
            OprationMusicManager.GetComponent<AudioSource>().Play();
        }
    }

    //显示评价的语音
    public void PlayTwoScoreEffect(int mergedValue)
    {
        // Values below 512 show nothing. Example: 1536 falls in 1024 to 2047, so the cool sprite
        // shows with the nice clip when sound is on.
        if (mergedValue >= 512 && mergedValue <= 1023)
        {
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/good");
                ScoreMusicManager.GetComponent<AudioSource>().Play();
            }
            Good.SetActive(true);
            Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/good");
        }

        else if (mergedValue >= 1024 && mergedValue <= 2047)
        {
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/nice");
                ScoreMusicManager.GetComponent<AudioSource>().Play();
            }
            Good.SetActive(true);

            Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/cool");
        }

        else if (mergedValue >= 2048)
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

    //获取下一个数字
    private int GetNextNumber()
    {
        //成功获取，被赋值的值
        int nextValue = -1;
        //随机值
        int iRandom = Random.Range(0, 100);

        //1、2、4、8、16的概率各为0.2
        if (iRandom >= 0 && iRandom <= 19)
        {
            nextValue = 1;
        }
        else if (iRandom >= 20 && iRandom <= 39)
        {
            nextValue = 2;
        }
        else if (iRandom >= 40 && iRandom <= 59)
        {
            nextValue = 4;
        }
        else if (iRandom >= 60 && iRandom <= 79)
        {
            nextValue = 8;
        }
        else
        {
            // The else branch catches 80 to 99, so the initial -1 is never returned.
            nextValue = 16;
        }

        return nextValue;

    }

    //写一个进入下一步的方法
    public void UpdateNextNumberFromControl()
    {
        // The value comes from TwoCtrlManager, so this works only after its Instance exists; that
        // is why Start calls it only when InitManager is active.
        int iRandom = TwoCtrlManager.Instance.PickNewNumber();
        NextNumberTxt.text = iRandom.ToString();
        TextFontScaler.ApplyTextFontSize(NextNumberTxt);
        float f = Mathf.Log(iRandom, 2);
        // Exponents above 9 are reduced with GetArrayIndex before the lookup. For example, f = 10
        // returns 1, so sprite 2 is used.
        if (f > 9f) f = GetArrayIndex((int)f);
        NextNumberImage.sprite = ResourcesManager.FindSpriteByName(spriteNumberArray, (int)f + 1);
        // Pulses the preview to 1.1 times its current scale over 0.1 seconds, then snaps it to
        // Vector3.one, so it always ends at unit scale.
        NextNumberImage.gameObject.transform.DOScale(NextNumberImage.gameObject.transform.localScale * 1.1f, 0.1f)
        .OnComplete(() => 
        {
            NextNumberImage.gameObject.transform.localScale=Vector3.one;
        });
    }

    /// <summary>
    /// Returns f unchanged when it is at most 9. Otherwise it returns f after one integer division
    /// by 10, for example 12 becomes 1.
    /// </summary>
    private int GetArrayIndex(int f)
    {
        if (f <= 9) return f;

        f /= 10;
        //循环
        GetArrayIndex(f);

        return f;

    }
}

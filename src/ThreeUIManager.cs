/*
 * Drives the UI of the AddThree board mode on top of CommonUIManager. Awake loads the chess atlas,
 * the sound icons and the teaching images for the current language. Start then chooses between the
 * first-time teaching panel and the live board and shows the next piece number, and Update ticks
 * the shared timers and crazy-time visuals every frame. Score, tool counts and round are kept in
 * PlayerPrefs under Model3 keys and are reloaded when SaveModel3Panel is 1, or reset otherwise.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ThreeUIManager : CommonUIManager
{
    public static ThreeUIManager Instance;
    Sprite teachOneSprite;
    Sprite teachTwoSprite;

    Sprite soundOnSprite;
    Sprite soundOffSprite;

    public Text NextNumberTxt;
    public Text NextLanguageTxt;
    public Image NextNumberImg;

    Sprite[] chessSprites;

    public GameObject AddMusicManager;

    string teachOneChinesePath = "Sprites/Chinese/jc3_1Ch";
    string teachTwoChinesePath = "Sprites/Chinese/jc3_2Ch";
    string teachOneEnglishPath = "Sprites/English/jc3_1En";
    string teachTwoEnglishPath = "Sprites/English/jc3_2En";

    // Awake is called once
    void Awake()
    {
        Instance = this;

        // Caps rendering at 60 frames per second for this scene.
        Application.targetFrameRate = 60;

        // Every sprite in the atlas is loaded here; the next-number image later picks entries from
        // this array through ResourcesManager.FindSpriteByName with the numbers 1 and 11.
        chessSprites = Resources.LoadAll<Sprite>("Sprites/MyAtlas/Chessatlas");

        soundOnSprite = Resources.Load<Sprite>("Sprites/icon/soundon");
        soundOffSprite = Resources.Load<Sprite>("Sprites/icon/soundoff");

        // Hands both sound icons to the base class, which receives the same pair again on every
        // toggle.
        InitializeUi(soundOnSprite, soundOffSprite);


        // A Language value of 1 selects the Chinese images and the Chinese Next label; any other
        // value falls back to English.
        if (GameProgress.GetInstance().Language == 1)
        {
            teachOneSprite = Resources.Load<Sprite>(teachOneChinesePath);
            teachTwoSprite = Resources.Load<Sprite>(teachTwoChinesePath);
            NextLanguageTxt.text = "下一个";
        }
        else
        {
            teachOneSprite = Resources.Load<Sprite>(teachOneEnglishPath);
            teachTwoSprite = Resources.Load<Sprite>(teachTwoEnglishPath);
            NextLanguageTxt.text = "Next";
        }

        TeachOnePic.sprite = teachOneSprite;
        TeachTwoPic.sprite = teachTwoSprite;

    }
    void InitializePanels()
    {
        // Only the key's presence is checked. When it is absent, the teaching panel is shown, the
        // board is hidden, both tool buttons are disabled and the key is written, so the tutorial
        // path runs once per install.
        if (PlayerPrefs.HasKey("FirstEnterModel3"))
        {
            InitManager.SetActive(true);
            CtrlManager.SetActive(true);
        }
        else
        {
            TeachPanel.SetActive(true);
            InitManager.SetActive(false);
            CtrlManager.SetActive(false);
            PlayerPrefs.SetInt("FirstEnterModel3", 1);
            FreashBtn.interactable = false;
            ScciorBtn.interactable = false;
            PlayerPrefs.SetInt("Model3PutoffCount", 2);
            PlayerPrefs.SetInt("Model3FreashCount", 2);

        }
        // Running totals and the best score are read on both paths; GetInt returns 0 for keys
        // never written.
        TotalFreashTxt.text = PlayerPrefs.GetInt("TotalFreash").ToString();
        TotalScciorTxt.text = PlayerPrefs.GetInt("TotalPut").ToString();
        BestScoreTxt.text = PlayerPrefs.GetInt("Model3BestScore").ToString();
        GameProgress.Mode _mode = GameProgress.Mode.AddThree;
        // A value of 1 resumes the saved score and round. Any other value starts fresh, with score
        // 0, both tool counts at 2 and the round reset for this mode.
        if (PlayerPrefs.GetInt("SaveModel3Panel") == 1)
        {
            ScoreTxt.text = PlayerPrefs.GetInt("Model3Score").ToString();
            GameProgress.GetInstance().LoadRound(_mode);
        }
        else
        {
            PlayerPrefs.SetInt("Model3Score", 0);
            ScoreTxt.text = PlayerPrefs.GetInt("Model3Score").ToString();

            PlayerPrefs.SetInt("Model3PutoffCount", 2);
            PlayerPrefs.SetInt("Model3FreashCount", 2);
            GameProgress.GetInstance().ResetRound(_mode);
        }


        // Run last so the progress colors reflect the round just loaded or reset.
        UpdateProgressColors();
    }
    void Start()
    {
        // The ad unlock and the interstitial timing call happen only on the first entry into this
        // mode.
        if (GameProgress.GetInstance().IsFirstEnterMode())
        {
            CalbeTor.AdBridge.instance.UnlockAding();
            CalbeTor.InterTiming.Instance.InterShowTiming(GameProgress.EntrySource);
        }
        // Must come before the activeInHierarchy check, because it decides whether InitManager is
        // active.
        InitializePanels();
        if (InitManager.activeInHierarchy)
        {
            //下一步方块序列
            ShowNextNumber();
        }
        else
        {
            // With the board hidden behind the tutorial, the preview uses the local three-way roll
            // instead of ShowNextNumber, with the same color and sprite mapping.
            int num = RandomNextNumber();

            NextNumberTxt.text = num.ToString();
            if (num == 1)
            {
                NextNumberTxt.color = new Color(0.29f, 0.52f, 0.70f);
                NextNumberImg.sprite = ResourcesManager.FindSpriteByName(chessSprites, 11);
            }
            else if (num == 2)
            {
                NextNumberTxt.color = Color.black;
                NextNumberImg.sprite = ResourcesManager.FindSpriteByName(chessSprites, 11);
            }
            else
            {
                NextNumberTxt.color = Color.white;
                NextNumberImg.sprite = ResourcesManager.FindSpriteByName(chessSprites, 1);
            }
            TextFontScaler.ApplyTextFontSize(NextNumberTxt);
        }
        UpdateFreePanelTimer();
        ResetShakeTip();

    }
    void Update()
    {
        UpdateFreePanelTimer();
        // Called every frame so the Good popup shown by ShowScorePopup can hide itself once its
        // animation ends.
        HidePopAfterAnimation(Good);

        ShowToolShakeTip();
        UpdateCrazyTimer();
        TrackPlayTime();
        // While crazy time is running, progress colors are refreshed every frame, and scroll decor
        // spawns only while the ScciorCamera's Camera is disabled.
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
        {
            UpdateProgressColors();
            if (!ScciorCamera.GetComponent<Camera>().enabled)
            {
                SpawnScrollDecor();
            }

        }
    }
    int RandomNextNumber()
    {
        int num = -1;
        // The integer Range excludes 99, so rad is 0..98 and each of the three results covers 33
        // values, an even one-in-three chance.
        int rad = Random.Range(0, 99);
        if (rad >= 0 && rad <= 32)
        {
            num = 1;
        }
        else if (rad >= 33 && rad <= 65)
        {
            num = 2;
        }
        else
        {
            num = 3;
        }

        return num;
    }
    public void PressSoundBtn()
    {
        // Reuses the icons loaded in Awake so the button shows the new sound state.
        ToggleSound(soundOnSprite, soundOffSprite);
    }
    public void PressReStart()
    {
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0)
        {
            // Only when crazy time is running is the music restarted with a fade-in before the
            // scene reloads.
            MusicManager.Instance.PlayWithFadeIn(0, true, 0.5f, 0.5f);
        }
        // The new board sets SaveModel3Panel again before Start reads it, so the game's score,
        // tool counts and round are cleared here, as the End scene does.
        PlayerPrefs.SetInt("Model3Score", 0);
        PlayerPrefs.SetInt("Model3PutoffCount", 2);
        PlayerPrefs.SetInt("Model3FreashCount", 2);
        GameProgress.GetInstance().ResetRound(GameProgress.Mode.AddThree);
        Restart("SaveModel3Panel", "Model3PlayCount", "Count");
    }
    public void ShowScorePopup(int score)//增加效果
    {
        // Three tiers by score: 192 to 383 plays good with the good image, 384 to 767 plays nice
        // with the cool image, and 768 or more plays excellent with the wonderful image. Below 192
        // nothing is shown. Sound plays only when the Sound pref is 1, but the image appears
        // either way.
        if (score >= 192 && score <= 383)
        {
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/good");
                ScoreMusicManager.GetComponent<AudioSource>().Play();
            }

            Good.SetActive(true);
            Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/good");
        }
        else if (score >= 384 && score <= 767)
        {
            if (PlayerPrefs.GetInt("Sound") == 1)
            {
                ScoreMusicManager.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/nice");
                ScoreMusicManager.GetComponent<AudioSource>().Play();
            }
            Good.SetActive(true);
            Good.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Sprites/English/cool");

        }
        else if (score >= 768)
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

    //3个序号产生下个方块序列
    public void ShowNextNumber()
    {

        // Same mapping as Start: 1 gets blue text on sprite 11, 2 gets black text on sprite 11,
        // and 3 gets white text on sprite 1.
        int num = TextFontScaler.PickRandomChessType();
        NextNumberTxt.text = num.ToString();
        TextFontScaler.ApplyTextFontSize(NextNumberTxt);
        switch (num)
        {
            case 1:
                NextNumberTxt.color = new Color(0.29f, 0.52f, 0.70f);
                NextNumberImg.sprite = ResourcesManager.FindSpriteByName(chessSprites, 11);
                break;
            case 2:
                NextNumberTxt.color = Color.black;
                NextNumberImg.sprite = ResourcesManager.FindSpriteByName(chessSprites, 11);
                break;
            case 3:
                NextNumberTxt.color = Color.white;;
                NextNumberImg.sprite = ResourcesManager.FindSpriteByName(chessSprites, 1);
                break;
            // Any other value keeps the previous color and sprite, with only the text updated.
            default:
                break;
        }
        // Pulses the image to 1.1 times its current scale over 0.1 s, then snaps it back to unit
        // scale, so repeated calls do not keep enlarging it.
        NextNumberImg.gameObject.transform.DOScale(NextNumberImg.gameObject.transform.localScale * 1.1f, 0.1f).onComplete = () =>
        {
            NextNumberImg.gameObject.transform.localScale = Vector3.one;
        };
    }
}

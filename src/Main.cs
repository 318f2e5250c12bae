/*
 * Drives the start menu. It shows the labels for the device language, lets the player step through
 * six game modes with two arrow buttons and saves the choice under the "Mode" key. It also shows
 * that mode's best score, highest number and games played from PlayerPrefs and loads the scene for
 * the chosen mode. GameProgress.GetInstance() holds the shared CurrentMode and Language that every
 * method here reads. Awake restores the saved mode before Start reads it to pick the stats and
 * leaderboard values, and each arrow press rewrites the mode, the icons, the stats and the label
 * in turn.
 */
using DG.Tweening;
using CalbeTor;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the menu controller most recently awakened, so other scripts can reach the
    /// menu through it.
    /// </summary>
    public static Main Instance;

    public Text ModeTxt;
    public Text MaxNumberTxt;
    public Text MaxScoreTxt;
    public Text CompleteTxt;
    public Text PlayTxt;
    public Button LeftBtn;
    public Button RightBtn;
    public GameObject[] CH_Array;
    public GameObject[] EN_Array;

    public Image[] Image = new Image[3];
    List<Color> iconColors = new List<Color>(2);

    static bool sFirstLaunch = true;


    /// <summary>
    /// Asks LantaraSetup.instance to preload a video ad and then show one, in that order, within
    /// one call.
    /// </summary>
    public void ShowVideoAdEnd()
    {
        LantaraSetup.instance.PreloadVideo();
        LantaraSetup.instance.ShowVideo();

    }

    /// <summary>
    /// Same preload-then-show order as ShowVideoAdEnd, for an interstitial ad.
    /// </summary>
    public void ShowInterstitialAd()
    {

        LantaraSetup.instance.PreloadInter();
        LantaraSetup.instance.ShowInter();


    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;

        Application.targetFrameRate = 60;
        // Collects the distinct colors of the mode icons in scene order. set_current_image uses
        // iconColors[0] as the highlight color and iconColors[1] for every other icon, so the scene
        // must start with at least two differently colored icons, the first one highlighted.
        foreach (Image img in Image)
        {
            if (iconColors.IndexOf(img.color) == -1)
            {
                iconColors.Add(img.color);
            }
        }

        // Language is stored as an int: 1 selects the Chinese objects and labels, and any other
        // value falls through to English.
        GameProgress.GetInstance().Language = Common.instance.isChineseLanguge();
        //语言判断(1为中文,0为英文)
        if (GameProgress.GetInstance().Language == 1)//简体中文
        {
            for (int i = 0; i < CH_Array.Length; i++)
            {
                CH_Array[i].SetActive(true);
            }
            PlayTxt.text = "开始";
            // The six labels passed here must match, in the same order, the ones passed to
            // select_model_text by both arrow handlers, or the label would change after the first
            // arrow press.
            GetSaveMode("Mode", "加一", "配二", "合三", "融七", "串十", "2N");
            SetImageColor();
        }
        else
        {
            for (int i = 0; i < EN_Array.Length; i++)
            {
                EN_Array[i].SetActive(true);
            }
            PlayTxt.text = "Play";
            GetSaveMode("Mode", "Plus One", "Match Two", "Add Three", "Merge Seven", "Make Ten", "2N");
            SetImageColor();
        }

        // Index 5 of both language arrays is switched off after the language loop, so it stays
        // hidden whichever language was turned on; each array needs at least six entries.
        int TUTORIAL_IMAGE = 5;
        CH_Array[TUTORIAL_IMAGE].SetActive(false);
        EN_Array[TUTORIAL_IMAGE].SetActive(false);
        GameProgress.GetInstance().NewbieGuideStep = 80;
    }

    void HideLantara()
    {
        // Hides the whole splash object, logo included.
        lantara.SetActive(false);
    }


    public GameObject lantara;
    public Image lantaraLogo;

    /// <summary>
    /// DOTween fades the logo's alpha to 0.2 over one second with a bouncing ease, and only when
    /// that tween completes is the splash object hidden.
    /// </summary>
    void ShowLantara()
    {
        lantaraLogo.DOFade(0.2f, 1).SetEase(Ease.InBounce).onComplete = () =>
        {
            HideLantara();

            return;
        };

    }



    // Use this for initialization
    void Start()
    {
        // The splash logo fades out once per run; later returns to the menu hide it at once.
        if (sFirstLaunch)
        {
            sFirstLaunch = false;
            ShowLantara();
        }
        else
        {
            HideLantara();
        }

        // Seeds "TotalNextOne" with 3 only when it has never been written, so an existing value is
        // never reset.
        if (!PlayerPrefs.HasKey("TotalNextOne"))
        {
            PlayerPrefs.SetInt("TotalNextOne", 3);
        }
        // PlayerPrefs.GetInt returns 0 for a missing key, so this branch runs on the first launch
        // and then never again once the flag is set to 1.
        if (PlayerPrefs.GetInt("FirstEnterGame") == 0)
        {
            MaxNumberTxt.text = 0.ToString();
            MaxScoreTxt.text = 0.ToString();
            CompleteTxt.text = 0.ToString();
            PlayerPrefs.SetInt("FirstEnterGame", 1);
            // "TotalFreash" and "TotalPut" get their starting value of 3 only here, on the first
            // launch.
            PlayerPrefs.SetInt("TotalFreash", 3);
            PlayerPrefs.SetInt("TotalPut", 3);

            // Leaderboard slots 0 through 5 follow the mode order PlusOne, MatchTwo, AddThree,
            // MergeSeven, MakeTen, TwoN, the same order used in the else branch below.
            Leaderboard.instance.ReportScore(0, Configuration.LEADERBOARD_ID[0]);
            Leaderboard.instance.ReportScore(0, Configuration.LEADERBOARD_ID[1]);
            Leaderboard.instance.ReportScore(0, Configuration.LEADERBOARD_ID[2]);
            Leaderboard.instance.ReportScore(0, Configuration.LEADERBOARD_ID[3]);
            Leaderboard.instance.ReportScore(0, Configuration.LEADERBOARD_ID[4]);
            Leaderboard.instance.ReportScore(0, Configuration.LEADERBOARD_ID[5]);
            // Forces PlusOne on first launch, after Awake has already applied any saved mode.
            GameProgress.GetInstance().CurrentMode = GameProgress.Mode.PlusOne;
        }
        else
        {
            // Fills the three stat texts for the mode Awake restored; on first launch the texts
            // were set to 0 directly instead.
            GetCompleteNum();

            // A best-score key that was never written reads as 0, so every leaderboard gets a
            // value even for modes never played.
            Leaderboard.instance.ReportScore(PlayerPrefs.GetInt("Model1BestScore"), Configuration.LEADERBOARD_ID[0]);
            Leaderboard.instance.ReportScore(PlayerPrefs.GetInt("Model2BestScore"), Configuration.LEADERBOARD_ID[1]);
            Leaderboard.instance.ReportScore(PlayerPrefs.GetInt("Model3BestScore"), Configuration.LEADERBOARD_ID[2]);
            Leaderboard.instance.ReportScore(PlayerPrefs.GetInt("ModeSevenBest"), Configuration.LEADERBOARD_ID[3]);
            Leaderboard.instance.ReportScore(PlayerPrefs.GetInt("ModeTenBest"), Configuration.LEADERBOARD_ID[4]);
            Leaderboard.instance.ReportScore(PlayerPrefs.GetInt("ModeTwonBest"), Configuration.LEADERBOARD_ID[5]);
        }
    }
    //打开设置页
    public void SkipSettingScene()
    {
        BtnMusicManager.Instance.PlayClickSound();
        SceneManager.LoadScene("Setting");
    }


    //跳转游戏场景
    public void SkipPlayingScene()
    {
        //锁关闭
        if (ZenConfigRequest.Shutdown.Length > 0 && ZenConfigRequest.Shutdown.Equals("yes"))
        {
            return;
        }

        BtnMusicManager.Instance.PlayClickSound();
        // Set before the scene loads so the game scene can read where it was entered from.
        GameProgress.EntrySource = "MainStart";
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                // Each mode passes its own panel key and play-count key; CountNewGame decides from
                // the panel key whether this start counts as a new game.
                CountNewGame("SaveModel1Panel", "Count", "Model1PlayCount");
                GameProgress.ReportEntryMode("01");
                SceneManager.LoadScene("Model1");
                break;
            case GameProgress.Mode.MatchTwo:
                CountNewGame("SaveModel2Panel", "Count", "Model2PlayCount");
                GameProgress.ReportEntryMode("02");
                SceneManager.LoadScene("Model2");
                break;
            case GameProgress.Mode.AddThree:
                CountNewGame("SaveModel3Panel", "Count", "Model3PlayCount");
                GameProgress.ReportEntryMode("03");
                SceneManager.LoadScene("Model3");
                break;
            case GameProgress.Mode.MergeSeven:
                CountNewGame("ModeSevenInit", "Count", "ModeSevenCount");
                GameProgress.ReportEntryMode("07");
                SceneManager.LoadScene("Model7");
                break;
            case GameProgress.Mode.MakeTen:
                CountNewGame("ModeTenInit", "Count", "ModeTenCount");
                GameProgress.ReportEntryMode("10");
                // MakeTen and TwoN share one scene, which tells them apart by CurrentMode.
                SceneManager.LoadScene("OtherMode");
                break;
            case GameProgress.Mode.TwoN:
                CountNewGame("ModeTwonInit", "Count", "ModeTwonCount");
                GameProgress.ReportEntryMode("20");
                SceneManager.LoadScene("OtherMode");
                break;
        }
    }

    //点击左选择按钮
    public void LeftToChooseMode()
    {
        // PlusOne is the left end of the list, so the press is ignored and no sound plays.
        if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.PlusOne)
        {
            return;
        }

        BtnMusicManager.Instance.PlayClickSound();
        // The current mode is passed so StepMode can move one step from it; the label is refreshed
        // afterwards because StepMode does not touch ModeTxt.
        StepMode(true, (int)GameProgress.GetInstance().CurrentMode);
        if (GameProgress.GetInstance().Language == 1)
        {
            select_model_text("加一", "配二", "合三", "融七", "串十", "2N");
        }
        else
        {
            select_model_text("Plus One", "Match Two", "Add Three", "Merge Seven", "Make Ten", "2N");
        }
    }
    public void RightToChooseMode()
    {
        // TwoN is the right end, so nothing happens and no sound plays.
        if (GameProgress.GetInstance().CurrentMode == GameProgress.Mode.TwoN)
        {
            return;
        }
        BtnMusicManager.Instance.PlayClickSound();
        StepMode(false, (int)GameProgress.GetInstance().CurrentMode);
        if (GameProgress.GetInstance().Language == 1)
        {
            select_model_text("加一", "配二", "合三", "融七", "串十", "2N");
        }
        else
        {
            select_model_text("Plus One", "Match Two", "Add Three", "Merge Seven", "Make Ten", "2N");
        }
    }
    /// <summary>
    /// Moves CurrentMode one step by adding or subtracting 1 on its int value, which relies on the
    /// Mode values running consecutively from PlusOne to TwoN. The new value is written to "Mode"
    /// at once, so the next Awake restores it.
    /// </summary>
    private void StepMode(bool isLeftBtn, int currentMode)
    {
        // The caller passes the current mode as currentMode, so this comparison always holds when
        // called from the arrow handlers.
        if ((int)GameProgress.GetInstance().CurrentMode == currentMode)
        {
            if (isLeftBtn)//left btn
            {
                GameProgress.GetInstance().CurrentMode = (GameProgress.Mode)(currentMode - 1);
                PlayerPrefs.SetInt("Mode", currentMode - 1);

                // Stepping left from MatchTwo lands on PlusOne, so the left arrow is disabled. Any
                // other left step leaves the right end, so the right arrow is enabled again. For
                // example, pressing left at TwoN passes TwoN here and re-enables the right arrow.
                if (currentMode == (int)GameProgress.Mode.MatchTwo)
                {
                    LeftBtn.interactable = false;
                }
                else if (!RightBtn.interactable)
                {
                    RightBtn.interactable = true;
                }
            }
            else//right btn
            {
                GameProgress.GetInstance().CurrentMode = (GameProgress.Mode)(currentMode + 1);
                PlayerPrefs.SetInt("Mode", currentMode + 1);

                // Mirror of the left case: stepping right from MakeTen reaches TwoN and disables
                // the right arrow. Only one arrow changes per step, which is enough because one
                // step cannot leave one end and reach the other.
                if (currentMode == (int)GameProgress.Mode.MakeTen)
                {
                    RightBtn.interactable = false;
                }
                else if (!LeftBtn.interactable)
                {
                    LeftBtn.interactable = true;
                }
            }
        }
        // Runs even when the mode did not change, so the icons and stats are redrawn from
        // CurrentMode either way.
        SetImageColor();
        GetCompleteNum();
    }
    /// <summary>
    /// Restores the label and CurrentMode from the saved int and disables the arrow at either end
    /// of the list. A saved value matching none of the six cases leaves ModeTxt and CurrentMode
    /// unchanged and both arrows as they are.
    /// </summary>
    private void GetSaveMode(string modeKey, string plus1, string match2, string add3, string merge7, string make10, string p2N)
    {
        if (PlayerPrefs.HasKey(modeKey))
        {
            switch (PlayerPrefs.GetInt(modeKey))
            {
                case (int)GameProgress.Mode.PlusOne:
                    ModeTxt.text = plus1;
                    GameProgress.GetInstance().CurrentMode = GameProgress.Mode.PlusOne;
                    LeftBtn.interactable = false;
                    break;
                case (int)GameProgress.Mode.MatchTwo:
                    ModeTxt.text = match2;
                    GameProgress.GetInstance().CurrentMode = GameProgress.Mode.MatchTwo;
                    break;
                case (int)GameProgress.Mode.AddThree:
                    ModeTxt.text = add3;
                    GameProgress.GetInstance().CurrentMode = GameProgress.Mode.AddThree;
                    break;
                case (int)GameProgress.Mode.MergeSeven:
                    ModeTxt.text = merge7;
                    GameProgress.GetInstance().CurrentMode = GameProgress.Mode.MergeSeven;
                    break;
                case (int)GameProgress.Mode.MakeTen:
                    ModeTxt.text = make10;
                    GameProgress.GetInstance().CurrentMode = GameProgress.Mode.MakeTen;
                    break;
                case (int)GameProgress.Mode.TwoN:
                    ModeTxt.text = p2N;
                    GameProgress.GetInstance().CurrentMode = GameProgress.Mode.TwoN;
                    RightBtn.interactable = false;
                    break;
            }
        }
        else
        {
            // With nothing saved, the menu starts on PlusOne with the left arrow disabled, the
            // same as a saved PlusOne.
            ModeTxt.text = plus1;
            GameProgress.GetInstance().CurrentMode = GameProgress.Mode.PlusOne;
            LeftBtn.interactable = false;
        }
    }
    /// <summary>
    /// Only sets the label for CurrentMode; arrows, icons and stats are handled by StepMode.
    /// </summary>
    private void select_model_text(string plus1, string match2, string add3, string merge7, string make10, string p2N)
    {
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                ModeTxt.text = plus1;
                break;
            case GameProgress.Mode.MatchTwo:
                ModeTxt.text = match2;
                break;
            case GameProgress.Mode.AddThree:
                ModeTxt.text = add3;
                break;
            case GameProgress.Mode.MergeSeven:
                ModeTxt.text = merge7;
                break;
            case GameProgress.Mode.MakeTen:
                ModeTxt.text = make10;
                break;
            case GameProgress.Mode.TwoN:
                ModeTxt.text = p2N;
                break;
        }
    }

    /// <summary>
    /// Maps each mode to icon index 0 through 5 in mode order, so Image needs six entries for every
    /// mode to get a highlighted icon.
    /// </summary>
    private void SetImageColor()
    {
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                set_current_image(0);
                break;
            case GameProgress.Mode.MatchTwo:
                set_current_image(1);
                break;
            case GameProgress.Mode.AddThree:
                set_current_image(2);
                break;
            case GameProgress.Mode.MergeSeven:
                set_current_image(3);
                break;
            case GameProgress.Mode.MakeTen:
                set_current_image(4);
                break;
            case GameProgress.Mode.TwoN:
                set_current_image(5);
                break;
        }
    }
    //完成局数
    private void GetCompleteNum()
    {
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                ShowModeStats("Model1BestScore", "Model1MaxNum", "Model1PlayCount");
                break;
            case GameProgress.Mode.MatchTwo:
                ShowModeStats("Model2BestScore", "Model2MaxNum", "Model2PlayCount");
                break;
            case GameProgress.Mode.AddThree:
                ShowModeStats("Model3BestScore", "Model3MaxNum", "Model3PlayCount");
                break;
            case GameProgress.Mode.MergeSeven:
                ShowModeStats("ModeSevenBest", "ModeSevenNumber", "ModeSevenCount");
                break;
            case GameProgress.Mode.MakeTen:
                ShowModeStats("ModeTenBest", "ModeTenNumber", "ModeTenCount");
                break;
            case GameProgress.Mode.TwoN:
                ShowModeStats("ModeTwonBest", "ModeTwonNumber", "ModeTwonCount");
                break;
        }
    }
    //初始化图标
    private void set_current_image(int index)
    {
        for (int i = 0; i < Image.Length; i++)
        {
            if (i == index)
            {
                Image[i].color = iconColors[0];
            }
            else
            {
                Image[i].color = iconColors[1];
            }
        }
    }

    /// <summary>
    /// The font-size helper runs only after both score texts hold their new strings.
    /// </summary>
    void ShowModeStats(string bestScoreKey, string maxNumberKey, string playCountKey)
    {
        get_best_score_and_max_number(bestScoreKey, MaxScoreTxt);
        get_best_score_and_max_number(maxNumberKey, MaxNumberTxt);
        get_best_score_and_max_number(playCountKey, CompleteTxt);
        TextFontScaler.ApplyScoreFontSizes(MaxScoreTxt, MaxNumberTxt);
    }
    /// <summary>
    /// Shows the saved int for saveKey, for example 42 shows "42". A missing key shows "0" and
    /// writes 0, so the key exists from then on.
    /// </summary>
    void get_best_score_and_max_number(string saveKey, Text showText)
    {
        if (PlayerPrefs.HasKey(saveKey))
        {
            if (PlayerPrefs.GetInt(saveKey) == 0)
            {
                showText.text = 0.ToString();
            }
            else
            {
                showText.text = PlayerPrefs.GetInt(saveKey).ToString();
            }
        }
        else
        {
            showText.text = 0.ToString();
            PlayerPrefs.SetInt(saveKey, 0);
        }
    }
    /// <summary>
    /// Counts only when the panel key reads 0 or is missing. "Count" is one total shared by all
    /// modes, while playCountKey is the per-mode play count shown as games played. For example, a
    /// first PlusOne game sets "Count" and "Model1PlayCount" to 1.
    /// </summary>
    void CountNewGame(string savePanelKey, string totalCountKey, string playCountKey)
    {
        if (PlayerPrefs.GetInt(savePanelKey) == 0)
        {
            if (!PlayerPrefs.HasKey(totalCountKey))
            {
                PlayerPrefs.SetInt(totalCountKey, 1);
            }
            else
            {
                PlayerPrefs.SetInt(totalCountKey, PlayerPrefs.GetInt(totalCountKey) + 1);
            }
            if (!PlayerPrefs.HasKey(playCountKey))
            {
                PlayerPrefs.SetInt(playCountKey, 1);
            }
            else
            {
                PlayerPrefs.SetInt(playCountKey, PlayerPrefs.GetInt(playCountKey) + 1);
            }
        }
    }
}

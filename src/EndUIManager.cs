/*
 * Runs the game-over screen. Awake localizes the labels and the record badge by the saved
 * language. Start then reports and displays the finished round's values for the current mode,
 * reading PlayerPrefs keys chosen per mode. ShowScores fills the four texts first, and the badge
 * check and font sizing parse those texts back, so they depend on that order. The buttons restart
 * the same mode (counting the play and loading its scene), return home, or handle the rating
 * prompt, and AddPlayCount and PressNotComment both change the shared "Count" key.
 */
using System;
using CalbeTor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class EndUIManager : MonoBehaviour
{
    /// <summary>
    /// Its text is parsed back as an int by ShowNewRecord and AdjustScoreFontSize, so it must hold
    /// a plain number when they run.
    /// </summary>
    public Text ScoreTxt;

    public Text BestTxt;

    public Text MaxNumTxt;

    public Text CountTxt;

    public Text AgainTxt;

    public Text OverTxt;

    public Text BestLanguageTxt;

    /// <summary>
    /// In each language pair of label objects (MaxCh/MaxEn, CountCn/CountEn), Awake activates only
    /// the matching half, and nothing here deactivates the other.
    /// </summary>
    public GameObject MaxCh;

    public GameObject MaxEn;

    public GameObject CountCn;

    public GameObject CountEn;

    /// <summary>
    /// Record badge: Awake sets its sprite per language and hides it, and ShowNewRecord later
    /// decides whether it appears.
    /// </summary>
    public GameObject New;


    const string NewChinesePath = "Sprites/Chinese/new";

    const string NewEnglishPath = "Sprites/English/new";

    public GameObject CommentPanel;

    public Text CommentChTxt;

    public Text CommentEnTxt;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        
        // Language 1 selects the Chinese texts and assets; any other value falls to English.
        if (GameProgress.GetInstance().Language == 1)
        {
            MaxCh.SetActive(true);
            CountCn.SetActive(true);
            BestLanguageTxt.text = "最佳";
            OverTxt.text = "游戏结束";
            AgainTxt.text = "重试";
            New.GetComponent<Image>().sprite = Resources.Load<Sprite>(NewChinesePath);
            
            CommentChTxt.gameObject.SetActive(true);
        }
        else
        {
            MaxEn.SetActive(true);
            CountEn.SetActive(true);
            BestLanguageTxt.text = "Best";
            OverTxt.text = "Game Over";
            AgainTxt.text = "Again";
            New.GetComponent<Image>().sprite = Resources.Load<Sprite>(NewEnglishPath);
            CommentEnTxt.gameObject.SetActive(true);
        }

        // Hidden here so the badge appears only if ShowNewRecord turns it on once Start has shown
        // the scores.
        New.SetActive(false);
    }

    private void TrackScore(string modeCode, int score)
    {
        // The mode code is appended to the event name, so MergeSeven with score 340 sends
        // "Score_Mode07" with the value "340".
        TrackEvent.Track("Score_Mode" + modeCode, "Score", score.ToString());
    }

    // Use this for initialization
    void Start()
    {
        IAPInternal.ResetPurchaseForeground();
        Debug.LogFormat("--play end count {0}",PlayerPrefs.GetInt("Count"));
        
        AdBridge.instance.UnlockAding();
        
        // Both ad-break callbacks are cleared before the "EndStart" timing is triggered.
        InterTiming.Instance.SetAdBreakBefore(null);
        InterTiming.Instance.SetAdBreakAfter(null);
        InterTiming.Instance.InterShowTiming("EndStart");

        // 结束界面根据模式显示分数
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                TrackScore("01",PlayerPrefs.GetInt("Model1Score"));
                ShowScores("Model1Score", "Model1BestScore", "Model1MaxNum", "Model1PlayCount");
                break;
            case GameProgress.Mode.MatchTwo:
                TrackScore("02",PlayerPrefs.GetInt("Model2Score"));
                ShowScores("Model2Score", "Model2BestScore", "Model2MaxNum", "Model2PlayCount");
                break;
            case GameProgress.Mode.AddThree:
                TrackScore("03",PlayerPrefs.GetInt("Model3Score"));
                ShowScores("Model3Score", "Model3BestScore", "Model3MaxNum", "Model3PlayCount");
                // Only AddThree clears its stored score, and it does so after ShowScores has read
                // it; resetting first would display 0. It also sets the two counters to 2 and
                // resets that mode's round state.
                PlayerPrefs.SetInt("Model3Score", 0);
                PlayerPrefs.SetInt("Model3PutoffCount", 2);
                PlayerPrefs.SetInt("Model3FreashCount", 2);
                GameProgress.GetInstance().ResetRound((GameProgress.Mode.AddThree));
                break;
            case GameProgress.Mode.MergeSeven:
                TrackScore("07",PlayerPrefs.GetInt("ModeSevenScore"));
                ShowScores("ModeSevenScore", "ModeSevenBest", "ModeSevenNumber", "ModeSevenCount");
                break;
            case GameProgress.Mode.MakeTen:
                TrackScore("10",PlayerPrefs.GetInt("ModeTenScore"));
                ShowScores("ModeTenScore", "ModeTenBest", "ModeTenNumber", "ModeTenCount");
                break;
            case GameProgress.Mode.TwoN:
                TrackScore("20",PlayerPrefs.GetInt("ModeTwonScore"));
                ShowScores("ModeTwonScore", "ModeTwonBest", "ModeTwonNumber", "ModeTwonCount");
                break;
        }
        
    }

    /// <summary>
    /// 点击Again按钮, 加载游戏场景
    /// 模式为01时加载Model1
    /// 模式为02时加载Model2
    /// 模式为03时加载Model3
    /// 模式为07时加载Model7
    /// 模式为10时加载OtherMode
    /// 模式为20时加载OtherMode
    /// </summary>
    public void PressAgain()
    {
        GameProgress.EntrySource = "EndPressAgain";
        BtnMusicManager.Instance.PlayClickSound();

        // There is no default case. For an unmatched mode the click sound plays and
        // EntrySource is set, but no scene loads and no count changes.
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                AddPlayCount("Model1PlayCount");
                // The entry is reported before the scene loads. MakeTen and TwoN share the
                // "OtherMode" scene, which tells them apart by CurrentMode.
                GameProgress.ReportEntryMode("01");
                SceneManager.LoadScene("Model1");
                break;
            case GameProgress.Mode.MatchTwo:
                AddPlayCount("Model2PlayCount");
                GameProgress.ReportEntryMode("02");
                SceneManager.LoadScene("Model2");
                break;
            case GameProgress.Mode.AddThree:
                AddPlayCount("Model3PlayCount");
                GameProgress.ReportEntryMode("03");
                SceneManager.LoadScene("Model3");
                break;
            case GameProgress.Mode.MergeSeven:
                AddPlayCount("ModeSevenCount");
                GameProgress.ReportEntryMode("07");
                SceneManager.LoadScene("Model7");
                break;
            case GameProgress.Mode.MakeTen:
                AddPlayCount("ModeTenCount");
                GameProgress.ReportEntryMode("10");
                SceneManager.LoadScene("OtherMode");
                break;
            case GameProgress.Mode.TwoN:
                AddPlayCount("ModeTwonCount");
                GameProgress.ReportEntryMode("20");
                SceneManager.LoadScene("OtherMode");
                break;
        }
    }

    /// <summary>
    /// Going home loads "Start" without changing any play count.
    /// </summary>
    public void PressHome()
    {
        BtnMusicManager.Instance.PlayClickSound();
        SceneManager.LoadScene("Start");
    }
    
    /// <summary>
    /// 点击评论按钮
    /// </summary>
    public void PressComment()
    {
        BtnMusicManager.Instance.PlayClickSound();
        // Stores 1 under "ShowComment" and hides the panel before handing off to the rating
        // request.
        PlayerPrefs.SetInt("ShowComment", 1);
        CommentPanel.SetActive(false);
        Rate.instance.RateStar();
    }
    /// <summary>
    /// 从评论按钮返回
    /// </summary>
    public void PressNotComment()
    {
        BtnMusicManager.Instance.PlayClickSound();
        // Declining sets the shared "Count" back to 0, the same key AddPlayCount raises on every
        // restart, so that tally starts again.
        PlayerPrefs.SetInt("Count", 0);
        
        CommentPanel.SetActive(false);
    }
    
    /// <summary>
    /// 显示本局分数、最佳分数、最大数字和游戏场次
    /// </summary>
    private void ShowScores(string scoreKey, string bestKey, string maxNumKey, string playCountKey)
    {
        // PlayerPrefs.GetInt returns 0 for a key never written, so a mode not yet played shows
        // zeros.
        ScoreTxt.text = PlayerPrefs.GetInt(scoreKey).ToString();
        BestTxt.text = PlayerPrefs.GetInt(bestKey).ToString();
        MaxNumTxt.text = PlayerPrefs.GetInt(maxNumKey).ToString();
        CountTxt.text = PlayerPrefs.GetInt(playCountKey).ToString();

        // Both of these steps parse the texts written just above, so they must come after the
        // assignments.
        ShowNewRecord();
        TextFontScaler.ApplyScoreFontSizes(BestTxt,MaxNumTxt);
        AdjustScoreFontSize();
    }

    /// <summary>
    /// 是否破纪录, 如果破纪录显示New标记
    /// </summary>
    private void ShowNewRecord()
    {
        // A score equal to the stored best shows the badge: score 120 with best 120 shows it, and
        // 90 with best 120 hides it. A fresh mode with both values at 0 also shows it.
        New.SetActive(int.Parse(ScoreTxt.text) == int.Parse(BestTxt.text));
    }

    /// <summary>
    /// 游戏场次+1
    /// </summary>
    private void AddPlayCount(string countKey)
    {
        // Both the mode's own count and the shared "Count" rise by one per restart; for example,
        // ModeTenCount goes from 4 to 5 while Count goes from 2 to 3.
        PlayerPrefs.SetInt(countKey, PlayerPrefs.GetInt(countKey) + 1);
        PlayerPrefs.SetInt("Count", PlayerPrefs.GetInt("Count") + 1);
    }
    // 根据分数显示不同大小
    private void AdjustScoreFontSize()
    {
        // The size steps down with the number of digits: up to five digits gets 100, six 95, seven
        // 85, eight 78 and nine 73, so 250000 gets 95. Negative scores and ten-digit scores fall
        // through to 63.
        int score = int.Parse(ScoreTxt.text);
        if (score >= 0 && score <= 99999)
        {
            ScoreTxt.fontSize = 100;
        }
        else if (score >= 100000 && score <= 999999)
        {
            ScoreTxt.fontSize = 95;
        }
        else if (score >= 1000000 && score <= 9999999)
        {
            ScoreTxt.fontSize = 85;
        }
        else if (score >= 10000000 && score <= 99999999)
        {
            ScoreTxt.fontSize = 78;
        }
        else if (score >= 10000000 && score <= 999999999)
        {
            ScoreTxt.fontSize = 73;
        }
        else
        {
            ScoreTxt.fontSize = 63;
        }
    }

}

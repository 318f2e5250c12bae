using System.Collections;
using CalbeTor;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shared screen of the six modes (base of OneUIManager, TwoUIManager, ThreeUIManager,
/// SevenUIManager and TwoModeUIManager): score and best, sound, tool buttons and totals, the crazy
/// time bonus phase, the free-tools timer, the shake tip, restart and the end of the game.
/// </summary>
public class CommonUIManager : MonoBehaviour
{
    public GameObject InitManager;
    /// <summary>
    /// The board input object: the mode's Ctrl script and its BoxCollider2D.
    /// </summary>
    public GameObject CtrlManager;
    public GameObject TeachPanel;
    public Image TeachOnePic;
    public Image TeachTwoPic;

    public Text ScoreTxt;
    public Text BestScoreTxt;
    public GameObject Good;
    public GameObject ScorePopPrefab;

    public GameObject GameControls;
    public Text PopTipTxt;

    public Image SoundImg;
    public GameObject ScoreMusicManager;
    public GameObject OprationMusicManager;
    /// <summary>
    /// Move and combo clips; Plus One indexes 0 to 8.
    /// </summary>
    public AudioClip[] ClipArray;

    public Button ScciorBtn;
    public Button FreashBtn;
    public Text TotalScciorTxt;
    public Text TotalFreashTxt;
    public Text TotalNextOneTxt;
    /// <summary>
    /// The scissors view: a Camera, enabled while the scissors are selected.
    /// </summary>
    public GameObject ScciorCamera;
    public GameObject ShakeTip;
    public GameObject FreePanel;
    public Text FreeTimeTxt;

    public Image[] ProgressImgs;
    public GameObject CrazyTimePanel;
    public Text CrazyTimeTxt;
    /// <summary>
    /// The effects layer over the board, where the crazy-time decor rises.
    /// </summary>
    public GameObject crazyParticle;
    public GameObject ScrollDecorPrefab;

    public GameObject ModeCh;
    public GameObject ModeEn;

    // The bonus phase lasts 30 seconds (GameProgress.GetCrazyTimeProgress); CrazyTimeElapsed counts
    // it down to 0, and 0 means no crazy time.
    internal const float CrazyTimeSeconds = 30f;
    // The countdown clip plays this many seconds before crazy time ends.
    private const float CrazyCountdownSeconds = 3f;
    // A rising decor sprite is spawned this often during crazy time.
    private const float DecorInterval = 0.25f;
    // The praise pop-up stays this long.
    private const float PopSeconds = 1f;
    // Idle seconds before the tool buttons shake.
    private const float ShakeTipSeconds = 10f;
    // Free tools come back this many seconds after they were last taken.
    private const int FreeToolSeconds = 300;

    // Per-mode tool counts, indexed by (int)GameProgress.Mode (1 to 6).
    private static readonly string[] ScissorKeys = { null, "Model1PutoffCount", "Model2PutoffCount", "Model3PutoffCount", "ModeSevenSccior", "ModeTenSccior", "ModeTwonSccior" };
    private static readonly string[] RefreshKeys = { null, "Model1FreashCount", "Model2FreashCount", "Model3FreashCount", "ModeSevenFreash", "ModeTenFreash", "ModeTwonFreash" };

    // Progress segment colours (the palette of TextFontScaler.SetImageColorsByState).
    private static readonly Color EmptyColor = new Color(0.68f, 0.75f, 0.76f, 1f);
    private static readonly Color FilledColor = new Color(0.95f, 0.62f, 0.47f, 1f);
    private static readonly Color CrazyColor = new Color(0.81f, 0.8f, 0.46f, 1f);

    private float decorTimer;
    private float popTimer;
    private bool popShown;
    private float shakeIdle;
    private bool gameEnded;

    /// <summary>
    /// Awake of every mode screen: no tool is selected, the scissors view and the crazy-time
    /// panel are off, and the sound icon follows the Sound key.
    /// </summary>
    public void InitializeUi(Sprite soundOn, Sprite soundOff)
    {
        // GameProgress outlives the scene, so a tool picked before a reload is dropped here.
        GameProgress.GetInstance().CurrentTool = GameProgress.ToolSelect.None;
        ScciorCamera.GetComponent<Camera>().enabled = false;
        CrazyTimePanel.SetActive(false);
        if (!HasRefresh())
        {
            FreashBtn.interactable = false;
        }
        SoundImg.sprite = PlayerPrefs.GetInt("Sound") == 1 ? soundOn : soundOff;
    }

    /// <summary>
    /// The tutorial's button (first visit): the panel closes and the board is built and takes
    /// input.
    /// </summary>
    public void CloseTeachPanel()
    {
        BtnMusicManager.Instance.PlayClickSound();
        TeachPanel.SetActive(false);
        InitManager.SetActive(true);
        CtrlManager.SetActive(true);
    }

    public void ToggleSound(Sprite soundOn, Sprite soundOff)
    {
        // The flag is written first so the click sound and the music follow the new setting.
        int sound = PlayerPrefs.GetInt("Sound") == 1 ? 0 : 1;
        PlayerPrefs.SetInt("Sound", sound);
        BtnMusicManager.Instance.PlayClickSound();
        MusicManager.Instance.SyncPlaybackWithSetting();
        SoundImg.sprite = sound == 1 ? soundOn : soundOff;
    }

    /// <summary>
    /// A tool button is usable while both its count in this game and the stock are above 0;
    /// the refresh button only in the modes that have a refresh.
    /// </summary>
    public void RefreshToolButtons(int scissorCount, int refreshCount)
    {
        int totalPut = PlayerPrefs.GetInt("TotalPut");
        int totalFreash = PlayerPrefs.GetInt("TotalFreash");
        TotalScciorTxt.text = totalPut.ToString();
        TotalFreashTxt.text = totalFreash.ToString();
        ScciorBtn.interactable = scissorCount > 0 && totalPut > 0;
        FreashBtn.interactable = refreshCount > 0 && totalFreash > 0 && HasRefresh();
    }

    /// <summary>
    /// The tool counts of MakeTen and TwoN, read again when their board is built.
    /// </summary>
    public void ReloadToolCounts()
    {
        RefreshToolButtons(ToolCount(ScissorKeys), ToolCount(RefreshKeys));
    }

    /// <summary>
    /// Lights the progress segments: the round score towards the mode's target, or while crazy
    /// time runs, the time left, with the lit segments flashing.
    /// </summary>
    public void UpdateProgressColors()
    {
        GameProgress progress = GameProgress.GetInstance();
        bool crazy = progress.CrazyTimeElapsed > 0f;
        float value = crazy ? progress.GetCrazyTimeProgress() : progress.GetRoundProgress(progress.CurrentMode);
        // A segment lights as soon as its share is begun.
        int lit = (int)System.Math.Ceiling(value * ProgressImgs.Length - 0.001f);
        for (int i = 0; i < ProgressImgs.Length; i++)
        {
            ProgressFlash flash = ProgressImgs[i].GetComponent<ProgressFlash>();
            if (crazy && i < lit)
            {
                if (!flash.IsFlashing())
                {
                    flash.SetStartColor(Color.white);
                    flash.SetColor(CrazyColor);
                    flash.StartFlash(0.3f);
                }
            }
            else
            {
                if (flash.IsFlashing())
                {
                    flash.KillTweens();
                }
                ProgressImgs[i].color = i < lit ? FilledColor : EmptyColor;
            }
        }
    }

    /// <summary>
    /// Timer callback of GameProgress.TryStartCrazyTime: starts the 30-second bonus phase with
    /// double score, its panel, sound, music and confetti. The round is used up at once, so the
    /// next crazy time needs the target score again (and AddRoundScore ignores score meanwhile).
    /// </summary>
    public void StartCrazyTimePanel()
    {
        GameProgress progress = GameProgress.GetInstance();
        GameProgress.Mode mode = progress.CurrentMode;
        if (progress.CrazyTimeElapsed > 0f || gameEnded)
        {
            return;
        }
        progress.RoundScore = 0;
        GameProgress.SaveRoundScore(mode, 0);
        progress.RoundNum++;
        GameProgress.SaveRoundNum(mode, progress.RoundNum);

        progress.CrazyTimeElapsed = CrazyTimeSeconds;
        // Armed for the countdown clip near the end.
        progress.CrazyTipReady = true;
        CrazyTimePanel.SetActive(true);
        CrazyTimeTxt.text = ((int)CrazyTimeSeconds).ToString();
        CrazyTimeAudioManager.instance.PlayCrazyTimeSound(CrazyTimeSound.Start, ScoreMusicManager.GetComponent<AudioSource>());
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            MusicManager.Instance.PlayWithFadeIn(1, true, 0.5f, 0.5f);
        }
        SuccessEffect.instance.PlayEffect();
        UpdateProgressColors();
    }

    /// <summary>
    /// Counts crazy time down each frame; at 0 the bonus phase ends.
    /// </summary>
    public void UpdateCrazyTimer()
    {
        GameProgress progress = GameProgress.GetInstance();
        if (progress.CrazyTimeElapsed <= 0f)
        {
            return;
        }
        progress.CrazyTimeElapsed -= Time.deltaTime;
        if (progress.CrazyTipReady && progress.CrazyTimeElapsed <= CrazyCountdownSeconds)
        {
            progress.CrazyTipReady = false;
            CrazyTimeAudioManager.instance.PlayCrazyTimeSound(CrazyTimeSound.Countdown, ScoreMusicManager.GetComponent<AudioSource>());
        }
        if (progress.CrazyTimeElapsed > 0f)
        {
            CrazyTimeTxt.text = ((int)System.Math.Ceiling(progress.CrazyTimeElapsed)).ToString();
            return;
        }
        EndCrazyTime();
        // An interstitial may follow CrazyAdWaitTimes seconds later; after the first crazy time
        // of a game only when CrazyFirstCheck is on.
        if (progress.RoundNum > 1 || Configuration.CrazyFirstCheck > 0)
        {
            StartCoroutine(ShowCrazyTimeAd());
        }
    }

    private void EndCrazyTime()
    {
        GameProgress progress = GameProgress.GetInstance();
        progress.CrazyTimeElapsed = 0f;
        progress.CrazyTipReady = false;
        CrazyTimePanel.SetActive(false);
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            MusicManager.Instance.PlayWithFadeIn(0, true, 0.5f, 0.5f);
        }
        UpdateProgressColors();
    }

    private IEnumerator ShowCrazyTimeAd()
    {
        yield return new WaitForSeconds(Configuration.CrazyAdWaitTimes);
        if (!gameEnded && GameProgress.GetInstance().CrazyTimeElapsed <= 0f)
        {
            UseTiming.Instance.TryShowInterImmediate("CrazyTime");
        }
    }

    /// <summary>
    /// Play time of this game (StatTimer), saved and reported each whole second; the tutorial
    /// does not count.
    /// </summary>
    public void TrackPlayTime()
    {
        GameProgress progress = GameProgress.GetInstance();
        GameProgress.Mode mode = progress.CurrentMode;
        if (gameEnded || !CtrlManager.activeInHierarchy)
        {
            return;
        }
        int before = (int)progress.StatTimer;
        progress.StatTimer += Time.deltaTime;
        int seconds = (int)progress.StatTimer;
        if (seconds != before)
        {
            progress.SaveStatTimer(mode, seconds);
            progress.ReportTimer(mode, seconds, false);
        }
    }

    /// <summary>
    /// Free tools come back FreeToolSeconds after they were last taken (VideoTimeAboutFreash,
    /// seconds since 2018): until then the time left shows, then the offer.
    /// </summary>
    public void UpdateFreePanelTimer()
    {
        int now = TextFontScaler.GetSecondsSince2018();
        if (!PlayerPrefs.HasKey(GameProgress.VideoTimeAboutFreash))
        {
            PlayerPrefs.SetInt(GameProgress.VideoTimeAboutFreash, now);
        }
        int left = FreeToolSeconds - (now - PlayerPrefs.GetInt(GameProgress.VideoTimeAboutFreash));
        bool ready = left <= 0;
        FreePanel.SetActive(ready);
        FreeTimeTxt.text = ready ? "" : string.Format("{0:00}:{1:00}", left / 60, left % 60);
    }

    /// <summary>
    /// The free-tools offer: a rewarded video gives one scissors and one refresh to the stock.
    /// </summary>
    public void PressFreeTools()
    {
        BtnMusicManager.Instance.PlayClickSound();
        if (!VideoAD.instance.VideoReady())
        {
            ShowPopUp("No resources", "暂无广告资源");
            return;
        }
        VideoAD.instance.SetFailCallback(PreloadVideoAd);
        VideoAD.instance.SetRewardCallback(GetFreeTools);
        VideoAD.instance.ShowADVideo("RewardFreeTools");
    }

    private void GetFreeTools()
    {
        GameProgress.ReportWatchVideo("GetScissors_Free");
        GameProgress.ReportWatchVideo("GetRefresh_Free");
        PlayerPrefs.SetInt("TotalPut", PlayerPrefs.GetInt("TotalPut") + 1);
        PlayerPrefs.SetInt("TotalFreash", PlayerPrefs.GetInt("TotalFreash") + 1);
        PlayerPrefs.SetInt(GameProgress.VideoTimeAboutFreash, TextFontScaler.GetSecondsSince2018());
        RefreshToolButtons(ToolCount(ScissorKeys), ToolCount(RefreshKeys));
        UpdateFreePanelTimer();
    }

    public void ResetShakeTip()
    {
        shakeIdle = 0f;
        ShakeTip.SetActive(false);
    }

    /// <summary>
    /// After ShakeTipSeconds without a touch, a usable tool button shakes and the tip shows
    /// until the next touch.
    /// </summary>
    public void ShowToolShakeTip()
    {
        if (Input.touchCount > 0 || GameProgress.GetInstance().CurrentTool != GameProgress.ToolSelect.None)
        {
            ResetShakeTip();
            return;
        }
        shakeIdle += Time.deltaTime;
        if (shakeIdle < ShakeTipSeconds)
        {
            return;
        }
        shakeIdle = 0f;
        Button button = ScciorBtn.interactable ? ScciorBtn : FreashBtn;
        if (!button.interactable || !button.gameObject.activeInHierarchy)
        {
            return;
        }
        ShakeTip.SetActive(true);
        button.transform.DOScale(new Vector3(1.15f, 1.15f, 1f), 0.15f).SetLoops(4, LoopType.Yoyo);
    }

    /// <summary>
    /// Rising decor sprites in the effects layer, while crazy time runs.
    /// </summary>
    public void SpawnScrollDecor()
    {
        decorTimer -= Time.deltaTime;
        if (decorTimer > 0f)
        {
            return;
        }
        decorTimer = DecorInterval;
        Vector3 pos = new Vector3(Random.Range(-5f, 5f), -10f, 0f);
        GameObject decor = Instantiate(ScrollDecorPrefab, pos, Quaternion.identity);
        decor.transform.SetParent(crazyParticle.transform, true);
    }

    /// <summary>
    /// A pop-up that was switched on pops in and is switched off PopSeconds later.
    /// </summary>
    public void HidePopAfterAnimation(GameObject pop)
    {
        if (!pop.activeSelf)
        {
            popShown = false;
            return;
        }
        if (!popShown)
        {
            popShown = true;
            popTimer = 0f;
            pop.transform.localScale = Vector3.zero;
            pop.transform.DOScale(Vector3.one, 0.2f);
        }
        popTimer += Time.deltaTime;
        if (popTimer >= PopSeconds)
        {
            pop.SetActive(false);
            popShown = false;
        }
    }

    /// <summary>
    /// Restart button: the saved game is dropped, the play counts go up and the scene loads
    /// again as a new game.
    /// </summary>
    public void Restart(string savePanelKey, string playCountKey, string totalCountKey)
    {
        BtnMusicManager.Instance.PlayClickSound();
        PlayerPrefs.SetInt(savePanelKey, 0);
        PlayerPrefs.SetInt(playCountKey, PlayerPrefs.GetInt(playCountKey) + 1);
        PlayerPrefs.SetInt(totalCountKey, PlayerPrefs.GetInt(totalCountKey) + 1);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ShowPopUp(string english, string chinese)
    {
        PopTipTxt.text = GameProgress.GetInstance().Language == 1 ? chinese : english;
        PopTipTxt.gameObject.SetActive(true);
    }

    /// <summary>
    /// Before the revive panel shows: the feed ad is hidden and a video is loaded if none is.
    /// </summary>
    public void PrepareReliveAd()
    {
        LantaraSetup.instance.HiddenFeedAd();
        if (!VideoAD.instance.VideoReady())
        {
            PreloadVideoAd();
        }
    }

    public void PreloadVideoAd()
    {
        VideoAD.instance.PreLoadVideo();
    }

    public void SetGameControlsActive(bool active)
    {
        GameControls.SetActive(active);
    }

    /// <summary>
    /// Adds to the stored score; a new best is stored and reported to the leaderboard.
    /// </summary>
    public void AddScore(string scoreKey, string bestKey, string leaderboardId, int value)
    {
        int score = PlayerPrefs.GetInt(scoreKey) + value;
        PlayerPrefs.SetInt(scoreKey, score);
        int best = PlayerPrefs.GetInt(bestKey);
        if (score > best)
        {
            best = score;
            PlayerPrefs.SetInt(bestKey, best);
            ReportScore(best, leaderboardId);
        }
        ScoreTxt.text = score.ToString();
        BestScoreTxt.text = best.ToString();
        TextFontScaler.ApplyIntPairFontSizes(ScoreTxt, BestScoreTxt);
    }

    /// <summary>
    /// A floating "+score" (with "x2" during crazy time) rises from the tile and flies to the
    /// score label.
    /// </summary>
    public void ShowScorePop(GameObject target, int score, int multiple)
    {
        GameObject pop = Instantiate(ScorePopPrefab, target.transform.position, Quaternion.identity);
        pop.GetComponentInChildren<TextMesh>().text = multiple > 1 ? "+" + score + " x" + multiple : "+" + score;
        pop.GetComponent<RewardProgress>().targetPosition = ScoreTxt.transform.position;
    }

    /// <summary>
    /// After a scissors removal: one use fewer in this game and in the stock, the scissors view
    /// closes and the buttons follow the counts.
    /// </summary>
    public void ApplyScissorUse(string countKey)
    {
        PlayerPrefs.SetInt(countKey, PlayerPrefs.GetInt(countKey) - 1);
        PlayerPrefs.SetInt("TotalPut", PlayerPrefs.GetInt("TotalPut") - 1);
        GameProgress.ReportUseProp("Scissors_" + GameProgress.GetInstance().CurrentMode);
        SelectScissors(false);
        RefreshToolButtons(PlayerPrefs.GetInt(countKey), ToolCount(RefreshKeys));
    }

    /// <summary>
    /// Keeps the largest number ever reached in this mode (what the menu and the end screen show).
    /// </summary>
    public void RecordMaxChessNumber(GameObject[,] board, string maxKey)
    {
        int max = PlayerPrefs.GetInt(maxKey);
        bool changed = false;
        foreach (GameObject cell in board)
        {
            if (cell == null)
            {
                continue;
            }
            // Merge Seven updates RealNum only when its chain settles, so the label counts too.
            int num = cell.GetComponent<Chess>().RealNum;
            int shown;
            if (int.TryParse(cell.GetComponentInChildren<TextMesh>().text, out shown) && shown > num)
            {
                num = shown;
            }
            if (num > max)
            {
                max = num;
                changed = true;
            }
        }
        if (changed)
        {
            PlayerPrefs.SetInt(maxKey, max);
        }
    }

    /// <summary>
    /// Game over: the next visit starts a new game; the max number and the best score are kept,
    /// the best goes to the leaderboard (none when leaderboardId is null) and the play time is
    /// reported.
    /// </summary>
    public void SaveGameResult(string savePanelKey, string maxNumKey, string scoreKey, string bestKey, GameObject[,] board, string leaderboardId)
    {
        GameProgress progress = GameProgress.GetInstance();
        PlayerPrefs.SetInt(savePanelKey, 0);
        RecordMaxChessNumber(board, maxNumKey);
        int best = System.Math.Max(PlayerPrefs.GetInt(scoreKey), PlayerPrefs.GetInt(bestKey));
        PlayerPrefs.SetInt(bestKey, best);
        ReportScore(best, leaderboardId);
        SelectScissors(false);
        progress.ReportTimer(progress.CurrentMode, (int)progress.StatTimer, true);
    }

    /// <summary>
    /// The end-of-game board: input stops, crazy time ends, the tiles pulse one after another,
    /// then UseTiming may show an interstitial and the End scene loads.
    /// </summary>
    public void EndGame(GameObject[,] board)
    {
        if (gameEnded)
        {
            return;
        }
        gameEnded = true;
        CtrlManager.GetComponent<BoxCollider2D>().enabled = false;
        if (GameProgress.GetInstance().CrazyTimeElapsed > 0f)
        {
            EndCrazyTime();
        }
        float delay = 0f;
        foreach (GameObject cell in board)
        {
            if (cell == null || !cell.activeInHierarchy)
            {
                continue;
            }
            cell.transform.DOScale(cell.transform.localScale * 1.2f, 0.15f).SetDelay(delay).SetLoops(2, LoopType.Yoyo);
            delay += 0.04f;
        }
        StartCoroutine(LoadEndScene(delay + 1f));
    }

    private IEnumerator LoadEndScene(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        UseTiming.Instance.TryShowTimedInter("GameOver");
        SceneManager.LoadScene("End");
    }

    /// <summary>
    /// Scissors button: selects the scissors (the next tile tapped is removed by the mode's Ctrl
    /// manager), or puts them back when they are selected.
    /// </summary>
    public void PressScciorBtn()
    {
        BtnMusicManager.Instance.PlayClickSound();
        if (GameProgress.GetInstance().CurrentTool == GameProgress.ToolSelect.Sccior)
        {
            SelectScissors(false);
            return;
        }
        if (ToolReady(ScissorKeys, "TotalPut", ScciorBtn))
        {
            SelectScissors(true);
        }
    }

    /// <summary>
    /// Refresh button: deals the waiting piece again (MergeSeven) or the next number (MatchTwo,
    /// AddThree), using one refresh.
    /// </summary>
    public void PressFreashBtn()
    {
        BtnMusicManager.Instance.PlayClickSound();
        GameProgress progress = GameProgress.GetInstance();
        if (progress.CurrentTool != GameProgress.ToolSelect.None || !HasRefresh() || !ToolReady(RefreshKeys, "TotalFreash", FreashBtn))
        {
            return;
        }
        switch (progress.CurrentMode)
        {
            case GameProgress.Mode.MergeSeven:
                SevenCtrlManager.Instance.ToMenuRotateAni();
                break;
            case GameProgress.Mode.AddThree:
                ThreeUIManager.Instance.ShowNextNumber();
                break;
            case GameProgress.Mode.MatchTwo:
                TwoUIManager.Instance.UpdateNextNumberFromControl();
                break;
        }
        string key = RefreshKeys[(int)progress.CurrentMode];
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - 1);
        PlayerPrefs.SetInt("TotalFreash", PlayerPrefs.GetInt("TotalFreash") - 1);
        GameProgress.ReportUseProp("Refresh_" + progress.CurrentMode);
        RefreshToolButtons(ToolCount(ScissorKeys), PlayerPrefs.GetInt(key));
    }

    /// <summary>
    /// The pooled particle child is switched off once its system has stopped. The pooled object's
    /// Particle script does the same and returns it to the pool; whichever comes first.
    /// </summary>
    public void ParticleAutoDistroy(GameObject particle)
    {
        StartCoroutine(SwitchOffParticle(particle));
    }

    private IEnumerator SwitchOffParticle(GameObject particle)
    {
        ParticleSystem system = particle.GetComponentInChildren<ParticleSystem>();
        while (particle.activeInHierarchy && !system.isStopped)
        {
            yield return null;
        }
        particle.SetActive(false);
    }

    /// <summary>
    /// Gates a tool button by the board (TextFontScaler.UpdateButtonInteractable), the count in
    /// this game and the stock; only while the board takes input.
    /// </summary>
    private bool ToolReady(string[] keys, string totalKey, Button button)
    {
        string key = keys[(int)GameProgress.GetInstance().CurrentMode];
        GameObject[,] board = CurrentBoard();
        // Not before the board is built (tutorial) nor while a move runs.
        if (board[0, 0] == null || !CtrlManager.GetComponent<BoxCollider2D>().enabled)
        {
            return false;
        }
        TextFontScaler.UpdateButtonInteractable(key, button, board);
        button.interactable = button.interactable && PlayerPrefs.GetInt(totalKey) > 0;
        return button.interactable;
    }

    private void SelectScissors(bool on)
    {
        GameProgress progress = GameProgress.GetInstance();
        progress.CurrentTool = on ? GameProgress.ToolSelect.Sccior : GameProgress.ToolSelect.None;
        ScciorCamera.GetComponent<Camera>().enabled = on;
        if (progress.CurrentMode != GameProgress.Mode.MergeSeven)
        {
            return;
        }
        if (on)
        {
            // The waiting piece is put away while the scissors are out.
            SevenCtrlManager.Instance.HideNewChessArray();
        }
        else
        {
            bool pair = progress.FreshState == GameProgress.ModeSevenFreashCount.Two;
            SevenInitManager.Instance.NewChessArray[pair ? 1 : 0].SetActive(true);
            SevenInitManager.Instance.Rotate.gameObject.SetActive(pair);
        }
    }

    private GameObject[,] CurrentBoard()
    {
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                return OneInitManager.Instance.ChessArray;
            case GameProgress.Mode.MatchTwo:
                return TwoInitManager.Instance.ChessArray;
            case GameProgress.Mode.AddThree:
                return ThreeInitManager.Instance.ChessArray;
            case GameProgress.Mode.MergeSeven:
                return SevenInitManager.Instance.ChessArray;
            case GameProgress.Mode.MakeTen:
                return TenInitManager.Instance.ChessArray;
            default: // TwoN
                return TwoNInitManager.Instance.ChessArray;
        }
    }

    // Only these modes have a refresh in their code.
    private static bool HasRefresh()
    {
        GameProgress.Mode mode = GameProgress.GetInstance().CurrentMode;
        return mode == GameProgress.Mode.MatchTwo || mode == GameProgress.Mode.AddThree || mode == GameProgress.Mode.MergeSeven;
    }

    private static int ToolCount(string[] keys)
    {
        return PlayerPrefs.GetInt(keys[(int)GameProgress.GetInstance().CurrentMode]);
    }

    private static void ReportScore(int best, string leaderboardId)
    {
        if (leaderboardId != null)
        {
            Leaderboard.instance.ReportScore(best, leaderboardId);
        }
    }
}

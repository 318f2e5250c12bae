/*
 * Keeps one persistent object that tracks play time since the last interstitial ad and decides
 * when to show the next one. The elapsed time is restored from the countTime PlayerPrefs entry in
 * Start, advanced every frame in Update, written back by the SaveTiming listener, and zeroed by
 * ResetTimer after each ad shown. Both Try methods compare it with 1.5 × interCD, or 90 seconds,
 * and preload an ad when the time or readiness check fails.
 */
using DG.Tweening;
using CalbeTor;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UseTiming : MonoBehaviour
{
    public static UseTiming Instance;

    protected Timing PlayTimer;
    private float interCD = 60;//广告间隔时间
    private void Awake()
    {//保持单例，不会被重复加载
        // A later copy destroys itself and returns before it can replace Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

    }
    void Start()
    {
        Application.targetFrameRate = 60;
        PlayTimer = new Timing();
        // A first run stores 0, so later reads of countTime find a saved value.
        if (PlayerPrefs.HasKey("countTime"))
        {
            PlayTimer.CurrTime = PlayerPrefs.GetFloat("countTime");
        }
        else
        {
            PlayTimer.CurrTime = 0;
            PlayerPrefs.SetFloat("countTime", 0);
        }
        PlayTimer.BeginTiming();
        // The listener is attached after BeginTiming; PlayTimer stays null until Start runs, so
        // the Try methods depend on Start having run.
        PlayTimer.SaveTiming += SaveTimingListener;
    }

    // Update is called once per frame
    void Update()
    {
        PlayTimer.TickTiming(Time.deltaTime);
    }


    /// <summary>
    /// 播放1.5路广告
    /// </summary>
    /// <param name="track">跳转页面统计</param>
    public void TryShowTimedInter(string track)
    {
        Debug.LogFormat("--ThreeTiming check inter show  current time {0} > {1}?", PlayTimer.CurrTime, 1.5f * interCD);
        // When the time and readiness checks pass but the scene is not End and the mode check
        // fails, nothing happens, not even a preload.
        if (PlayTimer.CurrTime >= 1.5 * interCD && AdsManager.instance.IsInterReady())
        {
            // On the End scene the ad shows regardless of mode unlock flags.
            if (SceneManager.GetActiveScene().name.Equals("End"))
            {
                Debug.Log("--ThreeTiming inter end show");
                AdsManager.instance.ShowADInter();
                TrackEvent.Track("InterTiming", "Timing", "End" + track);
                ResetTimer();
            }
            else if (CheckEnableModeShow())
            {
                Debug.Log("--ThreeTiming inter enter enable show");
                AdsManager.instance.ShowADInter();
                TrackEvent.Track("InterTiming", "Timing", track);
                ResetTimer();
            }
        }
        else
        {
            AdsManager.instance.PreLoadInter();
        }

    }


    /// <summary>
    /// 播放1.5倍广告
    /// </summary>
    /// <param name="track"></param>
    public void TryShowInterImmediate(string track)
    {
        Debug.LogFormat("--one two check inter show  current time {0} > {1}?", PlayTimer.CurrTime, 1.5f * interCD);
        // Unlike TryShowTimedInter, no scene or mode check applies; after the reset, the timer is
        // resumed if it was paused.
        if (PlayTimer.CurrTime >= 1.5f * interCD && AdsManager.instance.IsInterReady())
        {
            AdsManager.instance.ShowADInter();
            TrackEvent.Track("InterTiming", "Timing", track);
            ResetTimer();
            if (PlayTimer.IfTimingPause())
            {
                PlayTimer.ContinueTiming();
            }
        }
        else
        {
            AdsManager.instance.PreLoadInter();
        }
    }

    /// <summary>
    /// 检查是否可以播放当前模式
    /// </summary>
    /// <returns></returns>
    private bool CheckEnableModeShow()
    {
        // Each mode has its own PlayerPrefs flag and qualifies only when that flag equals 1; a
        // missing key reads as 0, giving false.
        switch (GameProgress.GetInstance().CurrentMode)
        {
            case GameProgress.Mode.PlusOne:
                if (PlayerPrefs.GetInt("FirstEnterModel1") != 1)
                {
                    return false;
                }
                else return true;
            case GameProgress.Mode.MatchTwo:
                if (PlayerPrefs.GetInt("FirstEnterModel2") != 1)
                {
                    return false;
                }
                else return true;
            case GameProgress.Mode.AddThree:
                if (PlayerPrefs.GetInt("FirstEnterModel3") != 1)
                {
                    return false;
                }
                else return true;
            case GameProgress.Mode.MergeSeven:
                if (PlayerPrefs.GetInt("ModeSevenFirst") != 1)
                {
                    return false;
                }
                else return true;
            case GameProgress.Mode.MakeTen:
                if (PlayerPrefs.GetInt("ModeTenFirst") != 1)
                {
                    return false;
                }
                else return true;
            case GameProgress.Mode.TwoN:
                if (PlayerPrefs.GetInt("ModeTwonFirst") != 1)
                {
                    return false;
                }
                else return true;
            case GameProgress.Mode.None:
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// 计时器超过已保存时间20秒时保存一下计时器
    /// </summary>
    private void SaveTimingListener()
    {
        // Writes only when more than 20 seconds past the saved value; e.g. with 40 saved, a
        // current 61 writes 61 and a current 55 writes nothing.
        if (PlayTimer.CurrTime > PlayerPrefs.GetFloat("countTime") + 20)
        {
            PlayerPrefs.SetFloat("countTime", PlayTimer.CurrTime);
        }
    }
    /// <summary>
    /// 重置计时器
    /// </summary>
    public void ResetTimer()
    {
        // The saved value and the in-memory time are both zeroed before the restart, so timing
        // resumes from 0.
        PlayerPrefs.SetFloat("countTime", 0);
        PlayTimer.CurrTime = PlayerPrefs.GetFloat("countTime");
        PlayTimer.RestartTiming();

    }

    /// <summary>
    /// 获取计时器当前时间
    /// </summary>
    /// <returns></returns>
    public float GetCurrentTime()
    {
        return PlayTimer.CurrTime;
    }
}

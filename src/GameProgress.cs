/*
 * Keeps shared session state in one lazily created object and stores per-mode round progress in
 * PlayerPrefs. AddRoundScore adds score to a round, capped per call, until the stored score
 * reaches a mode-specific target. TryStartCrazyTime then schedules the crazy-time panel. LoadRound
 * and ResetRound keep the in-memory RoundScore, RoundNum and StatTimer in step with their stored
 * keys. The static report methods send entry, reward-video, prop and timer events to tracking
 * services.
 */
using System;
using CalbeTor;
using UnityEngine;

public class GameProgress
{
	/// <summary>
	/// Values run from PlusOne = 1 to None = 7. GetScoreRate subtracts one to index its rate table,
	/// while the CrazyTimeMode key arrays are indexed by the raw value, so PlusOne uses the _1_
	/// keys.
	/// </summary>
	public enum Mode
	{
		PlusOne = 1,
		MatchTwo,
		AddThree,
		MergeSeven,
		MakeTen,
		TwoN,
		None
	}

	public enum ModeSevenFreashCount
	{
		One,
		Two,
		None
	}

	public enum ToolSelect
	{
		Sccior,
		Freash,
		NextOne,
		None
	}

	public const int AddThreeMaxGain = 30;

	/// <summary>
	/// IsFirstEnterMode reads several of these keys through repeated string literals instead of the
	/// constants, so renaming a constant here does not change what that method reads.
	/// </summary>
	public const string ModeKey = "Mode";

	/// <summary>
	/// OnBuyFailed shows the Chinese message when this is 1 and the English one for any other
	/// value.
	/// </summary>
	public int Language;

	public bool IsReady;

	public const string TotalFreash = "TotalFreash";

	public const string TotalPut = "TotalPut";

	public const string TotalNextOne = "TotalNextOne";

	public const string FirstEnterGame = "FirstEnterGame";

	public const string Count = "Count";

	public static string EntrySource;

	public const string Model1BestScore = "Model1BestScore";

	public const string Model2BestScore = "Model2BestScore";

	public const string Model3BestScore = "Model3BestScore";

	public const string Model1Score = "Model1Score";

	public const string Model2Score = "Model2Score";

	public const string Model3Score = "Model3Score";

	public const string Model1MaxNum = "Model1MaxNum";

	public const string Model2MaxNum = "Model2MaxNum";

	public const string Model3MaxNum = "Model3MaxNum";

	public const string SaveModel1Panel = "SaveModel1Panel";

	public const string SaveModel2Panel = "SaveModel2Panel";

	public const string SaveModel3Panel = "SaveModel3Panel";

	public const string Model1PlayCount = "Model1PlayCount";

	public const string Model2PlayCount = "Model2PlayCount";

	public const string Model3PlayCount = "Model3PlayCount";

	public const string Model1Health = "Model1Health";

	/// <summary>
	/// AddRoundScore adds score only while this is exactly 0, and LoadRound and ResetRound set it
	/// back to 0. GetCrazyTimeProgress divides it by the crazy-time length.
	/// </summary>
	public float CrazyTimeElapsed;

	public const string Sound = "Sound";

	/// <summary>
	/// In-memory copy of the stored round score. AddRoundScore updates both copies, but
	/// TryStartCrazyTime and IsRoundPassed read only the stored value.
	/// </summary>
	public int RoundScore;

	public int RoundNum;

	public const string WatchCount = "WatchCount";

	public const string RealEnd = "RealEnd";

	public const string End = "End";

	public const string StayRevive = "StayRevive";

	public const string VideoTimeAboutFreash = "VideoTimeAboutFreash";

	public const string ShowComment = "ShowComment";

	public const string AppleReview = "AppleReview";

	public const string Model1PutoffCount = "Model1PutoffCount";

	public const string Model1FreashCount = "Model1FreashCount";

	public const string Model2PutoffCount = "Model2PutoffCount";

	public const string Model2FreashCount = "Model2FreashCount";

	public const string Model3PutoffCount = "Model3PutoffCount";

	public const string Model3FreashCount = "Model3FreashCount";

	public const string ChessAtlasPath = "Sprites/MyAtlas/Chessatlas";

	public const string SoundOnPath = "Sprites/icon/soundon";

	public const string SoundOffPath = "Sprites/icon/soundoff";

	public const string FirstEnterModel1 = "FirstEnterModel1";

	public const string FirstEnterModel2 = "FirstEnterModel2";

	public const string FirstEnterModel3 = "FirstEnterModel3";

	public const string GoodSpritePath = "Sprites/English/good";

	public const string CoolSpritePath = "Sprites/English/cool";

	public const string WonderfulSpritePath = "Sprites/English/wonderful";

	public const string ModeSevenBest = "ModeSevenBest";

	public const string ModeSevenNumber = "ModeSevenNumber";

	public const string ModeSevenCount = "ModeSevenCount";

	public const string ModeSevenInit = "ModeSevenInit";

	public const string ModeSevenFirst = "ModeSevenFirst";

	public const string ModeSevenScore = "ModeSevenScore";

	public const string ModeSevenFreash = "ModeSevenFreash";

	public const string ModeSevenSccior = "ModeSevenSccior";

	public const string ModeSevenNextOne = "ModeSevenNextOne";

	public const string Panel7File = "panel7.json";

	public const string ModeTenBest = "ModeTenBest";

	public const string ModeTenNumber = "ModeTenNumber";

	public const string ModeTenCount = "ModeTenCount";

	public const string ModeTenInit = "ModeTenInit";

	public const string ModeTenFirst = "ModeTenFirst";

	public const string ModeTenScore = "ModeTenScore";

	public const string ModeTenFreash = "ModeTenFreash";

	public const string ModeTenSccior = "ModeTenSccior";

	public const string Panel2File = "panel2.json";

	public const string ModeTwonBest = "ModeTwonBest";

	public const string ModeTwonNumber = "ModeTwonNumber";

	public const string ModeTwonCount = "ModeTwonCount";

	public const string ModeTwonInit = "ModeTwonInit";

	public const string ModeTwonFirst = "ModeTwonFirst";

	public const string ModeTwonScore = "ModeTwonScore";

	public const string ModeTwonSccior = "ModeTwonSccior";

	public const string ModeTwonFreash = "ModeTwonFreash";

	public const string Panel10File = "panel10.json";

	public const string Panel3File = "panel3.json";

	public const string Panel1File = "panel1.json";

	public const string Panel2NFile = "panel2N.json";

	private static GameProgress instance;

	public bool CrazyTipReady;

	/// <summary>
	/// Held as a float but saved and loaded as an int, so LoadRound restores only whole seconds.
	/// </summary>
	public float StatTimer;

	/// <summary>
	/// Seven keys for indexes 0–6. Like RoundNumKeys and StatTimerKeys, it is indexed by (int)mode,
	/// so it must be longer than the largest mode value used with it.
	/// </summary>
	private static readonly string[] RoundScoreKeys = new string[7]
	{
		"CrazyTimeMode_0_RoundScore",
		"CrazyTimeMode_1_RoundScore",
		"CrazyTimeMode_2_RoundScore",
		"CrazyTimeMode_3_RoundScore",
		"CrazyTimeMode_4_RoundScore",
		"CrazyTimeMode_5_RoundScore",
		"CrazyTimeMode_6_RoundScore"
	};

	private static readonly string[] RoundNumKeys = new string[7]
	{
		"CrazyTimeMode_0_RoundNum",
		"CrazyTimeMode_1_RoundNum",
		"CrazyTimeMode_2_RoundNum",
		"CrazyTimeMode_3_RoundNum",
		"CrazyTimeMode_4_RoundNum",
		"CrazyTimeMode_5_RoundNum",
		"CrazyTimeMode_6_RoundNum"
	};

	private static readonly string[] StatTimerKeys = new string[7]
	{
		"CrazyTimeMode_0_StatTimer",
		"CrazyTimeMode_1_StatTimer",
		"CrazyTimeMode_2_StatTimer",
		"CrazyTimeMode_3_StatTimer",
		"CrazyTimeMode_4_StatTimer",
		"CrazyTimeMode_5_StatTimer",
		"CrazyTimeMode_6_StatTimer"
	};

	public GameProgress.Mode CurrentMode = GameProgress.Mode.None;

	public GameProgress.ToolSelect CurrentTool = GameProgress.ToolSelect.None;

	public GameProgress.ModeSevenFreashCount FreshState = GameProgress.ModeSevenFreashCount.None;

	public int ChessSize = 80;

	public int ChessGap = 58;

	public float AnimDuration = 0.12f;

	/// <summary>
	/// Tutorial step. Main sets it to 80 once the menu is set up; nothing reads it.
	/// </summary>
	public int NewbieGuideStep;

	private GameProgress()
	{
	}

	/// <summary>
	/// Creates the instance on the first call and returns that same one afterwards. The private
	/// constructor makes this the only way to get one.
	/// </summary>
	public static GameProgress GetInstance()
	{
		if (instance == null)
		{
			instance = new GameProgress();
			return instance;
		}
		return instance;
	}

	/// <summary>
	/// Sets a 90-second limit on loading: the timer calls HideLoading, which turns loading off
	/// through BuyUICallback.
	/// </summary>
	public void StartLoadingTimeout()
	{
		Timer timer = Timer.createTimer("90Seconds");
		timer.startTiming(90f, HideLoading, null, true, false, true);
	}

	public void HideLoading()
	{
		BuyUICallback.instance.LoadingInactive();
	}

	public void OnBuyFailed()
	{
		BuyUICallback.instance.LoadingInactive();
		if (GetInstance().Language == 1)
		{
			BuyUICallback.instance.PopTip("失败");
		}
		else
		{
			BuyUICallback.instance.PopTip("fail");
		}
	}

	/// <summary>
	/// Returns true only when the mode's stored flag equals 1. PlayerPrefs reads a missing key as
	/// 0, so a mode that was never flagged counts as not first-entered.
	/// </summary>
	public bool IsFirstEnterMode()  //是否首次进入该模式
	{
		switch (CurrentMode)  //先判断模式
		{
		case Mode.PlusOne:  //若为 1+1 模式，则判断是否首次进入该模式
			if (PlayerPrefs.GetInt("FirstEnterModel1") != 1)
			{
				return false;
			}
			return true;
		case Mode.MatchTwo:
			if (PlayerPrefs.GetInt("FirstEnterModel2") != 1)
			{
				return false;
			}
			return true;
		case Mode.AddThree:
			if (PlayerPrefs.GetInt("FirstEnterModel3") != 1)
			{
				return false;
			}
			return true;
		case Mode.MergeSeven:
			if (PlayerPrefs.GetInt("ModeSevenFirst") != 1)
			{
				return false;
			}
			return true;
		case Mode.MakeTen:
			if (PlayerPrefs.GetInt("ModeTenFirst") != 1)
			{
				return false;
			}
			return true;
		case Mode.TwoN:
			if (PlayerPrefs.GetInt("ModeTwonFirst") != 1)
			{
				return false;
			}
			return true;
		case Mode.None:
			return false;
		default:
			return false;
		}
	}

	public static void ReportEntryMode(string modeIndex)  //事件上报
	{
		CalbeTor.TrackEvent.Track("EntryMode", "ModeIndex", modeIndex);
		string key = "EntryTimes_Mode" + modeIndex;  //如 EntryTimes_Mode1
		// The first visit stores 1. Later visits increment the stored count, so a stored 3 becomes
		// 4 and "4" is tracked.
		int times = 1;
		string valueKey = "Times";
		if (PlayerPrefs.HasKey(key)) //检查是否有该KEY
		{
			times = PlayerPrefs.GetInt(key);
			times++;
			PlayerPrefs.SetInt(key, times);
		}
		else
		{
			PlayerPrefs.SetInt(key, times);
		}
		CalbeTor.TrackEvent.Track(key, valueKey, times + "");
		// Built from CurrentMode, not from the modeIndex argument (for example PlayTimes_MakeTen),
		// so CurrentMode must be set before this call.
		string eventName = "PlayTimes_" + GetInstance().CurrentMode;
		LantaraSetup.instance.TrackEvent(eventName, EntrySource);
	}

	public static void ReportWatchVideo(string rewardType)  //事件上报
	{
		CalbeTor.TrackEvent.Track("WatchRewardVideo", "Type", rewardType);
		string eventName = "VideoReward_";
		string mode = GetInstance().CurrentMode.ToString();
		// Only prefix matches reach the second tracker: "GetRefresh…" sends VideoReward_Refresh
		// with the mode name. Any other type is reported once, through the first Track call.
		if (rewardType.StartsWith("GetScissors"))
		{
			eventName += "Scissor";
			CalbeTor.LantaraSetup.instance.TrackEvent(eventName, mode);
		}
		else if (rewardType.StartsWith("GetRefresh"))
		{
			eventName += "Refresh";
			CalbeTor.LantaraSetup.instance.TrackEvent(eventName, mode);
		}
		else if (rewardType.StartsWith("Relive"))
		{
			eventName += "Revival";
			CalbeTor.LantaraSetup.instance.TrackEvent(eventName, mode);
		}
	}

	public static void ReportUseProp(string propType)  //事件上报
	{
		CalbeTor.TrackEvent.Track("UseProp", "Type", propType);
		string eventName = "UseProps_";
		string mode = GetInstance().CurrentMode.ToString();
		// Uses the same prefix scheme as ReportWatchVideo. Prop types other than Scissors and
		// Refresh go only to the first tracker.
		if (propType.StartsWith("Scissors"))
		{
			eventName += "Scissor";
			LantaraSetup.instance.TrackEvent(eventName, mode);
		}
		else if (propType.StartsWith("Refresh"))
		{
			eventName += "Refresh";
			LantaraSetup.instance.TrackEvent(eventName, mode);
		}
	}

	//存储本轮分数, key = mode
	public static void SaveRoundScore(GameProgress.Mode mode, int score)
	{
		PlayerPrefs.SetInt(RoundScoreKeys[(int)mode], score);
	}

	public static int GetRoundScore(GameProgress.Mode mode)
	{
		string key = RoundScoreKeys[(int)mode];
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetInt(key);
		}
		// A missing key is created as 0, so the key always exists after the first read.
		PlayerPrefs.SetInt(key, 0);
		return 0;
	}

	//存储局数，key = mode
	public static void SaveRoundNum(GameProgress.Mode mode, int roundNum)
	{
		PlayerPrefs.SetInt(RoundNumKeys[(int)mode], roundNum);
	}

	public static int GetRoundNum(GameProgress.Mode mode)
	{
		string key = RoundNumKeys[(int)mode];
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetInt(key);
		}
		PlayerPrefs.SetInt(key, 0);
		return 0;
	}

	public int GetTargetScore(GameProgress.Mode mode)
	{
		// The target is the mode's base score times its rate, truncated: with a rate of 1.5,
		// MatchTwo needs (int)(3800 * 1.5) = 5700.
		float rate = GetScoreRate(mode);
		switch (mode)
		{
		case Mode.PlusOne:
			return (int)(900f * rate);
		case Mode.MatchTwo:
			return (int)(3800f * rate);
		case Mode.AddThree:
			return (int)(1500f * rate);
		case Mode.MergeSeven:
			return (int)(320f * rate);
		case Mode.MakeTen:
			return (int)(1100f * rate);
		case Mode.TwoN:
			return (int)(1300f * rate);
		default:
			// Modes with no base score, including None, get a fixed 1000 that ignores the rate.
			return 1000;
		}
	}

	/// <summary>
	/// The most score a single AddRoundScore call can add in each mode.
	/// </summary>
	private int GetMaxGain(Mode mode)
	{
		switch (mode)
		{
		case Mode.PlusOne:
			return 15;
		case Mode.MatchTwo:
			return 120;
		case Mode.AddThree:
			return AddThreeMaxGain;
		case Mode.MergeSeven:
			return 25;
		case Mode.MakeTen:
			return 40;
		case Mode.TwoN:
			return 50;
		default:
			return 50;
		}
	}

	public float GetScoreRate(Mode mode)
	{
		int index = (int)mode;
		// Mode values start at 1, so PlusOne reads entry 0. If the table is too short, for example
		// 3 entries when TwoN (6) needs entry 5, the rate falls back to 1.
		if (index - 1 < Configuration.CrazyTimeScoreRate.Length && index > 0)
		{
			return Configuration.CrazyTimeScoreRate[index - 1];
		}
		return 1f;
	}

	public float GetRoundProgress(Mode mode)
	{
		int target = GetTargetScore(mode);
		// Returns 1 once the score passes the target; otherwise, for example, 450 of 900 gives
		// 0.5.
		if (RoundScore > target)
		{
			return 1f;
		}
		return (float)RoundScore / (float)target;
	}

	public float GetCrazyTimeProgress()
	{
		float progress = this.CrazyTimeElapsed / CommonUIManager.CrazyTimeSeconds;
		// Any started progress is shifted up by 0.1 so the bar shows at once: a ratio of 0.5 reads
		// 0.6, anything above 0.9 reads 1, and 0 or less is returned unchanged.
		if (progress > 0.9f)
		{
			return 1f;
		}
		if (progress > 0f)
		{
			return progress + 0.1f;
		}
		return progress;
	}

	public void AddRoundScore(Mode mode, CommonUIManager uiManager, int score)
	{
		// Score counts only before crazy time starts. Each call is clipped to the mode's maximum,
		// so 45 points in AddThree adds 30; the total is then saved and the progress colours
		// refreshed.
		if (CrazyTimeElapsed == 0f)
		{
			int gain = score;
			int maxGain = GetMaxGain(mode);
			if (gain > maxGain)
			{
				gain = maxGain;
			}
			this.RoundScore += gain;
			SaveRoundScore(mode, this.RoundScore);
			uiManager.UpdateProgressColors();
		}
	}

	public bool TryStartCrazyTime(GameProgress.Mode mode, CommonUIManager uiManager, float delay = 0.1f)
	{
		// Compares the stored score, not RoundScore, so the saved value must be current, which
		// AddRoundScore makes sure of.
		if (GetRoundScore(mode) < GetTargetScore(mode))
		{
			return false;
		}

		Timer timer = Timer.createTimer("CrazyTipTimer");
		GetInstance().CrazyTipReady = false;
		// The panel opens after the delay, so true means the panel has been scheduled, not yet
		// shown.
		timer.startTiming(delay, new CompleteEvent(uiManager.StartCrazyTimePanel), null, true, false, true);
		return true;
	}

	public bool IsRoundPassed(GameProgress.Mode mode)
	{
		if (GetRoundScore(mode) < GetTargetScore(mode))
		{
			return false;
		}
		return true;
	}

	private int GetStatTimer(GameProgress.Mode mode)
	{
		string key = StatTimerKeys[(int)mode];
		if (!PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, 0);
		}
		return PlayerPrefs.GetInt(key);
	}

	public void SaveStatTimer(Mode mode, int seconds)
	{
		PlayerPrefs.SetInt(StatTimerKeys[(int)mode], seconds);
	}

	public void ReportTimer(GameProgress.Mode mode, int seconds, bool isGameOver)
	{
		int minutes = seconds / 60;
		string timerEvent = "Timer_" + mode;
		string valueKey = "Times";
		if (isGameOver)
		{
			// Game over reports whole minutes: 650 seconds sends "10" under Over_ plus the mode
			// name.
			TrackEvent.Track("Over_" + mode, valueKey, minutes.ToString());
			Debug.Log("--report game over");
		}
		else
		{
			if (seconds == 1)
			{
				TrackEvent.Track(timerEvent, valueKey, seconds.ToString());
				Debug.Log("--report 1s");
			}
			else
			{
				// Reports only on exact multiples of 300 seconds: 600 sends "10", while 630 and
				// 240 send nothing. 0 seconds also passes and sends "0".
				if (minutes % 5 == 0 && seconds % 60 == 0)
				{
					TrackEvent.Track(timerEvent, valueKey, minutes.ToString());
					Debug.LogFormat("--report {0}", new object[]
					{
						minutes
					});
				}
			}
		}
	}

	/// <summary>
	/// Restores the saved round for the mode, and each getter creates its key as 0 if it is
	/// missing. Crazy time always restarts from 0.
	/// </summary>
	public void LoadRound(Mode mode)
	{
		this.CrazyTimeElapsed = 0f;
		this.RoundScore = GetRoundScore(mode);
		this.RoundNum = GetRoundNum(mode);
		this.StatTimer = GetStatTimer(mode);
	}

	/// <summary>
	/// Clears the round in memory and in storage, so a later LoadRound returns zeros.
	/// </summary>
	public void ResetRound(Mode mode)
	{
		this.CrazyTimeElapsed = 0f;
		this.RoundScore = 0;
		this.RoundNum = 0;
		SaveRoundScore(mode, 0);
		SaveRoundNum(mode, 0);
		this.SaveStatTimer(mode, 0);
		this.StatTimer = 0f;
	}
}

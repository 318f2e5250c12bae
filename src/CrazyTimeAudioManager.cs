/*
 * Plays the crazy-time sound effects through an AudioSource that the caller passes in. Clips load
 * from Resources on first use and are cached by name. The single, lazily created instance also
 * makes sure the first-time flag exists in PlayerPrefs, writing 0 on the first run.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrazyTimeAudioManager
{
  public readonly string FirstTimeKey = "CrazyTimeFirstTime";
  public static readonly string[] ModeShowFirstKeys = new string[7]
  {
    "CrazyTimeMode_0_ShowFirst",
    "CrazyTimeMode_1_ShowFirst",
    "CrazyTimeMode_2_ShowFirst",
    "CrazyTimeMode_3_ShowFirst",
    "CrazyTimeMode_4_ShowFirst",
    "CrazyTimeMode_5_ShowFirst",
    "CrazyTimeMode_6_ShowFirst"
  };
  public int FirstTimeFlag;
  public int SpinCount;
  private static CrazyTimeAudioManager _instance;
  private Dictionary<string, UnityEngine.AudioClip> clipCache = new Dictionary<string, UnityEngine.AudioClip>();
  /// <summary>
  /// Indexed by the integer value of CrazyTimeSound, so values 0 and 1 play the same clip and 2
  /// loads "timeCnt".
  /// </summary>
  private string[] soundClipNames = new string[3]
  {
    "crazytime",
    "crazytime",
    "timeCnt"
  };

  private CrazyTimeAudioManager()
  {
    if (PlayerPrefs.HasKey(this.FirstTimeKey))
    {
      this.FirstTimeFlag = PlayerPrefs.GetInt(this.FirstTimeKey);
    }
    else
    {
      this.FirstTimeFlag = 0;
      PlayerPrefs.SetInt(this.FirstTimeKey, 0);
    }
  }

  public static CrazyTimeAudioManager instance
  {
    get
    {
      if (CrazyTimeAudioManager._instance == null)
        CrazyTimeAudioManager._instance = new CrazyTimeAudioManager();
      return CrazyTimeAudioManager._instance;
    }
  }

  public void PlayCrazyTimeSound(CrazyTimeSound sound, AudioSource audioSource)
  {
    if (PlayerPrefs.GetInt("Sound") != 1)
      return;
    UnityEngine.AudioClip audioClip;
    string clipName = this.soundClipNames[(int) sound];
    if (clipCache.ContainsKey(clipName))
    {
      audioClip = clipCache[clipName];
    }
    else
    {
      // Only successful loads are cached, so a clip that is missing is looked up again on every
      // call.
      audioClip = Resources.Load<UnityEngine.AudioClip>("Audio/" + clipName);
      if (audioClip != null)
        clipCache[clipName] = audioClip;
    }
    if (audioClip == null)
      return;
    audioSource.clip = audioClip;
    audioSource.Play();
  }
}

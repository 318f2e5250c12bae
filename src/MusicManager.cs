/*
 * Owns the background-music AudioSource that persists across scenes: the first instance survives
 * scene loads and any later copy destroys itself. Start and SyncPlaybackWithSetting play or stop
 * the source to match the "Sound" preference. PlayWithFadeIn switches to a clip registered by id,
 * fading the current one out and the new one in with DOTween tweens on the volume. Clips are
 * loaded from Resources on first request and then reused from a cache keyed by id.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
  public static MusicManager Instance;
  private Dictionary<int, string> clipPaths;
  private Dictionary<int, UnityEngine.AudioClip> clipCache;
  private AudioSource audioSource;
  private float targetVolume = 1f;

  private void Awake()
  {
    if (MusicManager.Instance != null && MusicManager.Instance != this)
    {
      UnityEngine.Object.Destroy(this.gameObject);
    }
    else
    {
      MusicManager.Instance = this;
      UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
      // Only ids 0 and 1 have paths, and LoadClip returns null for any other id.
      this.clipPaths = new Dictionary<int, string>()
      {
        {
          0,
          "Audio/bgm"
        },
        {
          1,
          "Audio/crazybgm"
        }
      };
      this.clipCache = new Dictionary<int, UnityEngine.AudioClip>();
      this.audioSource = this.GetComponent<AudioSource>();
    }
  }

  private void Start()
  {
    if (!this.transform.GetComponent<AudioSource>())
      return;
    // On first launch the preference is created as on and the music starts at once.
    if (!PlayerPrefs.HasKey("Sound"))
    {
      PlayerPrefs.SetInt("Sound", 1);
      this.transform.GetComponent<AudioSource>().Play();
    }
    else if (PlayerPrefs.GetInt("Sound") == 1)
    {
      this.transform.GetComponent<AudioSource>().Play();
    }
    else
    {
      this.transform.GetComponent<AudioSource>().Stop();
    }
  }

  public void SyncPlaybackWithSetting()
  {
    if (PlayerPrefs.GetInt("Sound") == 1)
    {
      // Checking isPlaying first means a call with an unchanged setting neither restarts the track
      // nor stops it again.
      if (this.transform.GetComponent<AudioSource>().isPlaying)
        return;
      this.transform.GetComponent<AudioSource>().Play();
    }
    else
    {
      if (!this.transform.GetComponent<AudioSource>().isPlaying)
        return;
      this.transform.GetComponent<AudioSource>().Stop();
    }
  }

  public void PlayWithFadeIn(
    int clipId,
    bool loop = true,
    float fadeOutTime = 0.5f,
    float fadeInTime = 0.5f)
  {
    // The clip is swapped only in the fade-out's completion callback, so the old clip keeps
    // playing until its volume reaches 0.
    DOTween.To(() => this.audioSource.volume, value => this.audioSource.volume = value, 0.0f, fadeOutTime).OnComplete(() =>
    {
      this.audioSource.clip = this.LoadClip(clipId);
      this.audioSource.clip.LoadAudioData();
      this.audioSource.loop = loop;
      // The new clip starts silent and the tween fades it in to the target volume.
      this.audioSource.volume = 0.0f;
      this.audioSource.Play();
      DOTween.To(() => this.audioSource.volume, value => this.audioSource.volume = value, this.targetVolume, fadeInTime);
    });
  }

  private AudioClip LoadClip(int clipId)
  {
    if (!this.clipCache.ContainsKey(clipId))
    {
      if (!this.clipPaths.ContainsKey(clipId))
        return null;
      UnityEngine.AudioClip audioClip = Resources.Load(this.clipPaths[clipId]) as UnityEngine.AudioClip;
      this.clipCache.Add(clipId, audioClip);
    }
    return this.clipCache[clipId];
  }
}

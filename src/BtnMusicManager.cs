/*
 * Keeps one button-click sound player alive across scenes, and plays its AudioSource only while
 * the "Sound" preference is 1.
 */
using UnityEngine;

public class BtnMusicManager : MonoBehaviour
{
  public static BtnMusicManager Instance;

  private void Awake()
  {
    if (BtnMusicManager.Instance != null && BtnMusicManager.Instance != this)
    {
      UnityEngine.Object.Destroy(this.gameObject);
    }
    else
    {
      BtnMusicManager.Instance = this;
      UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
    }
  }

  public void PlayClickSound()
  {
    // Any other value, including a missing key that reads as 0, keeps the click silent.
    if (PlayerPrefs.GetInt("Sound") != 1)
      return;
    this.transform.GetComponent<AudioSource>().Play();
  }
}

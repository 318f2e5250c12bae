using UnityEngine;

/// <summary>
/// Persistent click-sound player; only the first instance survives scene loads.
/// </summary>
public class BtnMusicManager : MonoBehaviour
{
  public static BtnMusicManager Instance;

  private void Awake()
  {
    // A duplicate from a reloaded scene destroys itself so the original keeps its AudioSource.
    if ((UnityEngine.Object) BtnMusicManager.Instance != (UnityEngine.Object) null && (UnityEngine.Object) BtnMusicManager.Instance != (UnityEngine.Object) this)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
    }
    else
    {
      BtnMusicManager.Instance = this;
      UnityEngine.Object.DontDestroyOnLoad((UnityEngine.Object) this.gameObject);
    }
  }

  /// <summary>
  /// Plays only when the Sound setting is exactly 1; a missing key reads as 0 and stays silent.
  /// </summary>
  public void PlayClickSound()
  {
    if (PlayerPrefs.GetInt("Sound") != 1)
      return;
    ((Component) this.transform).GetComponent<AudioSource>().Play();
  }
}

/*
 * Settings screen: activates the Chinese or English panel from the language setting, shows the
 * sound icon matching the Sound pref, toggles that pref, and loads the Start scene on return.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Setting : MonoBehaviour
{
    private Sprite m_onSprite;
    private Sprite m_offSprite;
    private string m_offPath = "Sprites/icon/soundoff";
    private string m_onPath = "Sprites/icon/soundon";

    public GameObject Setting_CH;
    public GameObject Setting_EN;
    public Button SoundBtn;

    private void Awake()
    {
        Application.targetFrameRate = 60;

        if (GameProgress.GetInstance().Language == 1)
        {
            Setting_CH.SetActive(true);
        }
        else
        {
            Setting_EN.SetActive(true);
        }

        m_onSprite = Resources.Load<Sprite>(m_onPath);
        m_offSprite = Resources.Load<Sprite>(m_offPath);
    }

    void Start()
    {
        // Sound 1 means on. Any other value, including a missing key read as 0, shows the off
        // icon.
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            SoundBtn.GetComponent<Image>().sprite = m_onSprite;
        }
        else
        {
            SoundBtn.GetComponent<Image>().sprite = m_offSprite;
        }
    }

    public void ReturnMain()
    {
        BtnMusicManager.Instance.PlayClickSound();
        SceneManager.LoadScene("Start");
    }

    public void PressSoundBtn()
    {
        // The pref is written before the click sound and the music sync are called, so both run
        // after the stored value has flipped.
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            PlayerPrefs.SetInt("Sound", 0);
            BtnMusicManager.Instance.PlayClickSound();
            MusicManager.Instance.SyncPlaybackWithSetting();
            SoundBtn.GetComponent<Image>().sprite = m_offSprite;
        }
        else
        {
            PlayerPrefs.SetInt("Sound", 1);
            BtnMusicManager.Instance.PlayClickSound();
            MusicManager.Instance.SyncPlaybackWithSetting();
            SoundBtn.GetComponent<Image>().sprite = m_onSprite;
        }
    }
}

/*
 * Handlers for UI buttons: expanding and collapsing three buttons, toggling the saved music and FX
 * settings, playing interface sounds, loading scenes and editing PlayerPrefs values. Music and FX
 * are stored as ints where 1 means muted, and AudioManager.RefreshAudioOptions is called after
 * each change so audio picks it up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonManger : MonoBehaviour {

    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public AudioClip fxButton;
    public AudioClip fxEndGameAnimation;
    public AudioClip fxEndGameText;
    bool settingsMusic;
    bool settingsFx;
    string stateAnimation;
    /// <summary>
    /// Tracks whether the three buttons are expanded; Toggle flips it.
    /// </summary>
    private bool expanded;

    // Use this for initialization
    void Start() {
        expanded = false;

    }

    /// <summary>
    /// Expanding plays "In" and activates the buttons; collapsing only plays "Out" and leaves them
    /// active.
    /// </summary>
    public void Toggle() {
        if (!expanded) {
            stateAnimation = "In";
            button1.GetComponent<Animator>().Play(stateAnimation);
            button2.GetComponent<Animator>().Play(stateAnimation);
            button3.GetComponent<Animator>().Play(stateAnimation);
            button1.SetActive(true);
            button2.SetActive(true);
            button3.SetActive(true);
            expanded = true;
        } else {
            stateAnimation = "Out";
            button1.GetComponent<Animator>().Play(stateAnimation);
            button2.GetComponent<Animator>().Play(stateAnimation);
            button3.GetComponent<Animator>().Play(stateAnimation);
            expanded = false;
        }

    }

    public void LoadScene(string sceneName) {
        // Loads by scene name; the scene must be included in the build.
        Application.LoadLevel(sceneName);
    }

    public void MuteMusic() {
        // Reads the stored flag and inverts it; a missing key reads 0 (unmuted), so the first
        // press mutes.
        settingsMusic = PlayerPrefs.GetInt("MUSIC") == 1;
        settingsMusic = !settingsMusic;
        //para mudar entre music On ou Off
        Debug.Log("ChangedMusic");
        if (!settingsMusic) {
            PlayerPrefs.SetInt("MUSIC", 0);
            // Refreshes before PlayWithFade and again after the branch.
            AudioManager.instance.RefreshAudioOptions();
            AudioManager.instance.PlayWithFade();
            AnalyticsManager.instance.LogEvent("Resume music");
        }

        else {
            PlayerPrefs.SetInt("MUSIC", 1);
            AudioManager.instance.StopMusic();
            AnalyticsManager.instance.LogEvent("Muted music");

        }
        AudioManager.instance.RefreshAudioOptions();
    }

    public void MuteFx() {
        // Same flag scheme as MuteMusic, without starting or stopping any sound.
        settingsFx = PlayerPrefs.GetInt("FX") == 1;
        settingsFx = !settingsFx;
        //para mudar entre Fxs On ou Off
        Debug.Log("ChangedFX: " + settingsFx);
        if (!settingsFx) {
            PlayerPrefs.SetInt("FX", 0);
            AnalyticsManager.instance.LogEvent("Resume FX");
        } else {
            PlayerPrefs.SetInt("FX", 1);
            AnalyticsManager.instance.LogEvent("Muted FX");

        }
        AudioManager.instance.RefreshAudioOptions();
    }


    /// <summary>
    /// Opens an external store page in the browser or store app.
    /// </summary>
    public void OpenDaldanex() {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample-Studio");
    }

    public void PlayButtonSound() {
        AudioManager.instance.Play(fxButton, false);
    }

    public void PlayEndGameAnimationSound() {
        AudioManager.instance.Play(fxEndGameAnimation, false);
    }

    /// <summary>
    /// Saves the chosen character name under PLAYER.
    /// </summary>
    public void ChooseCharacter(string name) {

        PlayerPrefs.SetString("PLAYER", name);
    }

    public void PlayEndGameText() {
        AudioManager.instance.Play(fxEndGameText, false);
    }

    /// <summary>
    /// Wipes every saved key, including coins, audio settings and the TutorialDisabled flag that
    /// CameraScroll checks.
    /// </summary>
    public void DeletePlayerPrefs() {
        PlayerPrefs.DeleteAll();

    }
    /// <summary>
    /// Adds c to the stored total with no clamp, so a negative c subtracts; a missing key starts
    /// from 0.
    /// </summary>
    public void AddCoins(int c) {
        int aux = PlayerPrefs.GetInt("Coins");
        PlayerPrefs.SetInt("Coins", aux + c);
    }

    /// <summary>
    /// Opens the more-games view, then logs an analytics event.
    /// </summary>
    public void OpenMoreGames() {
        NoodleNews.OpenMoreGames();
        AnalyticsManager.instance.LogEvent("Open more Games");
    }

}

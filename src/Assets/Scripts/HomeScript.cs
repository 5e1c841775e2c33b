/*
 * Switches the menu scene's panels. While bRemoveSplash is set, Update subtracts frame time from
 * myTimer, and once the timer reaches zero it shows the home panel and clears the flag so the
 * switch happens once. ShowGameOverPanel leaves the splash panel as it is, and PlayGame loads
 * GameScene by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeScript : MonoBehaviour
{
    public bool bRemoveSplash;
    public GameObject splashPanel;
    public GameObject homePanel;
    public GameObject gameOverPanel;
    public Button btnCoins;
    public Button btnScore;
    /// <summary>
    /// Seconds of splash; at 60 fps, 5 seconds is about 300 frames.
    /// </summary>
    public float myTimer = 5;
    public static string sPrefCoins = "PlayerPreferencesCoins";
    public static string sPrefCScore = "PlayerPreferencesScore";

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if ((myTimer > 0) && (bRemoveSplash))
        {
            myTimer -= Time.deltaTime;
        }
        if ((myTimer <= 0) && (bRemoveSplash))
        {
            print("Remove Splash");
            homePanel.SetActive(true);
            bRemoveSplash = false;
            ShowHomePanel();
        }
    }

    public void PlayGame()
    {
        Application.LoadLevel("GameScene");
    }

    public void ShowHomePanel()
    {
        homePanel.SetActive(true);
        gameOverPanel.SetActive(false);
        splashPanel.SetActive(false);
    }

    public void ShowGameOverPanel()
    {
        homePanel.SetActive(false);
        gameOverPanel.SetActive(true);
    }
}

/*
 * Holds the actions a promotional banner exposes: locking the free-balloon and rate-us offers
 * through GameEvents, showing an ad, loading a scene, queuing big-face or video-coin commands in
 * DataHolder with analytics events, and switching or unlocking the player character in
 * PlayerPrefs. HideBanner plays the banner's Exit animation and deactivates the banner one second
 * later.
 */
using UnityEngine;
using System.Collections;

public class BannerController : MonoBehaviour {

    void Start () {    
    }

    /// <summary>
    /// Each value is a separate power of two.
    /// </summary>
    public enum BannerType
    {
        BuyMeA = 1,
        BuyMeB = 2,
        Free = 4,
        Gifty = 8,
        LastChance = 16,
        Lottery = 32,
        RateUs = 64,
        TryMe = 128,
        Video = 256
    }

    public BannerType _type;

    public void UpdateFree()
    {
        GameEvents.instance.LockFreeBalloon();
    }

    public void UpdateRateUs()
    {        
        GameEvents.instance.LockRateUs();
    }

    public void ShowAd()
    {
        Debug.Log("[Zalmevel] SHOW AD AUTOMATICALLY CALLED");

        AdManager.Instance.ShowAd();
        GameEvents.instance.UpdateAd();


    }

    public void OpenScene(string name)
    {
        Application.LoadLevel(name);
    }

    public void SetGiftyBFD()
    {
        DataHolder.instance.SetCommand("CMD_BFD", "998Gifty");
        AnalyticsManager.instance.LogEvent("Gifty Time Banner Click");
    }

    public void SetBlueBFD()
    {
        AnalyticsManager.instance.LogEvent("Free Balloon Banner Click");
        DataHolder.instance.SetCommand("CMD_BFD", "002Blue");
    }

    public void SetVideoThanks()
    {
        DataHolder.instance.SetCommand("CMD_VIDEOCOINS", "ENDGAME");
    }

    public void TryCharacter(string name)
    {
        // Only changes the selected character. It neither unlocks the character nor saves the
        // previous one in OLDPLAYER.
        PlayerPrefs.SetString("PLAYER", name);
    }

    public void UnluckCharacter(string name)
    {
        // The unlock flag is keyed by the upper-cased name; for example, Blue stores BLUE = 1.
        PlayerPrefs.SetInt(name.ToUpper(), 1);

        // The current character is copied to OLDPLAYER unless its name contains gifty in any
        // casing, so this method never stores a Gifty character there.
        if (!PlayerPrefs.GetString("PLAYER").ToUpper().Contains("GIFTY"))
        {
            PlayerPrefs.SetString("OLDPLAYER", PlayerPrefs.GetString("PLAYER"));
        }

        PlayerPrefs.SetString("PLAYER", name);
    }

    public void HideBanner()
    {
        Debug.Log("HideBanner - " + gameObject.name);

        GetComponent<Animator>().SetTrigger("Exit");
        // The one-second wait gives the Exit animation time to play before the object is
        // deactivated.
        StartCoroutine(DisableAfterTime(1));
    }

    private IEnumerator DisableAfterTime(float delay)
    {
        yield return new WaitForSeconds(delay);

        gameObject.SetActive(false);
    }

    public void RateUs()
    {
        GameManager.instance.ShowRateUs();
    }
}

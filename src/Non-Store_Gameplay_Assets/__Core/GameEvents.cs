/*
 * Runs the between-round events and the counters kept in PlayerPrefs: a finished-game count, a
 * timed gift, rate, lottery, free-balloon and try prompts, ad prompts, screenshots for sharing and
 * scheduled Android notifications. Start sets the singleton and loads stored values. It then waits
 * for the game manager and player controller, subscribes to their finish, pre-start and explode
 * events, and waits for the main menu before running the checks. Most Check methods read the game
 * count and stored keys, set an availability flag and raise the matching GameEvent when it has a
 * subscriber. The gift time is stored as separate date parts, and both the gift check and the
 * notification scheduler read it back through GetGiftyDate.
 */
using System;
using System.Collections;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

public class GameEvents : MonoBehaviour
{
    /// <summary>
    /// Parameterless callback type for the event fields below; each raise site in this class checks
    /// for null first, so an event with no subscriber is skipped.
    /// </summary>
    public delegate void GameEvent();

    public int _appID = 0;
    /// <summary>
    /// Appended to the store query that RateUs opens.
    /// </summary>
    public string _packageName;
    public Image Picture;
    public Text DebugLabel;
    /// <summary>
    /// Availability flags. CheckEvents re-runs the gift, lottery and rate checks only while their
    /// flag is false, and overwrites the flag with the check's return value; the free-balloon flag
    /// is recomputed on every call.
    /// </summary>
    public bool isGiftyAvailable;
    public bool isBigAdAvaiable;
    public bool isTryBalloonAvailable;
    public bool isRateEventAvailable;
    public bool isLotteryAvailable;
    public bool isAdAvailable;
    public bool isFreeBalloonAvailable;
    public GameEvent GityEvent;
    public GameEvent LotteryEvent;
    public GameEvent AdEvent;
    public GameEvent HighScoreEvent;
    public GameEvent FreeBalloon;
    public GameEvent FirstGiftyPop;
    public GameEvent TryEvent;
    public GameEvent AdPopUp;
    public GameEvent RateEvent;
    public GameEvent ShowControlEvent;
    public GameEvent HideControlEvent;
    public GameEvent GamePopTime;
    private Texture2D tex;
    public GameObject BlackCanvas;
    public SpriteRenderer WhiteFlash;
    public GameObject SharePause;
    public GameObject FirstGiftyBanner;

    /// <summary>
    /// Copy of the "GameCount" pref, read in Start and incremented by AddGameCount; most event
    /// rules test it with a modulo.
    /// </summary>
    public int CurrentGame;
    /// <summary>
    /// This field and NotificationNumber are persisted by LoadData and SaveData under
    /// "LastNotificationTime" and "NotificationIndex".
    /// </summary>
    private float LastNotificationTime;
    private int NotificationNumber;
    /// <summary>
    /// Assigned at the top of Start rather than in Awake, so it stays null until this object's
    /// first Start; CheckNotifWindow reads it right after it is set.
    /// </summary>
    public static GameEvents instance;
    /// <summary>
    /// Found by name in Start and switched off during the explosion capture so the UI is left out
    /// of the picture.
    /// </summary>
    private GameObject lCanvas;
    public GameObject Logo;
    public GameObject GenericPicture;    
    private bool Showtex;
    public GameObject ControlWindow;
    public Animator AskNotificationsWindow;

    private bool CanNotify;
    public List<Gifty> GiftyTimes = new List<Gifty>();
    public List<GameObject> HideObjectsOnPicture = new List<GameObject>();
    /// <summary>
    /// Holds the objects that HideScreenShotObjects switched off, so ShowScreenShotObjects
    /// re-enables only those.
    /// </summary>
    private List<GameObject> HiddedObjects = new List<GameObject>();
    private List<DateTime> FutureNotifs = new List<DateTime>();

	void Awake () 
    {
	}

    /// <summary>
    /// Runs as a coroutine so it can wait for other singletons and for the menu state before
    /// checking events.
    /// </summary>
    IEnumerator Start()
    {
        instance = this;
        LoadData();
        CheckNotifWindow();

        // The subscriptions below dereference both singletons, so without this wait they would
        // throw whenever those scripts start later than this one.
        while (GameManager.instance == null || PlayerController.instance == null)
        {
            yield return null;
        }

        GameManager.instance.FinishGameEvent += AddGameCount;
        GameManager.instance.PreStartGameEvent += DisableWindow;
        GameManager.instance.SuscribeToAdPopUp();
        PlayerController.instance.ExplodeEvent += PostScreenPicture;

        AdManager.Instance.InitializeAds();
        lCanvas = GameObject.Find("Canvas");

        // Seeded with CurrentGame before CurrentGame is read from "GameCount" below, so it takes
        // the field's serialized value.
        if (!PlayerPrefs.HasKey("LastAd"))
            PlayerPrefs.SetInt("LastAd", CurrentGame);

        if (!PlayerPrefs.HasKey("GameCount"))
            PlayerPrefs.SetInt("GameCount", 0);

        CurrentGame = PlayerPrefs.GetInt("GameCount");

        CheckPopGameTime();

        // CheckTry and the first-gift banner in CheckGifty act only in the MainMenu state, so the
        // checks wait for it.
        while (GameManager.instance._gameState != GameState.MainMenu)
        {
            yield return null;
        }

        CheckTry();
        if(CanNotify)
        {
            SetFutureNotifications();
        }

        // The flag is deleted before acting so this block runs once per setting; UpdateGiftyTime
        // then reschedules only when the ForcedGifty command reads back null.
        if (PlayerPrefs.HasKey("GIFTYWASSTARTED"))
        {
            PlayerPrefs.DeleteKey("GIFTYWASSTARTED");
            DataHolder.instance.GetCommand("ForcedGifty");
            UpdateGiftyTime();
        }


        CheckEvents();

        // Runs at game counts 5, 10, 15 and so on, never at zero.
        if(CurrentGame % 5 == 0 && CurrentGame != 0)
        {
            GameManager.instance.UpdateOldHighscoreToLeaderBoard();
            
        }
    }    
    void ResetAppBadgeIcon()
    {
    }
    /// <summary>
    /// Called before a round starts; if the permission window is still open, it stores "AskNotif" =
    /// "Ask" so CheckNotifWindow reopens it on the next launch.
    /// </summary>
    void DisableWindow()
    {
        if (AskNotificationsWindow.gameObject.activeInHierarchy)
        { 
            DataHolder.instance.SetCommand("AskNotif", "Ask");
            AskNotificationsWindow.gameObject.SetActive(false);
        }
    }
    void CheckNotifWindow()
    {
        if (DataHolder.instance != null && GameEvents.instance != null)
        {
            if (DataHolder.instance.GetCommand("AskNotif") == "Ask")
            {
                GameEvents.instance.AskForNotification();
            }
        }
    }
    void NotificationLoaded(int notificatoinID)
    {

    }
    /// <summary>
    /// Subscribed to the player's explode event; the position argument is not used, because the
    /// routine reads the player's transform itself.
    /// </summary>
    void PostScreenPicture(Vector3 Pos)
    {
        StartCoroutine(PostScreeenRoutine());
    }

    public void PostShare()
    {
        StartCoroutine(GenericPostSocialImage());
    }

    /// <summary>
    /// Null entries are skipped and are not added to HiddedObjects.
    /// </summary>
    void HideScreenShotObjects()
    {
        for (int IDX = 0; IDX < HideObjectsOnPicture.Count; IDX++)
        {
            if (HideObjectsOnPicture[IDX] != null)
            {
                HiddedObjects.Add(HideObjectsOnPicture[IDX]);
                HideObjectsOnPicture[IDX].SetActive(false);
            }
        }
    }
    void ShowScreenShotObjects()
    {
        for (int IDX = 0; IDX < HiddedObjects.Count; IDX++)
        {
            HiddedObjects[IDX].SetActive(true);
        }
    }

    public void LockFreeBalloon()
    {
        PlayerPrefs.SetInt("Event_FreeBalloon", 0);
    }

    public void LockRateUs()
    {
        AnalyticsManager.instance.LogEvent("Rate us");
        PlayerPrefs.SetInt("Event_Rate", 0);
    }

    /// <summary>
    /// Captures the whole screen for sharing. UI is hidden and the logo shown, the frame finishes
    /// rendering, the pixels are read, then everything is restored before the share intent starts.
    /// </summary>
    IEnumerator GenericPostSocialImage()
    {
        HideScreenShotObjects();
        GameObject FaceButton = GameObject.Find("FacebookButton");
        GameObject TwitterButton = GameObject.Find("TwitterButton");
        GameObject CloseButton = GameObject.Find("CloseButton");
        GameObject GameOver = GameObject.Find("GameOver");
        GameObject Coins = GameObject.Find("Coins");

        // GameObject.Find returns null when no active object has that name, so a "GameOver" object
        // must be active here.
        RectTransform Over = GameOver.GetComponent<RectTransform>();

        Over.localPosition = new Vector3(Over.localPosition.x, 0.08f, 0);
        Over.anchoredPosition = new Vector2(0, -0.08f);

        if (Coins != null)
            Coins.SetActive(false);

        if (Logo != null)
            Logo.SetActive(true);

        // The capture is sized to the full screen with RGB24 and no mipmaps.
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // ReadPixels must wait for the end of the frame so it reads the finished frame with the
        // hidden objects gone.
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        ShowScreenShotObjects();

        if (SharePause != null)
            SharePause.SetActive(true);

        // Waits one frame so the restored objects and SharePause are drawn before the share call.
        yield return null;

        if (Logo != null)
            Logo.SetActive(false);

        if (Coins != null)
            Coins.SetActive(true);

        string SkinName = PlayerController.instance._skinName;
        // The first three characters of the skin name are dropped, e.g. "abcRed" becomes "Red"; a
        // name shorter than three characters makes Substring throw.
        string ShareMessage ="I got " + GameManager.instance.score + " points on #TheBalloons with " + SkinName.Substring(3, SkinName.Length - 3) + "! Get it here: www.popgame.example/install";

        AnalyticsManager.instance.LogEvent("Share game over");

        AchievementHandler.instance.CheckAchiev(eAchievements.YouAreNotAlone);

        AndroidSocialGate.StartShareIntent("#TheBalloons!", ShareMessage, tex, string.Empty);
        // The texture is destroyed right after it is handed to the share call.
        Destroy(tex);

        if (SharePause != null)
        {
            // WaitForSeconds runs on scaled time, so this 5-second hide stretches while timeScale
            // is below 1.
            yield return new WaitForSeconds(5);
            SharePause.SetActive(false);
        }

    }

    /// <summary>
    /// Pauses only when the app goes to the background during active play, which is when startGrav
    /// is true.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            if (GameManager.instance != null)
                if (GameManager.instance.startGrav)
                PauseManager.instance.SetPause(true);
    }

    /// <summary>
    /// Crops a screen region around the player at the moment of the explosion, freezes time
    /// briefly, flashes white, then shows the crop as a sprite once the player object is gone.
    /// </summary>
    IEnumerator PostScreeenRoutine()
    {
        // Converted to screen space before the canvas changes, so the crop is based on where the
        // player was when the explosion happened.
        Vector3 PlayerPosition = Camera.main.WorldToScreenPoint(PlayerController.instance.transform.position);
        int width = Screen.width;
        int height = Screen.height;
        
        // Integer division comes first: at 1080x1920, FixedWidth = 54*7 = 378 and FixedHeight =
        // 96*5 = 480, so the texture is 756x480.
        int FixedWidth = Screen.width/20*7;
        int FixedHeight = Screen.height/20*5;

        Vector2 ScreenshotCords = Vector2.zero;

        Texture2D tex = new Texture2D(FixedWidth*2,FixedHeight, TextureFormat.RGB24, false);


        BlackCanvas.gameObject.SetActive(true);
        BlackCanvas.transform.position = PlayerController.instance.transform.position;

        if (lCanvas != null)
        lCanvas.SetActive(false);

        yield return new WaitForEndOfFrame();

        // Horizontal placement with width 1080 and FixedWidth 378: x = 540 gives 162; x = 200
        // clamps to 0; x = 900 gives 1080 - 756 = 324. One of the three branches always matches.
        if ((PlayerPosition.x - FixedWidth) > 0 && (PlayerPosition.x + FixedWidth) < Screen.width)
        {
            ScreenshotCords = new Vector2(PlayerPosition.x - FixedWidth, PlayerPosition.y);            
        }
        else if ((PlayerPosition.x - FixedWidth) <= 0)
        {
            ScreenshotCords = new Vector2(0, PlayerPosition.y);
        }
        else if((PlayerPosition.x + FixedWidth) >= Screen.width)
        {
            ScreenshotCords = new Vector2(Screen.width - FixedWidth * 2, PlayerPosition.y);
        }

        // Vertical placement with height 1920 and FixedHeight 480: y = 960 gives 720; y = 300
        // gives 0; y = 1500 fails the first two tests and gives 1440.
        if ((PlayerPosition.y - FixedHeight) > 0 && (PlayerPosition.y + FixedHeight) < Screen.height)
        {
            ScreenshotCords = new Vector2(ScreenshotCords.x, PlayerPosition.y - FixedHeight/2);
        }
        else if ((PlayerPosition.y - FixedHeight) <= 0)
        {
            ScreenshotCords = new Vector2(ScreenshotCords.x, 0);
        }
        else if ((PlayerPosition.y + FixedHeight*2) >= Screen.height)
        {
            ScreenshotCords = new Vector2(ScreenshotCords.x, Screen.height - FixedHeight);
        }

        tex.ReadPixels(new Rect(ScreenshotCords.x, ScreenshotCords.y, FixedWidth*2, FixedHeight), 0, 0);
        tex.Apply();

        Rect rec = new Rect(0, 0, FixedWidth * 2, FixedHeight);

        Showtex = true;
        // Freezes scaled time while the cropped image is held.
        Time.timeScale = 0;

        if(lCanvas != null)
        lCanvas.SetActive(true);

        yield return null;

        // Real time ignores timeScale, so this loop ends after 0.1 s even though scaled waits
        // would never finish while timeScale is 0.
        float pauseEndTime = Time.realtimeSinceStartup + 5f;
        pauseEndTime = Time.realtimeSinceStartup + 0.1f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        Time.timeScale = 1;
        WhiteFlash.color = new Color(255, 255, 255, 1);
        // The flash stays up for 0.15 s of scaled time, after timeScale has been restored.
        yield return new WaitForSeconds(0.15f);
        WhiteFlash.color = new Color(255, 255, 255, 0);
        BlackCanvas.gameObject.SetActive(false);
        // Keeps BlackCanvas on the player until PlayerController.instance becomes null, so the
        // picture below is assigned only after that.
        while (PlayerController.instance != null)
        {
            BlackCanvas.transform.position = PlayerController.instance.transform.position;
            yield return null;
        }

        // A player above or below the screen at capture time gets the generic picture instead.
        if (PlayerPosition.y > Screen.height || PlayerPosition.y < 0)
        {
            Picture.gameObject.SetActive(false);
            GenericPicture.SetActive(true);
        }

        // A white pixel at the crop's origin is treated as a failed capture; otherwise the sprite
        // uses 10 pixels per unit with a bottom-left pivot.
        if (tex != null && tex.GetPixel(0, 0) != Color.white)
            Picture.sprite = Sprite.Create(tex, rec, Vector2.zero, 10);
        else
        {
            Picture.gameObject.SetActive(false);
            GenericPicture.SetActive(true);
        }

    }

    /// <summary>
    /// Records that a control scheme was chosen and stores the direction as 1 or 0.
    /// </summary>
    public void SetControllerInverted(bool Value)
    {
        PlayerPrefs.SetInt("ControlSelected", 1);
        PlayerPrefs.SetInt("PlayerDirection", Value == true ? 1 : 0);
        HideControlWindow();
    }

    /// <summary>
    /// The pref and the player's inverted flag are flipped separately, so they match afterwards
    /// only if they matched before.
    /// </summary>
    public void ToogleController()
    {
        PlayerController.instance.PlayerLocked = false;
        PlayerPrefs.SetInt("PlayerDirection", PlayerPrefs.GetInt("PlayerDirection") == 1 ? 0 : 1);
        PlayerController.instance.inverted = !PlayerController.instance.inverted;

        AnalyticsManager.instance.LogEvent("Controls Switched");
    }

    public void ShowControlWindow()
    {
        if (ShowControlEvent != null)
            ShowControlEvent();

        ControlWindow.SetActive(true);
    }

    public void HideControlWindow()
    {
        if (HideControlEvent != null)
            HideControlEvent();
        ControlWindow.SetActive(false);
    }

    public void HighScoreBroken()
    {
        AnalyticsManager.instance.LogEvent("New local HighScore");
        if (HighScoreEvent != null)
            HighScoreEvent();
    }

    public void UpdateAd()
    {
        PlayerPrefs.SetInt("WaitAd", 1);
    }

    public void UpdateAdTime()
    {

    }

    /// <summary>
    /// Needs at least three games since the last ad and more than four games, e.g. LastAd 2 at game
    /// 5 passes; "WaitAd" is seeded with 0 only when missing.
    /// </summary>
    void CheckAd()
    {
        if (PlayerPrefs.GetInt("LastAd") + 3 <= CurrentGame && CurrentGame > 4)
        {
            if (!PlayerPrefs.HasKey("WaitAd"))
                PlayerPrefs.SetInt("WaitAd", 0);
            AdManager.Instance.rewardVideoButton();
        }
    }

    /// <summary>
    /// Locks round start before raising the pop-up, and only after game 3.
    /// </summary>
    public void EnableAdPopUp()
    {
        if (AdPopUp != null && CurrentGame > 3)
        {
            GameManager.instance.lockStart = true;
            AdPopUp();
        }
    }    

    public void EnableAdEvent()
    {
        if (AdEvent != null && CurrentGame > 3 && isAdAvailable)
            AdEvent();
    }

    public void StartFyber()
    {
        AdManager.Instance.startFyberSDK();
    }

    public void CheckAdFyber()
    {
        AdManager.Instance.rewardVideoButton();
    }

    public void ShowAdFyber()
    {
        AdManager.Instance.showVideoButton();
    }

    /// <summary>
    /// Locks the rate prompt before leaving the app, so it is not offered again.
    /// </summary>
    public void RateUs()
    {
        LockRateUs();
        Application.OpenURL("market://details?id=" + _packageName);
    }

    /// <summary>
    /// Pushes the next rate prompt three games past the current count.
    /// </summary>
    public void SetFurtureRate()
    {
        PlayerPrefs.SetInt("RateCount", CurrentGame + 3);
    }

    /// <summary>
    /// With RateCount 7 at game 9, GameCount is above 4, 9 &gt; 7 and 9 % 3 == 0, so the event
    /// fires. At game 8 the flag is set but the method returns false, and CheckEvents writes that
    /// false back.
    /// </summary>
    private bool CheckRate()
    {
        if (!PlayerPrefs.HasKey("RateCount"))
            PlayerPrefs.SetInt("RateCount", CurrentGame + 3); 
        if (!PlayerPrefs.HasKey("Event_Rate") && PlayerPrefs.GetInt("GameCount") > 4 && CurrentGame > PlayerPrefs.GetInt("RateCount"))
        {
            isRateEventAvailable = true;
            if (RateEvent != null && CurrentGame % 3 == 0)
            {
                RateEvent();
                return true;
            }
           
        }

        return false;
    }

    /// <summary>
    /// Counts 0 and 1 never qualify. The first offer comes at a multiple of 9 unless
    /// "HARD_MODE_POP" exists, and "FirstTry" is stored even with no subscriber. After that the
    /// offer comes on every multiple of 18.
    /// </summary>
    private bool CheckTry()
    {
        if (CurrentGame == 0 || CurrentGame == 1)
            return false;

        if (!PlayerPrefs.HasKey("FirstTry") && CurrentGame % 9 == 0 && GameManager.instance._gameState == GameState.MainMenu && !PlayerPrefs.HasKey("HARD_MODE_POP"))
        {
            PlayerPrefs.SetInt("FirstTry", 1);
            isTryBalloonAvailable = true;
            if (TryEvent != null)
            {
                TryEvent();
                return true;
            }
        }

        if (CurrentGame % 18 == 0 && GameManager.instance._gameState == GameState.MainMenu)
        {
            isTryBalloonAvailable = true;
            if (TryEvent != null)
            {
                TryEvent();
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Only odd game counts with at least 100 coins, e.g. game 7 with 120 coins. Without a
    /// subscriber the method returns false, and CheckEvents clears the flag again.
    /// </summary>
    private bool CheckLottery()
    {
        if (CurrentGame%2 == 0)
            return false;

        if (GameManager.instance.coins >= 100)
        {
            isLotteryAvailable = true;
            if (LotteryEvent != null)
            {
                LotteryEvent();
                return true;
            }
        }
        else
        {
            isLotteryAvailable = false;
        }

        return false;
    }

    /// <summary>
    /// Unlike the other checks, this one returns true even when no subscriber is attached, so the
    /// flag reflects eligibility alone.
    /// </summary>
    private bool CheckFreeBalloon()
    {
        if (GameManager.instance == null)
            return false;
        
        // Any even count, including 0, leaves here, as does an offered gift.
        if (isGiftyAvailable || CurrentGame % 2 == 0)
            return false;
        
        if (GameManager.instance.isGifty)
            return false;
       
        if (CurrentGame == 0 && !PlayerPrefs.HasKey("Event_FreeBalloon") && GameManager.instance._gameState == GameState.GameOver)
        {
            isFreeBalloonAvailable = true;
            if (FreeBalloon != null)
            {
                FreeBalloon();
            }    
            return true;
        }

        // Offered on odd counts until LockFreeBalloon stores "Event_FreeBalloon".
        if (!PlayerPrefs.HasKey("Event_FreeBalloon") && CurrentGame >= 1)
        {
            isFreeBalloonAvailable = true;
            if (FreeBalloon != null)
            {
                FreeBalloon();
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Skipped while that key holds 1; otherwise fires on every 20th game from game 20.
    /// </summary>
    void CheckPopGameTime()
    {
        if (PlayerPrefs.HasKey("999SUPER COIN"))
            if (PlayerPrefs.GetInt("999SUPER COIN") == 1)
                return;

        if (CurrentGame % 20 == 0 && CurrentGame > 5)
        {
            if (GamePopTime!= null)
            GamePopTime();
            GameManager.instance.SetCoinPop(true);
        }   
    }


    /// <summary>
    /// The ad check runs on every call; gift, lottery and rate are re-evaluated only while their
    /// flags are false.
    /// </summary>
    public void CheckEvents()
    {
        CheckAd();
        if(!isGiftyAvailable)
        isGiftyAvailable = CheckGifty();

        isFreeBalloonAvailable = CheckFreeBalloon();

        if (!isLotteryAvailable)
            isLotteryAvailable = CheckLottery();
        if (!isRateEventAvailable)
            isRateEventAvailable = CheckRate();
    }

    /// <summary>
    /// Compares day, hour and minute separately rather than as one time: at day 15, 10:30 against
    /// (12, 11, 0) the hour test fails, so the result is false.
    /// </summary>
    bool CheckTime(float Day, float Hour, float Minute)
    {
        if (UnbiasedTime.Instance.Now().Day > Day)
        {
            if (UnbiasedTime.Instance.Now().Hour > Hour)
            {
                if (UnbiasedTime.Instance.Now().Minute > Minute)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #region Gifty

    /// <summary>
    /// Each call bumps "Gifty_Times", and the count sets the delay before the next gift. The first
    /// call stores 0, which maps to 6 hours; counts 1 to 6 give 5, 10, 15 and 30 minutes, then 1
    /// hour twice; any count above 6 gives 6 hours.
    /// </summary>
    public void UpdateGiftyTime()
    {
        if(DataHolder.instance.GetCommand("ForcedGifty") == null)
        {
            if (!PlayerPrefs.HasKey("Gifty_Times"))
                PlayerPrefs.SetInt("Gifty_Times", 0);
            else
                PlayerPrefs.SetInt("Gifty_Times", PlayerPrefs.GetInt("Gifty_Times") + 1);

            int Times = PlayerPrefs.GetInt("Gifty_Times");
            // The target time is built from DateTime.Now, while CheckGifty compares it against
            // UnbiasedTime.
            DateTime aux = DateTime.Now;

            if (Times == 0 || Times > 6)
                Times = 8;

            switch (Times)
            {
                case 0:
                    aux = aux.AddHours(6);
                    break;
                case 1:
                    aux = aux.AddMinutes(5);
                    break;
                case 2:
                    aux = aux.AddMinutes(10);
                    break;
                case 3:
                    aux = aux.AddMinutes(15);
                    break;
                case 4:
                    aux = aux.AddMinutes(30);
                    break;                
                case 5:
                    aux = aux.AddHours(1);
                    break;
                case 6:
                    aux = aux.AddHours(1);
                    break;
                case 7:
                    aux = aux.AddHours(3);
                    break;
                case 8:
                    aux = aux.AddHours(6);
                    break;
                default:
                    aux = aux.AddHours(6);
                    break;
            }
            Debug.Log("CURRENT TIME: " + UnbiasedTime.Instance.Now() + " ,UPDATE_GIFTY---- " + aux);

            // Stored as separate integers, so GetGiftyDate must rebuild it from the same six keys.
            PlayerPrefs.SetInt("GiftyYear", aux.Year);
            PlayerPrefs.SetInt("GiftyMonth", aux.Month);
            PlayerPrefs.SetInt("GiftyDay", aux.Day);
            PlayerPrefs.SetInt("GiftyHour", aux.Hour);
            PlayerPrefs.SetInt("GiftyMinute", aux.Minute);
            PlayerPrefs.SetInt("GiftySeconds", aux.Second);
            PlayerPrefs.SetInt("NotificationIndex", NotificationNumber);

            // CanNotify is refreshed here only when the pref exists; then notifications are
            // rescheduled for the new gift time.
            if (PlayerPrefs.HasKey("CanNotify"))
            {
                if (PlayerPrefs.GetInt("CanNotify") == 1)
                    CanNotify = true;
                else
                    CanNotify = false;

                if (CanNotify)
                    SetFutureNotifications();
            }

        }

    }

    public void AskForNotification()
    {
        AskNotificationsWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Accepting stores the permission and schedules at once; declining only clears the in-memory
    /// flag and leaves any stored "CanNotify" value in place.
    /// </summary>
    public void SetNotificationPermission(bool enabled)
    {
        if (enabled)
        {
            PlayerPrefs.SetInt("CanNotify", 1);
            SetFutureNotifications();
            CanNotify = true;
            AskNotificationsWindow.gameObject.SetActive(false);
        }
        else
        {
            CanNotify = false;
            AskNotificationsWindow.gameObject.SetActive(false);
        }
    }

    public void UnlockChars()
    {
        if (!PlayerPrefs.HasKey("UnlockedAll"))
            PlayerPrefs.SetInt("UnlockedAll", 0);

        
            PlayerPrefs.SetInt("UnlockedAll", 110388);
        
    }

    /// <summary>
    /// Debug helper: for each collider within radius 10 of the player, it climbs parents to the
    /// object that sits directly under "Obstacles" and writes that object's name to DebugLabel. The
    /// last match wins, and colliders with no such ancestor change nothing.
    /// </summary>
    public void CheckLevelOnArea()
    {
        Collider2D[] aux = Physics2D.OverlapCircleAll(PlayerController.instance.transform.position,10);
        GameObject Pai;

        for (int IDX = 0; IDX < aux.Length; IDX++)
        {
            GameObject PaiX = aux[IDX].gameObject;

            while (PaiX.transform.parent != null)
            {
                if (PaiX.transform.parent.name != "Obstacles")
                {
                    PaiX = PaiX.transform.parent.gameObject;
                }
                else
                {
                    Pai = PaiX;
                    if(DebugLabel != null)
                    DebugLabel.text = Pai.name;

                    break;
                }
            }
            
        }
    }
    /// <summary>
    /// Returns DateTime.MinValue when no gift time is stored, which SetFutureNotifications tests
    /// for.
    /// </summary>
    public DateTime GetGiftyDate()
    {
        if (PlayerPrefs.HasKey("GiftyHour"))
        {
            return new DateTime(PlayerPrefs.GetInt("GiftyYear"), PlayerPrefs.GetInt("GiftyMonth"), PlayerPrefs.GetInt("GiftyDay"), PlayerPrefs.GetInt("GiftyHour"),
                PlayerPrefs.GetInt("GiftyMinute"),PlayerPrefs.GetInt("GiftySeconds"));
        }
        return DateTime.MinValue;

    }
    public void ForceGiftyTime()
    {
        isGiftyAvailable = true;
        if (GityEvent != null)
            GityEvent();
    }

    /// <summary>
    /// Needs at least three finished games and no gift in progress. A due time raises GityEvent;
    /// without a subscriber the flag is set but false is returned, and CheckEvents overwrites the
    /// flag.
    /// </summary>
    bool CheckGifty()
    {
        if (PlayerPrefs.GetInt("GameCount") < 3)
            return false;        
        if (GameManager.instance.isGifty)
            return false;

        if (PlayerPrefs.HasKey("GiftyDay"))
        {
            DateTime giftyDate = GetGiftyDate();

            if (giftyDate <= UnbiasedTime.Instance.Now())
            {
                if (GityEvent != null && !isGiftyAvailable)
                {
                    GityEvent();
                    return true;
                }
                else
                    isGiftyAvailable = true;
            }
            else
            {
                
                // Remaining time is measured against DateTime.Now; a wait longer than 7 hours,
                // e.g. 9, makes UpdateGiftyTime store a new time.
                TimeSpan timeLeft = (giftyDate - DateTime.Now);
                double Hours = timeLeft.TotalHours;

                Debug.Log(Hours);

                if (Hours > 0 && Hours > 7)
                {
                    UpdateGiftyTime();
                    return false;
                }
            }
        }
        else
        {

            // With no gift time stored yet, the first-gift banner appears at the main menu, and
            // the state moves to NotReady until FirstGiftyEvent restores it.
            if (GameManager.instance._gameState == GameState.MainMenu)
            {
                if (FirstGiftyPop != null)
                    FirstGiftyPop();
                
                GameManager.instance._gameState = GameState.NotReady;
                FirstGiftyBanner.SetActive(true);
                AnalyticsManager.instance.LogEvent("FirstGiftyPanel");
            }
               
        }            
        return false;
    }

    /// <summary>
    /// Restores the menu state and sets the gift flags. It keeps the previous "PLAYER" value in
    /// "OLDPLAYER", switches the player, schedules the next gift and reloads the current scene so
    /// the change takes effect.
    /// </summary>
    public void FirstGiftyEvent()
    {
        string Player = "998Gifty";
        GameManager.instance._gameState = GameState.MainMenu;
        PlayerPrefs.SetInt(Player.ToUpper(), 1);
        PlayerPrefs.SetInt("FirstGifty", 1);

        PlayerPrefs.SetString("OLDPLAYER", PlayerPrefs.GetString("PLAYER"));

        PlayerPrefs.SetString("PLAYER", Player);

        FirstGiftyBanner.SetActive(false);
        UpdateGiftyTime();
        SetGiftyCommand();

        Application.LoadLevel(Application.loadedLevel);
    }

    public void SetGiftyCommand()
    {

        DataHolder.instance.SetCommand("CMD_BFD", "998Gifty");
    }

    #endregion

    #region Notifications

    /// <summary>
    /// Adds the span's parts: 1 day 2 h 3 m 4 s gives 86400 + 7200 + 180 + 4 = 93784. A date in the
    /// past gives a negative result.
    /// </summary>
    public static int ConvertDateToSeconds(System.DateTime date)
    {
        int TimeConverted = 0;

        System.DateTime TimeNow = UnbiasedTime.Instance.Now();
        System.TimeSpan TS = date - TimeNow;        

        TimeConverted += TS.Seconds;
        TimeConverted += TS.Minutes * 60;
        TimeConverted += TS.Hours * 60 * 60;
        TimeConverted += TS.Days * 24 * 60 * 60;

        return TimeConverted;
    }

    void HoldNotifications()
    {

    }

    void FixNotificationsOnCloseApp()
    {
    }

    void OnApplicationQuit()
    {
        FixNotificationsOnCloseApp();
    }

    /// <summary>
    /// Replaces notification 1 with a daily repeating one. The first delay is the time left until
    /// the gift, e.g. 90 s becomes 90000 ms; a gift time less than 2 s away or already past uses 6
    /// hours instead. GiftyTimes must hold at least one entry.
    /// </summary>
    public void SetFutureNotifications()
    {
        int messageIndex = 0;
        if (PlayerPrefs.GetInt("GameCount") > 3 && PlayerPrefs.HasKey("GiftyDay") && GetGiftyDate() != DateTime.MinValue)
        {
            if (ConvertDateToSeconds(GetGiftyDate()) > 1)
            {
                Area730.Notifications.AndroidNotifications.clearAll();
                Area730.Notifications.AndroidNotifications.cancelNotification(1);
                Debug.Log("Gifty Notification set at: " + ConvertDateToSeconds(GetGiftyDate()));
                Area730.Notifications.NotificationBuilder builder = new Area730.Notifications.NotificationBuilder(1, "#TheBalloons", GiftyTimes[messageIndex].Message);
                builder.setAlertOnlyOnce(true);
                builder.setDelay(ConvertDateToSeconds(GetGiftyDate()) * 1000);
                builder.setRepeating(true);
                builder.setAutoCancel(true);
                builder.setInterval(24 * 60 * 60 * 1000);
                Area730.Notifications.AndroidNotifications.scheduleNotification(builder.build());
            }
            else
            {
                Area730.Notifications.AndroidNotifications.clearAll();
                Area730.Notifications.AndroidNotifications.cancelNotification(1);
                Debug.Log("Gifty Notification set at: " + ConvertDateToSeconds(GetGiftyDate()));
                Area730.Notifications.NotificationBuilder builder = new Area730.Notifications.NotificationBuilder(1, "#TheBalloons", GiftyTimes[messageIndex].Message);
                builder.setAlertOnlyOnce(true);
                builder.setDelay(6 * 3600 * 1000);
                builder.setRepeating(true);
                builder.setAutoCancel(true);
                builder.setInterval(24 * 60 * 60 * 1000);
                Area730.Notifications.AndroidNotifications.scheduleNotification(builder.build());
            }
        }
    }

    /// <summary>
    /// Subscribed to the game manager's finish event; when the key is missing, it seeds 0 and
    /// leaves CurrentGame unchanged.
    /// </summary>
    public void AddGameCount()
    {
        if (PlayerPrefs.HasKey("GameCount"))
        {
            CurrentGame = PlayerPrefs.GetInt("GameCount") + 1;
            PlayerPrefs.SetInt("GameCount", CurrentGame);
        }
        else
        {
            PlayerPrefs.SetInt("GameCount", 0);
        }
    }

    /// <summary>
    /// On first run it writes the current field values as defaults; later runs read them back.
    /// </summary>
    public void LoadData()
    {
        if (!PlayerPrefs.HasKey("NotificationIndex"))
        {
            PlayerPrefs.SetFloat("LastNotificationTime", LastNotificationTime);
            PlayerPrefs.SetInt("NotificationIndex", NotificationNumber);
        }
        else
        {
            LastNotificationTime = PlayerPrefs.GetFloat("LastNotificationTime");
            NotificationNumber = PlayerPrefs.GetInt("NotificationIndex");
        }

        if (!PlayerPrefs.HasKey("GameCount"))
        {
            PlayerPrefs.SetInt("GameCount", 0);
        }

    }

    public void SaveData()
    {
        PlayerPrefs.SetFloat("LastNotificationTime", LastNotificationTime);
        PlayerPrefs.SetInt("NotificationIndex", NotificationNumber);
    }

    void WriteData()
    {
    }

    /// <summary>
    /// Persists the notification fields whenever this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        SaveData();
    }

    #endregion

}

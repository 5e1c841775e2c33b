/*
 * Shows promotional banners on the main-menu and game-over screens in response to game events.
 * Start waits for GameEvents and then subscribes one Spawn handler per event. Each handler starts
 * InitBanner, which waits until the game is on one of those two screens, picks a slot from that
 * screen's counter, gets a prefab from SetBanner and hands it to SpawnBanner. SpawnBanner
 * instantiates the prefab under the screen's parent and copies anchors, size and position from a
 * ghost placeholder. Each screen holds at most two banners and drops a request that repeats its
 * last type. The new-record banner instead toggles an existing scene object during play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BannerManager : MonoBehaviour {

    /// <summary>
    /// Kinds of banner that SetBanner maps to one of the prefab fields below.
    /// </summary>
    public enum BannerType {
        TryMe,
        RateUs,
        Lottery,
        Gifty,
        Free,
        VideoAdds,
        NewRecord
    }

    /// <summary>
    /// Big prefabs, used for the first main-menu slot and for both game-over slots.
    /// </summary>
    public GameObject _bigTryMe;
    public GameObject _bigRateUs;
    public GameObject _bigLottery;
    public GameObject _bigGifty;
    public GameObject _bigFreeCharacter;
    public GameObject _bigVideo;
    public GameObject _bigNewRecord;

    /// <summary>
    /// Small prefabs, used only for the second main-menu slot; only these three types have one.
    /// </summary>
    public GameObject _smallRateUs;
    public GameObject _smallVideoAdds;
    public GameObject _smallGifty;

    /// <summary>
    /// Start overwrites any inspector value with 1.0.
    /// </summary>
    public float _bannerOffset;

    public AudioClip _fxNewRecord;

    public Vector2 _goBannerPosition1;
    public Vector2 _goBannerPosition2;

    public Vector2 _gmBannerPosition1;
    public Vector2 _gmBannerPosition2;

    /// <summary>
    /// Placeholders whose RectTransform anchors, size and world position are copied onto spawned
    /// banners: EG1/EG2 for game-over slots 0 and 1, MG1/MG2 for main-menu slots 0 and 1.
    /// </summary>
    public GameObject _ghostBannerEG1;
    public GameObject _ghostBannerEG2;
    public GameObject _ghostBannerMG1;
    public GameObject _ghostBannerMG2;

    /// <summary>
    /// Every entry must be non-null for DisableActiveBanners.
    /// </summary>
    [HideInInspector]
    public GameObject[] _bannersActive;

    public GameObject _bannerEG1;
    public GameObject _bannerEG2;
    public GameObject _bannerMG1;
    public GameObject _bannerMG2;

    /// <summary>
    /// Parents for instantiated banners on the game-over and main-menu screens.
    /// </summary>
    public GameObject _parentEG;
    public GameObject _parentMG;

    string[] players;
    /// <summary>
    /// Number of banners placed so far on each screen; doubles as the next slot index and caps each
    /// screen at two.
    /// </summary>
    private int _bannerCountEG;
    private int _bannerCountMG;

    /// <summary>
    /// Set by the first instance's Start; later instances leave it unchanged.
    /// </summary>
    public static BannerManager instance;
    /// <summary>
    /// Type of the last banner placed on each screen, null until the first one; used to drop
    /// back-to-back repeats.
    /// </summary>
    BannerType? _lastBannerEG;
    BannerType? _lastBannerMG;
    // Use this for initialization
    void Start() {

        if (instance == null) {
            instance = this;
        }

        _lastBannerEG = null;
        _lastBannerMG = null;

        // Subscription runs as a coroutine because GameEvents.instance may not exist yet when this
        // Start runs.
        StartCoroutine(SubscribeToGameEvents());

        players = SkinManager.Instance.charactersSkins;

        _bannerCountEG = 0;
        _bannerCountMG = 0;
        _bannerOffset = 1.0f;

        _bannerEG1 = null;
        _bannerEG2 = null;
        _bannerMG1 = null;
        _bannerMG2 = null;

        // Hidden at startup; only SpawnNewRecord shows it.
        _bigNewRecord.SetActive(false);

        // Tries a video banner right away, subject to the checks in SpawnVideo.
        SpawnVideo();
    }

    /// <summary>
    /// Deactivates the listed banners without destroying them; a null array or entry throws.
    /// </summary>
    public void DisableActiveBanners() {
        for(int i=0; i<_bannersActive.Length; i++) {
            _bannersActive[i].SetActive(false);
        }
    }

    /// <summary>
    /// Polls once per frame until GameEvents exists, then attaches all seven handlers.
    /// </summary>
    private IEnumerator SubscribeToGameEvents() {
        while (GameEvents.instance == null) {
            yield return null;
        }

        GameEvents.instance.RateEvent += SpawnRateUs;
        GameEvents.instance.LotteryEvent += SpawnLottery;
        GameEvents.instance.GityEvent += SpawnGifty;
        GameEvents.instance.AdEvent += SpawnVideo;
        GameEvents.instance.HighScoreEvent += SpawnNewRecord;
        GameEvents.instance.FreeBalloon += SpawnFreeCharacter;
        GameEvents.instance.TryEvent += SpawnTryMe;
    }

    /// <summary>
    /// Removes the same seven handlers, so later events no longer call into this destroyed object.
    /// </summary>
    private void OnDestroy() {
        GameEvents.instance.RateEvent -= SpawnRateUs;
        GameEvents.instance.LotteryEvent -= SpawnLottery;
        GameEvents.instance.GityEvent -= SpawnGifty;
        GameEvents.instance.AdEvent -= SpawnVideo;
        GameEvents.instance.HighScoreEvent -= SpawnNewRecord;
        GameEvents.instance.FreeBalloon -= SpawnFreeCharacter;
        GameEvents.instance.TryEvent -= SpawnTryMe;
    }


    /// <summary>
    /// Each Spawn handler only starts InitBanner, so a request made during gameplay waits there
    /// until the menu or game-over screen appears.
    /// </summary>
    void SpawnGifty() {
        StartCoroutine(InitBanner(BannerType.Gifty));
    }

    void SpawnTryMe() {
        StartCoroutine(InitBanner(BannerType.TryMe));
    }

    void SpawnRateUs() {
        StartCoroutine(InitBanner(BannerType.RateUs));
    }

    void SpawnLottery() {
        StartCoroutine(InitBanner(BannerType.Lottery));
    }

    void SpawnVideo() {
        // Needs a ready ad and at least three games since the count saved in LastAd; missing keys
        // read as 0. Example: LastAd 5 with GameCount 7 gives 8 <= 7, false; GameCount 8 passes.
        if (AdManager.Instance != null && AdManager.Instance.isAdReady && PlayerPrefs.GetInt("LastAd") + 3 <= PlayerPrefs.GetInt("GameCount")) {
            StartCoroutine(InitBanner(BannerType.VideoAdds));
        }
    }

    void SpawnFreeCharacter() {
        StartCoroutine(InitBanner(BannerType.Free));
    }

    /// <summary>
    /// Runs only during gameplay, reuses the scene object instead of instantiating one, and hides
    /// it one second later via HideBanner.
    /// </summary>
    void SpawnNewRecord() {
        if(GameManager.instance._gameState == GameState.Game) {
            _bigNewRecord.SetActive(true);
            AudioManager.instance.Play(_fxNewRecord, 0.3f, 0.3f);
            StartCoroutine(HideBanner(_bigNewRecord, 1.0f));
        }   
    }

    /// <summary>
    /// Queues a Free banner through the same path as SpawnFreeCharacter.
    /// </summary>
    public void SpawnTestBanner() {
        StartCoroutine(InitBanner(BannerType.Free));
    }

    /// <summary>
    /// Returns the prefab for a type given the current screen; InitBanner calls it before
    /// incrementing the counter, so the count here is the slot being filled. Main-menu slot 0 gives
    /// big prefabs; slot 1 gives small ones for Gifty, RateUs and VideoAdds and null for the rest.
    /// Game over gives big prefabs for any slot, and any other state gives null.
    /// </summary>
    public GameObject SetBanner(BannerType type) {

        GameObject tmp = null;

        switch (GameManager.instance._gameState) {
            case GameState.MainMenu:
                if (_bannerCountMG == 0) {
                    switch (type) {
                        case BannerType.Free:
                            tmp = _bigFreeCharacter;
                            break;
                        case BannerType.Gifty:
                            tmp = _bigGifty;
                            break;
                        case BannerType.TryMe:
                            tmp = _bigTryMe;
                            break;
                        case BannerType.RateUs:
                            tmp = _bigRateUs;
                            break;
                        case BannerType.Lottery:
                            tmp = _bigLottery;
                            break;
                        case BannerType.NewRecord:
                            tmp = _bigNewRecord;
                            break;
                        case BannerType.VideoAdds:
                            tmp = _bigVideo;
                            break;
                    }
                } else if (_bannerCountMG == 1) {
                    Debug.Log("SetBannerMM2 - " + type);
                    switch (type) {
                        case BannerType.Free:

                            break;
                        case BannerType.Gifty:
                            tmp = _smallGifty;
                            break;
                        case BannerType.TryMe:
                         
                            break;
                        case BannerType.RateUs:
                            tmp = _smallRateUs;
                            break;
                        case BannerType.Lottery:
                          
                            break;
                        case BannerType.NewRecord:
        
                            break;
                        case BannerType.VideoAdds:
                            tmp = _smallVideoAdds;
                            break;
                    }
                }
                break;

            case GameState.GameOver:
                switch (type) {
                    case BannerType.Free:
                        tmp = _bigFreeCharacter;
                        break;
                    case BannerType.Gifty:
                        tmp = _bigGifty;
                        break;
                    case BannerType.TryMe:
                        tmp = _bigTryMe;
                        break;
                    case BannerType.RateUs:
                        tmp = _bigRateUs;
                        break;
                    case BannerType.Lottery:
                        tmp = _bigLottery;
                        break;
                    case BannerType.NewRecord:
                        tmp = _bigNewRecord;
                        break;
                    case BannerType.VideoAdds:
                        tmp = _bigVideo;
                        break;
                }
                break;

            default:
                Debug.Log("SetBannerDefault - " + type);
                break;
        }
        return tmp;
    }

    /// <summary>
    /// Waits for a banner screen, checks the repeat and capacity rules, reserves a slot, then
    /// spawns the prefab at that slot's ghost.
    /// </summary>
    IEnumerator InitBanner(BannerType type) {

        Vector2 pos = Vector2.zero;
        GameObject parent = null;
        GameObject obj = null;
        RectTransform rect = null;
        float delay = 0;

        yield return StartCoroutine(WaitForState());

        switch (GameManager.instance._gameState) {
            case GameState.MainMenu:

                // Only an immediate repeat is dropped: RateUs then RateUs keeps one banner, while
                // RateUs, Gifty, RateUs passes the repeat check every time.
                if (_lastBannerMG != null && _lastBannerMG == type) {
                    yield break;
                }

                // Third and later requests on a screen are dropped; the counters are reset only in
                // Start.
                if (_bannerCountMG >= 2) {
                    yield break;
                }

                if (_bannerCountMG == 0) {
                    rect = _ghostBannerMG1.GetComponent<RectTransform>();
                    pos = _ghostBannerMG1.transform.position;
                } else if (_bannerCountMG == 1) {
                    rect = _ghostBannerMG2.GetComponent<RectTransform>();
                    pos = _ghostBannerMG2.transform.position;
                }
                parent = _parentMG;
                obj = SetBanner(type);
                // Main-menu banners appear at once; game-over banners appear after 0.5 s.
                delay = 0.00f;
                // The counter and last type are updated even when SetBanner returns null, so that
                // slot stays empty. Because the update happens before SpawnBanner's delay, a
                // second request arriving during the delay takes slot 1.
                _bannerCountMG++;
                _lastBannerMG = type;
                break;

            case GameState.GameOver:

                if (_lastBannerEG != null && _lastBannerEG == type) {
                    yield break;
                }

                if (_bannerCountEG >= 2) {
                    yield break;
                }

                if (_bannerCountEG == 0) {
                    rect = _ghostBannerEG1.GetComponent<RectTransform>();
                    pos = _ghostBannerEG1.transform.position;
                    Debug.Log("BannerEG1 RectTransform");
                } else if (_bannerCountEG == 1) {
                    rect = _ghostBannerEG2.GetComponent<RectTransform>();
                    pos = _ghostBannerEG2.transform.position;
                    Debug.Log("BannerEG2 RectTransform");
                }
                parent = _parentEG;
                obj = SetBanner(type);
                delay = 0.5f;
                _bannerCountEG++;
                _lastBannerEG = type;
                break;

        }

        yield return StartCoroutine(SpawnBanner(obj, parent, pos, rect, delay));

    }

    /// <summary>
    /// Polls every 0.15 s: first until GameManager exists, then until the state is GameOver or
    /// MainMenu.
    /// </summary>
    IEnumerator WaitForState() {
        while (GameManager.instance == null) {
            yield return new WaitForSeconds(0.15f);
        }

        while (GameManager.instance._gameState != GameState.GameOver && GameManager.instance._gameState != GameState.MainMenu) {
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Does nothing for a null prefab. The prefab is parented with worldPositionStays false, then
    /// given the ghost's anchors and sizeDelta. The Vector2 position is assigned last, so world z
    /// becomes 0.
    /// </summary>
    IEnumerator SpawnBanner(GameObject obj, GameObject parent, Vector2 pos, RectTransform rect, float delay = 0) {

        if (obj == null) {
            yield break;
        }

        Debug.Log("SpawnBanner: " + obj.name + " - " + delay);

        yield return new WaitForSeconds(delay);

        GameObject tmp = Instantiate(obj);
        tmp.transform.SetParent(parent.transform, false);
        RectTransform tmpRect = tmp.GetComponent<RectTransform>();

        tmpRect.anchorMin = rect.anchorMin;
        tmpRect.anchorMax = rect.anchorMax;
        tmpRect.sizeDelta = rect.sizeDelta;
        tmp.transform.position = pos;
    }

    /// <summary>
    /// Fires the Animator's Exit trigger after the wait, allows 0.3 s for it, then deactivates; the
    /// object needs an Animator.
    /// </summary>
    IEnumerator HideBanner(GameObject obj, float wait) {
        Debug.Log("Banners: Hide");
        yield return new WaitForSeconds(wait);
        obj.GetComponent<Animator>().SetTrigger("Exit");
        yield return new WaitForSeconds(0.3f);
        obj.SetActive(false);
    }


}

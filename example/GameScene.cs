// The host's part for the Game scene: Unity's scene file is not in the repository, so this builds
// the scene in code out of the game's own scripts, wired as the scene wires them, with blank
// placeholder sprites and clips, and plays Unity's part (input, triggers, animation events, clicks).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameScene
{
    public const int RopeLayer = 8;
    public static readonly string[] Characters = { "001Magenta", "002Blue", "012Bee", "998Gifty" };

    public GameObject Camera, Rope, Canvas, Managers;
    public GameManager Game;
    public LevelManager Levels;
    public GameEvents Events;
    public BannerManager Banners;
    public PauseManager Pause;
    public CameraScroll Scroll;
    public GameObject ScoreMark;
    public GameObject[] SkyObjects;
    static GameObject Kept;   // the kept object of the game's first scene (gone with Engine.Reset)
    public readonly List<GameObject> ChunkPrefabs = new List<GameObject>();
    readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();

    public static UnityEngine.Sprite Blank(string name)
    {
        UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 64);
        sprite.name = name;
        return sprite;
    }

    public static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }

    public static GameObject Obj(string name, Transform parent = null, bool active = true, string tag = null)
    {
        GameObject obj = new GameObject(name);
        if (parent != null) obj.transform.SetParent(parent, false);
        if (tag != null) obj.tag = tag;
        obj.SetActive(active);
        return obj;
    }

    public static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
    {
        GameObject obj = new GameObject(name, typeof(RectTransform));
        obj.transform.SetParent(parent, false);
        obj.SetActive(active);
        return obj.AddComponent<T>();
    }

    public static GameObject Prefab(GameObject root)
    {
        Engine.MakePrefab(root);
        return root;
    }

    static T Sprite<T>(GameObject obj) where T : Component
    {
        obj.AddComponent<SpriteRenderer>().sprite = Blank(obj.name);
        return obj.AddComponent<T>();
    }

    // The character prefabs, their FX and faces, under the Resources paths the scripts load.
    static void RegisterCharacters()
    {
        GameObject air = Prefab(Obj("Air"));
        Sprite<Animator>(air);
        air.AddComponent<AirManager>();

        foreach (string name in Characters)
        {
            GameObject root = Obj(name, null, true, "Player");
            Sprite<Animator>(root);
            root.AddComponent<Rigidbody2D>();
            root.AddComponent<CircleCollider2D>().radius = 0.5f;
            PlayerController player = root.AddComponent<PlayerController>();
            player._skinName = name;
            player._air = air;
            player._airOffSet = new Vector3(0.6f, -0.4f, 0);
            player.jumpForceX = 60;
            player.jumpForceY = 280;
            player.fxChoque = Clip("Choque");
            player.fxCollectCoin = Clip("Coin");
            Sprite<Animator>(Obj("String", root.transform));
            Obj("water", root.transform);
            GameObject down = Obj("Down", root.transform);
            down.transform.localPosition = new Vector3(0, -0.5f, 0);
            down.AddComponent<BoxCollider2D>().isTrigger = true;
            down.AddComponent<AnimationColliders>();
            Resources.Register("CharactersPrefabs/" + name, Prefab(root));

            foreach (string fx in new[] { "Blow1", "Blow2", "Blow3", "Explode" })
                Resources.Register("FX/" + name + "/" + fx, Clip(fx));
            foreach (string folder in new[] { "BigFaces/", "SmallFaces/" })
            {
                Resources.Register(folder + name, Blank(name));
                Resources.Register(folder + name + "Dark", Blank(name + "Dark"));
            }
        }
    }

    // A chunk 27 units high: coins and spikes up its middle, and the trigger that asks for the next chunk.
    public GameObject Chunk(string name, float spikesX = 5.2f, bool prefab = true)
    {
        GameObject root = Obj(name);
        GameObject obstacles = Obj("Obstacles", root.transform);
        foreach (float y in new[] { 6f, 12f })
        {
            GameObject coin = Obj("Coin", obstacles.transform, true, "Coin");
            coin.transform.localPosition = new Vector3(5.2f, y, 0);
            Sprite<Animator>(coin);
            coin.AddComponent<CircleCollider2D>().isTrigger = true;
            coin.AddComponent<CoinManager>();
        }
        GameObject spikes = Obj("Spikes", obstacles.transform, true, "Spikes");
        spikes.transform.localPosition = new Vector3(spikesX, 18, 0);
        Sprite<BoxCollider2D>(spikes).size = new Vector2(3, 0.5f);
        GameObject next = Obj("NextLevel", root.transform, true, "Prop");
        next.transform.localPosition = new Vector3(5.2f, 1, 0);
        BoxCollider2D trigger = next.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector2(10.4f, 1);
        next.AddComponent<OnTriggerSpawnLevel>();
        if (!prefab) return root;
        ChunkPrefabs.Add(root);
        return Prefab(root);
    }

    public static GameScene Build()
    {
        GameScene scene = new GameScene();
        Engine.BuildScene(scene.Wire);
        return scene;
    }

    // Unity's reload of the scene (GameManager.Restart), prefs and kept objects kept: the Game scene built again.
    public GameScene Restart()
    {
        Game.Restart();
        Engine.Frame();
        return Build();
    }

    // What the game keeps across level loads, made once by its first scene: AudioManager's object with DataHolder,
    // AdManager, and AndroidPlayManager with the AchievementHandler it listens to on a kept object; the Resources.
    static void Keep()
    {
        RegisterCharacters();
        GameObject audio = Obj("AudioManager");
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        audioManager.MusicSource = audio.AddComponent<AudioSource>();
        audioManager.MusicSource.loop = true;
        audio.AddComponent<DataHolder>();
        Kept = Obj("PlayServices");
        Object.DontDestroyOnLoad(Kept);
        Kept.AddComponent<AchievementHandler>();
        AndroidPlayManager play = Kept.AddComponent<AndroidPlayManager>();
        foreach (eAchievements achiev in System.Enum.GetValues(typeof(eAchievements)))
            play.AchievID.Add("achiev_" + achiev);
        play.PurchaseIdsPairs = new IdDataPair[0];
        GooglePlayManager.LeaderboardIds.Add(play.easyleaderBoardId);
        GooglePlayManager.LeaderboardIds.Add(play.leaderBoardId);
        Obj("AdManager").AddComponent<AdManager>();
    }

    void Wire()
    {
        // Main camera: scroll and shake
        Camera = Obj("Main Camera", null, true, "MainCamera");
        Camera.transform.position = new Vector3(0, 0, -10);
        Camera.AddComponent<Camera>().orthographicSize = 9.25f;
        Scroll = Camera.AddComponent<CameraScroll>();
        Scroll.moveSpeed = -2f;
        Camera.AddComponent<CameraFX>();

        // Managers, in Unity's script order
        Managers = Obj("Managers");
        if (Kept == null) Keep();
        MusicManager music = Managers.AddComponent<MusicManager>();
        music.menuMusic = Clip("MenuMusic");
        music.gameMusic = Clip("GameMusic");
        Managers.AddComponent<AnalyticsManager>();
        Managers.AddComponent<SkinManager>().charactersSkins = Characters;
        Managers.AddComponent<UIManager>();
        Managers.AddComponent<TryCharacterManager>();

        // Level: the tutorial chunk in the scene, the chunk prefabs, the rope, the floor
        Levels = Obj("LevelManager").AddComponent<LevelManager>();
        Levels._levelParent = Obj("Levels");
        Levels.randomLevel = true;
        Levels.easyChunks = new[] { Chunk("Easy1"), Chunk("Easy2") };
        Levels.normalChunks = new[] { Chunk("Normal1") };
        Levels.hardChunks = new[] { Chunk("Hard1") };
        Levels.insaneChunks = new[] { Chunk("Insane1") };
        Levels.giftyChunks = new[] { Chunk("Gifty1") };
        Levels.FirstGiftyChunk = Chunk("FirstGifty");
        GameObject tutorial = Chunk("Tutorial", -0.5f, false);
        tutorial.transform.position = new Vector3(-5.2f, 4, 0);
        tutorial.SetActive(false);

        Rope = Obj("Rope");
        Rope.layer = RopeLayer;
        Rope.transform.position = new Vector3(0, -0.3f, 0);
        Rope.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 1.2f);
        GameObject playerParent = Obj("PlayerParent");

        // Backgrounds: a chain of skies with parallax
        SkyObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            SkyObjects[i] = Obj("Sky" + i);
            SkyObjects[i].transform.position = new Vector3(0, i * 18.9f, 5);
            SkyObjects[i].AddComponent<SpriteRenderer>().sprite = Blank("Sky");
        }
        for (int i = 0; i < 3; i++)
            SkyObjects[i].AddComponent<BGParallax>().ChainObject = SkyObjects[(i + 2) % 3].transform;   // the sky below

        // UI
        Canvas = Obj("Canvas");
        Canvas.AddComponent<CanvasScaler>();
        Canvas.AddComponent<GUIResolutionAdjustment>();
        Transform ui = Canvas.transform;

        Game = Obj("GameManager").AddComponent<GameManager>();
        GameManager g = Game;
        g.playerParent = playerParent;
        g.CheckMask = 1 << RopeLayer;
        g.Tutorial = tutorial;
        g.SafeFloor = Obj("SafeFloor");
        g.bgPrefabs1 = new[] { Prefab(Obj("BG1")), Prefab(Obj("BG2")) };
        foreach (GameObject bg in g.bgPrefabs1) bg.AddComponent<SpriteRenderer>();
        ScoreMark = Prefab(Obj("ScoreMark", null, true, "Prop"));
        ScoreMark.AddComponent<BoxCollider2D>().size = new Vector2(12, 0.5f);
        ScoreMark.AddComponent<OnTriggerHighScore>();
        g.ScoreMark = ScoreMark;
        g.FriendMark = Prefab(Obj("FriendMark", null, true, "Prop"));
        g.FriendMark.AddComponent<FriendsMarkTrigger>()._nameText = Ui<Text>("Name", g.FriendMark.transform);
        g.FriendsRamp = new[] { Color.red, Color.green, Color.blue };

        g.mainMenuUI = Obj("MainMenu", ui);
        g.inGameUI = Obj("InGame", ui);
        g.endGameUI = Ui<Image>("GameOver", ui).gameObject;
        g.cutHand = Obj("CutHand", ui);
        g.shareUI = Obj("Share", ui, false);
        g.AdUI = Obj("AdPopUp", ui, false);
        g.SuperCoinUI = Obj("SuperCoin", ui, false);
        g.titleSprite = Ui<Animator>("Title", ui).gameObject;
        g.lotteryButton = Ui<Animator>("Lottery", ui).gameObject;
        g.BalloonSelectorNotification = Obj("SelectorNotification", ui, false);
        g.RateusPopUp = Obj("RateUs", ui, false);
        g.HardModePopUp = Obj("HardModePopUp", ui, false);
        g.googlePlayPopUp = Obj("GooglePlayPopUp", ui, false);
        g.MoreGamesAlert = Obj("MoreGamesAlert", ui, false);
        g.SlotMachineAlert = Obj("SlotMachineAlert", ui, false);
        g._thanksCoins = Obj("ThanksCoins", ui, false);
        Ui<Text>("CoinText", g._thanksCoins.transform);
        g._pauseButton = Obj("PauseButton", ui);
        g._walls = Obj("Walls");
        Obj("Left", g._walls.transform).AddComponent<SpriteRenderer>();
        Obj("Right", g._walls.transform).AddComponent<SpriteRenderer>();
        g.LeftLabel = Obj("LeftLabel", ui, false);
        g.RightLabel = Obj("RightLabel", ui, false);
        g.TutorialMessage = Obj("TutorialMessage", ui, false);
        g.PatchPopUp = Obj("PatchPopUp", ui, false);
        g.HardModeObjects = new[] { Obj("HardModeBoard", ui, false) };
        g._gameModePanel = Obj("GameModePanel", ui, false);
        g._continuePanel = Obj("ContinuePanel", ui, false);
        g._continueText = Ui<Text>("ContinueCountdown", g._continuePanel.transform);
        g._continueCoins = Ui<Text>("ContinueCoins", g._continuePanel.transform);
        g.scoreText = Ui<Text>("Score", g.inGameUI.transform);
        g.coinsText = Ui<Text>("Coins", g.inGameUI.transform);
        g.bestScoreText = Ui<Text>("Best", g.mainMenuUI.transform);
        g.scoreTextEG = Ui<Text>("ScoreEG", g.endGameUI.transform);
        g.coinsTextEG = Ui<Text>("CoinsEG", g.endGameUI.transform);
        g.bestScoreTextEG = Ui<Text>("BestEG", g.endGameUI.transform);
        g.shareScore = Ui<Text>("ShareScore", g.shareUI.transform);
        g.GameOverBoard = Ui<Image>("Board", g.endGameUI.transform);
        g.hardGOBoard = Blank("HardBoard");
        g.GiftyCountDown = Ui<Text>("GiftyCountDown", g.mainMenuUI.transform);
        g.GiftySprite = Ui<Image>("GiftySprite", g.mainMenuUI.transform);
        g._fxPanelEnter = Clip("PanelEnter");
        g._fxPanelExit = Clip("PanelExit");
        g._fxPopTitle = Clip("PopTitle");
        g._fxEngGamePanelEnter = Clip("EndGamePanel");

        g.LevelMaterial = new Material("Level");
        g.EdgeMaterial = new Material("Edge");
        g.SkyMaterial1 = SkyObjects[0].GetComponent<SpriteRenderer>();
        g.SkyMaterial2 = SkyObjects[1].GetComponent<SpriteRenderer>();
        g.SkyMaterial3 = SkyObjects[2].GetComponent<SpriteRenderer>();
        g.SkyMaterial4 = Obj("Sky3").AddComponent<SpriteRenderer>();
        g.BaseSprite = Obj("Base").AddComponent<SpriteRenderer>();
        g.BGSprites = new[] { g.SkyMaterial3 };
        LevelAssets skin = new LevelAssets();
        skin.LevelTexture = new Texture2D(8, 8);
        skin.Edge = new Texture2D(8, 8);
        skin.Sky1 = Blank("Sky1");
        skin.Sky2 = Blank("Sky2");
        skin.BgTextures = new[] { Blank("BG1"), Blank("BG2"), Blank("BG3") };
        g.LevelAssets = new[] { skin };
        g.CharacterAssets = new LevelAssets[0];
        g.TransitionScreen = Obj("SpaceTransition", null, false);
        g.SpaceBGs = new[] { Blank("Space1"), Blank("Space2") };
        g.SpaceParallaxSprites = new[] { Blank("SpaceParallax") };
        g.spaceLevelSkin = new Texture2D(8, 8);
        g.spaceLevelEdge = new Texture2D(8, 8);

        // Game events, banners, pause, big face display
        Events = Obj("GameEvents").AddComponent<GameEvents>();
        Events._packageName = "com.zalmevel.balloons";
        Events.Picture = Ui<Image>("Picture", g.endGameUI.transform);
        Events.BlackCanvas = Obj("BlackCanvas", null, false);
        Events.WhiteFlash = Obj("WhiteFlash").AddComponent<SpriteRenderer>();
        Events.FirstGiftyBanner = Obj("FirstGiftyBanner", ui, false);
        Events.GenericPicture = Obj("GenericPicture", g.endGameUI.transform, false);
        Events.ControlWindow = Obj("ControlWindow", ui, false);
        Events.AskNotificationsWindow = Ui<Animator>("AskNotifications", ui, false);
        Gifty gifty = new Gifty();
        gifty.Message = "Gifty is waiting for you!";
        Events.GiftyTimes.Add(gifty);

        Banners = Obj("BannerManager").AddComponent<BannerManager>();
        BannerManager b = Banners;
        b._bigTryMe = Banner("TryMe");
        b._bigRateUs = Banner("RateUs");
        b._bigLottery = Banner("Lottery");
        b._bigGifty = Banner("Gifty");
        b._bigFreeCharacter = Banner("Free");
        b._bigVideo = Banner("Video");
        b._smallRateUs = Banner("SmallRateUs");
        b._smallVideoAdds = Banner("SmallVideo");
        b._smallGifty = Banner("SmallGifty");
        b._bigNewRecord = Ui<Animator>("NewRecord", ui).gameObject;
        b._fxNewRecord = Clip("NewRecord");
        b._ghostBannerMG1 = Ui<Image>("GhostMG1", g.mainMenuUI.transform).gameObject;
        b._ghostBannerMG2 = Ui<Image>("GhostMG2", g.mainMenuUI.transform).gameObject;
        b._ghostBannerEG1 = Ui<Image>("GhostEG1", g.endGameUI.transform).gameObject;
        b._ghostBannerEG2 = Ui<Image>("GhostEG2", g.endGameUI.transform).gameObject;
        b._parentMG = Obj("BannersMG", g.mainMenuUI.transform);
        b._parentEG = Obj("BannersEG", g.endGameUI.transform);
        b._bannersActive = new GameObject[0];

        Pause = Obj("PauseManager").AddComponent<PauseManager>();
        PauseManager p = Pause;
        p.PauseScreen = Obj("PauseScreen", ui, false);
        p._pausePanel = Obj("PausePanel", p.PauseScreen.transform, false);
        p._countDown = Ui<Text>("Countdown", p.PauseScreen.transform);
        p.PauseButton = g._pauseButton.AddComponent<Button>();
        p.PauseImage = g._pauseButton.AddComponent<Image>();
        SpriteState states = new SpriteState();
        states.disabledSprite = Blank("Play");
        states.pressedSprite = Blank("Pause");
        p.PauseButton.spriteState = states;
        p._onSprite = Blank("On");
        p._offSprite = Blank("Off");
        p._onControls = Blank("ControlsOn");
        p._offControls = Blank("ControlsOff");
        p.bttMusic = SettingsButton("Music", p._pausePanel.transform);
        p.bttFx = SettingsButton("Fx", p._pausePanel.transform);
        p.bttControls = SettingsButton("Controls", p._pausePanel.transform);
        p.bttFriends = SettingsButton("Friends", p._pausePanel.transform);

        BFDManager bfd = Obj("BFDManager").AddComponent<BFDManager>();
        GameObject bfdPanel = Obj("BFDPanel", ui, false);
        bfd._bfdDark = Ui<Animator>("Dark", bfdPanel.transform).gameObject;
        bfd._bfdSun = Ui<Animator>("Sun", bfdPanel.transform).gameObject;
        bfd._bfdAwesome = Obj("Awesome", bfdPanel.transform);
        bfd._bfdGifty = Obj("GiftyText", bfdPanel.transform);
        bfd._bfdCharacter = Ui<Image>("Face", bfdPanel.transform).gameObject;
        bfd._BFDfx = Clip("BFD");
    }

    GameObject Banner(string name)
    {
        GameObject banner = Prefab(new GameObject("Banner" + name, typeof(RectTransform)));
        banner.AddComponent<Animator>();
        banner.AddComponent<BannerController>();
        return banner;
    }

    static Button SettingsButton(string name, Transform parent)
    {
        Button button = Ui<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        return button;
    }

    // ---- The host's calls while playing ----

    public static PlayerController Player
    {
        get { return PlayerController.instance; }
    }

    public Vector3 ScreenPoint(Vector3 world)
    {
        return UnityEngine.Camera.main.WorldToScreenPoint(world);
    }

    // A finger down at a screen point for a few frames, then up.
    public void Touch(Vector3 screenPoint, int frames = 3)
    {
        Input.SetMouse(true, screenPoint);
        Run(frames / 60f);
        Input.SetMouse(false, screenPoint);
        Run(1 / 60f);
    }

    public void Tap(bool rightHalf)
    {
        Touch(new Vector3(rightHalf ? Screen.width * 0.75f : Screen.width * 0.25f, Screen.height * 0.5f, 0), 1);
    }

    // Drags over the rope, which starts the round.
    public void DragOverRope()
    {
        Vector3 rope = ScreenPoint(Rope.transform.position);
        Input.SetMouse(true, rope + new Vector3(-40, 0, 0));
        Run(2 / 60f);
        Input.SetMouse(true, rope);
        Run(5 / 60f);
        Input.SetMouse(false, rope);
        Run(1 / 60f);
    }

    // The four alternate taps of the tutorial: right, left, right, left.
    public void TutorialTaps()
    {
        for (int i = 0; i < 4; i++)
        {
            Tap(i % 2 == 0);
            Run(0.2f);
        }
    }

    // The tutorial message's button.
    public void EndTutorial()
    {
        Game.EndTutorial();
        Scroll.EndTutorial();
        Game.TutorialMessage.SetActive(false);
    }

    // Runs the loop, delivering the balloon's triggers as Unity's physics would.
    public void Run(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds - 0.0001f;
        do
        {
            Engine.Frame();
            DeliverTriggers();
        } while (Time.realtimeSinceStartup < end);
    }

    public void DeliverTriggers()
    {
        PlayerController player = Player;
        if (player == null || player.die) return;
        CircleCollider2D body = player.GetComponent<CircleCollider2D>();
        HashSet<Collider2D> now = new HashSet<Collider2D>();
        foreach (Collider2D other in Physics2D.OverlapCircleAll(player.transform.position, body.radius))
        {
            if (other.transform == player.transform || other.transform.parent == player.transform || other.gameObject.layer == RopeLayer) continue;
            now.Add(other);
            if (touching.Contains(other)) continue;
            player.SendMessage("OnTriggerEnter2D", other);
            other.SendMessage("OnTriggerEnter2D", body);
            Animator animator = other.GetComponent<Animator>();
            if (other.CompareTag("Coin") && animator != null && animator.currentState == "Shine")
                other.SendMessage("RecycleCoin");   // the Shine animation's event
        }
        touching.Clear();
        touching.UnionWith(now);
    }
}

// Menu side: pause and settings, banners and events, gifty timer, reward video, sound, big face, home, menu buttons, analytics, small parts.
using System;
using System.Linq;
using Analytics;
using Area730.Notifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static Flurry Flurry { get { return MonoSingleton<Flurry>.Instance; } }

    static string[] Names(GameObject parent) { return parent.transform.Cast<Transform>().Select(t => t.name).ToArray(); }

    static void GiftyAt(DateTime t)
    {
        PlayerPrefs.SetInt("GiftyYear", t.Year); PlayerPrefs.SetInt("GiftyMonth", t.Month); PlayerPrefs.SetInt("GiftyDay", t.Day);
        PlayerPrefs.SetInt("GiftyHour", t.Hour); PlayerPrefs.SetInt("GiftyMinute", t.Minute); PlayerPrefs.SetInt("GiftySeconds", t.Second);
    }

    static void AssertNear(DateTime expected, DateTime actual) { Assert.InRange((actual - expected).TotalSeconds, -5, 5); }

    // ---- Pause and settings ----

    [Fact]
    public void PauseStopsTimeAndUnpausesAfterARealTimeCountdown()
    {
        GameScene scene = Play.Round();
        scene.Pause.TooglePause();
        Assert.True(Time.timeScale == 0 && scene.Pause.PauseScreen.activeSelf && scene.Pause._pausePanel.activeSelf && !scene.Game.enabled);

        scene.Pause.TooglePause();
        Assert.False(scene.Pause._pausePanel.activeSelf);
        Assert.Equal("3", scene.Pause._countDown.text);
        scene.Run(0.6f);  // scaled time stands still: only real time moves the countdown
        Assert.True(scene.Pause._countDown.text == "2" && Time.timeScale == 0);
        scene.Run(1f);
        Assert.True(Time.timeScale == 1 && !scene.Pause.PauseScreen.activeSelf && scene.Game.enabled && GameScene.Player.enabled);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SettingsTogglesFlipTheirPrefsAndSprites()
    {
        GameScene scene = Play.Round();
        PauseManager p = scene.Pause;
        p.TooglePause();
        Func<Sprite[]> sprites = () => new[] { p.bttFx, p.bttMusic, p.bttControls, p.bttFriends }.Select(b => b.GetComponent<Image>().sprite).ToArray();
        Assert.Equal(new[] { p._onSprite, p._onSprite, p._offControls, p._onControls }, sprites());  // "PlayerDirection" 1: not inverted

        p.ToggleSwapFX();
        p.ToggleSwapMusic();
        p.ToggleSwapController();
        p.ToogleFriendMarks();
        Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { "FX", "MUSIC", "PlayerDirection", "FRIEND_SCORES" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.False(AudioManager.instance.Muted);  // the game's naming: Muted false = sound off
        Assert.Equal(0f, AudioManager.instance.MusicSource.volume);
        Assert.True(GameScene.Player.inverted);
        Assert.Equal(new[] { p._offSprite, p._offSprite, p._onControls, p._offControls }, sprites());
    }

    [Fact]
    public void MusicToggledBackOnInThePauseMenuIsHeardAgain()
    {
        GameScene scene = Play.Menu();
        scene.Pause.ToggleSwapMusic();
        scene.Pause.ToggleSwapMusic();
        scene.Run(0.5f);
        Assert.True(AudioManager.instance.MusicSource.isPlaying && AudioManager.instance.MusicSource.volume > 0f);
    }

    // ---- Banners and events ----

    [Fact]
    public void FirstGameOverOffersTheFreeBalloonAndTheBannersButtonsDoTheirWork()
    {
        GameScene scene = Play.Round();
        Play.HitSpikes(scene);
        scene.Run(2f);
        Assert.Equal(GameState.GameOver, scene.Game._gameState);
        Assert.Equal(new[] { "BannerFree(Clone)" }, Names(scene.Banners._parentEG));

        BannerController banner = scene.Banners._parentEG.GetComponentInChildren<BannerController>();
        banner.UpdateFree();
        banner.SetBlueBFD();
        banner.UnluckCharacter("002Blue");
        Assert.Equal(new[] { 0, 1 }, new[] { PlayerPrefs.GetInt("Event_FreeBalloon", -1), PlayerPrefs.GetInt("002BLUE") });
        Assert.Equal("002Blue", DataHolder.instance.GetCommand("CMD_BFD"));
        Assert.Equal(new[] { "002Blue", "001Magenta" }, new[] { PlayerPrefs.GetString("PLAYER"), PlayerPrefs.GetString("OLDPLAYER") });
        banner.SetGiftyBFD();
        banner.UpdateRateUs();
        Assert.True(DataHolder.instance.GetCommand("CMD_BFD") == "998Gifty" && PlayerPrefs.GetInt("Event_Rate", -1) == 0);
        Assert.Contains(Flurry.Events, e => e.Key == "Free Balloon Banner Click");

        banner.TryCharacter("012Bee");   // the try-me banner's button: the next round flies the tried character
        scene = Play.NextScene(scene);
        Assert.Equal("012Bee", GameScene.Player._skinName);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BannersTwoAtMostPerScreenNoRepeatAndNoneDuringTheGame()
    {
        GameScene scene = Play.Menu(() => PlayerPrefs.SetInt("TutorialDisabled", 1));
        GameEvents events = scene.Events;
        RectTransform slot = scene.Banners._ghostBannerMG1.GetComponent<RectTransform>();
        slot.anchorMin = new Vector2(0.1f, 0.6f); slot.anchorMax = new Vector2(0.9f, 0.8f); slot.sizeDelta = new Vector2(20, 10);
        events.GityEvent(); events.GityEvent(); events.RateEvent(); events.LotteryEvent();
        scene.Run(0.1f);
        Assert.Equal(new[] { "BannerGifty(Clone)", "BannerSmallRateUs(Clone)" }, Names(scene.Banners._parentMG));
        RectTransform first = scene.Banners._parentMG.transform.GetChild(0).GetComponent<RectTransform>();
        Assert.True(first.anchorMin == slot.anchorMin && first.anchorMax == slot.anchorMax && first.sizeDelta == slot.sizeDelta);

        scene.DragOverRope();
        scene.Run(0.3f);
        events.LotteryEvent();
        scene.Run(1f);
        Assert.True(scene.Game._gameState == GameState.Game && Names(scene.Banners._parentEG).Length == 0);  // none while playing
        Assert.Equal(2, Names(scene.Banners._parentMG).Length);

        Play.HitSpikes(scene);
        scene.Run(2f);
        events.FreeBalloon(); events.RateEvent();
        scene.Run(1f);
        Assert.Equal(new[] { "BannerFree(Clone)", "BannerLottery(Clone)" }, Names(scene.Banners._parentEG));
    }

    // The checks GameEvents makes when the menu comes up, by games played and prefs ("Key=value;...").
    [Theory]
    [InlineData("rate", 9, "RateCount=5", true)]
    [InlineData("rate", 10, "RateCount=5", false)]  // only every 3rd game
    [InlineData("rate", 9, "RateCount=9", false)]  // not past RateCount yet
    [InlineData("rate", 9, "", false)]  // the first check sets RateCount 3 games ahead
    [InlineData("rate", 9, "RateCount=5;Event_Rate=0", false)]
    [InlineData("rate", 3, "RateCount=0", false)]  // GameCount > 4 only
    [InlineData("lottery", 7, "Coins=100", true)]
    [InlineData("lottery", 7, "Coins=99", false)]
    [InlineData("lottery", 8, "Coins=500", false)]  // odd games only
    [InlineData("free", 1, "", true)]
    [InlineData("free", 2, "", false)]
    [InlineData("free", 3, "Event_FreeBalloon=0", false)]
    [InlineData("try", 9, "", true)]  // game 9 the first time
    [InlineData("try", 9, "FirstTry=1", false)]
    [InlineData("try", 18, "FirstTry=1", true)]  // then every 18th
    [InlineData("ad", 5, "LastAd=2", true)]
    [InlineData("ad", 5, "LastAd=3", false)]  // LastAd + 3 <= game
    [InlineData("ad", 4, "LastAd=0", false)]  // game > 4
    [InlineData("adpopup", 16, "LastAd=5", true)]  // long without a video: the pop-up instead of the banner
    public void EventChecksAtTheMenu(string check, int games, string prefs, bool offered)
    {
        GameScene scene = Play.Menu(() =>
        {
            PlayerPrefs.SetInt("GameCount", games);
            GiftyAt(DateTime.Now.AddHours(1));
            foreach (string pair in prefs.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                PlayerPrefs.SetInt(pair.Split('=')[0], int.Parse(pair.Split('=')[1]));
        });
        GameEvents e = scene.Events;
        bool actual = check == "rate" ? e.isRateEventAvailable : check == "lottery" ? e.isLotteryAvailable
            : check == "free" ? e.isFreeBalloonAvailable : check == "try" ? Names(scene.Banners._parentMG).Contains("BannerTryMe(Clone)")
            : check == "ad" ? e.isAdAvailable : scene.Game.AdUI.activeSelf;
        Assert.Equal(offered, actual);
        Assert.Empty(Engine.errors);
    }

    // ---- Gifty timer and notifications ----

    [Fact]
    public void FirstGiftyPanelAtTheThirdGameGivesGiftyAndSetsTheNextTime()
    {
        GameScene scene = Play.Menu(() => PlayerPrefs.SetInt("GameCount", 3));
        Assert.True(scene.Events.FirstGiftyBanner.activeSelf && scene.Game._gameState == GameState.NotReady);

        scene.Events.FirstGiftyEvent();
        Assert.True(PlayerPrefs.GetString("PLAYER") == "998Gifty" && DataHolder.instance.GetCommand("CMD_BFD") == "998Gifty");
        AssertNear(DateTime.Now.AddHours(6), scene.Events.GetGiftyDate());
        scene.Run(0.1f);
        Assert.Equal(Application.loadedLevel.ToString(), Application.levelRequests.Last());
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void GiftyCountdownShowsOnTheMenuAndANotificationIsScheduledWhenAllowed()
    {
        DateTime gifty = DateTime.Now.AddSeconds(3600 + 2 * 60 + 30);
        GameScene scene = Play.Menu(() => { PlayerPrefs.SetInt("GameCount", 4); GiftyAt(gifty); });
        Assert.StartsWith("01:02:", scene.Game.GiftyCountDown.text);
        Assert.Empty(AndroidNotifications.Scheduled);

        scene.Events.SetNotificationPermission(true);
        Notification note = Assert.Single(AndroidNotifications.Scheduled);
        Assert.True(note.body == "Gifty is waiting for you!" && PlayerPrefs.GetInt("CanNotify") == 1);
        Assert.InRange(note.delay, 3740 * 1000L, 3751 * 1000L);  // to the gifty time

        GiftyAt(DateTime.Now.AddHours(-1));   // already past: the 6 h default
        scene.Events.SetFutureNotifications();
        Assert.Equal(6 * 3600 * 1000L, Assert.Single(AndroidNotifications.Scheduled).delay);
        GiftyAt(DateTime.Now.AddDays(1).AddSeconds(30));   // whole days count
        scene.Events.SetFutureNotifications();
        Assert.InRange(Assert.Single(AndroidNotifications.Scheduled).delay, 86420 * 1000L, 86431 * 1000L);
    }

    [Fact]
    public void TheNotificationQuestionPutAsideByARoundIsAskedAgainInTheNextScene()
    {
        GameScene scene = Play.Menu();
        scene.Events.AskForNotification();
        scene.Game.PreStartGame();   // the play button
        Assert.False(scene.Events.AskNotificationsWindow.gameObject.activeSelf);
        scene = Play.NextScene(scene);
        Assert.True(scene.Events.AskNotificationsWindow.gameObject.activeSelf);
    }

    // By times played: the first 6 h, then 5, 10, 15, 30 min, 1 h, 1 h, then 6 h on.
    [Fact]
    public void GiftyScheduleByTimesPlayed()
    {
        GameScene scene = Play.Menu();
        foreach (int minutes in new[] { 360, 5, 10, 15, 30, 60, 60, 360, 360 })
        {
            scene.Events.UpdateGiftyTime();
            AssertNear(DateTime.Now.AddMinutes(minutes), scene.Events.GetGiftyDate());
        }
    }

    // ---- Reward video ----

    [Fact]
    public void WatchingTheOfferedVideoAddsCoinsWithTheThanksPanel()
    {
        GameScene scene = Play.Menu(() =>
        {
            PlayerPrefs.SetInt("GameCount", 5); PlayerPrefs.SetInt("LastAd", 2); PlayerPrefs.SetInt("Coins", 40);
            PlayerPrefs.SetInt("Event_FreeBalloon", 0); GiftyAt(DateTime.Now.AddHours(1));
        });
        Assert.Equal(new[] { "BannerVideo(Clone)" }, Names(scene.Banners._parentMG));
        scene.Banners._parentMG.GetComponentInChildren<BannerController>().ShowAd();
        scene.Run(0.2f);
        Assert.True(scene.Game._thanksCoins.activeSelf && PlayerPrefs.GetInt("LastAd") == 5);
        int added = int.Parse(scene.Game._thanksCoins.GetComponentInChildren<Text>().text);
        Assert.InRange(added, 60 + 5, 60 + 14);  // up to 100, plus a bonus under 50 coins
        scene.Run(1f);
        Assert.Equal(40 + added, PlayerPrefs.GetInt("Coins"));

        scene = Play.NextScene(scene);   // after a restart, the kept AdManager still pays out
        Heyzap.HZIncentivizedAd.Fetch();  // the network fills the next video
        AdManager.Instance.ShowAd();
        scene.Run(0.2f);
        Assert.True(scene.Game._thanksCoins.activeSelf);
        scene.Run(1f);
        Assert.Equal(40 + added + 25, PlayerPrefs.GetInt("Coins"));
        Assert.Empty(Engine.errors);
    }

    // ---- Sound and music ----

    [Fact]
    public void SoundsComeFromAPoolWhileTheFxPrefAllows()
    {
        GameScene scene = Play.Menu();
        AudioManager audio = AudioManager.instance;
        AudioClip clip = GameScene.Clip("Pop");  // 0.1 s
        int sources = audio.GetComponents<AudioSource>().Length;
        Func<AudioSource[]> playFour = () => Enumerable.Range(0, 4).Select(i => audio.Play(clip)).ToArray();
        AudioSource[] first = playFour();
        Assert.True(first.All(s => s.isPlaying && s.clip == clip) && first.Distinct().Count() == 4);
        Assert.Equal(sources + 1, audio.GetComponents<AudioSource>().Length);  // a pool of 3 grows by one
        scene.Run(0.2f);
        AudioSource[] again = playFour();
        Assert.Equal(sources + 1, audio.GetComponents<AudioSource>().Length);  // the ended ones came back
        Assert.Subset(first.ToHashSet(), again.ToHashSet());

        GameObject caller = new GameObject("LoopCaller");
        AudioSource loop = audio.Play(clip, true, caller);
        scene.Run(0.3f);
        Assert.True(loop.isPlaying);
        UnityEngine.Object.Destroy(caller);
        scene.Run(0.1f);
        Assert.False(loop.isPlaying);  // back to the pool with its caller gone

        audio._audioMixer = new UnityEngine.Audio.AudioMixerGroup();
        AudioSource pitched = audio.Play(clip, 1f, 1f, 1.2f, 1.3f);
        Assert.InRange(pitched.pitch, 1.2f, 1.3f);
        Assert.Same(audio._audioMixer, pitched.outputAudioMixerGroup);
        Assert.Same(audio._audioMixer, audio.Play(clip, 0.5f, 1f).outputAudioMixerGroup);
        scene.Run(0.2f);
        Assert.Equal(1f, pitched.pitch);  // back in the pool at the normal pitch

        PlayerPrefs.SetInt("FX", 1);  // the game's naming: FX 1 = muted
        audio.RefreshAudioOptions();
        Assert.Null(audio.Play(clip));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MusicSwitchesWithFadesAndPausesMutesAndRestores()
    {
        Play.Menu();
        AudioManager audio = AudioManager.instance;
        AudioSource music = audio.MusicSource;
        float level = music.volume;
        Assert.True(music.clip.name == "GameMusic" && music.isPlaying && level >= 0.3f);

        MusicManager.Instance.PlayMenuMusic();
        Engine.Step(0.03f);
        Assert.True(music.clip.name == "GameMusic" && music.volume < level);  // fading out first
        Engine.Step(0.5f);
        Assert.True(music.clip.name == "MenuMusic" && music.isPlaying && music.volume == level);

        audio.PauseWithFade();
        Engine.Step(0.5f);
        Assert.False(music.isPlaying);
        audio.PlayWithFade();
        Engine.Step(0.5f);
        Assert.True(music.isPlaying && music.volume >= 0.3f);

        float before = music.volume;
        audio.MuteMusic();
        Assert.Equal(0f, music.volume);
        audio.RestoreMusicVolume();
        Assert.Equal(before, music.volume);

        audio.MusicMuted = false;  // the game's naming: music off
        MusicManager.Instance.PlayGameMusic();
        Engine.Step(0.5f);
        Assert.Equal("MenuMusic", music.clip.name);
    }

    // ---- Big face display ----

    [Fact]
    public void BigFaceCommandShowsTheFaceBeforeTheNextRound()
    {
        Play.Menu();
        DataHolder.instance.SetCommand("CMD_BFD", "002Blue");
        Application.LoadLevel("Game");
        Engine.Frame();
        GameScene scene = GameScene.Build();
        scene.Run(1f);
        BFDManager bfd = UnityEngine.Object.FindObjectOfType<BFDManager>();
        Assert.True(scene.Game.hasBFD && bfd._bfdCharacter.activeInHierarchy && bfd._bfdAwesome.activeSelf);
        Assert.Equal("002Blue", bfd._bfdCharacter.GetComponent<Image>().sprite.name);
        scene.Run(2.5f);
        Assert.False(scene.Game.hasBFD || bfd._bfdCharacter.activeSelf || bfd._bfdDark.activeSelf);  // GameManager.EndBFD

        bfd.StartBFD("998Gifty");
        scene.Run(3.5f);
        bfd.StartBFD("002Blue");   // a normal show after a gifty one
        scene.Run(1f);
        Assert.True(bfd._bfdAwesome.activeSelf && !bfd._bfdGifty.activeSelf);
        Assert.Empty(Engine.errors);
    }

    // ---- Home screen ----

    [Fact]
    public void HomeSplashGivesWayToTheHomePanelThenPlayLoadsTheGame()
    {
        Engine.Reset();
        HomeScript home = null;
        Engine.BuildScene(() =>
        {
            home = GameScene.Obj("Home").AddComponent<HomeScript>();
            home.splashPanel = GameScene.Obj("Splash");
            home.homePanel = GameScene.Obj("HomePanel", null, false);
            home.gameOverPanel = GameScene.Obj("GameOverPanel");
            home.bRemoveSplash = true;
        });
        Engine.Step(4.8f);  // its timer: 5 s
        Assert.True(home.splashPanel.activeSelf && !home.homePanel.activeSelf);
        Engine.Step(0.4f);
        Assert.True(home.homePanel.activeSelf && !home.splashPanel.activeSelf && !home.gameOverPanel.activeSelf);
        home.PlayGame();
        Engine.Frame();
        Assert.Equal(new[] { "GameScene" }, Application.levelRequests);
    }

    // ---- Menu buttons ----

    [Fact]
    public void MenuButtonsExpandMuteAddCoinsChooseOpenPagesAndDeletePrefs()
    {
        GameScene scene = Play.Menu();
        GameObject root = GameScene.Obj("Buttons", scene.Canvas.transform);
        Animator[] buttons = Enumerable.Range(1, 3).Select(i => GameScene.Ui<Animator>("Button" + i, root.transform, false)).ToArray();
        ButtonManger menu = root.AddComponent<ButtonManger>();
        menu.button1 = buttons[0].gameObject; menu.button2 = buttons[1].gameObject; menu.button3 = buttons[2].gameObject;
        scene.Run(0.05f);
        menu.Toggle();
        Assert.All(buttons, b => Assert.True(b.gameObject.activeSelf && b.currentState == "In"));
        menu.Toggle();
        Assert.All(buttons, b => Assert.Equal("Out", b.currentState));

        menu.MuteMusic();
        menu.MuteFx();
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("MUSIC"), PlayerPrefs.GetInt("FX") });
        Assert.False(AudioManager.instance.MusicMuted || AudioManager.instance.Muted);  // the game's naming: false = off
        Assert.False(AudioManager.instance.MusicSource.isPlaying);
        menu.AddCoins(50);
        menu.AddCoins(25);
        menu.ChooseCharacter("012Bee");
        Assert.True(PlayerPrefs.GetInt("Coins") == 75 && PlayerPrefs.GetString("PLAYER") == "012Bee");
        menu.OpenMoreGames();
        menu.OpenDaldanex();
        Assert.Equal(new[] { NoodleNews.MoreGamesUrl, "https://play.google.com/store/apps/developer?id=Sample-Studio" }, Application.openedURLs);
        Assert.Equal(new[] { "Muted music", "Muted FX", "Open more Games" }, Flurry.Events.Select(e => e.Key).TakeLast(3));
        menu.DeletePlayerPrefs();
        Assert.False(PlayerPrefs.HasKey("Coins") || PlayerPrefs.HasKey("PLAYER"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void UnmutingMusicFromTheMenuResumesIt()
    {
        Play.Menu();
        ButtonManger menu = GameScene.Obj("Buttons").AddComponent<ButtonManger>();
        menu.MuteMusic();
        menu.MuteMusic();
        Engine.Step(0.5f);
        Assert.True(PlayerPrefs.GetInt("MUSIC") == 0 && AudioManager.instance.MusicSource.isPlaying);
    }

    // ---- Analytics ----

    [Fact]
    public void ARoundsEventsReachFlurry()
    {
        GameScene scene = Play.Round(() => PlayerPrefs.SetString("PLAYER", "012Bee"));
        scene.Pause.TooglePause();
        scene.Pause.TooglePause();
        scene.Run(2f);
        Play.HitSpikes(scene);
        scene.Run(2f);
        Assert.True(Flurry.SessionStarted);  // through AnalyticsManager
        Assert.Equal(new[] { "FisrtGame", "Paused game", "First Game finish", "Normal Mode End", "Used balloon", "Score", "Total Coins Gained" },
            Flurry.Events.Select(e => e.Key));
        Assert.Equal("012Bee", Flurry.Events.First(e => e.Key == "Used balloon").Value["Used Balloon"]);
        Assert.Equal(scene.Game.score.ToString(), Flurry.Events.First(e => e.Key == "Score").Value["Local Score"]);
    }

    // ---- Canvas, platform objects, scene buttons, destroy, commands, input debug ----

    [Theory]
    [InlineData(720, 1280, 15.8f)]
    [InlineData(768, 1152, 18.8f)]
    [InlineData(768, 1024, 21.2f)]
    public void CanvasReferenceWidthByAspectRatio(int width, int height, float reference)
    {
        Engine.Reset();
        Screen.width = width;
        Screen.height = height;
        CanvasScaler scaler = null;
        Engine.BuildScene(() =>
        {
            scaler = GameScene.Obj("Canvas").AddComponent<CanvasScaler>();
            scaler.gameObject.AddComponent<GUIResolutionAdjustment>();
        });
        Assert.Equal(new Vector2(reference, 600f), scaler.referenceResolution);
    }

    [Fact]
    public void PlatformHideLoadSceneDestroyDataHolderAndInputDebug()
    {
        Engine.Reset();
        PlatformHide android = null, ios = null;
        Destroy destroy = null;
        DataHolder holder = null;
        Engine.BuildScene(() =>
        {
            GameScene.Obj("Main Camera", null, true, "MainCamera").AddComponent<Camera>();
            android = GameScene.Obj("AndroidOnly").AddComponent<PlatformHide>();
            android._showOnPlatform = PlatformHide.Platform.Android;
            ios = GameScene.Obj("IosOnly").AddComponent<PlatformHide>();
            ios._showOnPlatform = PlatformHide.Platform.iOS;
            destroy = GameScene.Obj("Doomed").AddComponent<Destroy>();
            holder = GameScene.Obj("Holder").AddComponent<DataHolder>();
            GameScene.Obj("InputDebug").AddComponent<InputDebug>();
        });
        Engine.Frame();
        Assert.True(android.gameObject.activeSelf && !ios.gameObject.activeSelf);

        holder.SetCommand("CMD", "A");
        Assert.Equal("A", DataHolder.instance.GetCommand("CMD"));
        Assert.Null(DataHolder.instance.GetCommand("CMD"));  // given once

        Input.SetMouse(true, new Vector3(100, 100, 0));
        destroy.Dest();
        Engine.Frame();
        Assert.True(destroy == null);
        Assert.Contains("TEST", Debug.logs);
        UnityEngine.Object.FindObjectOfType<InputDebug>().gameObject.AddComponent<LoadScene>().LoadSceneFunc("Menu");
        Engine.Frame();
        Assert.Equal(new[] { "Menu" }, Application.levelRequests);
        Assert.Empty(Engine.errors);
    }
}

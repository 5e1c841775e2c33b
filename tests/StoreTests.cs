// Store side: character selection, buying, Google Play, share, the one-time achievement and billing rules.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

public class StoreTests
{
    const string EasyBoard = "com.zalmevel.balloons.easyleaderboard";

    // The selection scene, wired as its scene file would: 25 Android heroes unless asked (5 and 6 free, 24 gold), a grid of 20.
    static CharacterSelectionController Selection(int count = 25)
    {
        CharacterSelectionController sel = null;
        Engine.BuildScene(() =>
        {
            GameObject audio = Obj("AudioManager");
            audio.AddComponent<AudioManager>().MusicSource = audio.AddComponent<AudioSource>();
            audio.AddComponent<DataHolder>();
            GameObject m = Obj("Managers");
            m.AddComponent<MusicManager>().menuMusic = Clip("MenuMusic");
            m.AddComponent<AnalyticsManager>();
            m.AddComponent<AchievementHandler>();
            AndroidPlayManager play = m.AddComponent<AndroidPlayManager>();
            foreach (eAchievements achiev in System.Enum.GetValues(typeof(eAchievements)))
                play.AchievID.Add("achiev_" + achiev);
            List<Hero> heroes = new List<Hero>();
            for (int i = 0; i < count; i++)
            {
                string name = i.ToString("000") + (i == 0 ? "Random" : i == 1 ? "Magenta" : i == 2 ? "Blue" : "Hero" + (char)('A' + i));
                heroes.Add(new Hero(name, i == 5 || i == 6, true, true, i == 24));
                foreach (string face in new[] { "BigFaces/" + name, "SmallFaces/" + name })
                    foreach (string shade in new[] { "", "Dark" }) Resources.Register(face + shade, Blank(name + shade));
            }
            play.PurchaseIdsPairs = heroes.Select(h => new IdDataPair { ID = h._name, GameData = "sku_" + h._name.ToLower() }).ToArray();

            Transform ui = Obj("Canvas").transform;
            System.Func<string, GameObject> On = n => Obj(n, ui);
            System.Func<string, GameObject> Off = n => Obj(n, ui, false);
            On("Settings").AddComponent<SettingsManager>()._restorePanel = Off("RestorePanel");
            sel = Obj("CharacterSelection").AddComponent<CharacterSelectionController>();
            sel.players = heroes;
            sel.player = Ui<Image>("Face", ui).gameObject;
            sel.playerName = Ui<Text>("Name", ui);
            sel._textUnlucked = Ui<Text>("Unlocked", ui);
            sel.bttPurchase = Ui<Button>("Buy", ui).gameObject;
            sel._blackBFD = Ui<Animator>("BlackBFD", ui).gameObject;
            sel._sunBFD = Ui<Animator>("SunBFD", ui).gameObject;
            sel.bttPurchaseCoin = On("BuyCoins"); sel.freeCoins = On("FreeCoins"); sel.bttSelect = On("Select");
            sel.bttShare = On("Share"); sel._buyMePlz = On("BuyMePlz"); sel._BonusCoinsSprite = On("BonusCoins");
            sel._doubleCoins = On("DoubleCoins"); sel._goldenGifty = On("GoldenGifty"); sel._awesomeBFD = On("Awesome");
            sel._gridPanel = On("GridPanel"); sel._listPanel = On("ListPanel"); sel._grid = On("Grid"); sel._indicators = On("Dots");
            sel._selector = On("Selector"); sel._selectorGold = On("SelectorGold");
            sel._BuyingPanel = Off("BuyingPanel"); sel.PauseShare = Off("PauseShare");
            sel.ObjectsToHide = new[] { On("Buttons") };
            sel.ObjectsToShow = new[] { Off("Logo") };
            sel._BFDfx = Clip("BFD");
            for (int i = 0; i < 20; i++)
                Ui<Button>("Cell" + i, sel._grid.transform).gameObject.AddComponent<Image>();
            Ui<Image>("Dot0", sel._indicators.transform);
            Ui<Image>("Dot1", sel._indicators.transform);
            sel._indicatorOn = Blank("On");
            sel._indicatorOff = Blank("Off");
        });
        return sel;
    }

    static string Sprite(GameObject obj) => obj.GetComponent<Image>().sprite.name;

    [Fact]
    public void SelectionPagesTheGridShowsLockedAndUnlockedCharactersAndSelects()
    {
        Engine.Reset();
        PlayerPrefs.SetInt("002BLUE", 1);   // Blue unlocks the free characters too
        CharacterSelectionController sel = Selection();
        Engine.Step(0.1f);
        Transform grid = sel._grid.transform;
        Assert.Equal("4 / 24", sel._textUnlucked.text);
        Assert.Equal(new[] { "000Random", "002Blue", "003HeroDDark", "005HeroF" },
            new[] { 0, 2, 3, 5 }.Select(i => Sprite(grid.GetChild(i).gameObject)));

        sel.MoveNext();
        Assert.Equal("020HeroU", grid.GetChild(0).name);
        Assert.False(grid.GetChild(5).GetComponent<Button>().interactable);
        Assert.Same(sel._indicatorOn, sel._indicators.transform.GetChild(1).GetComponent<Image>().sprite);
        sel.MoveNext();   // wraps to the first page and back
        Assert.Equal(0, sel._gridPage);
        sel.MovePrev();
        Assert.Equal(1, sel._gridPage);

        sel.MovePrev();
        sel.UpdateCurrentIndexOnGrid(3);   // locked
        Assert.Equal("003HeroDDark", Sprite(sel.player));
        Assert.True(sel.bttPurchase.activeSelf && !sel.bttSelect.activeSelf && !sel.bttShare.activeSelf);
        Assert.Equal("???", sel.playerName.text);
        sel.UpdateCurrentIndexOnGrid(2);   // unlocked
        Assert.Equal("002Blue", Sprite(sel.player));
        Assert.True(!sel.bttPurchase.activeSelf && sel.bttSelect.activeSelf && sel.bttShare.activeSelf);
        Assert.Equal("BLUE", sel.playerName.text);

        sel.SelectCharacter();
        Assert.Equal("002Blue", PlayerPrefs.GetString("PLAYER"));
        Assert.Equal(new[] { "Game" }, Application.levelRequests);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TwentyCharactersFillOneGridPage()
    {
        Engine.Reset();
        CharacterSelectionController sel = Selection(20);
        Engine.Step(0.1f);
        sel.MoveNext();
        Assert.Equal(0, sel._gridPage);
        sel.MovePrev();
        Assert.Equal(0, sel._gridPage);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BuyingFailsUnpaidAndClosesThePanelAndRestoringEndsTheSettingsRestore()
    {
        Engine.Reset();
        CharacterSelectionController sel = Selection();
        Engine.Step(0.1f);
        sel.UpdateCurrentIndexOnGrid(3);
        sel.TryPurchaseCharacter();
        Assert.True(sel._BuyingPanel.activeSelf);
        Engine.Step(0.1f);
        Assert.False(sel._BuyingPanel.activeSelf);
        Assert.Equal("sku_003herod", Assert.Single(AndroidMessage.Shown).title);
        Assert.Equal(0, PlayerPrefs.GetInt("003HEROD"));
        Assert.True(sel.bttPurchase.activeSelf);

        SettingsManager settings = Object.FindObjectOfType<SettingsManager>();
        settings._restorePanel.SetActive(true);   // the settings' restore button shows it
        AndroidPlayManager.instance.RestorePurchases();
        Engine.Step(0.1f);
        Assert.False(settings._restorePanel.activeSelf);
        Assert.Equal("Restored! : 0 products", AndroidMessage.Shown.Last().message);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void BillingUnlocksOnlyWhatTheTestPaidForOrPutInTheStore()
    {
        Engine.Reset();
        CharacterSelectionController sel = Selection();
        Object.FindObjectOfType<DataHolder>().SetCommand("CMD_BUYTRY", "003HeroD");   // the try-me banner's buy: bonus coins
        Engine.Step(0.1f);
        AndroidInAppPurchaseManager.SucceedNextPurchase();
        sel.TryPurchaseCharacter();
        Engine.Step(0.1f);
        Assert.True(PlayerPrefs.GetInt("003HEROD") == 1 && sel.bttSelect.activeSelf && !sel._BuyingPanel.activeSelf);
        Assert.Equal("2 / 24", sel._textUnlucked.text);
        Assert.Equal(200, PlayerPrefs.GetInt("Coins"));   // handled once
        Assert.Single(Analytics.MonoSingleton<Analytics.Flurry>.Instance.Events, e => e.Key == "Purchased character");

        sel.UpdateCurrentIndexOnGrid(4);   // the next purchase is unpaid again
        sel.TryPurchaseCharacter();
        Engine.Step(0.1f);
        Assert.Equal(0, PlayerPrefs.GetInt("004HEROE"));

        AndroidInAppPurchaseManager.AddOwnedPurchase("sku_007heroh");
        AndroidPlayManager.instance.RestorePurchases();
        Engine.Step(0.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("007HEROH"));
    }

    [Fact]
    public void ANewCharactersBigFaceShowsOnTheSelectionThenTheScreenGoesOn()
    {
        Engine.Reset();
        PlayerPrefs.SetInt("002BLUE", 1);
        CharacterSelectionController sel = Selection();
        Object.FindObjectOfType<DataHolder>().SetCommand("CMD_BFD", "002Blue");
        Engine.Step(0.5f);
        Assert.True(sel._sunBFD.activeSelf && sel._hasBFD);
        Assert.Equal("002Blue", Sprite(sel.player));
        Engine.Step(3.2f);
        Assert.False(sel._sunBFD.activeSelf || sel._hasBFD);
        Assert.Equal("002Blue", PlayerPrefs.GetString("PLAYER"));
    }

    [Fact]
    public void AnAchievementUnlocksOnceEvenInALaterScene()
    {
        Engine.Reset();
        List<eAchievements> raised = new List<eAchievements>();
        for (int scene = 0; scene < 2; scene++)
        {
            Engine.BuildScene(() => Obj("Managers").AddComponent<AchievementHandler>());
            AchievementHandler.instance.AchievUnlocked += raised.Add;
            AchievementHandler.instance.CheckAchiev(eAchievements.ZZZ);
            AchievementHandler.instance.CheckAchiev(eAchievements.ZZZ);
            Application.LoadLevel("Game");
            Engine.Frame();
        }
        Assert.Equal(new[] { eAchievements.ZZZ }, raised);
    }

    // Every active object of that name (GameObject.Find answers the first only).
    static List<GameObject> FindAll(string name)
    {
        List<GameObject> found = new List<GameObject>();
        for (GameObject go; (go = GameObject.Find(name)) != null; go.name = name + "#") found.Add(go);
        found.ForEach(go => go.name = name);
        return found;
    }

    [Fact]
    public void GooglePlayConnectsMarksFriendsThenAfterARestartUnlocksShowsScreensAndLogsOut()
    {
        GameScene scene = Play.Menu(() =>
        {
            PlayerPrefs.SetInt("FRIEND_SCORES", 1);
            GooglePlayManager.AddFriendScore(EasyBoard, "ann", "Ann", 40);
            GooglePlayManager.AddFriendScore(EasyBoard, "bob", "Bob", 75);
        });
        AndroidPlayManager play = AndroidPlayManager.instance;
        Assert.True(play.isConnected && GooglePlayConnection.Instance.IsConnected);
        Assert.Equal(new[] { "Ann@80", "Bob@150" }, FindAll("FriendMark(Clone)")
            .Select(m => m.GetComponent<FriendsMarkTrigger>()._nameText.text + "@" + m.transform.position.y).OrderBy(s => s));

        scene = Play.NextScene(scene);   // still connected after a restart
        AchievementHandler.instance.CheckAchiev(eAchievements.ZZZ);
        Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.Instance.GetAchievement(play.AchievID[(int)eAchievements.ZZZ]).State);
        scene.Game.ShowAchievs();
        scene.Game.ShowLeaderboards();
        Assert.Equal(new[] { "achievements", "leaderboards" }, GooglePlayManager.ShownUI);

        scene.Game.DisconnectGooglePlayAndHide();
        Assert.False(GooglePlayConnection.Instance.IsConnected);
        Assert.Contains("You have successfully logged out", AndroidToast.Shown);
        play.ConnectToPlayServices();   // logged in again: each handler once
        scene.Run(0.1f);
        scene.Game.DisconnectGooglePlayAndHide();
        Assert.Equal(2, AndroidToast.Shown.Count(t => t == "You have successfully logged out"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void GameOverTakesThePictureAndSharesTheScoreWithTheSkinName()
    {
        GameScene scene = Play.Round();
        Play.Climb(scene, 6);
        Play.HitSpikes(scene);
        scene.Run(2f);
        UnityEngine.Sprite picture = scene.Events.Picture.sprite;
        Assert.NotNull(picture);
        Assert.Equal(new Vector2(504, 320), new Vector2(picture.rect.width, picture.rect.height));   // the crop around the balloon

        scene.Events.PostShare();
        scene.Run(0.2f);
        AndroidSocialGate.Share share = Assert.Single(AndroidSocialGate.Shared);
        Assert.True(scene.Game.score > 0);
        Assert.StartsWith("I got " + scene.Game.score + " points on #TheBalloons with Magenta!", share.message);
        Assert.True(share.texture == null);   // the screenshot is released once handed on
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void SharingFromTheSelectionSharesTheCharacterName()
    {
        Engine.Reset();
        CharacterSelectionController sel = Selection();
        Engine.Step(0.1f);
        sel.ShareCharacter();
        Assert.False(sel.ObjectsToHide[0].activeSelf);   // hidden for the screenshot
        Engine.Step(0.4f);
        AndroidSocialGate.Share share = Assert.Single(AndroidSocialGate.Shared);
        Assert.Equal("Look it's MAGENTA! Get it here: www.game-site.example/install #TheBalloons", share.message);
        Assert.True(share.texture == null);   // the screenshot is released once handed on
        Assert.True(sel.ObjectsToHide[0].activeSelf && sel.PauseShare.activeSelf);
        Assert.Empty(Engine.errors);
    }
}

// The round in the Game scene: start, flight, chunks, score and best, coins, death and continue, modes, space.
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
    // The balloon reaches the next-level trigger of the chunk at that index (Unity's physics delivers it).
    static void ReachChunk(GameScene scene, int index)
    {
        Transform chunk = scene.Levels._levelParent.transform.GetChild(index);
        chunk.Find("NextLevel").SendMessage("OnTriggerEnter2D", GameScene.Player.GetComponent<Collider2D>());
        scene.Run(0.05f);
    }

    // The kind (first letter of the prefab's name: Easy, Normal, Hard, Insane, Gifty) of each chunk spawned, in order.
    static string ChunkProgression(GameScene scene, int chunks)
    {
        for (int i = 0; scene.Levels._levelParent.transform.childCount < chunks; i++)
            ReachChunk(scene, i);
        return string.Concat(scene.Levels._levelParent.transform.Cast<Transform>().Select(t => t.name[0]));
    }

    // Keeps the balloon afloat beside the chunks' middle column, where the scrolling camera is.
    static void Hover(GameScene scene, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Transform player = GameScene.Player.transform;
            player.position = scene.Camera.transform.position + new Vector3(-3, 0, 10);
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            scene.Run(0.1f);
        }
    }

    [Fact]
    public void MenuComesAfterHalfASecondAndTheRopeStartsTheTutorialThenTheRound()
    {
        Engine.Reset();
        GameScene scene = GameScene.Build();
        scene.Run(0.4f);
        Assert.False(scene.Game.mainMenuUI.activeSelf);
        scene.Run(0.2f);
        Assert.True(scene.Game.mainMenuUI.activeSelf);
        Assert.Equal(GameState.MainMenu, scene.Game._gameState);

        scene.DragOverRope();
        Assert.Equal(GameState.Tutorial, scene.Game._gameState);
        Assert.False(scene.Game.mainMenuUI.activeSelf);
        scene.Run(0.3f);
        scene.Tap(true); scene.Tap(false); scene.Tap(true);
        scene.Run(0.2f);
        Assert.Equal(GameState.Tutorial, scene.Game._gameState);
        Assert.Equal(0f, GameScene.Player.GetComponent<Rigidbody2D>().gravityScale);

        float cameraY = scene.Camera.transform.position.y;
        scene.Tap(false);
        scene.Run(0.5f);
        Assert.Equal(GameState.Game, scene.Game._gameState);
        Assert.Equal(1f, GameScene.Player.GetComponent<Rigidbody2D>().gravityScale);
        Assert.Equal(280f, GameScene.Player.jumpForceY);   // the prefab's, back after the tutorial's quarter
        Assert.True(scene.Game.TutorialMessage.activeSelf);
        Assert.True(scene.Camera.transform.position.y > cameraY + 0.5f);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ATapBlowsTheBalloonUpToThatSideFlipsItAndPuffsPooledAir()
    {
        GameScene scene = Play.Round();
        PlayerController player = GameScene.Player;
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        Vector2 before = body.velocity;
        scene.Tap(true);
        Assert.True(body.velocity.x > before.x + 0.5f);
        Assert.True(body.velocity.y > before.y + 0.5f);
        Assert.False(player.facingLeft);
        Assert.True(player.transform.localScale.x < 0);
        GameObject air = GameObject.Find("Air(Clone)");
        Assert.NotNull(air);

        air.SendMessage("RecylceAir");   // the puff animation's end
        Assert.False(air.activeSelf);
        before = body.velocity;
        scene.Tap(false);
        Assert.True(body.velocity.x < before.x - 0.5f);
        Assert.True(player.facingLeft);
        Assert.True(air.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void InvertedControlsBlowTheOtherWay()
    {
        GameScene scene = Play.Round(() => PlayerPrefs.SetInt("PlayerDirection", 0));
        Rigidbody2D body = GameScene.Player.GetComponent<Rigidbody2D>();
        float x = body.velocity.x;
        scene.Tap(true);
        Assert.True(body.velocity.x < x - 0.5f);
        Assert.True(GameScene.Player.facingLeft);
    }

    [Fact]
    public void TheArrowKeysBlowTheBalloonLikeATapOnThatHalf()
    {
        GameScene scene = Play.Round();
        Rigidbody2D body = GameScene.Player.GetComponent<Rigidbody2D>();
        Vector2 before = body.velocity;
        Input.PressKey("left");
        scene.Run(1 / 60f);
        Assert.True(body.velocity.x < before.x - 0.5f && body.velocity.y > before.y && GameScene.Player.facingLeft);
        before = body.velocity;
        Input.PressKey("right");
        scene.Run(1 / 60f);
        Assert.True(body.velocity.x > before.x + 0.5f && !GameScene.Player.facingLeft);
        Input.PressKey("space");
        scene.Run(1 / 60f);
        Assert.False(GameScene.Player.die);
    }

    [Fact]
    public void ChunksStack27ApartAboveTheScreenAndReachingOneBringsTheNext()
    {
        GameScene scene = Play.Menu(() => PlayerPrefs.SetInt("TutorialDisabled", 1));
        GameScene.Obj("LevelManager2").AddComponent<LevelManager>();   // a second one gives way
        scene.Run(0.1f);
        scene.DragOverRope();
        scene.Run(0.3f);
        float[] ys = scene.Levels._levelParent.transform.Cast<Transform>().Select(t => t.position.y).ToArray();
        Assert.Equal(3, ys.Length);
        Assert.True(ys[0] > UIManager.Instance.topBorder);
        Assert.Equal(27f, ys[1] - ys[0], 3);
        Assert.Equal(27f, ys[2] - ys[1], 3);
        scene.Run(1f);
        Assert.Equal(3, scene.Levels._levelParent.transform.childCount);

        ReachChunk(scene, 0);
        Transform fourth = scene.Levels._levelParent.transform.GetChild(3);
        Assert.Equal(ys[2] + 27f, fourth.position.y, 3);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HeightGivesMetresAndTheBestIsKeptMarkedAndReported()
    {
        GameScene scene = Play.Round();
        Play.Climb(scene, 12);
        int score = scene.Game.score;
        Assert.InRange(score, 4, 9);
        Assert.Equal(score + "m", scene.Game.scoreText.text);
        Play.HitSpikes(scene);
        scene.Run(1f);
        Assert.Equal(score, PlayerPrefs.GetInt("BestNormalScore"));
        Assert.False(PlayerPrefs.HasKey("BestScore"));
        GPLeaderBoard board = GooglePlayManager.Instance.GetLeaderBoard(AndroidPlayManager.instance.easyleaderBoardId);
        Assert.Equal(score, board.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);

        PlayerPrefs.SetInt("BestNormalScore", 10);
        scene = Play.NextScene(scene);
        GameObject mark = GameObject.Find("ScoreMark(Clone)");
        Assert.Equal(20f, mark.transform.position.y, 3);
        scene.DragOverRope();
        scene.Run(0.3f);
        Play.Climb(scene, 22);
        Assert.False(mark.activeSelf);
        Assert.True(scene.Banners._bigNewRecord.activeSelf);
        Assert.Empty(Engine.errors);
    }

    // The balloon touches the first chunk's lowest coin; the coin's Shine animation ends in its event.
    static void CollectCoin(GameScene scene, bool shineEnds = true)
    {
        GameObject coin = GameObject.Find("Coin");
        GameScene.Player.SendMessage("OnTriggerEnter2D", coin.GetComponent<Collider2D>());
        Assert.Equal("Shine", coin.GetComponent<Animator>().currentState);
        if (shineEnds) coin.SendMessage("RecycleCoin");
    }

    [Fact]
    public void ACoinCountsWhenItsShineEndsAndIsKept()
    {
        GameScene scene = Play.Round(() => PlayerPrefs.SetInt("Coins", 7));
        CollectCoin(scene, false);
        Assert.Equal(7, scene.Game.coins);
        GameObject coin = GameObject.Find("Coin");
        coin.SendMessage("RecycleCoin");
        Assert.Equal(8, scene.Game.coins);
        Assert.Equal("C8", scene.Game.coinsText.text);
        Assert.Equal(8, PlayerPrefs.GetInt("Coins"));
        scene.Run(0.02f);
        Assert.True(coin == null);   // gone from the chunk

        CoinManager.gameManager = null;   // recycled before its Start found the manager
        CollectCoin(scene);
        Assert.Equal(9, scene.Game.coins);
        Assert.Empty(Engine.errors);
    }

    [Theory]
    [InlineData(0, false, "C1")]
    [InlineData(0, true, "C2")]
    [InlineData(998, true, "C1.0K")]
    [InlineData(1249, false, "C1.2K")]
    public void CoinTextAndSuperCoinDoubling(int coins, bool superCoin, string text)
    {
        GameScene scene = Play.Round(() =>
        {
            PlayerPrefs.SetInt("Coins", coins);
            if (superCoin) PlayerPrefs.SetInt("999SUPER COIN", 1);
        });
        CollectCoin(scene);
        Assert.Equal(text, scene.Game.coinsText.text);
        Assert.Equal(coins + (superCoin ? 2 : 1), PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void UnansweredContinueCountsDownTenSecondsThenTheBalloonBurstsAndTheGameIsOver()
    {
        GameScene scene = Play.Round(() => PlayerPrefs.SetInt("Coins", 100));
        scene.Game.score = 60;
        Play.HitSpikes(scene);
        Assert.True(scene.Game._continuePanel.activeSelf);
        Assert.Equal("C 50", scene.Game._continueCoins.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(GameScene.Player.die);

        scene.Run(9.5f);
        Assert.True(scene.Game._continuePanel.activeSelf);
        Assert.Equal("1", scene.Game._continueText.text);
        scene.Run(0.6f);
        Assert.False(scene.Game._continuePanel.activeSelf);
        Assert.True(GameScene.Player.die);
        scene.Run(1.5f);
        Assert.Equal(GameState.GameOver, scene.Game._gameState);
        Assert.True(scene.Game.endGameUI.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("GameCount"));
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AcceptedContinueSpendsCoinsClearsNearChunksAndGivesThreeSecondsOnce()
    {
        GameScene scene = Play.Round(() => PlayerPrefs.SetInt("Coins", 100));
        scene.Camera.transform.position = new Vector3(0, 50, -10);
        Hover(scene, 0.1f);
        scene.Game.score = 60;
        Play.HitSpikes(scene);
        Assert.True(scene.Game._continuePanel.activeSelf);
        scene.Game.ContinueFromThisPointPlayer();   // the continue panel's button
        scene.Game.HideContinuePanel();
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("C50", scene.Game.coinsText.text);
        Transform levels = scene.Levels._levelParent.transform;
        Assert.False(levels.GetChild(0).gameObject.activeSelf);
        Assert.False(levels.GetChild(1).gameObject.activeSelf);
        Assert.True(levels.GetChild(2).gameObject.activeSelf);
        Assert.Equal(5, levels.childCount);

        Play.HitSpikes(scene);
        Assert.False(GameScene.Player.die);
        Hover(scene, 3.1f);
        Play.HitSpikes(scene);
        Assert.False(scene.Game._continuePanel.activeSelf);
        Assert.True(GameScene.Player.die);
        Assert.Empty(Engine.errors);
    }

    [Theory]
    [InlineData(false, 49, 1000, null)]
    [InlineData(false, 50, 1000, "C 30")]
    [InlineData(true, 29, 1000, null)]
    [InlineData(true, 30, 1000, "C 30")]
    [InlineData(false, 150, 1000, "C 50")]
    [InlineData(false, 200, 1000, "C 75")]
    [InlineData(false, 300, 1000, "C 100")]
    [InlineData(false, 350, 1000, "C 125")]
    [InlineData(false, 351, 1000, "C 150")]
    [InlineData(false, 351, 149, null)]
    public void TheContinueNeedsTheModesScoreAndCostsCoinsByScore(bool hard, int score, int coins, string price)
    {
        GameScene scene = Play.Round(() =>
        {
            PlayerPrefs.SetInt("Coins", coins);
            if (hard) PlayerPrefs.SetInt("EasyMode", 0);
        });
        scene.Game.score = score;
        Play.HitSpikes(scene);
        Assert.Equal(price != null, scene.Game._continuePanel.activeSelf);
        Assert.Equal(price == null, GameScene.Player.die);
        if (price != null) Assert.Equal(price, scene.Game._continueCoins.text);
    }

    [Fact]
    public void TheModeChosenOnTheMenuIsTheNextRoundsWithItsUIAndBoard()
    {
        GameScene scene = Play.Menu();
        scene.Game.SetModeHard();
        Assert.True(scene.Game.EasyMode);
        scene = Play.NextScene(scene);
        Assert.False(scene.Game.EasyMode);
        Assert.False(scene.Levels.EasyMode);
        Assert.True(scene.Game.HardModeObjects[0].activeSelf);
        Assert.Same(scene.Game.hardGOBoard, scene.Game.GameOverBoard.sprite);

        scene.Game.SetModeNormal();
        scene = Play.NextScene(scene);
        Assert.True(scene.Game.EasyMode);
        Assert.False(scene.Game.HardModeObjects[0].activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AHardRoundKeepsItsOwnBestAndBoard()
    {
        GameScene scene = Play.Round(() =>
        {
            PlayerPrefs.SetInt("EasyMode", 0);
            PlayerPrefs.SetInt("BestNormalScore", 40);
        });
        scene.Game.score = 20;
        Play.HitSpikes(scene);
        scene.Run(1f);
        int score = scene.Game.score;
        Assert.InRange(score, 20, 22);
        Assert.Equal(score, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(40, PlayerPrefs.GetInt("BestNormalScore"));
        Assert.Equal(score + "m", scene.Game.bestScoreTextEG.text);
        GPLeaderBoard board = GooglePlayManager.Instance.GetLeaderBoard(AndroidPlayManager.instance.leaderBoardId);
        Assert.Equal(score, board.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);
    }

    [Fact]
    public void ANormalRoundOver150MetresOffersHardModeOnceInTheNextScene()
    {
        GameScene scene = Play.Round();
        scene.Game.score = 151;
        Play.HitSpikes(scene);
        scene.Run(1f);
        Assert.False(scene.Game.HardModePopUp.activeSelf);
        scene = Play.NextScene(scene);
        Assert.True(scene.Game.HardModePopUp.activeSelf);
        scene.DragOverRope();
        Assert.Equal(GameState.MainMenu, scene.Game._gameState);   // the pop-up holds the start

        scene.Game.HideHardPopUp();
        scene.DragOverRope();
        scene.Run(0.3f);
        scene.Game.score = 151;
        Play.HitSpikes(scene);
        scene.Run(1f);
        scene = Play.NextScene(scene);
        Assert.False(scene.Game.HardModePopUp.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TheHardModeOfferWaitsForGameEventsToStart()
    {
        Engine.Reset();
        PlayerPrefs.SetInt("HARD_MODE_POP", 0);
        GameEvents.instance = null;
        GameScene scene = GameScene.Build();
        scene.Events.gameObject.SetActive(false);   // starts after the character manager
        scene.Run(0.3f);
        scene.Events.gameObject.SetActive(true);
        scene.Run(0.4f);
        Assert.True(scene.Game.HardModePopUp.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void At450MetresSpaceBeginsAndTheLevelSkinTurnsAfter24Seconds()
    {
        GameScene scene = Play.Round();
        Texture skin = scene.Game.LevelMaterial.GetTexture("_MainTex");
        scene.Game.score = 449;
        Play.Climb(scene, 4);
        Assert.True(scene.Game.isSpaceEnabled);
        Assert.True(scene.Game.TransitionScreen.activeSelf);
        SpriteRenderer[] skies = scene.SkyObjects.Select(o => o.GetComponent<SpriteRenderer>()).ToArray();
        Assert.DoesNotContain("Space", skies[0].sprite.name);   // in view: kept
        Assert.Equal("Space1", skies[1].sprite.name);
        Assert.Equal("Space2", skies[2].sprite.name);

        Hover(scene, 23f);
        Assert.Same(skin, scene.Game.LevelMaterial.GetTexture("_MainTex"));
        Hover(scene, 1.2f);
        Assert.Same(scene.Game.spaceLevelSkin, scene.Game.LevelMaterial.GetTexture("_MainTex"));
        Assert.Same(scene.Game.spaceLevelEdge, scene.Game.EdgeMaterial.GetTexture("_MainTex"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void NormalModeChunksGoFromEasyToNormalThenHardAndNormalAlternating()
    {
        GameScene scene = Play.Round();
        Assert.Equal("EEEEENEENEEEEENNNNHNNHNH", ChunkProgression(scene, 24));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void OwningTheGoldenGiftyMakesTheSecondHardChunkAGiftyOne()
    {
        GameScene scene = Play.Round(() =>
        {
            PlayerPrefs.SetInt("EasyMode", 0);
            PlayerPrefs.SetInt("996GOLDEN GIFTY", 1);
        });
        Assert.Equal("EGH", ChunkProgression(scene, 3));
    }

    [Fact]
    public void HardModeChunksAreHardWithAnInsaneSixToNineAfterAnEasyAndAnEasyAfterItAndEveryTenth()
    {
        GameScene scene = Play.Round(() => PlayerPrefs.SetInt("EasyMode", 0));
        string kinds = ChunkProgression(scene, 40);
        int lastEasyStart = 1;   // the chunk from which the next insane one is counted
        for (int offset = 1; offset <= kinds.Length; offset++)
        {
            char kind = kinds[offset - 1];
            if (kind == 'I')
                Assert.InRange(offset - lastEasyStart, 6, 9);
            else if (offset == 1 || offset % 10 == 0 || kinds[offset - 2] == 'I')
                Assert.Equal('E', kind);
            else
                Assert.Equal('H', kind);
            if (offset > 1 && kinds[offset - 2] == 'I') lastEasyStart = offset;
            Assert.True(offset - lastEasyStart <= 9, kinds + ": no insane chunk by " + offset);
        }
        Assert.Empty(Engine.errors);
    }
}

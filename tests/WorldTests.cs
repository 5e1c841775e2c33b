// World objects: platforms, darts, scrollers, birds, parallax and edges, camera shake, side colliders, state behaviours.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static GameScene;

public class WorldTests
{
    static void MainCamera()
    {
        GameObject cam = Obj("Main Camera", null, true, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 9.25f;
    }

    static GameObject Sprite(string name, Vector3 position, string tag = null)
    {
        GameObject obj = Obj(name, null, true, tag);
        obj.transform.position = position;
        obj.AddComponent<SpriteRenderer>().sprite = Blank(name);
        return obj;
    }

    static Collider2D Collider(string name, string tag = null) => Obj(name, null, true, tag).AddComponent<BoxCollider2D>();

    [Fact]
    public void MovablePlatformTurnsAtObstaclesButNotAtThePlayerOrADart()
    {
        Engine.Reset();
        MovablePlatform platform = null;
        Engine.BuildScene(() =>
        {
            GameObject obj = Obj("Platform");
            obj.AddComponent<Rigidbody2D>();
            platform = obj.AddComponent<MovablePlatform>();
            platform.Speed = 2;
            platform.LeftCollider = Obj("Left", obj.transform).AddComponent<BoxCollider2D>();
            platform.RightCollider = Obj("Right", obj.transform).AddComponent<BoxCollider2D>();
        });
        Rigidbody2D body = platform.GetComponent<Rigidbody2D>();
        platform.SendMessage("OnTriggerEnter2D", Collider("Balloon", "Player"));
        platform.SendMessage("OnTriggerEnter2D", Collider("Dart", "Dart"));
        Engine.Step(0.5f);
        Assert.Equal(2f, body.velocity.x);
        Assert.InRange(platform.transform.position.x, 0.9f, 1.1f);

        platform.SendMessage("OnTriggerEnter2D", Collider("Wall"));
        Assert.Equal(-2f, body.velocity.x);
        Assert.True(platform.LeftCollider.enabled && !platform.RightCollider.enabled);

        platform.gameObject.SetActive(false);   // pooled within the quarter second before it may turn again
        platform.gameObject.SetActive(true);
        Assert.Equal(2f, body.velocity.x);   // starts to the right again
        platform.SendMessage("OnTriggerEnter2D", Collider("Wall"));
        Assert.Equal(-2f, body.velocity.x);
    }

    [Fact]
    public void DartFliesItsWayExplodesOnAHitAndIsRecycledOutOfView()
    {
        Engine.Reset();
        GameObject prefab = null;
        Engine.BuildScene(() =>
        {
            MainCamera();
            prefab = Sprite("Dart", Vector3.zero, "Dart");
            prefab.AddComponent<BoxCollider2D>();
            prefab.AddComponent<Animator>();
            DartController shooter = prefab.AddComponent<DartController>();
            shooter._shootSpeed = 6;
            shooter._direction = DartController.Direction.Left;
            Prefab(prefab);
        });
        DartController dart = prefab.Spawn(new Vector3(3, 0, 0)).GetComponent<DartController>();
        Engine.Step(0.5f);
        Assert.InRange(dart.transform.position.x, -0.1f, 0.1f);

        dart.SendMessage("OnCollisionEnter2D", new Collision2D(Collider("Wall").gameObject, new Vector2(-0.5f, 0)));
        Engine.Step(0.2f);
        Assert.InRange(dart.transform.position.x, -0.1f, 0.1f);
        Assert.False(dart.GetComponent<BoxCollider2D>().enabled);
        Assert.Contains("Explode", dart.GetComponent<Animator>().triggers);
        dart.SendMessage("Explode");   // the explosion animation's end
        Assert.False(dart.gameObject.activeSelf);

        Assert.Same(dart.gameObject, prefab.Spawn(new Vector3(3, 0, 0)));   // the pool's dart flies again
        Engine.Step(0.5f);
        Assert.InRange(dart.transform.position.x, -0.1f, 0.1f);
        Assert.True(dart.GetComponent<BoxCollider2D>().enabled);
        Camera.main.transform.position = new Vector3(0, 20, -10);   // the view moved on
        Engine.Frame();
        Assert.False(dart.gameObject.activeSelf);
    }

    [Fact]
    public void CustomScrollMovesItsChildrenOnceTheRoundStarts()
    {
        GameScene scene = Play.Menu(() => PlayerPrefs.SetInt("TutorialDisabled", 1));
        GameObject strip = Obj("Clouds");
        Transform first = Sprite("Cloud0", Vector3.zero).transform, second = Sprite("Cloud1", new Vector3(3, 0, 0)).transform;
        first.SetParent(strip.transform);
        second.SetParent(strip.transform);
        CustomScroll scroll = strip.AddComponent<CustomScroll>();
        scroll._direction = CustomScroll.Direction.Right;
        scroll._speed = 0.05f;
        scene.Run(0.3f);
        Assert.Equal(0f, first.localPosition.x);

        GameObject rising = Obj("Rising");
        Transform beside = Sprite("Cloud2", new Vector3(8, 0, 0)).transform;   // beside the view: not wrapped
        beside.SetParent(rising.transform);
        CustomScroll up = rising.AddComponent<CustomScroll>();
        up._direction = CustomScroll.Direction.Up;
        up._speed = 0.05f;
        scene.Run(0.1f);

        scene.DragOverRope();
        scene.Run(0.3f);
        Assert.True(first.localPosition.x > 0.4f && second.localPosition.x > 3.4f);
        Assert.True(beside.localPosition.y > 0.4f);

        scroll.StartCoroutine(scroll.SlowStop());
        scene.Run(0.5f);
        Assert.InRange(scroll._speed, -0.002f, 0f);
    }

    [Fact]
    public void HorizontalScrollMovesByItsSpeedAndRecyclesItselfPastTheBorder()
    {
        Engine.Reset();
        HorizontalScroll scroller = null;
        Engine.BuildScene(() =>
        {
            MainCamera();
            scroller = Sprite("Cloud", Vector3.zero).AddComponent<HorizontalScroll>();
            scroller.moveSpeed = -4;
        });
        Engine.Step(0.5f);
        Assert.InRange(scroller.transform.position.x, -2.1f, -1.9f);
        Engine.Step(1f);   // rightBorder - 10 is the left edge of the view
        Assert.True(scroller == null);
    }

    [Fact]
    public void ABirdFliesOffWhenTheBalloonTouchesItCountsAndGivesShooShooAt25()
    {
        Engine.Reset();
        PlayerPrefs.SetInt("Bird_Count", 24);
        GameObject[] birds = new GameObject[2];
        Engine.BuildScene(() =>
        {
            Obj("Managers").AddComponent<AchievementHandler>();
            for (int i = 0; i < 2; i++)
            {
                birds[i] = Obj("Bird" + i);
                birds[i].AddComponent<Animator>();
                birds[i].AddComponent<ConstantForce2D>();
                birds[i].AddComponent<OnTriggerRunAnimation>();
            }
        });
        List<eAchievements> raised = new List<eAchievements>();
        AchievementHandler.instance.AchievUnlocked += raised.Add;
        Engine.Frame();
        Collider2D balloon = Collider("Balloon", "Player");
        birds[1].SendMessage("OnTriggerEnter2D", Collider("Wall"));
        birds[0].SendMessage("OnTriggerEnter2D", balloon);
        birds[0].SendMessage("OnTriggerEnter2D", balloon);
        Assert.True(birds[0].GetComponent<Animator>().GetBool("Active"));
        Assert.Equal(5f, birds[0].GetComponent<ConstantForce2D>().force.y);
        Assert.False(birds[1].GetComponent<Animator>().GetBool("Active"));
        Assert.Equal(25, PlayerPrefs.GetInt("Bird_Count"));

        birds[1].SendMessage("OnTriggerEnter2D", balloon);
        Assert.Equal(new[] { eAchievements.ShooShoo }, raised);
    }

    [Fact]
    public void BGParallaxWrapsASkyThatLeftTheViewBelowToAboveItsChain()
    {
        GameScene scene = Play.Menu();
        Transform[] skies = System.Array.ConvertAll(scene.SkyObjects, s => s.transform);
        scene.Camera.transform.position = new Vector3(0, 12, -10);
        scene.Run(0.1f);
        Assert.Equal(skies[2].position.y + 18.9f, skies[0].position.y, 3);   // above the top sky, its chain
        Assert.Equal(18.9f, skies[1].position.y, 3);
    }

    [Fact]
    public void EdgeManagerMovesAnEdgeThatLeftTheViewBelowUpBy60()
    {
        Engine.Reset();
        GameObject low = null, high = null;
        Engine.BuildScene(() =>
        {
            MainCamera();
            low = Sprite("EdgeLow", Vector3.zero);
            high = Sprite("EdgeHigh", new Vector3(0, 12, 0));
            low.AddComponent<EdgeManager>();
            high.AddComponent<EdgeManager>();
        });
        foreach (float y in new[] { 0f, 12f, -12f })   // the low edge leaves below, then the high one above
        {
            Camera.main.transform.position = new Vector3(0, y, -10);
            Engine.Frame();
        }
        Assert.Equal(60f, low.transform.position.y);
        Assert.Equal(12f, high.transform.position.y);
    }

    [Fact]
    public void CameraFXShakesTheCameraWhenTheBalloonExplodesAndPutsItBack()
    {
        GameScene scene = Play.Round();
        Transform spikes = GameObject.Find("Spikes").transform;
        GameScene.Player.transform.position = spikes.position + new Vector3(4, 0, 0);   // the spikes on its left
        Play.HitSpikes(scene);
        float left = 0;
        for (int frame = 0; frame < 10; frame++, scene.Run(1 / 60f))
            left = Mathf.Min(left, scene.Camera.transform.position.x);
        Assert.InRange(left, -0.25f, -0.2f);
        scene.Run(0.5f);
        Assert.Equal(0f, scene.Camera.transform.position.x);
    }

    [Fact]
    public void DownColliderOnAWallHitsBouncesAndFiveQuickBouncesGiveZZZ()
    {
        GameScene scene = Play.Round();
        AnimationColliders down = GameScene.Player.GetComponentInChildren<AnimationColliders>();
        Rigidbody2D body = GameScene.Player.GetComponent<Rigidbody2D>();
        Collider2D wall = Collider("Wall");
        wall.transform.position = new Vector3(50, 0, 0);
        List<eAchievements> raised = new List<eAchievements>();
        AchievementHandler.instance.AchievUnlocked += raised.Add;
        for (int bounce = 1; bounce <= 5; bounce++)
        {
            Assert.Empty(raised);
            body.velocity = new Vector2(0, -5);   // falling onto the wall
            down.SendMessage("OnTriggerStay2D", wall);
            scene.Run(0.17f);
            Assert.InRange(body.velocity.y, 2.5f, 3f);
        }
        Assert.Contains("Hit", down.transform.parent.GetComponent<Animator>().triggers);
        Assert.Equal(-1f, down.transform.parent.GetComponent<Animator>().GetFloat("y"));
        Assert.Equal(new[] { eAchievements.ZZZ }, raised);
    }

    [Fact]
    public void DisableActiveClearsActiveOnEnteringTheState()
    {
        Engine.Reset();
        Animator animator = Obj("Bird").AddComponent<Animator>();
        animator.SetBool("Active", true);
        new DisableActive().OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(animator.GetBool("Active"));
    }

    [Fact]
    public void AddScoreAddsAMetreOnEnteringTheState()
    {
        GameScene scene = Play.Round();
        int before = scene.Game.score;
        Animator animator = GameScene.Player.GetComponent<Animator>();
        new AddScore().OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Equal(before + 1, scene.Game.score);
        Assert.Equal(before + 1 + "m", scene.Game.scoreText.text);
    }
}

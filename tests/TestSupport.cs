// Shared host calls for the tests: the Game scene is the example's wiring (example/GameScene.cs).
using System;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    // The Game scene once its menu is up (0.5 s); prefs set before the scene loads.
    public static GameScene Menu(Action before = null)
    {
        Engine.Reset();
        if (before != null) before();
        GameScene scene = GameScene.Build();
        scene.Run(0.6f);
        return scene;
    }

    // A round in play, for a player who has done the tutorial.
    public static GameScene Round(Action before = null)
    {
        GameScene scene = Menu(() =>
        {
            PlayerPrefs.SetInt("TutorialDisabled", 1);
            if (before != null) before();
        });
        scene.DragOverRope();
        scene.Run(0.3f);
        return scene;
    }

    // The next round's scene (restarted) with its menu up.
    public static GameScene NextScene(GameScene scene)
    {
        GameScene next = scene.Restart();
        next.Run(0.6f);
        return next;
    }

    // Lifts the balloon by dy in small steps, as flying up would.
    public static void Climb(GameScene scene, float dy)
    {
        for (float done = 0; done < dy; done += 1f)
        {
            Transform player = GameScene.Player.transform;
            player.position = player.position + new Vector3(0, 1f, 0);
            scene.Run(0.05f);
        }
    }

    // The balloon touches the spikes of the first chunk.
    public static void HitSpikes(GameScene scene)
    {
        GameObject spikes = GameObject.Find("Spikes");
        GameScene.Player.SendMessage("OnTriggerEnter2D", spikes.GetComponent<Collider2D>());
    }
}

// Entry point: plays Unity's part for a round of the Game scene as a new player would, then a restart and a second
// round in the reloaded scene, and prints what the game computed on the way.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    static GameScene scene;

    public static void Main()
    {
        Engine.Reset();
        scene = GameScene.Build();
        PlayRound(true);

        scene = scene.Restart();
        Say("restarted: the Game scene is loaded again");
        PlayRound(false);
    }

    static void PlayRound(bool first)
    {
        scene.Run(0.6f);
        Say("menu shown: " + scene.Game.mainMenuUI.activeSelf);

        scene.DragOverRope();
        Say("dragged over the rope");
        scene.Run(0.3f);
        if (first)
        {
            scene.TutorialTaps();
            Say("tutorial taps done");
            scene.Run(1f);
            scene.EndTutorial();
            Say("tutorial ended");
        }

        for (int step = 0; step < 1200 && scene.Game._gameState == GameState.Game; step++)
        {
            if (scene.Game._continuePanel.activeSelf)
            {
                Say("continue offered for " + scene.Game._coinsToContinue + " coins: declined");
                scene.Game.HideContinuePanel();
                scene.Game.ExplodePlayer();
            }
            PlayerController player = GameScene.Player;
            if (player != null && !player.die)
            {
                Vector3 pos = player.transform.position;
                Vector2 velocity = player.GetComponent<Rigidbody2D>().velocity;
                if (pos.y < Camera.main.transform.position.y + 2 && velocity.y < 2)
                    scene.Tap(pos.x + velocity.x * 0.5f < 0);   // the right half blows it right, the left half left
            }
            scene.Run(0.05f);
        }
        scene.Run(1f);
        Say(Debug.logs.LastOrDefault(l => l.StartsWith("Death by")) ?? "the balloon fell behind");

        Say("game over UI shown: " + scene.Game.endGameUI.activeSelf);
        if (!first)
        {
            scene.Events.PostShare();   // the share button: its achievement goes to Google Play
            scene.Run(0.2f);
            Say("shared: " + AndroidSocialGate.Shared.Last().message);
        }
        Say("score: " + scene.Game.scoreText.text + ", best: " + scene.Game.bestScoreTextEG.text
            + " (BestNormalScore " + PlayerPrefs.GetInt("BestNormalScore") + ")");
        Say("coins: " + scene.Game.coinsText.text + " (Coins " + PlayerPrefs.GetInt("Coins") + ")");
        Say("games played: " + PlayerPrefs.GetInt("GameCount"));
        Say("chunks spawned: " + scene.Levels._levelParent.transform.childCount);
        Say("banners at game over: " + string.Join(", ", scene.Banners._parentEG.transform.Cast<Transform>().Select(t => t.name)));
        Say("Google Play connected: " + AndroidPlayManager.instance.isConnected + ", achievements unlocked on the board: "
            + GooglePlayManager.Instance.achievements.Values.Count(a => a.State == GPAchievementState.STATE_UNLOCKED));
        Say("events logged: " + string.Join(", ", Analytics.MonoSingleton<Analytics.Flurry>.Instance.Events.Select(e => e.Key)));
        Say("script errors: " + Engine.errors.Count);
        foreach (string error in Engine.errors) Console.WriteLine("  " + error);
    }

    static void Say(string what)
    {
        Console.WriteLine(string.Format("[{0,6:0.00}s] {1,-9} {2}", Time.time, scene.Game._gameState, what));
    }
}

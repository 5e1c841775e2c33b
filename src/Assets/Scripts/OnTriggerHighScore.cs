/*
 * On the player's first entry, marks the high score as broken, raises the game-wide event once and
 * deactivates this object.
 */
using UnityEngine;

public class OnTriggerHighScore : MonoBehaviour
{

    private bool HighScoreBroken;
    public AudioClip _fxNewRecord;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !HighScoreBroken)
        {
            HighScoreBroken = true;
            GameEvents.instance.HighScoreBroken();
            gameObject.SetActive(false);
        }
    }


}

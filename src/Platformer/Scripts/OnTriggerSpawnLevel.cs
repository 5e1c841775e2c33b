using UnityEngine;

//On each chunk: asks the LevelManager for the next chunk when the balloon reaches it.
public class OnTriggerSpawnLevel : MonoBehaviour
{
    private bool LevelRequested;

    void OnEnable()
    {
        LevelRequested = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && !LevelRequested)
        {
            LevelRequested = true;
            LevelManager.instance.SpawnNewLevel = true;
        }
    }
}

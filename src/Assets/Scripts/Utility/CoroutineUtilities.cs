using UnityEngine;
using System.Collections;

public static class CoroutineUtilities
{
    //Waits on unscaled time, so it goes on while the game is paused
    public static IEnumerator WaitForRealTime(float delay)
    {
        float pauseEndTime = Time.realtimeSinceStartup + delay;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
    }
}

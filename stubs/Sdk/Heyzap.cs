// Stand-in for the Heyzap ads SDK (not Heyzap's code): a fetched incentivized video is "watched" to the end on the
// frame after Show, as the real video plays after Show returns; the listener then hears it was completed.
using System.Collections;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int flags)
        {
            Debug.Log("Heyzap: started for publisher " + publisherId + " (flags " + flags + ")");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        private static bool available;
        private static AdDisplayListener listener;
        private static Player player;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void Fetch()
        {
            available = true;
            Debug.Log("Heyzap: incentivized video fetched");
        }

        public static bool IsAvailable() => available;

        public static void Show()
        {
            if (!available)
                return;
            available = false;
            if (player == null)
            {
                GameObject go = new GameObject("HeyzapVideoPlayer");
                player = go.AddComponent<Player>();
                Object.DontDestroyOnLoad(go);
            }
            Debug.Log("Heyzap: showing incentivized video");
            player.StartCoroutine(Play("default"));
        }

        private static IEnumerator Play(string tag)
        {
            yield return null;
            Debug.Log("Heyzap: incentivized video completed (" + tag + ")");
            listener?.Invoke("incentivized_result_complete", tag);
        }

        internal static void ResetState()
        {
            available = false;
            listener = null;
            player = null;
        }

        // Runs the video's playback (a coroutine needs a MonoBehaviour).
        internal sealed class Player : MonoBehaviour { }
    }
}

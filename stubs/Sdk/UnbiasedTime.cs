// Stand-in for the Unbiased Time plugin (not its code): a singleton that tells the device's time.
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
    private static UnbiasedTime instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UnbiasedTime>();
                if (instance == null)
                {
                    GameObject go = new GameObject("UnbiasedTime");
                    instance = go.AddComponent<UnbiasedTime>();
                    DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }

    public DateTime Now() => DateTime.Now;

    internal static void ForgetInstance() => instance = null;
}

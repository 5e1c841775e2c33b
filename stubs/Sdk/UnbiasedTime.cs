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
                instance = SdkSingletons.FindOrCreate<UnbiasedTime>();
            return instance;
        }
    }

    public DateTime Now() => DateTime.Now;

    internal static void ForgetInstance() => instance = null;
}

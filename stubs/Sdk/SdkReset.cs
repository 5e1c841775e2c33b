// Host-side: clears the SDK stand-ins' static state between runs (called by UnityEngine.Engine.Reset).
internal static class SdkReset
{
    internal static void Reset()
    {
        Heyzap.HZIncentivizedAd.ResetState();
        Analytics.MonoSingleton<Analytics.Flurry>.ForgetInstance(); // the events and session live on that object
        GooglePlayConnection.ResetState();
        SA_Singleton<GooglePlusAPI>.ForgetInstance();
        GooglePlayManager.ResetState();                              // achievements and loaded boards live on the object
        AndroidInAppPurchaseManager.ResetState();                    // the inventory lives on the object
        AndroidMessage.ResetState();
        AndroidToast.ResetState();
        AndroidSocialGate.ResetState();
        Area730.Notifications.AndroidNotifications.ResetState();
        UnbiasedTime.ForgetInstance();
    }
}

// Stand-in for Stan's Assets' Android Native plugin (not its code): the singleton base its services derive from, and
// the native screens the game opens (message box, toast, share sheet), which are recorded and logged, not shown.
// Google Play games is in AndroidNative.GooglePlay.cs, billing in AndroidNative.Billing.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = SdkSingletons.FindOrCreate<T>();
            return _instance;
        }
    }

    public static T Instance => instance;

    // The plugin's answers come back from Java after the call returns: here, on the next frame.
    protected void AnswerNextFrame(Action answer) => StartCoroutine(NextFrame(answer));

    private static IEnumerator NextFrame(Action answer)
    {
        yield return null;
        answer();
    }

    internal static void ForgetInstance() => _instance = null;
}

public class AndroidMessage
{
    private static readonly List<AndroidMessage> shown = new List<AndroidMessage>();

    // host-side: every message box asked for, in order
    public static IReadOnlyList<AndroidMessage> Shown => shown;

    public readonly string title;
    public readonly string message;
    private AndroidMessage(string title, string message) { this.title = title; this.message = message; }

    public static AndroidMessage Create(string title, string message)
    {
        AndroidMessage box = new AndroidMessage(title, message);
        shown.Add(box);
        Debug.Log("AndroidMessage: " + title + ": " + message);
        return box;
    }

    internal static void ResetState() => shown.Clear();
}

public static class AndroidToast
{
    private static readonly List<string> shown = new List<string>();

    // host-side: every toast text asked for, in order
    public static IReadOnlyList<string> Shown => shown;

    public static void ShowToastNotification(string text)
    {
        shown.Add(text);
        Debug.Log("AndroidToast: " + text);
    }

    internal static void ResetState() => shown.Clear();
}

public static class AndroidSocialGate
{
    // host-side: what one share intent was asked to share
    public sealed class Share
    {
        public readonly string caption;
        public readonly string message;
        public readonly Texture2D texture;
        public readonly string facebookPackage;

        internal Share(string caption, string message, Texture2D texture, string facebookPackage)
        {
            this.caption = caption;
            this.message = message;
            this.texture = texture;
            this.facebookPackage = facebookPackage;
        }
    }

    private static readonly List<Share> shared = new List<Share>();

    // host-side: every share intent started, in order
    public static IReadOnlyList<Share> Shared => shared;

    public static void StartShareIntent(string caption, string message, Texture2D texture, string facebookPackage)
    {
        shared.Add(new Share(caption, message, texture, facebookPackage));
        Debug.Log("AndroidSocialGate: share \"" + caption + "\": " + message + (texture != null ? " (with an image)" : ""));
    }

    internal static void ResetState() => shared.Clear();
}

// Stand-in for the Flurry analytics Unity SDK (not Flurry's code): keeps the session and the events it is given
// and logs each through Debug.Log instead of sending them.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public enum LogLevel { All, Debug, Info, Warn, Error, Assert }

    public interface IAnalytics
    {
        void SetLogLevel(LogLevel level);
        void StartSession(string iosApiKey, string androidApiKey);
        void LogEvent(string eventName, Dictionary<string, string> parameters);
        void BeginLogEvent(string eventName);
        void EndLogEvent(string eventName);
    }

    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = SdkSingletons.FindOrCreate<T>();
                return instance;
            }
        }

        internal static void ForgetInstance() => instance = null;
    }

    public class Flurry : MonoSingleton<Flurry>, IAnalytics
    {
        private readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();

        // host-side: what the game logged (name and a copy of its parameters), in order
        public IReadOnlyList<KeyValuePair<string, Dictionary<string, string>>> Events => events;
        // host-side
        public bool SessionStarted { get; private set; }

        public void SetLogLevel(LogLevel level) => Debug.Log("Flurry: log level " + level);

        public void StartSession(string iosApiKey, string androidApiKey)
        {
            SessionStarted = true;
            Debug.Log("Flurry: session started (Android API key \"" + androidApiKey + "\")");
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters) => Record(eventName, parameters, "event");

        public void BeginLogEvent(string eventName) => Record(eventName, null, "timed event begun");

        public void EndLogEvent(string eventName) => Debug.Log("Flurry: timed event ended: " + eventName);

        private void Record(string eventName, Dictionary<string, string> parameters, string kind)
        {
            Dictionary<string, string> copy = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
            events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> p in copy)
                pairs.Add(p.Key + "=" + p.Value);
            Debug.Log("Flurry: " + kind + ": " + eventName + (pairs.Count > 0 ? " {" + string.Join(", ", pairs) + "}" : ""));
        }
    }
}

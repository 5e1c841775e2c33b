// Stand-in for the Area730 Android local notifications plugin (not Area730's code): built notifications are kept
// in a list of scheduled ones instead of being handed to Android's alarm manager; none is ever shown.
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public class Notification
    {
        public readonly int id;
        public readonly string title;
        public readonly string body;
        public readonly long delay;      // milliseconds from scheduling
        public readonly bool repeating;
        public readonly long interval;   // milliseconds between repeats
        public readonly bool autoCancel;
        public readonly bool alertOnlyOnce;

        public Notification(int id, string title, string body, long delay, bool repeating, long interval, bool autoCancel, bool alertOnlyOnce)
        {
            this.id = id; this.title = title; this.body = body; this.delay = delay;
            this.repeating = repeating; this.interval = interval; this.autoCancel = autoCancel; this.alertOnlyOnce = alertOnlyOnce;
        }
    }

    public class NotificationBuilder
    {
        private readonly int id;
        private readonly string title, body;
        private long delay, interval;
        private bool repeating, autoCancel, alertOnlyOnce;

        public NotificationBuilder(int id, string title, string body) { this.id = id; this.title = title; this.body = body; }

        public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce) { this.alertOnlyOnce = alertOnlyOnce; return this; }
        public NotificationBuilder setDelay(long milliseconds) { delay = milliseconds; return this; }
        public NotificationBuilder setRepeating(bool repeating) { this.repeating = repeating; return this; }
        public NotificationBuilder setAutoCancel(bool autoCancel) { this.autoCancel = autoCancel; return this; }
        public NotificationBuilder setInterval(long milliseconds) { interval = milliseconds; return this; }

        public Notification build() => new Notification(id, title, body, delay, repeating, interval, autoCancel, alertOnlyOnce);
    }

    public static class AndroidNotifications
    {
        private static readonly List<Notification> scheduled = new List<Notification>();

        // host-side: the notifications scheduled and not cancelled, in scheduling order
        public static IReadOnlyList<Notification> Scheduled => scheduled;

        public static void scheduleNotification(Notification notification)
        {
            scheduled.Add(notification);
            Debug.Log("Notifications: scheduled #" + notification.id + " \"" + notification.body + "\" in " + notification.delay + " ms"
                + (notification.repeating ? ", every " + notification.interval + " ms" : ""));
        }

        public static void cancelNotification(int id) => scheduled.RemoveAll(n => n.id == id);

        // Nothing is ever shown here, so clearing all the notifications means dropping every scheduled one.
        public static void clearAll() => scheduled.Clear();

        internal static void ResetState() => scheduled.Clear();
    }
}

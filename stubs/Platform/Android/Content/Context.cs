/*
 * Part of the plain Android stand-in (see README): an Android context. Broadcast receivers are
 * registered system-wide; a broadcast reaches every receiver whose filter holds its action, on the
 * main thread (posted to MainLooper, or called at once when no main thread is attached). Sticky
 * broadcasts are kept, and registering a receiver returns the sticky intent that matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Net;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        private static readonly object Sync = new object();
        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        private static readonly Dictionary<string, Intent> StickyIntents = new Dictionary<string, Intent>();

        static Context()
        {
            Reset();
        }

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Sync)
            {
                Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
                return filter.Actions.Select(a => StickyIntents.TryGetValue(a, out var sticky) ? sticky : null).FirstOrDefault(i => i != null);
            }
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Sync)
            {
                if (Receivers.RemoveAll(r => r.Key == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            return name == ConnectivityService ? new ConnectivityManager() : null;
        }

        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (Sync)
            {
                targets = Receivers.Where(r => r.Value.Actions.Contains(intent.Action)).Select(r => r.Key).ToList();
            }
            foreach (var receiver in targets)
            {
                if (MainLooper.Instance.ThreadId == -1)
                {
                    receiver.OnReceive(this, intent);
                }
                else
                {
                    MainLooper.Instance.Post(() => receiver.OnReceive(this, intent));
                }
            }
        }

        internal static void Reset()
        {
            lock (Sync)
            {
                Receivers.Clear();
                StickyIntents.Clear();
                // The system keeps the connectivity state as a sticky broadcast from boot.
                StickyIntents[ConnectivityManager.ConnectivityAction] = new Intent(ConnectivityManager.ConnectivityAction);
            }
        }

        public void SendStickyBroadcast(Intent intent)
        {
            lock (Sync)
            {
                StickyIntents[intent.Action] = intent;
            }
            SendBroadcast(intent);
        }
    }
}

/*
 * Part of the plain Android stand-in (see README): the app's process. Killing the app's own
 * process ends it, as on Android.
 */
using System;
using System.Reflection;

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Ends the app's process in place, for a launcher that starts the app again within the same
        /// .NET process (tests): drops every registered receiver, sticky broadcast, open dialog and
        /// queued main-thread message and every Forms messaging-center subscriber (the app's own
        /// too), and the network is Wi-Fi again, as after a fresh start.
        /// </summary>
        public static void EndInPlace()
        {
            typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            MainLooper.Instance.Reset();
            Android.Content.Context.Reset();
            Android.App.Dialog.Reset();
            Android.Net.ConnectivityManager.Reset();
        }
    }
}

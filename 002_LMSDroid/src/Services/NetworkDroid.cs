/*
 * Reports network reachability on Android and raises an event when connectivity changes.
 * BroadcastMonitor registers itself on the application context for a subclass-supplied filter, and
 * Network uses it for the connectivity-change broadcast. The first subscriber to
 * ReachabilityChanged registers the receiver and the last one to leave unregisters it. Each
 * broadcast re-queries the active connection and hands the resulting status to subscribers, while
 * host checks resolve the name through DNS on a worker thread.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using LMS.Interfaces;
using Java.Net;

namespace LMS.Droid.Services
{
    /// <summary>
    /// Broadcast monitor.
    /// </summary>
    public abstract class BroadcastMonitor : BroadcastReceiver
    {
        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <value>The filter.</value>
        protected abstract IntentFilter Filter { get; }

        /// <summary>
        /// Start monitoring.
        /// </summary>
        /// <returns><c>true</c>, if start was successful, <c>false</c> otherwise.</returns>
        public virtual bool Start()
        {
            // The result is the sticky broadcast currently matching the filter, or null when none
            // is held; the receiver stays registered either way.
            if (this.RegisterReceiver(Filter) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stop monitoring.
        /// </summary>
        public virtual void Stop()
        {
            // Android throws IllegalArgumentException for a receiver that is not registered, so
            // each Stop must follow a Start.
            this.UnregisterReceiver();
        }
    }

    /// <summary>
    /// Extensions for IBroadcastReceiver platform instances that have a register and unregister method.
    /// </summary>
    public static class BroadcastReceiverExtensions
    {
        /// <summary>
        /// Registers the receiver.
        /// </summary>
        /// <returns>The receiver.</returns>
        /// <param name="receiver">Receiver.</param>
        /// <param name="intentFilter">Intent filter.</param>
        public static Intent RegisterReceiver(this BroadcastReceiver receiver, IntentFilter intentFilter)
        {
            // Registering on the application context lets the receiver outlive any single
            // activity; it must be unregistered through the same context.
            return Application.Context.RegisterReceiver(receiver, intentFilter);
        }

        /// <summary>
        /// Unregisters the receiver.
        /// </summary>
        /// <param name="receiver">Receiver.</param>
        public static void UnregisterReceiver(this BroadcastReceiver receiver)
        {
            Application.Context.UnregisterReceiver(receiver);
        }
    }

    /// <summary>
    /// Monitors reachability changes.
    /// </summary>
    public class Network : BroadcastMonitor, INetwork
    {
        /// <summary>
        /// Serialises subscribe and unsubscribe so Start runs only for the first handler and Stop
        /// only after the last one.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Backing delegate for the event; null means no subscribers, and then the receiver is
        /// unregistered.
        /// </summary>
        private Action<NetworkStatus> reachabilityChanged;

        /// <summary>
        /// Gets the internet connection status.
        /// </summary>
        /// <returns>Network Status</returns>
        public NetworkStatus InternetConnectionStatus()
        {
            // Stays NotReachable when there is no active network, or when it is neither connected
            // nor connecting.
            var status = NetworkStatus.NotReachable;

            // Both Java wrappers are disposed after reading to release their handles; a new
            // manager is fetched on every call.
            using (var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService))
            using (var activeConnection = connectivityManager.ActiveNetworkInfo)
            {
                if (activeConnection != null && activeConnection.IsConnectedOrConnecting)
                {
                    // TypeName is a value such as 'WIFI' or 'MOBILE'; upper-casing it makes the
                    // match case-insensitive.
                    var typeName = activeConnection.TypeName.ToUpper();
                    if (typeName.Contains("WIFI"))
                    {
                        status = NetworkStatus.ReachableViaWiFiNetwork;
                    }
                    else if (typeName.Contains("MOBILE"))
                    {
                        status = NetworkStatus.ReachableViaCarrierDataNetwork;
                    }
                    else
                    {
                        // Any other connection type, such as Ethernet, is reported as an unknown network.
                        status = NetworkStatus.ReachableViaUnknownNetwork;
                    }
                }
            }

            return status;
        }

        public event Action<NetworkStatus> ReachabilityChanged
        {
            add
            {
                lock (this.lockObject)
                {
                    // Only the first handler triggers registration; later handlers just join the
                    // delegate.
                    if (this.reachabilityChanged == null)
                    {
                        Start();
                    }

                    this.reachabilityChanged += value;
                }
            }

            remove
            {
                lock (this.lockObject)
                {
                    this.reachabilityChanged -= value;

                    // Once the last handler is removed, the receiver is unregistered.
                    if (this.reachabilityChanged == null)
                    {
                        Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the host name through DNS on a thread-pool thread. True means the name
        /// resolved within the timeout, not that the host answers. Exceptions other than
        /// UnknownHostException fault the task.
        /// </summary>
        public async Task<bool> IsReachable(string host, TimeSpan timeout)
        {
            var lookup = Task.Run(() => {
                try
                {
                    return InetAddress.GetByName(host) != null;
                }
                catch (UnknownHostException)
                {
                    return false;
                }
            });
            return await Task.WhenAny(lookup, Task.Delay(timeout)) == lookup && await lookup;
        }

        /// <summary>
        /// The DNS lookup runs only when the active connection is Wi-Fi, so mobile data always
        /// yields false.
        /// </summary>
        public async Task<bool> IsReachableByWifi(string host, TimeSpan timeout)
        {
            var result = InternetConnectionStatus() == NetworkStatus.ReachableViaWiFiNetwork;

            if (result)
            {
                result = await IsReachable(host, timeout);
            }

            return result;
        }

        public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
        {
            // Copying the delegate first means a concurrent unsubscribe that nulls the field
            // cannot break the invocation.
            var handler = this.reachabilityChanged;
            handler?.Invoke(this.InternetConnectionStatus());
        }

        protected override IntentFilter Filter
        {
            // A new filter is built on each access; Android sends CONNECTIVITY_ACTION whenever
            // connectivity changes.
            get { return new IntentFilter(ConnectivityManager.ConnectivityAction); }
        }
    }
}

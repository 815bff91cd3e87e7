/*
 * Checks host reachability within a timeout, either generally or by Wi-Fi. It also reports the
 * current status and raises an event when it changes.
 */
using System;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
    public interface INetwork
    {
        Task<bool> IsReachable(string host, TimeSpan timeout);

        Task<bool> IsReachableByWifi(string host, TimeSpan timeout);

        NetworkStatus InternetConnectionStatus();

        event Action<NetworkStatus> ReachabilityChanged;
    }
}

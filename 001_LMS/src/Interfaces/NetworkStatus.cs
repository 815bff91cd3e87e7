/*
 * Lists whether the network is unreachable, or reachable and over which kind of link.
 */
namespace LMS.Interfaces
{
    public enum NetworkStatus
    {
        NotReachable, 
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork,
        ReachableViaUnknownNetwork
    }
}

/*
 * Three reachability states: none, via carrier data, via local network.
 */
using BuryingPoint.JsonMsg;

namespace BuryingPoint
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }
}

using BuryingPoint.JsonMsg;
using BuryingPoint.Log;

namespace BuryingPoint
{
    /// <summary>
    /// State shared by the socket threads. A caller with a log of its own hands it in as Log.
    /// </summary>
    public static class Common
    {
        public static ILogger Log = new LogFileLogger();

        /// <summary>
        /// Set once the launch record has been sent, so that reconnects do not send it again.
        /// </summary>
        internal static bool SendLaunchInfoSuccess = false;

        internal static BuryingPointReq LaunchInfoBRMsg = null;

        internal static HeartBeatReq HeartBeatReqMsg = new HeartBeatReq();
    }
}

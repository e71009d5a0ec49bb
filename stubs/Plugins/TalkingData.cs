// Stand-in for the TalkingData SDKs: game analytics (TalkingDataGA: start, custom event with
// parameters, end) and ad tracking (TalkingDataAdTracking: start). The analytics service is not
// rebuilt: each call is recorded in the class's Calls list and logged through UnityEngine.Debug.
using System.Collections.Generic;
using System.Text;

public static class TalkingDataGA
{
    /// <summary>
    /// What the SDK was told, in order: "OnStart appId channelId", "OnEvent eventId k=v k=v",
    /// "OnEnd". Lock on the list to read it from another thread.
    /// </summary>
    public static readonly List<string> Calls = new List<string>();

    public static void OnStart(string appId, string channelId)
    {
        TalkingDataRecord.Add(Calls, "TalkingDataGA", "OnStart " + appId + " " + channelId);
    }

    public static void OnEvent(string eventId, Dictionary<string, object> eventData)
    {
        StringBuilder sb = new StringBuilder("OnEvent ").Append(eventId);
        if (eventData != null)
        {
            foreach (KeyValuePair<string, object> pair in eventData)
            {
                sb.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            }
        }
        TalkingDataRecord.Add(Calls, "TalkingDataGA", sb.ToString());
    }

    public static void OnEnd()
    {
        TalkingDataRecord.Add(Calls, "TalkingDataGA", "OnEnd");
    }
}

public static class TalkingDataAdTracking
{
    /// <summary>What the SDK was told, in order: "OnStart appId channelId".</summary>
    public static readonly List<string> Calls = new List<string>();

    public static void OnStart(string appId, string channelId)
    {
        TalkingDataRecord.Add(Calls, "TalkingDataAdTracking", "OnStart " + appId + " " + channelId);
    }
}

internal static class TalkingDataRecord
{
    internal static void Add(List<string> calls, string sdk, string call)
    {
        lock (calls)
        {
            calls.Add(call);
        }
        UnityEngine.Debug.Log("[" + sdk + "] " + call);
    }
}

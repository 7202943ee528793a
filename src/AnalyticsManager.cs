// No analytics service is reachable here: this plain stand-in for the game's analytics sender
// only logs one line with the event name.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends game events ("AchievementUnlocked", "MatchEnded", "Disconnect") with their data.
/// </summary>
public static class AnalyticsManager
{
    public static void SendAnalytics(string eventName, Dictionary<string, object> parameters)
    {
        Debug.Log("Analytics: " + eventName);
    }
}

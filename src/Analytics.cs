using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;

public class Analytics
{
    /// <summary>
    /// Events are dropped silently until FirebaseInit sets its flag. Each key/value pair in data
    /// becomes a string parameter, and null data logs a bare event.
    /// </summary>
    public static void LogEvent(string name, Dictionary<string, string> data = null)
    {
        if (!FirebaseInit.IsFirebaseInitialized)
        {
            return;
        }
        if (data != null)
        {
            Parameter[] parameters = new Parameter[data.Count];
            int i = 0;
            foreach (var kv in data)
            {
                parameters[i] = new Parameter(kv.Key, kv.Value);
                ++i;
            }
            FirebaseAnalytics.LogEvent(name, parameters);
        }
        else
        {
            FirebaseAnalytics.LogEvent(name);
        }
    }
}

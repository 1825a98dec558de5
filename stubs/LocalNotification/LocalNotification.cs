// Stand-in for the Android local-notification plug-in (LocalNotification). A plain stand-in: no
// notification is shown; the scheduled ones are kept in LocalNotification.Scheduled for the host's
// screen and every schedule, cancel and clear is printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Notification
    {
        public int Id;
        public long DelayMs;
        public string Title, Message;
    }

    static readonly SortedDictionary<int, Notification> scheduled = new SortedDictionary<int, Notification>();

    /// <summary>Setup member for the host: the notifications scheduled now, by id.</summary>
    public static IReadOnlyDictionary<int, Notification> Scheduled => scheduled;

    /// <summary>Schedules (or replaces) notification id to show after delayMs.</summary>
    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null,
        string channel = "default")
    {
        scheduled[id] = new Notification { Id = id, DelayMs = delayMs, Title = title, Message = message };
        Debug.Log($"LocalNotification: scheduled {id} in {TimeSpan.FromMilliseconds(delayMs)}: {title} / {message}");
    }

    public static void CancelNotification(int id)
    {
        bool had = scheduled.Remove(id);
        Debug.Log($"LocalNotification: cancelled {id}{(had ? "" : " (was not scheduled)")}");
    }

    /// <summary>Removes every notification of the app.</summary>
    public static void ClearNotifications()
    {
        scheduled.Clear();
        Debug.Log("LocalNotification: cleared all");
    }
}

/*
 * Schedules and cancels local notifications and keeps the Firebase device token in UserModel. Each
 * Set method first checks the matching user preference and returns early when it is off. The
 * energy-full and claim notifications use fixed ids 100 and 200, which their Cancel methods reuse,
 * while the reminder set takes ids from master data and stores them in UserModel so
 * CancelOjisanLocalNotifications can cancel those later. Start subscribes to TokenReceived, and
 * RegisterDevice also fetches the token on demand; both write it to UserModel.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Model;
using System;
using Firebase.Messaging;
using Firebase.Extensions;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Millisecond units for notification delays: 60,000, 3,600,000 and 86,400,000.
    /// </summary>
    private const long MinutesInMs = 1000 * 60;
    private const long HourInMs = MinutesInMs * 60;
    private const long DayInMs = HourInMs * 24;

    public NotificationManager()
    {
    }

    void Start()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

    public void ClearLocalNotifications()
    {
        LocalNotification.ClearNotifications();
    }

    public void SetEnergyFullLocalNotification()
    {
        UserModel userData = ModelManager.GetData<UserModel>();

        if (!userData.GetFullNotification()) {
            return;
        }

        ConfigModel configData = ModelManager.GetData<ConfigModel>();
        // The wait is the full pool refill time, e.g. PoolCap 10 × PoolFillInterval 300 s = 3000
        // s, or 3,000,000 ms.
        int timeToWaitInSeconds = configData.PoolCap * configData.PoolFillInterval;
        long timeToWaitInMs = timeToWaitInSeconds * 1000;
        
        LocalNotification.SendNotification(
            // int id
            100,
            // long delayMs
            timeToWaitInMs,
            // string title
            userData.GetText("energy_full_notif_title"),
            // string message
            userData.GetText("energy_full_notif_message"),
            // Color32 ? smallIconColour=null
            new Color32(0xff, 0x44, 0x44, 255),
            // bool sound=true
            true,
            // bool vibrate=false
            false,
            // bool lights=false
            false,
            // string bigIcon="boing"
            "boing",
            // string ? bigIconColour=null
            null,
            // string channel="default"
            "default"
            // params LocalNotification.Action[] actions
        );
    }

    public void CancelEnergyFullLocalNotification()
    {
        LocalNotification.CancelNotification(100);
    }

    public void SetClaimLocalNotification()
    {
        UserModel userData = ModelManager.GetData<UserModel>();

        if (!userData.GetClaimNotification()) {
            return;
        }

        // Only a positive wait schedules; zero or negative cancels any claim notification already
        // set. E.g. 90 s becomes a 90,000 ms delay.
        int timeTillFirstClaim = userData.TimeTillFirstClaimableLecture();

        if (timeTillFirstClaim > 0) {
            long timeToWaitInMs = timeTillFirstClaim * 1000;

            LocalNotification.SendNotification(
                // int id
                200,
                // long delayMs
                timeToWaitInMs,
                // string title
                userData.GetText("energy_claim_notif_title"),
                // string message
                userData.GetText("energy_claim_notif_message"),
                // Color32 ? smallIconColour=null
                new Color32(0xff, 0x44, 0x44, 255),
                // bool sound=true
                true,
                // bool vibrate=false
                false,
                // bool lights=false
                false,
                // string bigIcon="boing"
                "boing",
                // string ? bigIconColour=null
                null,
                // string channel="default"
                "default"
                // params LocalNotification.Action[] actions
            );
        } else {
            CancelClaimLocalNotification();
        }
    }

    public void CancelClaimLocalNotification()
    {
        LocalNotification.CancelNotification(200);
    }

    public void SetOjisanLocalNotifications()
    {
        UserModel userData = ModelManager.GetData<UserModel>();

        if (!userData.GetReminderNotification()) {
            return;
        }

        // Each outer entry holds alternative groups; one group per entry is drawn at random and
        // every notification in it is scheduled.
        Dictionary<int, Dictionary<int, List<NotificationData>>> notifDict = ModelManager.GetData<MasterData>().NotificationDictionary;
        List<int> pnids = new List<int>();

        foreach (KeyValuePair<int, Dictionary<int, List<NotificationData>>> kvp in notifDict) {
            List<List<NotificationData>> groups = new List<List<NotificationData>>();

            foreach (KeyValuePair<int, List<NotificationData>> group in kvp.Value) {
                groups.Add(group.Value);
            }

            // int Random.Range excludes the upper bound, so the index is 0..Count-1.
            int randomGroupIndex = UnityEngine.Random.Range(0, groups.Count);
            List<NotificationData> notifications = groups[randomGroupIndex];

            for (int i = 0; i < notifications.Count; i++) {
                NotificationData notifData = notifications[i];
                // Fires Day days ahead plus i minutes, staggering a group's entries one minute
                // apart; Day 3, i 2 gives 259,200,000 + 120,000 = 259,320,000 ms.
                long trigger = (DayInMs * notifData.Day) + (MinutesInMs * i);
                string title = userData.GetText("ojisan_notification_title");
                string message = userData.GetText(notifData.Message);

                LocalNotification.SendNotification(
                    notifData.ID,
                    trigger,
                    title,
                    message,
                    new Color32(0xff, 0x44, 0x44, 255),
                    true,
                    false,
                    false,
                    string.Empty,
                    null,
                    "default");

                // Each scheduled id is collected for SetPNIDs, which is where
                // CancelOjisanLocalNotifications reads them back.
                pnids.Add(notifData.ID);
            }
        }

        userData.SetPNIDs(pnids.ToArray());
    }

    public void CancelOjisanLocalNotifications()
    {
        UserModel userData = ModelManager.GetData<UserModel>();
        // Only ids recorded through SetPNIDs by SetOjisanLocalNotifications are cancelled.
        int[] pnids = userData.GetPNIDs();

        for (int i = 0; i < pnids.Length; i++) {
            LocalNotification.CancelNotification(pnids[i]);
        }
    }

    public bool IsNotificationEnabled()
    {
        return true;
    }

    public void RegisterDevice()
    {
        // Asynchronous: the token is stored when the Firebase task completes, and
        // ContinueWithOnMainThread runs that continuation on Unity's main thread.
        FirebaseMessaging.GetTokenAsync().ContinueWithOnMainThread(task =>
        {
            ModelManager.GetData<UserModel>().SetDeviceToken(task.Result);
        });
    }

    public void UnregisterDevice()
    {
        // Only clears the locally stored token; no server call is made here.
        ModelManager.GetData<UserModel>().SetDeviceToken(string.Empty);
    }

    void CheckForDeviceToken()
    {
    }

    /// <summary>
    /// Firebase raises this when a token is issued or refreshed; the handler is attached in Start.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UserModel userData = ModelManager.GetData<UserModel>();
        userData.SetDeviceToken(token.Token);

        UnityEngine.Debug.Log(string.Format("Your device token is = {0}", token.Token));
    }
}

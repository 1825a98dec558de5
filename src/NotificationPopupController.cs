/*
 * Shows four notification toggles, saves each choice in UserModel and applies it through
 * NotificationManager. The reply toggle registers or unregisters the device; the other three set
 * or cancel local notifications. Start adds the listeners and Show copies the stored settings into
 * the toggles. On later Shows, Unity's Toggle raises onValueChanged when isOn changes, so any
 * toggle whose stored value differs runs its handler again with that value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class NotificationPopupController : MonoBehaviour
{
    [SerializeField]
    NotificationManager notificationManager;
    [SerializeField]
    Toggle replyNotificationToggle;
    [SerializeField]
    Toggle reminderNotificationToggle;
    [SerializeField]
    Toggle fullNotificationToggle;
    [SerializeField]
    Toggle claimNotificationToggle;

    Action _closeCallback;

    /// <summary>
    /// Start runs only once the object is active, and Show calls updateView before activating it,
    /// so the first updateView sets the toggles before any listener exists.
    /// </summary>
    void Start()
    {
        replyNotificationToggle.onValueChanged.AddListener(OnReplyNotificationToggled);
        reminderNotificationToggle.onValueChanged.AddListener(OnReminderNotificationToggled);
        fullNotificationToggle.onValueChanged.AddListener(OnFullNotification);
        claimNotificationToggle.onValueChanged.AddListener(OnClaimNotification);
    }

    public void Show(Action closeCallback)
    {
        updateView();
        gameObject.SetActive(true);
        _closeCallback = closeCallback;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        _closeCallback();
    }

    /// <summary>
    /// Unlike the other handlers, this one changes the device registration before saving the
    /// setting.
    /// </summary>
    public void OnReplyNotificationToggled(bool enabled)
    {
        if (enabled)
        {
            notificationManager.RegisterDevice();
        }
        else
        {
            notificationManager.UnregisterDevice();
        }

        ModelManager.GetData<UserModel>().SetReplyNotification(enabled);
    }
    public void OnReminderNotificationToggled(bool enabled)
    {
        ModelManager.GetData<UserModel>().SetReminderNotification(enabled);

        if (enabled)
        {
            notificationManager.SetOjisanLocalNotifications();
        }
        else
        {
            notificationManager.CancelOjisanLocalNotifications();
        }
    }

    public void OnFullNotification(bool enabled)
    {
        ModelManager.GetData<UserModel>().SetFullNotification(enabled);

        if (enabled)
        {
            notificationManager.SetEnergyFullLocalNotification();
        }
        else
        {
            notificationManager.CancelEnergyFullLocalNotification();
        }
    }

    public void OnClaimNotification(bool enabled)
    {
        ModelManager.GetData<UserModel>().SetClaimNotification(enabled);

        if (enabled)
        {
            notificationManager.SetClaimLocalNotification();
        }
        else
        {
            notificationManager.CancelClaimLocalNotification();
        }
    }

    /// <summary>
    /// Must run before the popup is seen, so the toggles match the saved settings rather than the
    /// last session's clicks.
    /// </summary>
    void updateView()
    {
        UserModel userModel = ModelManager.GetData<UserModel>();
        replyNotificationToggle.isOn = userModel.GetReplyNotification();
        reminderNotificationToggle.isOn = userModel.GetReminderNotification();
        fullNotificationToggle.isOn = userModel.GetFullNotification();
        claimNotificationToggle.isOn = userModel.GetClaimNotification();
    }
}

using System;
using UnityEngine;
using UnityEngine.iOS;
using Ralrania.PlayFabInterface;

/// <summary>
/// The device's notifications: reminders scheduled while the game is suspended, cleared when it
/// resumes, and registration for remote pushes.
/// </summary>
public class RalraniaPushNotifications
{
    private const NotificationType NOTIFICATION_TYPES = NotificationType.Alert | NotificationType.Badge | NotificationType.Sound;

    /// <summary>
    /// Days after a suspend on which the engagement reminders fire.
    /// </summary>
    private static readonly int[] ENGAGEMENT_DAYS = { 1, 3, 7 };

    private const double QUIT_GAME_HOURS = 4;

    public RalraniaPushNotifications(GameObject host)
    {
    }

    /// <summary>
    /// Asks the device to show local notifications.
    /// </summary>
    public void RegisterDevice()
    {
        NotificationServices.RegisterForNotifications(NOTIFICATION_TYPES, false);
    }

    /// <summary>
    /// Registers for remote pushes when the device has no push token yet.
    /// </summary>
    public void CheckForDeviceTokenAndRegister()
    {
        if (NotificationServices.deviceToken == null)
        {
            NotificationServices.RegisterForNotifications(NOTIFICATION_TYPES, true);
        }
    }

    public void ScheduleEngagementNotifications()
    {
        foreach (int days in ENGAGEMENT_DAYS)
        {
            Schedule(DateTime.Now.AddDays(days), "Your story is waiting. Come back and see what happens next.");
        }
    }

    /// <summary>
    /// Reminds the player when the next free ticket has recharged.
    /// </summary>
    public void ScheduleTicketNotification(PlayFabManager playFabManager)
    {
        playFabManager.economy.GetTicketRechargeInformation((recharge) => {
            if (recharge != null && recharge.SecondsToRecharge > 0)
            {
                Schedule(DateTime.Now.AddSeconds(recharge.SecondsToRecharge), "A free ticket is ready for you.");
            }
        });
    }

    /// <summary>
    /// Reminds the player of the chapter left in progress.
    /// </summary>
    public void ScheduleQuitGameNotification(bool isNearTheEnd)
    {
        Schedule(DateTime.Now.AddHours(QUIT_GAME_HOURS), isNearTheEnd
            ? "The story is nearly over. Come back and finish it."
            : "Your chapter is still waiting. Come back and finish it.");
    }

    public void ClearNotifications()
    {
        NotificationServices.CancelAllLocalNotifications();
        NotificationServices.ClearLocalNotifications();
    }

    private void Schedule(DateTime fireDate, string text)
    {
        NotificationServices.ScheduleLocalNotification(new LocalNotification {
            fireDate = fireDate,
            alertBody = text,
            soundName = LocalNotification.defaultSoundName
        });
    }
}

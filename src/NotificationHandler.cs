using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

/// <summary>
/// Local notifications (reminders scheduled while the game is in the background) through the
/// SimpleAndroidNotifications plugin.
/// </summary>
public class NotificationHandler : SingletonMonoBehaviour<NotificationHandler>
{
    /// <summary>
    /// Each scheduled notification gets its own id, so several can wait at once.
    /// </summary>
    private int lastNotificationId;

    public void ScheduleLocalNotification(string message, int delaySeconds)
    {
        lastNotificationId++;

        NotificationParams notificationParams = new NotificationParams
        {
            Id = lastNotificationId,
            Delay = TimeSpan.FromSeconds(delaySeconds),
            Title = Application.productName,
            Message = message,
            Ticker = message
        };

        NotificationManager.SendCustom(notificationParams);
    }

    public void ClearLocalNotifications()
    {
        NotificationManager.CancelAll();
    }
}

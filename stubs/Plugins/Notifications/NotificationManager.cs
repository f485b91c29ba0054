// Stand-in for the Simple Android Notifications plugin's NotificationManager (the device): scheduled notifications are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		private static readonly List<NotificationParams> scheduled = new List<NotificationParams>();
		private static int lastId;

		/// <summary>The notifications scheduled and not cancelled, in scheduling order.</summary>
		public static IReadOnlyList<NotificationParams> Scheduled
		{
			get { return scheduled; }
		}

		public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			return SendCustom(new NotificationParams
			{
				Id = ++lastId,
				Delay = delay,
				Title = title,
				Message = message,
				Ticker = message,
				SmallIcon = smallIcon,
				SmallIconColor = smallIconColor
			});
		}

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			return SendCustom(new NotificationParams
			{
				Id = ++lastId,
				Delay = delay,
				Title = title,
				Message = message,
				Ticker = message,
				SmallIcon = smallIcon,
				SmallIconColor = smallIconColor,
				LargeIcon = "app_icon"
			});
		}

		public static int SendCustom(NotificationParams notificationParams)
		{
			scheduled.Add(notificationParams);
			Debug.Log("Notification scheduled in " + notificationParams.Delay + ": " + notificationParams.Message);
			return notificationParams.Id;
		}

		public static void Cancel(int id)
		{
			scheduled.RemoveAll(n => n.Id == id);
		}

		public static void CancelAll()
		{
			scheduled.Clear();
		}
	}
}

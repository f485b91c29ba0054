// Stand-in for the Simple Android Notifications plugin's NotificationManager (the device): scheduled notifications are kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		private static readonly List<NotificationParams> scheduled = new List<NotificationParams>();

		/// <summary>The notifications scheduled and not cancelled, in scheduling order.</summary>
		public static IReadOnlyList<NotificationParams> Scheduled
		{
			get { return scheduled; }
		}

		public static int SendCustom(NotificationParams notificationParams)
		{
			scheduled.Add(notificationParams);
			Debug.Log("Notification scheduled in " + notificationParams.Delay + ": " + notificationParams.Message);
			return notificationParams.Id;
		}

		public static void CancelAll()
		{
			scheduled.Clear();
		}
	}
}

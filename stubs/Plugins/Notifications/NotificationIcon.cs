// Stand-in for the Simple Android Notifications plugin's small-icon choice (type of NotificationParams.SmallIcon).
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
	}
}

// Stand-in for Prime31's Etcetera plug-in for Android (Prime31): local notifications are accepted and numbered, but no
// notification is ever shown (there is no device here).
namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public bool sound;
		public bool vibrate;
		public int cancelsNotificationId;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		static int lastNotificationId;

		/// <summary>Returns the id the notification can be cancelled with.</summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			return ++lastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
		}
	}
}

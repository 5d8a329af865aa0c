// Stand-in for Prime31's Etcetera plug-in for Android (Prime31): local notifications are numbered and kept as scheduled
// until they are cancelled (Scheduled), but none is ever shown (there is no device here).
using System.Collections.Generic;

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

		/// <summary>Stand-in only: the notifications scheduled and not cancelled, by id.</summary>
		public static readonly Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration>();

		/// <summary>Returns the id the notification can be cancelled with.</summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			Scheduled[++lastNotificationId] = config;
			return lastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
			Scheduled.Remove(notificationId);
		}
	}
}

// Stand-in for the Helpshift SDK (Helpshift): the support desk calls are accepted and do nothing (no support screens
// exist here); no unread-message count ever comes back.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		static HelpshiftSdk instance;

		HelpshiftSdk()
		{
		}

		public static HelpshiftSdk getInstance()
		{
			if (instance == null)
			{
				instance = new HelpshiftSdk();
			}
			return instance;
		}

		public void install()
		{
		}

		public void setUserIdentifier(string identifier)
		{
		}

		public void registerDeviceToken(string deviceToken)
		{
		}

		public void handlePushNotification(Dictionary<string, object> pushNotificationData)
		{
		}

		public void showConversation()
		{
		}

		public void showFAQs()
		{
		}

		public void showSingleFAQ(string questionPublishId)
		{
		}

		public void showFAQSection(string sectionPublishId)
		{
		}

		public void requestUnreadMessagesCount(bool isAsync)
		{
		}

		public void updateMetaData(Dictionary<string, object> metaData)
		{
		}
	}
}

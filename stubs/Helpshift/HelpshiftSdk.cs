// Stand-in for the Helpshift SDK (Helpshift): the support desk calls are accepted; the screen last asked for is kept
// (Shown: "conversation", "faqs", "faq:<id>" or "section:<id>"), though none is drawn (no support screens exist here); no
// unread-message count ever comes back.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		static HelpshiftSdk instance;

		HelpshiftSdk()
		{
		}

		/// <summary>Stand-in only: the support screen last asked for.</summary>
		public string Shown { get; private set; }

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
			Shown = "conversation";
		}

		public void showFAQs()
		{
			Shown = "faqs";
		}

		public void showSingleFAQ(string questionPublishId)
		{
			Shown = "faq:" + questionPublishId;
		}

		public void showFAQSection(string sectionPublishId)
		{
			Shown = "section:" + sectionPublishId;
		}

		public void requestUnreadMessagesCount(bool isAsync)
		{
		}

		public void updateMetaData(Dictionary<string, object> metaData)
		{
		}
	}
}

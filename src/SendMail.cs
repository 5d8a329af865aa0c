/*
 * Opens the default mail handler with a mailto link to a fixed address.
 */
using UnityEngine;


public static class SendMail
{
	public static void SendEmail()
	{
		string email = "help@mail.example";
		string subject = MyEscapeURL(string.Empty);
		string body = MyEscapeURL(string.Empty);
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}
	static string MyEscapeURL(string url)
	{
		// Spaces become %20 rather than the plus signs EscapeURL produces.
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}

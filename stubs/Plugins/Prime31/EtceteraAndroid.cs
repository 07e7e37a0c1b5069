// Stand-in for Prime31's EtceteraAndroid (review prompt, e-mail and SMS composers): logs only.
using UnityEngine;

public class EtceteraAndroid
{
	public static void askForReviewNow(string title, string message, string appId)
	{
		Debug.Log("EtceteraAndroid.askForReviewNow: " + title);
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.Log("EtceteraAndroid.showEmailComposer: " + subject);
	}

	public static void showSMSComposer(string body)
	{
		Debug.Log("EtceteraAndroid.showSMSComposer: " + body);
	}
}

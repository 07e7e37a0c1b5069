// Stand-in for Prime31's Android Facebook plugin (FacebookAndroid): login signs in at once as a local user
// whose id and name come from the environment variables DRW_FACEBOOK_ID and DRW_FACEBOOK_NAME
// (defaults "100001" / "Local Racer") and raises FacebookManager.sessionOpenedEvent.
using System;
using UnityEngine;

namespace Prime31
{
	public class FacebookAndroid
	{
		static bool sessionValid;

		public static string UserId
		{
			get { return Environment.GetEnvironmentVariable("DRW_FACEBOOK_ID") ?? "100001"; }
		}

		public static string UserName
		{
			get { return Environment.GetEnvironmentVariable("DRW_FACEBOOK_NAME") ?? "Local Racer"; }
		}

		public static void login()
		{
			sessionValid = true;
			Debug.Log("FacebookAndroid.login: signed in as " + UserName + " (" + UserId + ")");
			FacebookManager.RaiseSessionOpened();
		}

		public static void logout()
		{
			sessionValid = false;
		}

		public static bool isSessionValid()
		{
			return sessionValid;
		}

		public static string getAccessToken()
		{
			return sessionValid ? "local-token-" + UserId : string.Empty;
		}
	}
}

using System;
using System.Collections;
using UnityEngine;
using Prime31;

/// <summary>
/// The game's Facebook sign-in, over Prime31's Android Facebook plugin. After sign-in it reads the player's
/// Facebook profile ("me") and tells the game through BRATEVELEventManager: "SetFacebookUserData" and
/// "facebookLogin" when the profile is read, "SetFacebookUserDataError" when it cannot be read,
/// "facebookLoginFailed" when the sign-in gives no access token.
/// </summary>
public class BRATEVELFacebookManager
{
	private static BRATEVELFacebookManager instance;
	private static string facebookId = string.Empty;

	// The player's Facebook profile, read after sign-in.
	public string real_name = string.Empty;
	public string email = string.Empty;
	public string gender = string.Empty;
	public string birthday = string.Empty;
	public string location = string.Empty;
	public string language = string.Empty;

	private BRATEVELFacebookManager()
	{
		FacebookManager.sessionOpenedEvent += OnSessionOpened;
	}

	public static BRATEVELFacebookManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BRATEVELFacebookManager();
			}
			return instance;
		}
	}

	public static string FacebookId
	{
		get { return facebookId; }
	}

	public static string AccessToken
	{
		get { return FacebookAndroid.getAccessToken(); }
	}

	public bool HasValidSession
	{
		get { return FacebookAndroid.isSessionValid(); }
	}

	public void Login()
	{
		if (HasValidSession)
		{
			OnSessionOpened();
		}
		else
		{
			FacebookAndroid.login();
		}
	}

	public void Logout()
	{
		FacebookAndroid.logout();
		facebookId = string.Empty;
	}

	// The player's Facebook friends (Hashtables with "id" and "name"), or null if they could not be read.
	public void GetFriends(Action<ArrayList> callback)
	{
		Facebook.instance.get("me/friends", delegate(string error, object result)
		{
			Hashtable friends = result as Hashtable;
			callback(error == null && friends != null ? friends["data"] as ArrayList : null);
		});
	}

	// Adds the player's Facebook friends as friends on the community server, signing in first if needed.
	public void AddFriendViaFacebookConnect()
	{
		if (!HasValidSession)
		{
			Login();
		}
		GetFriends(delegate(ArrayList friends)
		{
			if (friends == null)
			{
				Debug.LogWarning("Could not read the Facebook friends.");
				return;
			}
			ArrayList idList = new ArrayList();
			foreach (Hashtable friend in friends)
			{
				idList.Add(friend["id"]);
			}
			BRATEVELUnityHelper.Instance.NetworkManager.AddFacebookFriends(idList);
		});
	}

	private void OnSessionOpened()
	{
		if (string.IsNullOrEmpty(AccessToken))
		{
			BRATEVELEventManager.Instance.TriggerEvent("facebookLoginFailed");
			return;
		}
		Facebook.instance.get("me", OnUserData);
	}

	private void OnUserData(string error, object result)
	{
		Hashtable me = result as Hashtable;
		if (error != null || me == null || me["id"] == null)
		{
			Debug.LogWarning("Could not read the Facebook profile: " + error);
			BRATEVELEventManager.Instance.TriggerEvent("SetFacebookUserDataError");
			return;
		}
		facebookId = me["id"].ToString();
		real_name = Field(me, "name");
		email = Field(me, "email");
		gender = Field(me, "gender");
		birthday = Field(me, "birthday");
		language = Field(me, "locale");
		Hashtable place = me["location"] as Hashtable;
		location = place != null ? Field(place, "name") : string.Empty;

		BRATEVELEventManager.Instance.TriggerEvent("SetFacebookUserData");
		BRATEVELEventManager.Instance.TriggerEvent("facebookLogin");
	}

	private static string Field(Hashtable data, string key)
	{
		return data[key] != null ? data[key].ToString() : string.Empty;
	}
}

/*
 * Credits DRP that players earn from advertising offers, mostly on Android, where the Tapjoy SDK
 * and the current Unity activity are reached through JNI. Awake subscribes SetUserId to the
 * authentication and loading events, and Start calls DeviceStartup, which creates the Java handles
 * and starts a 300-second SponsorPay refresh loop. Once SetUserId stores the profile ID,
 * GetCurrencyData asks both providers for new balances, and a coroutine polls each answer every
 * waitSecondsForResponse seconds. A positive amount is credited to the active profile and shown at
 * once, or queued while popups are inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdvertisementManager : MonoBehaviour
{
	internal enum PopupState
	{
		Active,
		Inactive
	}

	/// <summary>
	/// Defaults to Active, the first enum member; only the iPhone listeners in Start ever change
	/// it, so on other platforms reward popups appear immediately.
	/// </summary>
	private AdvertisementManager.PopupState popupState;

	public AndroidJavaClass tapjoyConnect;

	public AndroidJavaObject tapjoyConnectInstance;

	public AndroidJavaObject currentActivity;

	private string userId = string.Empty;

	/// <summary>
	/// Used both as the delay between polls and as the amount added to timeElapsed on each round.
	/// </summary>
	private int waitSecondsForResponse = 5;

	/// <summary>
	/// Holds boxed int DRP amounts, which SetPopupsActive unboxes in its foreach.
	/// </summary>
	private ArrayList queuedPopups = new ArrayList();

	private static string securityToken = "SPONSORPAY_SECURITY_TOKEN";

	private void Awake()
	{
		base.gameObject.name = base.GetType().Name;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(this.SetUserId), "PlayerAuthenticated");
		BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(this.SetUserId), "LoadingIsDone");
	}

	private void Start()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(this.SetPopupsInactive), "OfflineRaceStarted");
			BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(this.SetPopupsInactive), "OnlineRaceStarted");
			BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(this.SetPopupsInactive), "TutorialStarted");
			BRATEVELEventManager.Instance.AddListener(new NotificationDelegate(this.SetPopupsActive), "InPostRaceScene");
		}
		this.DeviceStartup();
	}

	private bool SetUserId(object sender)
	{
		this.SetUserId();
		return false;
	}

	/// <summary>
	/// Zero or negative amounts are ignored, so no profile change or popup happens.
	/// </summary>
	private void AllocateDRP(int drp, AdvertisingMethod method)
	{
		if (drp > 0)
		{
			PlayerManager.ActiveProfile.EarnedDRP(drp, method);
			if (this.popupState == AdvertisementManager.PopupState.Active)
			{
				ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("DRP Reward", "You've just earned " + drp + " DRP!");
			}
			else
			{
				this.queuedPopups.Add(drp);
			}
		}
	}

	private void CheckTapjoyData(int timeElapsed, string dataId)
	{
		if (this.TapjoyDataReceived())
		{
			// A response requested for an earlier user ID is dropped if SetUserId has since
			// changed userId.
			if (dataId.Equals(this.userId))
			{
				int drp = this.NumTapPointsAwarded();
				this.AllocateDRP(drp, AdvertisingMethod.Tapjoy);
			}
		}
		else if (timeElapsed < 20)
		{
			base.StartCoroutine(this.WaitForTapjoyData(timeElapsed, dataId));
		}
	}

	private IEnumerator WaitForTapjoyData(int timeElapsed, string dataId)
	{
		yield return new WaitForSeconds((float)this.waitSecondsForResponse);
		this.CheckTapjoyData(timeElapsed + this.waitSecondsForResponse, dataId);
		yield break;
	}

	private bool SetPopupsInactive(object sender)
	{
		this.popupState = AdvertisementManager.PopupState.Inactive;
		return false;
	}

	private bool SetPopupsActive(object sender)
	{
		this.popupState = AdvertisementManager.PopupState.Active;
		// Queued rewards are shown in the order earned, then the list is emptied so they are not
		// shown twice.
		foreach (int drp in this.queuedPopups)
		{
			ManagerFactory.Instance.PopupManager.CreateGenericPopupNoCancel("DRP Reward", "You've just earned " + drp + " DRP!");
		}
		this.queuedPopups.Clear();
		return false;
	}

	private void DeviceStartup()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Attaches this thread to the Java VM before any AndroidJavaClass or AndroidJavaObject
			// calls.
			AndroidJNI.AttachCurrentThread();
			AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// The SponsorPay calls below and in CheckSponsorPayData are methods on this activity
			// object, not on a separate SDK class.
			this.currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			this.tapjoyConnect = new AndroidJavaClass("com.tapjoy.TapjoyConnect");
			this.tapjoyConnect.CallStatic("requestTapjoyConnect", new object[]
			{
				this.currentActivity,
				"TAPJOY_APP_ID",
				"TAPJOY_SECRET_KEY"
			});
			// The later setUserID, getTapPoints and showOffers calls all go through this instance,
			// which is only assigned on Android.
			this.tapjoyConnectInstance = this.tapjoyConnect.CallStatic<AndroidJavaObject>("getTapjoyConnectInstance", new object[0]);
			this.currentActivity.Call("setAppId", new object[]
			{
				string.Empty
			});
			base.StartCoroutine(this.SponsorPayCycle());
		}
		UnityEngine.Debug.Log("Starting ChartBoost Android...");
		ChartBoostAndroid.init("CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE");
		ChartBoostAndroid.cacheInterstitial("garage");
	}

	/// <summary>
	/// Triggered by either subscribed event, so it can run more than once; each run starts a new
	/// pair of balance requests on Android.
	/// </summary>
	private void SetUserId()
	{
		this.userId = PlayerManager.ActiveProfile.SWRVID;
		if (Application.platform == RuntimePlatform.Android)
		{
			this.tapjoyConnectInstance.Call("setUserID", new object[]
			{
				this.userId
			});
			this.GetCurrencyData();
		}
	}

	public void ShowTapjoyOfferWall()
	{
		this.tapjoyConnectInstance.Call("showOffers", new object[0]);
	}

	public void OpenFlurryCatalog()
	{
		FlurryAndroid.getOffer("OFFER_HOOK");
		FlurryAndroid.openCatalog("CATALOG_HOOK");
	}

	public void OpenSponsorPayCatalog()
	{
		this.currentActivity.Call("launchSPOfferWall", new object[]
		{
			this.userId
		});
	}

	public void SendSponsorPayCallback()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			UnityEngine.Debug.Log("sending sponsor pay callback");
			this.currentActivity.Call("sendSPCallbackNow", new object[0]);
		}
	}

	public void GetCurrencyData()
	{
		this.GetTapjoyData(this.userId);
		this.GetSponsorPayData(this.userId);
	}

	private void CheckSponsorPayData(int timeElapsed, string dataId)
	{
		if (this.currentActivity.Call<bool>("didReceiveVCSResponse", new object[0]))
		{
			if (!this.currentActivity.Call<bool>("didLastVCSRequestFail", new object[0]))
			{
				if (dataId.Equals(this.userId))
				{
					// The double from the activity is truncated, so 12.7 coins becomes 12 DRP.
					int drp = (int)this.currentActivity.Call<double>("getLastReceivedDeltaOfCoins", new object[0]);
					this.AllocateDRP(drp, AdvertisingMethod.SponsorPay);
				}
			}
		}
		else if (timeElapsed < 20)
		{
			base.StartCoroutine(this.WaitForSponsorPayData(timeElapsed, dataId));
		}
	}

	private void GetSponsorPayData(string dataId)
	{
		// Sends the request with the static securityToken, then polling starts from zero elapsed
		// seconds.
		this.currentActivity.Call("requestNewCoins", new object[]
		{
			dataId,
			AdvertisementManager.securityToken
		});
		base.StartCoroutine(this.WaitForSponsorPayData(0, dataId));
	}

	private void GetTapjoyData(string dataId)
	{
		this.tapjoyConnectInstance.Call("getTapPoints", new object[0]);
		base.StartCoroutine(this.WaitForTapjoyData(0, dataId));
	}

	private IEnumerator WaitForSponsorPayData(int timeElapsed, string dataId)
	{
		yield return new WaitForSeconds((float)this.waitSecondsForResponse);
		this.CheckSponsorPayData(timeElapsed + this.waitSecondsForResponse, dataId);
		yield break;
	}

	/// <summary>
	/// Restarts itself in a fresh coroutine after each 300-second wait, and skips the request while
	/// userId is still empty.
	/// </summary>
	private IEnumerator SponsorPayCycle()
	{
		yield return new WaitForSeconds(300f);
		if (this.userId.Length > 0)
		{
			this.GetSponsorPayData(this.userId);
		}
		base.StartCoroutine(this.SponsorPayCycle());
		yield break;
	}

	private bool TapjoyDataReceived()
	{
		return this.tapjoyConnectInstance.Call<bool>("didReceiveGetTapPointsData", new object[0]);
	}

	private int NumTapPointsAwarded()
	{
		// The award is the gap between Tapjoy's running total and the profile's stored count; a
		// total of 150 against a stored 100 yields 50.
		return this.tapjoyConnectInstance.Call<int>("getTapPointsTotal", new object[0]) - PlayerManager.ActiveProfile.CurrentTapPoints;
	}
}

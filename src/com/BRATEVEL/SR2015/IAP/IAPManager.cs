using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour
{
	public delegate void IAPPurchaseCallback(bool success, IAP iapInfo);

	public static readonly string IAP_ANDROID_TEST_PURCHASED  = "android.test.purchased";
	public static readonly string IAP_ANDROID_TEST_CANCELED  = "android.test.canceled";
	public static readonly string IAP_ANDROID_TEST_REFUNDED = "android.test.refunded";
	public static readonly string IAP_ANDROID_TEST_ITEM_UNAVAILABLE = "android.test.item_unavailable";
	private const string URL_STAGING_ANDROID_IAP_VERIFICATION = "http://iap-staging.example/iap_android.php";
	private const string URL_PRODUCTION_ANDROID_IAP_VERIFICATION = "http://iap.example/iap_android.php";

	
	public BodyShopIAP paintIap;
	public FuelIAP fuelIap;

	public List<DRPIAP> drpIaps;
	public List<CRIAP> crIaps;
	public List<NitrousIAP> nitrousIaps;
	public List<StarterPackIAP> starterPackIaps;
	public List<BodyShopIAP> rimIaps;
	public List<BodyShopIAP> wingIaps;

	private IAPPurchaseCallback currentIAPCallback;
	private DRPIAP curDRPIAP;

	
	public bool IsPurchasing
	{
		get
		{
			return currentIAPCallback != null;
		}
	}

	void Start()
	{
		InitializeIAPs();
		AnalyticsManager.ItemsConfigurationUpdated += UpdateIAPs;
		UpdateIAPs();
	}
	
	public bool PurchaseIAP(string productIdentifier, IAPPurchaseCallback callback)
	{
		if (callback == null)
		{
			Debug.LogError("NO IAP CALLBACK SUPPLIED!!! CANNOT PERFORM IAP!");
			return false;
		}
		
		currentIAPCallback = callback;

		if (Application.platform == RuntimePlatform.Android)
		{				
			IABAndroid.purchaseProduct(productIdentifier);
		}
		else
		{
			IABPurchaseSuccessful(productIdentifier);
		}

		return true;
	}
	
	public StarterPackIAP GetStarterPackIAPByProductId(string productId)
	{

		foreach (StarterPackIAP iap in ManagerFactory.Instance.IAPManager.starterPackIaps)
		{
			if (iap.iapId.Equals(productId)){
				return iap;
			}
		}
		return null;
	}

	private void InitializeIAPs()
	{
		IABAndroid.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
		
		IABAndroidManager.billingSupportedEvent += IABBillingSupported;
		IABAndroidManager.purchaseSignatureVerifiedEvent += IABPurchaseVerified;
		IABAndroidManager.purchaseFailedEvent += IABPurchaseFailed;
		IABAndroidManager.purchaseCancelledEvent += IABPurchaseFailed;
	}
	
	private void IABBillingSupported(bool isSupported)
	{
		if (!isSupported)
		{
			Debug.LogWarning("Billing not supported on device");
            ManagerFactory.Instance.PopupManager.CreateGenericPopup("Oops!", "Billing is not supported on this device.", "OK", string.Empty, string.Empty, string.Empty);

		}
	}

	private void IABPurchaseFailed(string error)
	{
		Debug.LogWarning("ERROR purchasing IAB - " + error);
        ManagerFactory.Instance.PopupManager.CreateGenericPopup("Oops!", "There was a problem completing this purchase. Please try again.", "OK", string.Empty, string.Empty, string.Empty);

		if (currentIAPCallback != null)
		{
			currentIAPCallback(false, null);
			currentIAPCallback = null;
			Debug.Log("CURRENT IAP is null");
		}	
	}
	private void IABPurchaseSuccessful(string productIdentifier)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			ReceiptVerified(productIdentifier);
		}
		else
		{
			ReceiptVerified(productIdentifier);		
		}		
	}

	private void IABPurchaseVerified(string productIdentifier, string receipt)
	{
		if (Application.platform == RuntimePlatform.Android)
		{	
			StartCoroutine(VerifyReceipt(productIdentifier, receipt));
		}
	}

	private IEnumerator VerifyReceipt(string productIdentifier, string receipt)
	{
		#if DEVELOPMENT
			string receiptServer = URL_STAGING_ANDROID_IAP_VERIFICATION;
		#else
			string receiptServer = URL_PRODUCTION_ANDROID_IAP_VERIFICATION;
		#endif
		WWWForm form = new WWWForm();
		
		form.AddField("receipt", receipt);
		form.AddField("data", productIdentifier);
		
		WWW verify = new WWW(receiptServer, form);
		
		yield return verify;
		
		string prodId = ParseJSONResponse(productIdentifier);
		
		if (verify.error != null || (string.IsNullOrEmpty(verify.text)) || !verify.text.Equals("ok"))
		{			
			Debug.LogError("Receipt server response = '" + verify.text + "' and '" + (verify.error != null ? verify.error : string.Empty) + "'");
			ReceiptFailed(prodId, receipt);
		}
		else
		{
			ReceiptVerified(prodId);
		}

	}
	
	private string ParseJSONResponse(string jsonResponse)
	{
		JSONObject jsonObj = new JSONObject(jsonResponse);
		JSONObject ordersList = jsonObj.GetField("orders");
		JSONObject firstOrder = ordersList.list[0] as JSONObject;
		return (JSONObject.GetString(firstOrder.GetField("productId")));
	}
	
	private void ReceiptVerified(string productIdentifier)
	{		
		IAP iap = GetIAPByID(productIdentifier);
		Debug.Log("CURRENT IAP: " + (iap != null ? iap.iapId : string.Empty));
		if (iap == null)
		{
			IABPurchaseFailed("Could not find IAP product");
			return;
		}
		Debug.Log ("RECEIPT VERIFIED WITH THE SERVER");
		if (currentIAPCallback != null)
		{
			currentIAPCallback(true, iap);
			currentIAPCallback = null;
			Debug.Log("CURRENT IAP is null");
		}	
	}

	private void ReceiptFailed(string productIdentifier, string receipt)
	{
		Debug.LogWarning("ERROR purchasing IAP - Could not verify recipt with product Id: " + productIdentifier + " - " + receipt);
		ManagerFactory.Instance.PopupManager.CreateGenericPopup("Oops!", "There was a problem verifying your purchase. Please contact us at support@studio.example with details of your purchase for assistance.", "Okay", string.Empty, string.Empty, string.Empty);

		if (currentIAPCallback != null)
		{
			currentIAPCallback(false, null);
			currentIAPCallback = null;
			Debug.Log("CURRENT IAP is null");
		}	
	}
	
	private void UpdateIAPs()
	{
		foreach (DRPIAP iap in drpIaps)
		{
			UpdateDRPCallback(iap.iapId, AnalyticsManager.GetItemParams(iap.iapId));
		}

		foreach (CRIAP iap in crIaps)
		{
			UpdateCRCallback(iap.crId, AnalyticsManager.GetItemParams(iap.crId));
		}

		foreach (NitrousIAP iap in nitrousIaps)
		{
			UpdateNitrousCallback(iap.nId, AnalyticsManager.GetItemParams(iap.nId));
		}

		foreach (StarterPackIAP iap in starterPackIaps)
		{
			UpdateStarterPackCallback(iap.iapId, AnalyticsManager.GetItemParams(iap.iapId));
		}
		foreach (BodyShopIAP iap in rimIaps)
		{
			UpdateRimCallback(iap.iapId, AnalyticsManager.GetItemParams(iap.iapId));
		}
		foreach (BodyShopIAP iap in wingIaps)
		{
			UpdateWingCallback(iap.iapId, AnalyticsManager.GetItemParams(iap.iapId));
		}
		
		UpdatePaintCallback(paintIap.iapId, AnalyticsManager.GetItemParams(paintIap.iapId));
		UpdateFuelCallback(fuelIap.fuelId, AnalyticsManager.GetItemParams(fuelIap.fuelId));
	}

	private void UpdateDRPCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		DRPIAP iapToUpdate = null;
		foreach (DRPIAP drpIap in drpIaps)
		{
			if (id.Equals(drpIap.iapId))
			{
				iapToUpdate = drpIap;
				break;
			}
		}
		
		if (iapToUpdate == null)
		{
			Debug.LogError("Pulled swrve data for invalid id '" + id + "'.");
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
		
	}

	private void UpdateCRCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		CRIAP iapToUpdate = null;
		foreach (CRIAP crIap in crIaps)
		{
			if (id.Equals(crIap.crId))
			{
				iapToUpdate = crIap;
				break;
			}
		}
		
		if (iapToUpdate == null)
		{
			Debug.LogError("Pulled swrve data for invalid id '" + id + "'.");
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
		
	}

	private void UpdateNitrousCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		NitrousIAP iapToUpdate = null;
		foreach (NitrousIAP nIap in nitrousIaps)
		{
			if (id.Equals(nIap.nId))
			{
				iapToUpdate = nIap;
				break;
			}
		}
		
		if (iapToUpdate == null)
		{
			Debug.LogError("Pulled swrve data for invalid id '" + id + "'.");
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
		
	}

	private void UpdateStarterPackCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		StarterPackIAP iapToUpdate = null;
		foreach (StarterPackIAP spIap in starterPackIaps)
		{
			if (id.Equals(spIap.iapId))
			{
				iapToUpdate = spIap;
				break;
			}
		}
		
		if (iapToUpdate == null)
		{
			Debug.LogError("Pulled swrve data for invalid id '" + id + "'.");
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);

	}

	private void UpdateFuelCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		FuelIAP iapToUpdate = null;
		if (id.Equals(fuelIap.fuelId))
		{
			iapToUpdate = fuelIap;
		}
		
		if (iapToUpdate == null)
		{
			Debug.LogError("Pulled swrve data for invalid id '" + id + "'.");
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
		
	}

	private void UpdateRimCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		BodyShopIAP iapToUpdate = null;
		foreach (BodyShopIAP rim in rimIaps)
		if (id.Equals(rim.iapId))
		{
			iapToUpdate = rim;
			break;
		}
		
		if (!IsValidIAPId(id, iapToUpdate))
		{
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
	}

	private void UpdateWingCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		BodyShopIAP iapToUpdate = null;
		foreach (BodyShopIAP wing in wingIaps)
		if (id.Equals(wing.iapId))
		{
			iapToUpdate = wing;
			break;
		}
		
		if (!IsValidIAPId(id, iapToUpdate))
		{
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
	}

	private void UpdatePaintCallback(string id, JSONObject data)
	{
		if (!IsValidSwrveItemClass(id, data))
		{
			return;
		}
		
		// Find the IAP to update
		BodyShopIAP iapToUpdate = null;
		if (id.Equals(paintIap.iapId))
		{
			iapToUpdate = paintIap;
		}
		
		if (!IsValidIAPId(id, iapToUpdate))
		{
			return;
		}
		
		// Update the fields
		JSONMapper.SetObjectFields(iapToUpdate, data);
	}
	protected IAP GetIAPByID(string id)
	{
		IAP iap = null;
		//Check DRP IAPS
		foreach (DRPIAP drpIap in drpIaps)
		{
			if (id.Equals(drpIap.iapId))
			{
				iap = drpIap;
				break;
			}
		}
		foreach (StarterPackIAP spIap in starterPackIaps)
		{
			if (id.Equals(spIap.iapId))
			{
				iap = spIap;
				break;
			}
		}
		return iap;
	}

	
	private bool IsValidSwrveData(JSONObject data)
	{
		if (data == null || data.type == JSONObject.Type.NULL)
		{
			return false;
		}
		
		return true;
	}
	
	private bool IsValidSwrveItemClass(string id, JSONObject data)
	{
		if (!IsValidSwrveData(data))
		{
			return false;
		}
		
		JSONObject itemClassObj = data.GetField("item_class");
		if (itemClassObj == null || (itemClassObj.type != JSONObject.Type.STRING || !JSONObject.GetString(itemClassObj).Equals("IAP")))
		{
			Debug.LogWarning("Problems applying Swrve parameters on IAP '" + id + "'.");
			return false;
		}
		
		Debug.Log("Updating IAP '" + id + "' with data " + data.print());
		return true;
	}
	
	private bool IsValidIAPId(string id, IAP iap)
	{
		if (iap == null)
		{
			Debug.LogError("Pulled swrve data for invalid id '" + id + "'.");
			return false;
		}
		
		return true;
	}
}

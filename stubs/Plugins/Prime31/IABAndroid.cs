// Stand-in for Prime31's Android In-App Billing plugin (IABAndroid): no store here, so billing answers
// unpaid: every purchase is cancelled (IABAndroidManager.purchaseCancelledEvent) and restoring finds
// nothing purchased. Only a test's own call to TestMakeNextPurchaseSucceed makes one purchase succeed.
using UnityEngine;

public class IABAndroid
{
	static bool nextPurchaseSucceeds;

	public static void init(string publicKey)
	{
		Debug.Log("IABAndroid.init: billing supported (stand-in, purchases are cancelled)");
	}

	public static void purchaseProduct(string productId)
	{
		if (nextPurchaseSucceeds)
		{
			nextPurchaseSucceeds = false;
			Debug.Log("IABAndroid.purchaseProduct " + productId + ": succeeded (test hook)");
			IABAndroidManager.RaisePurchaseSignatureVerified("{\"orders\":[{\"productId\":\"" + productId + "\"}]}", "test-signature");
			return;
		}
		Debug.Log("IABAndroid.purchaseProduct " + productId + ": cancelled (no store in this build)");
		IABAndroidManager.RaisePurchaseCancelled("Purchase cancelled: no store in this build");
	}

	public static void restoreTransactions()
	{
		Debug.Log("IABAndroid.restoreTransactions: nothing purchased");
		IABAndroidManager.RaiseTransactionsRestored();
	}

	// Test hook (nothing in the game or host calls it): the next purchaseProduct succeeds, raising
	// purchaseSignatureVerifiedEvent with the signed-order JSON {"orders":[{"productId":ID}]} and a dummy signature.
	public static void TestMakeNextPurchaseSucceed()
	{
		nextPurchaseSucceeds = true;
	}
}

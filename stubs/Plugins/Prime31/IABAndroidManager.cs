// Stand-in for Prime31's IABAndroidManager: the MonoBehaviour (tag "IABAndroidManager", created by
// ManagerFactory) whose static events carry the billing results that IABAndroid raises.
using System;
using UnityEngine;

public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string, string> purchaseSignatureVerifiedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	internal static void RaisePurchaseCancelled(string error)
	{
		if (purchaseCancelledEvent != null) purchaseCancelledEvent(error);
	}

	internal static void RaisePurchaseSignatureVerified(string signedData, string signature)
	{
		if (purchaseSignatureVerifiedEvent != null) purchaseSignatureVerifiedEvent(signedData, signature);
	}

	internal static void RaiseTransactionsRestored()
	{
		if (transactionsRestoredEvent != null) transactionsRestoredEvent();
	}
}

/*
 * Sells credits for premium currency from a carousel that renders through the main camera. Each
 * snap stores the item's credit amount and DRP cost, which stay 0 until an item snaps. Buying
 * spends that DRP; on success the credits are added and the top bar refresh is queued. On failure
 * a buy-more popup opens, carrying this script's event name, whose listener only returns false.
 */
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib.Networking;

public class PurchaseCRScript : MonoBehaviour {
	
	public CarouselContainer 	carouselContainer;
	private int drpToRemove;
	private int creditstoAdd;
	
	void Start () 
	{
		carouselContainer.AddItemSnappedDelegate(itemSnappedDelegate);
		carouselContainer.SetSelectedItem(0);
		BRATEVELEventManager.Instance.AddListener(BuyMoreDRPButtonPressed,"BuyMoreDRPButtonPressedInCRScript");
        carouselContainer.renderCamera = Camera.main;
	}
	
	void itemSnappedDelegate(IUIListObject listObject)
	{
		MenuItemCostData temp = listObject.gameObject.GetComponentInChildren<MenuItemCostData>();
		// The credits granted come from costCR, and the DRP price from costDRP, of the same item.
		creditstoAdd= temp.costCR;
		drpToRemove = temp.costDRP;
	}
	
	void BuyButtonPressed()
	{
		bool purchaseStatus = ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(drpToRemove, BRATEVELOnlineGameProfile.eCurrencyType.Premium);
		if(purchaseStatus == true)
		{
			ManagerFactory.Instance.PopupManager.CreateSuccessPopup(creditstoAdd.ToString()+("CR"));
            PlayerManager.ActiveProfile.GameCredits += creditstoAdd;
			BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
		}
		else
		{
			ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(creditstoAdd.ToString()+("CR"),"BuyMoreDRPButtonPressedInCRScript");
		}
	}
	private bool BuyMoreDRPButtonPressed(object obj)
	{
		return false;
	}	
}

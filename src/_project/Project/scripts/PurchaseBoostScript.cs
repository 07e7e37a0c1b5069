/*
 * Sells boosts for premium currency from a carousel. The snap delegate copies the centred item's
 * boost amount and DRP cost into fields, which stay 0 until an item snaps. A buy attempt spends
 * that cost through the purchase manager. Success adds the boosts and queues a top-bar refresh;
 * failure opens a buy-more popup that names this script's event, whose listener only returns
 * false.
 */
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib.Networking;

public class PurchaseBoostScript : MonoBehaviour {
	
	public CarouselContainer 	carouselContainer;
	private int drpToRemove;
	private int booststoAdd;
	
	void Start () 
	{
		carouselContainer.AddItemSnappedDelegate(itemSnappedDelegate);
		carouselContainer.SetSelectedItem(0);
		BRATEVELEventManager.Instance.AddListener(BuyMoreDRPButtonPressed,"BuyMoreDRPButtonPressedInBoostScript");
	}
	
	void itemSnappedDelegate(IUIListObject listObject)
	{
		MenuItemCostData temp = listObject.gameObject.GetComponentInChildren<MenuItemCostData>();
		// Reads the first MenuItemCostData found under the snapped item.
		booststoAdd= temp.boostAmount;
		drpToRemove = temp.costDRP;
	}
	
	void BuyButtonPressed()
	{
		bool purchaseStatus = ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(drpToRemove, BRATEVELOnlineGameProfile.eCurrencyType.Premium);
		if(purchaseStatus == true)
		{
			ManagerFactory.Instance.PopupManager.CreateSuccessPopup(booststoAdd.ToString()+("Boost"));
			PlayerManager.ActiveProfile.NitrousCount+=booststoAdd;
			BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
		}
		else
		{
			ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(booststoAdd.ToString()+("Boost"),"BuyMoreDRPButtonPressedInBoostScript");
		}
				
		
	}
	private bool BuyMoreDRPButtonPressed(object obj)
	{
		return false;
	}		
}

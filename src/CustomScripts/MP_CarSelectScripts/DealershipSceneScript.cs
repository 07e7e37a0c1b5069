/*
 * Start listens for the two buy-more events and builds one scroll item per CarDatabase entry. Each
 * item's CarDealershipData gets a copy of the data model, and its button is aimed at
 * BuyCarButtonPressed with the fake name as tag. A press looks the model up again and tries the
 * purchase. On success a car built from the model is serialized into the active profile; on
 * failure a popup can raise a buy-more event, which opens the matching store tab.
 */
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib.Networking;

/// <summary>
/// The dealership screen (root of RootDealership_Scene): one item per car of the CarDatabase, named after the car,
/// with its price (in DRP when the car's level is above the player's); its button buys the car into the garage.
/// </summary>
public class DealershipSceneScript : BRATEVELRootBase
{
	public UIScrollList carScrollList;
	public GameObject carItemPrefab;

	void Start()
	{
		RootStart();
		BRATEVELEventManager.Instance.AddListener(BuyMoreDRP, "BuyMoreDRPDealership");
		BRATEVELEventManager.Instance.AddListener(BuyMoreCR, "BuyMoreCRDealership");
		foreach (CarDatabase.CarMapperStruct car in ManagerFactory.Instance.CarDatabase.CarNamesList)
		{
			GameObject item = carScrollList.CreateItem(carItemPrefab).gameObject;
			item.name = car.fakeName;
			CarDealershipData data = item.GetComponent<CarDealershipData>();
			data.CopyData(car.carDataModel);
			tk2dButtonWithSender button = item.GetComponent<tk2dButtonWithSender>();
			button.targetObject = gameObject;
			button.messageName = "BuyCarButtonPressed";
			// The fake name is the key BuyCarButtonPressed uses to find the model again.
			button.senderTag = car.fakeName;
			// Any currency type other than Premium is labelled CR.
			bool isDRP = data.CarStats.PurchaseCurrencyType == BRATEVELOnlineGameProfile.eCurrencyType.Premium;
			item.transform.FindChild("nameLabel").GetComponent<tk2dTextMesh>().text = car.fakeName;
			item.transform.FindChild("priceLabel").GetComponent<tk2dTextMesh>().text = data.CarStats.CalculateCostIfCarHigherLevelThanPlayer() + (isDRP ? " DRP" : " CR");
			item.transform.FindChild("nameLabel").GetComponent<tk2dTextMesh>().Commit();
			item.transform.FindChild("priceLabel").GetComponent<tk2dTextMesh>().Commit();
		}
	}

	void OnEnable()
	{
		RootOnEnable();
	}

	void OnDestroy()
	{
		RootOnDestroy();
		BRATEVELEventManager.Instance.DetachListener(BuyMoreDRP, "BuyMoreDRPDealership");
		BRATEVELEventManager.Instance.DetachListener(BuyMoreCR, "BuyMoreCRDealership");
	}

	void BuyCarButtonPressed(tk2dButtonWithSender button)
	{
		CarDatabase carDatabase = ManagerFactory.Instance.CarDatabase;
		string fakeName = button.senderTag;
		CarDataModel dataModel = carDatabase.GetCarDataModelByFakeName(fakeName);
		BRATEVELOnlineGameProfile.eCurrencyType currency = dataModel.CarStats.PurchaseCurrencyType;
		// Price and currency are worked out again at press time, by the same calls the label used.
		int price = dataModel.CarStats.CalculateCostIfCarHigherLevelThanPlayer();
		if (!ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase(price, currency))
		{
			// These event names are the ones Start listens for, so they lead to BuyMoreDRP or
			// BuyMoreCR.
			if (currency == BRATEVELOnlineGameProfile.eCurrencyType.Premium)
				ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP(fakeName, "BuyMoreDRPDealership", string.Empty);
			else
				ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreCR(fakeName, "BuyMoreCRDealership", string.Empty);
			return;
		}

		string realName = carDatabase.GetRealName(fakeName);
		// The car object exists only to serialize the model's data through CarSprite; it is
		// destroyed right after, and only its JSON text goes into the profile.
		GameObject car = ManagerFactory.Instance.CarManager.LoadCarByName(realName);
		car.GetComponent<CarData>().CopyData(dataModel);
		string carInfo = car.GetComponent<CarSprite>().Serialize().ToString();
		Destroy(car);

		PlayerManager.ActiveProfile.AddCar(realName, fakeName, carInfo);
		BRATEVELEventManager.Instance.TriggerEvent("CarPurchaseSuccess", realName);
		// The top bar refresh is queued, so it runs on a later frame, after this purchase has
		// finished.
		BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
		ManagerFactory.Instance.PopupManager.CreateSuccessPopup(fakeName);
	}

	bool BuyMoreDRP(object obj)
	{
		ManagerFactory.Instance.SceneManager.LoadStoreScene(gameObject, StoreScrollListTag.DRP);
		return false;
	}

	bool BuyMoreCR(object obj)
	{
		ManagerFactory.Instance.SceneManager.LoadStoreScene(gameObject, StoreScrollListTag.CR);
		return false;
	}

	public override void BackButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadGarageScene(gameObject);
	}
}

/*
 * Fills a starter pack panel from a StarterPack model. It sets labels for price, DRP, boosts,
 * title and discount, and the buy button's sender tag. It places the pack's car under the car
 * anchor with base stats shown in the stats bar. SetModel stores the model and reruns Start, so
 * the panel fills in whether the model arrives before or after Unity calls Start; with no model,
 * Start does nothing.
 */
using UnityEngine;


public class StarterPackController : MonoBehaviour
{
	private StarterPack model;
	
	[SerializeField]
	private StatsBarScript	statsBarScript;
	[SerializeField]
	private GameObject 		car;	
	[SerializeField]
	private tk2dTextMesh 	priceLabel;
	[SerializeField]
	private tk2dTextMesh 	drpLabel;
	[SerializeField]
	private tk2dTextMesh 	boostsLabel;
	[SerializeField]
	private tk2dTextMesh 	titleLabel;
	[SerializeField]
	private tk2dTextMesh 	discountLabel;
	[SerializeField]
	private PromoImageController 	promo;
	
	public void SetModel(StarterPack model) {
		this.model = model;
		this.Start();
	}
	
	private void Start() {
		if (model == null) {
			return;
		}
		// Only iOS shows the store price string; other platforms show FREE or PURCHASE depending
		// on IsFree.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			priceLabel.text = model.IAPData.Price;
		}
		else {
			priceLabel.text = model.IAPData.IsFree ? "FREE" : "PURCHASE";
		}
		drpLabel.text = model.IAPData.drp + " DRP";
		boostsLabel.text = model.IAPData.boosts + " Boosts";
		titleLabel.text = model.IAPData.title;
		discountLabel.text = model.IAPData.discount_text;
		
		// Set the tag of send to the iapId
		this.gameObject.GetComponentInChildren<tk2dButtonWithSender>().senderTag = model.IAPData.iapId;
		
		// Commit the text changes
		this.priceLabel.Commit();
		this.drpLabel.Commit();
		this.boostsLabel.Commit();
		this.titleLabel.Commit();
		this.discountLabel.Commit();
		
		// Setting the Car up
		model.Car.transform.parent = car.transform;
		model.Car.transform.position = car.transform.position;
		// This local position replaces the world position set just above, placing the car at the
		// anchor's own x and y.
		model.Car.transform.localPosition = new Vector3(0.0F, 0.0F, -20.0F); // Set the Z to -20.0f because we want it to render over the background
		model.Car.transform.localScale = car.transform.localScale;
		
		CarData castCarData = model.Car.GetComponent<CarData>();
		// The car's class comes from the database, and hp, torque and weight are reset to the
		// model's base values before the stats bar reads them.
		castCarData.CarStats.carClass = ManagerFactory.Instance.CarDatabase.getCarClass(model.IAPData.carName);
		CarStats maxStats = ManagerFactory.Instance.CarDatabase.GetCarDataModelByFakeName(model.IAPData.carName).CarStats;
		castCarData.CarStats.hp = maxStats.baseHp;
		castCarData.CarStats.tq = maxStats.baseTq;
		castCarData.CarStats.wt = maxStats.baseWt;
		
		statsBarScript.UpdateStatsBarSerialized(castCarData, model.IAPData.carName);
	}
}

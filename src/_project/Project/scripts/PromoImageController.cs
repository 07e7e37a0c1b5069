/*
 * Toggles two badge renderers on a promo item. Start fills any renderer not set in the inspector
 * from the child named BestValue or Sale. ParsePromoImageText shows at most one badge:
 * "best_value" or "sale" turns on that one, while null or any other text hides both. The Show
 * methods do nothing when their renderer was never found.
 */
using System;
using Com.BRATEVEL.BRATEVELLib.Networking;
using Com.BRATEVEL.UIFlow;
using UnityEngine;

public class PromoImageController : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer bestValueRenderer;

	[SerializeField]
	private MeshRenderer saleRenderer;
	
	void Start()
	{
		if(bestValueRenderer == null)
		{
			Transform bestValueTransform = transform.FindChild("BestValue");
			if(bestValueTransform != null)
			{
				bestValueRenderer = bestValueTransform.GetComponent<MeshRenderer>();
			}		
		}
		
		if(saleRenderer == null)
		{
			Transform saleTransform = transform.FindChild("Sale");
			if(saleTransform != null)
			{
				saleRenderer = saleTransform.GetComponent<MeshRenderer>();
			}		
		}
	}
	
	public void ParsePromoImageText(string promoImage)
	{
		if(promoImage == null)
		{
			ShowBestValue(false);
			ShowSale(false);			
			return;
		}
		
		// The comparison is exact and case-sensitive, so "Sale" hides both badges.
		if(promoImage.Equals("best_value"))
		{
			ShowBestValue(true);
			ShowSale(false);	
		}
		else if(promoImage.Equals("sale"))
		{
			ShowSale(true);
			ShowBestValue(false);
		}
		else
		{
			ShowBestValue(false);
			ShowSale(false);			
		}
	}

	public void ShowBestValue(bool isOn)
	{
		if(bestValueRenderer == null)
		{
			return;
		}
		
		bestValueRenderer.enabled = isOn;	
	}
	
	public void ShowSale(bool isOn)
	{
		if(saleRenderer == null)
		{
			return;
		}
		
		saleRenderer.enabled = isOn;			
	}
}

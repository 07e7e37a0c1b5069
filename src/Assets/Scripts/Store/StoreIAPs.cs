using System;
using UnityEngine;

public abstract class IAP
{
	public string iapId;

	[SerializeField]
	protected bool isFree;

	[SerializeField]
	private string price;

	public bool IsFree
	{
		get
		{
			return isFree;
		}
	}

	public string Price
	{
		get
		{
			// Free items report "FREE" instead of their configured price.
			return isFree ? "FREE" : price;
		}
	}

	public float PriceAsFloat()
	{
		float floatValue = -1f;
		// When parsing fails, TryParse sets floatValue to 0, so a non-numeric price yields 0
		// rather than -1. Parsing uses the current culture.
		float.TryParse(Price, out floatValue);
		return isFree ? 0f : floatValue;
	}

	/// <summary>
	/// Gets a value indicating whether this instance is valid for the store item that originated the current IAP.
	/// For IAP that is always valid, we return true. Another approach would be to return true by default and
	/// have the IAPs that aren't marked as free in the config determine the validity (IE: AndroidIAP).
	/// </summary>
	/// <value><c>true</c> if this instance is valid for store item; otherwise, <c>false</c>.</value>
	public virtual bool IsValid
	{
		get
		{
			return true;
		}
	}
}

[Serializable]
public class DRPIAP : IAP
{
	public string refName;

	public int drp;

	public string promo_image = string.Empty;
}

[Serializable]
public class StarterPackIAP : IAP, IComparable
{
	public string refName;

	public int drp;

	public int boosts;

	public int order;

	public string carName;

	public string discount_text;

	public string title;

	public string show;

	public string promo_image = string.Empty;

	public bool Show
	{
		get
		{
			// Requires show to be exactly "true", case-sensitive, and the pack to be either valid
			// or free.
			return show.Equals("true") && (IsValid || isFree) ? true : false;
		}
	}

	public int CompareTo(object obj)
	{
		// A null argument sorts before this pack. A non-StarterPackIAP argument throws
		// InvalidCastException.
		if (obj == null)
		{
			return 1;
		}

		StarterPackIAP pack = (StarterPackIAP)obj;

		// Packs sort ascending by order.
		return this.order.CompareTo(pack.order);
	}
}

[Serializable]
public class BodyShopIAP : IAP
{
	public int drpCost;

	public int crCost;

	public float crBonus;

	public float xpBonus;
}

[Serializable]
public class CRIAP
{
	public string crId;

	public string refName;

	public int cr;

	public int drp;

	public string promo_image = string.Empty;
}

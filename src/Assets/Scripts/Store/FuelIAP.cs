/*
 * Serializable fuel store offer record; promo_image starts empty rather than null.
 */
using System;

[Serializable]
public class FuelIAP
{
	public string fuelId;

	public int drp;

	public string promo_image = string.Empty;
}

/*
 * Serializable nitrous store offer record with an amount; promo_image starts empty, not null.
 */
using System;

[Serializable]
public class NitrousIAP
{
	public string nId;

	public int nitrous;

	public int drp;

	public string promo_image = string.Empty;
}

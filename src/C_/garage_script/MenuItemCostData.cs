/*
 * Per-item prices in DRP and CR, plus a boost amount.
 */
using UnityEngine;


public class MenuItemCostData : MonoBehaviour
{
	public int costDRP;

	public int costCR;

	public int boostAmount;
}

/*
 * Wraps a label so that a number shows rounded with digit grouping, while Text accepts raw
 * strings.
 */
using UnityEngine;

public class UINumericalLabel : MonoBehaviour 
{

	[SerializeField]
	private UILabel uiLabelScript;
	
	private float val;
	public float Value 
	{ 
		get 
		{
			return val;
		} 
		set 
		{
			val = value;
			// N0 rounds to whole numbers and groups digits by the current culture, e.g. 12345.6
			// shows as 12,346 under a comma-grouping culture.
			uiLabelScript.text = value.ToString("N0");
		}
	}
	
	/// <summary>
	/// Setting Text leaves Value unchanged, so the two can disagree.
	/// </summary>
	public string Text
	{
		get
		{
			return uiLabelScript.text;
		}
		set
		{
			uiLabelScript.text = value;
		}
	}

	void Awake()
	{
		VerifySerializedFields();
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(uiLabelScript != null,
			"UIBodyShopNumericalIconLabel's does not have its uiLabelScript set!");
	}
}

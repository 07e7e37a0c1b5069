/*
 * Groups an XP bar, a fuel bar and three number labels for boost, credits and DRP. Each is handed
 * out through a read-only property so that other code updates it directly. On Awake it only
 * asserts that all five references were assigned in the editor.
 */
using UnityEngine;

public class UIPlayerInfoBar : MonoBehaviour 
{
	[SerializeField]
	private UIXPInfo xpBarScript;
	
	[SerializeField]
	private UIFuelInfo fuelBarScript;
	
	[SerializeField]
	private UINumericalLabel boostInfoScript;
	
	[SerializeField]
	private UINumericalLabel creditsInfoScript;
	
	[SerializeField]
	private UINumericalLabel drpInfoScript;
	
	/// <summary>
	/// The getters return the editor-assigned components, and callers set values on them, so this
	/// bar keeps no display state of its own.
	/// </summary>
	public UIXPInfo XPBarScript
	{ 
		get
		{
			return xpBarScript;
		}
	}
	
	public UIFuelInfo FuelBarScript
	{ 
		get
		{
			return fuelBarScript;
		}
	}
	
	public UINumericalLabel BoostInfoScript
	{ 
		get
		{
			return boostInfoScript;
		}
	}
	
	public UINumericalLabel CreditsInfoScript
	{ 
		get
		{
			return creditsInfoScript;
		}
	}
	
	public UINumericalLabel DRPInfoScript
	{ 
		get
		{
			return drpInfoScript;
		}
	}
	
	/// <summary>
	/// Initialization does nothing beyond checking the serialized references.
	/// </summary>
	private void Initialize()
	{
		VerifySerializedFields();
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(xpBarScript != null, "UIPlayerInfoBar's xpBarScript is not set!");
		DebugUtils.Assert(fuelBarScript != null, "UIPlayerInfoBar's fuelBarScript is not set!");
		DebugUtils.Assert(boostInfoScript != null, "UIPlayerInfoBar's boostInfoScript is not set!");
		DebugUtils.Assert(creditsInfoScript != null, "UIPlayerInfoBar's creditsInfoScript is not set!");
		DebugUtils.Assert(drpInfoScript != null, "UIPlayerInfoBar's drpInfoScript is not set!");
	}
	
	void Awake()
	{
		Initialize();
	}
}

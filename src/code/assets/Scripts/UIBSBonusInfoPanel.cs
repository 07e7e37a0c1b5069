/*
 * Drives an info panel that shows bonus percentages, a background of one of three sizes, a title,
 * and either a purchase button or an already-purchased marker. ConfigureViewForMenu starts from a
 * fully hidden panel and shows the title whose object name matches the menu name. It then uses
 * reflection to call a private ConfigureFor<menu name> method, which picks the background.
 * Purchase buttons are placed relative to the active background, so a background must be chosen
 * before a purchase view is configured. Clicks on the two inner buttons are relayed to the public
 * DRP and CR actions. After each change the panel broadcasts Update to itself and its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class UIBSBonusInfoPanel : MonoBehaviour 
{
	/// <summary>
	/// Height of a purchase button; half of it is added below the background when a button is
	/// placed.
	/// </summary>
	[SerializeField]
	private float purchaseButtonHeight;
	
	/// <summary>
	/// Template for the first bonus label's parent and position; later labels are offset from it.
	/// </summary>
	[SerializeField]
	private Transform numericalLabelTransform;
	
	/// <summary>
	/// Added once per label index, so the second label sits one offset away from the first.
	/// </summary>
	[SerializeField]
	private Vector3 numericalLabelOffset;
	
	[SerializeField]
	private UINumericalLabel xpBonus;
	
	[SerializeField]
	private UINumericalLabel creditsBonus;
	
	[SerializeField]
	private UISimpleNGUIButton purchaseButtonDRP;
	
	[SerializeField]
	private UISimpleNGUIButton purchaseButtonCR;
	
	[SerializeField]
	private GameObject alreadyPurchasedSprite;
	
	[SerializeField]
	private GameObject smallBg;
	
	[SerializeField]
	private GameObject medBg;
	
	[SerializeField]
	private GameObject largeBg;
	
	/// <summary>
	/// Title objects are looked up by their object names, so the names must be unique:
	/// Dictionary.Add throws on a duplicate key.
	/// </summary>
	[SerializeField]
	private GameObject[] titles;
	
	/// <summary>
	/// Built in Awake from titles; the keys are GameObject names, matched against menu names.
	/// </summary>
	private IDictionary<string, GameObject> titleNameToObjectMapping;
	
	public Action PurchaseButtonDRPPressedAction;
	
	public Action PurchaseButtonCRPressedAction;
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(xpBonus != null, "UIBSBonusInfoPanel does not have its xpBonus set!");
		DebugUtils.Assert(creditsBonus != null, "UIBSBonusInfoPanel does not have its creditsBonus set!");
		DebugUtils.Assert(purchaseButtonDRP != null, "UIBSBonusInfoPanel does not have its purchaseButtonDRP set!");
		DebugUtils.Assert(purchaseButtonCR != null, "UIBSBonusInfoPanel does not have its purchaseButtonCR set!");
		DebugUtils.Assert(alreadyPurchasedSprite != null, "UIBSBonusInfoPanel does not have its alreadyPurchasedSprite set!");
		DebugUtils.Assert(smallBg != null, "UIBSBonusInfoPanel does not have its smallBg set!");
		DebugUtils.Assert(medBg != null, "UIBSBonusInfoPanel does not have its medBg set!");
		DebugUtils.Assert(largeBg != null, "UIBSBonusInfoPanel does not have its largeBg set!");
		DebugUtils.Assert((titles != null), "UIBSBonusInfoPanel does not have its titles set!");
	}
	
	private void Initialize()
	{
		InitializeTitles();
		AttachButtonListeners();
	}
	
	private void InitializeTitles()
	{
		titleNameToObjectMapping = new Dictionary<string, GameObject>();
		
		for (int i = 0; i < titles.Length; i++)
		{
			titleNameToObjectMapping.Add(titles[i].name, titles[i]);
		}
	}
	
	public void AttachButtonListeners()
	{
		// Each call adds another subscription, so a click's relay runs once for every call made.
		purchaseButtonDRP.OnPressAction += OnPurchaseButtonDRPPressed;
		purchaseButtonCR.OnPressAction += OnPurchaseButtonCRPressed;
	}
	
	void Awake()
	{
		VerifySerializedFields();
		Initialize();
		// Starts with the panel and all its children deactivated.
		HideAll();
	}
	
	/// <summary>
	/// Relays the inner button's click; the matching public action must be assigned by the time of
	/// the click.
	/// </summary>
	private void OnPurchaseButtonDRPPressed()
	{
		PurchaseButtonDRPPressedAction();
	}
	
	private void OnPurchaseButtonCRPressed()
	{
		PurchaseButtonCRPressedAction();
	}
	
	public void ConfigureViewForCRPurchase(int crAmount)
	{
		ConfigureViewForPurchase(purchaseButtonCR, crAmount);
	}
	
	public void ConfigureViewForDRPPurchase(int drpAmount)
	{
		ConfigureViewForPurchase(purchaseButtonDRP, drpAmount);
	}
	
	/// <summary>
	/// The two buttons and the marker are all hidden first, so only the one placed and activated
	/// here stays visible.
	/// </summary>
	private void ConfigureViewForPurchase(UISimpleNGUIButton button, int amount)
	{
		HideButtons();
		PositionButton(button.gameObject);
		// For example, 2500 shows as 2,500 under a comma-grouping culture.
		button.Text = amount.ToString("N0");
		button.gameObject.SetActiveRecursively(true);
		// RequireReceiver logs an error if nothing in this hierarchy has an Update method.
		BroadcastMessage("Update", SendMessageOptions.RequireReceiver);
	}
	
	public void ConfigureViewForAlreadyPurchased()
	{
		HideButtons();
		PositionButton(alreadyPurchasedSprite);
		alreadyPurchasedSprite.gameObject.SetActiveRecursively(true);
		BroadcastMessage("Update", SendMessageOptions.RequireReceiver);
	}
	
	/// <summary>
	/// The position is reset to the origin, then moved left by half the background's x scale and
	/// down by its full y scale plus half the button height. Example: scale (400, 200) with button
	/// height 60 gives (-200, -230).
	/// </summary>
	private void PositionButtonForBackground(GameObject button, GameObject background)
	{
		button.transform.localPosition = Vector3.zero;
		//left aligned.
		button.transform.localPosition += Vector3.left * 
			(background.transform.localScale.x / 2.0f);
		//down a little bit.
		button.transform.localPosition += Vector3.down * 
			(background.transform.localScale.y + purchaseButtonHeight / 2.0f);
	}
	
	private void PositionButton(GameObject button)
	{
		// The first active background, checked in large, medium, small order, decides. If none is
		// active, the button keeps its current position.
		if (largeBg.active)
		{
			PositionButtonForBackground(button, largeBg);
		}
		else if (medBg.active)
		{
			PositionButtonForBackground(button, medBg);
		}
		else if (smallBg.active)
		{
			PositionButtonForBackground(button, smallBg);
		}
	}
	
	public void ConfigureViewForIAPData(BodyShopIAP iapData)
	{
		// A null IAP record asserts and leaves the panel as it was.
		if (iapData == null)
		{
			DebugUtils.Assert(false, "BodyShopIAP argument is null!");
			return;
		}
		
		ConfigureViewForXPAndCRBonus(iapData.xpBonus, iapData.crBonus);
	}
	
	public void ConfigureViewForXPAndCRBonus(float xpBonus, float crBonus)
	{
		// Both labels are hidden first so that labels from a previous call don't remain.
		HideAllLabels();
		
		IList<UINumericalLabel> labels = new List<UINumericalLabel>();
		IList<float> values = new List<float>();
		labels.Add(this.xpBonus);
		// Bonuses are fractions shown as percentages: 0.25 becomes 25 and displays as +25.0.
		values.Add(xpBonus*100f);
		
		labels.Add(creditsBonus);
		values.Add(crBonus*100f);
		
		ConfigurePanelValues(labels, values);
		BroadcastMessage("Update", SendMessageOptions.RequireReceiver);
	}
	
	public void ConfigureViewForXPBonus(float xpBonus)
	{
		HideAllLabels();
		IList<UINumericalLabel> labels = new List<UINumericalLabel>();
		IList<float> values = new List<float>();
		// Alone in the list, the XP label takes index 0 and so sits at the template position.
		labels.Add(this.xpBonus);
		values.Add(xpBonus*100f);
		ConfigurePanelValues(labels, values);
		BroadcastMessage("Update", SendMessageOptions.RequireReceiver);
	}
	
	public void ConfigureViewForCRBonus(float crBonus)
	{
		HideAllLabels();
		IList<UINumericalLabel> labels = new List<UINumericalLabel>();
		IList<float> values = new List<float>();
		
		// Alone in the list, the credits label takes index 0, the template position the XP label
		// uses otherwise.
		labels.Add(creditsBonus);
		values.Add(crBonus*100f);
		
		ConfigurePanelValues(labels, values);
		BroadcastMessage("Update", SendMessageOptions.RequireReceiver);
	}
	
	private void ConfigurePanelValues(IList<UINumericalLabel> labels, 
		IList<float> values)
	{
		if (labels == null)
		{
			DebugUtils.Assert(false, "labels argument is null!");
			return;
		}
		if (values == null)
		{
			DebugUtils.Assert(false, "values argument is null!");
			return;
		}
		
		// Mismatched counts assert and nothing is shown.
		if (!labels.Count.Equals(values.Count))
		{
			DebugUtils.Assert(false, "Input arrays cannot have different sizes!");
			return;
		}
		
		for (int i = 0; i < labels.Count; i++)
		{
			UINumericalLabel label = labels[i];
			float value = values[i];
			// Text is set directly, so the label's Value stays unchanged; values show with one
			// decimal.
			label.Text = "+" + value.ToString("0.0");
			// Each label moves under the template's parent at the template position, then shifts
			// by i offsets, so index 1 lands one numericalLabelOffset from the template.
			label.transform.parent = numericalLabelTransform.parent;
			label.transform.localPosition = numericalLabelTransform.localPosition;
			if (i > 0)
			{
				label.transform.localPosition += numericalLabelOffset * i;
			}
			label.gameObject.SetActiveRecursively(true);
		}
		
	}
	
	/// <summary>
	/// Each background setter hides all three first, so at most one background is active
	/// afterwards.
	/// </summary>
	public void ConfigureMediumPanelBg()
	{
		HideAllBackgrounds();
		medBg.active = true;
	}
	
	public void ConfigureSmallPanelBg()
	{
		HideAllBackgrounds();
		smallBg.active = true;
	}
	
	public void ConfigureLargePanelBg()
	{
		HideAllBackgrounds();
		largeBg.active = true;
	}
	
	public void ConfigureViewForMenu(string menuName)
	{
		HideAll();
		
		// A menu without a matching title shows no title but still runs the rest.
		if (titleNameToObjectMapping.ContainsKey(menuName))
		{
			titleNameToObjectMapping[menuName].SetActiveRecursively(true);
		}
		
		// Example: the menu name PaintView looks up ConfigureForPaintView, which picks the small
		// background. A name with no such method leaves every background hidden.
		string methodName = "ConfigureFor" + menuName;
		
		Type type = this.GetType();
		// Only non-public instance methods are searched, and Invoke passes no arguments, so a
		// ConfigureFor method must be non-public and take no parameters.
		MethodInfo methodInfo = type.GetMethod(methodName,
		                                       BindingFlags.NonPublic | BindingFlags.Instance);
		
		if (methodInfo != null)
		{
			methodInfo.Invoke(this, null);
		}
		
		BroadcastMessage("Update", SendMessageOptions.RequireReceiver);
	}
	
	/// <summary>
	/// These methods are reached only by name through ConfigureViewForMenu; renaming one silently
	/// breaks that lookup.
	/// </summary>
	private void ConfigureForBodyShopView()
	{
		ConfigureLargePanelBg();
	}
	
	private void ConfigureForPaintView()
	{
		ConfigureSmallPanelBg();
	}
	
	private void ConfigureForColourPickerView()
	{
		ConfigureSmallPanelBg();
	}
	
	private void ConfigureForRimsAndBodyView()
	{
		ConfigureMediumPanelBg();
	}
	
	private void ConfigureForRimsView()
	{
		ConfigureMediumPanelBg();
	}
	
	private void ConfigureForWingsView()
	{
		ConfigureMediumPanelBg();
	}
	
	private void HideAll()
	{
		// Deactivates the whole panel with all its children, including labels, buttons, titles and
		// backgrounds.
		gameObject.SetActiveRecursively(false);	
	}
	
	private void HideAllTitles()
	{
		for (int i = 0; i < titles.Length; i++)
		{
			titles[i].SetActiveRecursively(false);
		}
	}
	
	private void HideAllLabels()
	{
		xpBonus.gameObject.SetActiveRecursively(false);
		creditsBonus.gameObject.SetActiveRecursively(false);
	}
	
	private void HideAllBackgrounds()
	{
		// Only each background object's own active flag changes, not its children's.
		smallBg.active = false;
		medBg.active = false;
		largeBg.active = false;
	}
	
	private void HideButtons()
	{
		purchaseButtonCR.gameObject.SetActiveRecursively(false);
		purchaseButtonDRP.gameObject.SetActiveRecursively(false);
		alreadyPurchasedSprite.SetActiveRecursively(false);
	}
}

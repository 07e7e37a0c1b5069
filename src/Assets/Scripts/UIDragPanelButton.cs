/*
 * A button in a draggable panel that adds a selection highlight on top of the base button
 * behaviour. On wake it checks its panel reference and starts deselected.
 */
using UnityEngine;

public class UIDragPanelButton : UISimpleNGUIButton 
{
	[SerializeField]
	private UIDragPanelContents dragPanelContentsUIScript;
	
	[SerializeField]
	private UIWidget selectionWidget;
	
	public UIDragPanelContents DragPanelContentsUIScript 
	{ 
		get 
		{
			return dragPanelContentsUIScript;
		}	
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(dragPanelContentsUIScript != null,
			"UIDragPanelButton does not have its dragPanelContentsUIScript set!");
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		VerifySerializedFields();
		
		// Starts hidden, so the highlight shows only after an explicit Select call.
		Deselect();
	}
	
	public void Select()
	{
		// The highlight widget is optional; without it, Select and Deselect do nothing.
		if (selectionWidget == null)
		{
			return;
		}
		
		selectionWidget.gameObject.SetActiveRecursively(true);
	}
	
	public void Deselect()
	{
		if (selectionWidget == null)
		{
			return;
		}
		
		selectionWidget.gameObject.SetActiveRecursively(false);
	}

}

/*
 * A single breadcrumb button in the navigation trail. It switches between a default look and an
 * active look, changing both background and label colour, and reports its target node through
 * ButtonPressedAction when clicked. The bar that creates it sets TargetNode, Label, depth and
 * active state. After Awake it is inactive, and clicks on the active button are ignored.
 */
using System;
using UnityEngine;

public class UINavigationTrailBarButton : MonoBehaviour 
{
	[SerializeField]
	private UISprite defaultBackgroundUISpriteScript;
	
	[SerializeField]
	private UISprite activeBackgroundUISpriteScript;

	/// <summary>
	/// These are the widgets drawn by this button; SetDepth gives them consecutive depths in array
	/// order.
	/// </summary>
	[SerializeField]
	private UIWidget[] uiWidgetScripts;
	
	[SerializeField]
	private UILabel uiLabelScript;

	public Action<SubMenuNode> ButtonPressedAction;
	
    public string Label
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
	
	public SubMenuNode TargetNode
	{
		get;
		set;
	}
	
	/// <summary>
	/// Holds the last SetActive argument so that OnClick can ignore the current crumb.
	/// </summary>
	private bool isSetActive;
	
	private void Initialize()
	{
		VerifySerializedFields();
		SetActive(false);
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(uiWidgetScripts != null,
			"UINavigationTrailBarButton does not have its uiSpriteScripts set!");
		
		DebugUtils.Assert(defaultBackgroundUISpriteScript != null,
			"UINavigationTrailBarButton does not have its defaultBackgroundUISpriteScript set!");

		DebugUtils.Assert(activeBackgroundUISpriteScript != null,
			"UINavigationTrailBarButton does not have its activeBackgroundUISpriteScript set!");

		DebugUtils.Assert(uiLabelScript != null,
			"UINavigationTrailBarButton does not have its uiLabelScript set!");
	}
	
	void Awake()
	{
		Initialize();
	}
	
	public void SetDepth(int depth)
	{
		int numWidgets = uiWidgetScripts.Length;
		
		for (int i = 0; i < numWidgets; i++)
		{
			UIWidget uiScript = uiWidgetScripts[i];
			// Each button takes its own block of depths. With 3 widgets, depth -2 gives -6, -5 and
			// -4, and depth -1 gives -3, -2 and -1, so blocks of different buttons never overlap.
			uiScript.depth = depth*numWidgets + i;
		}
	}
	
	public void SetActive(bool isActive)
	{
		activeBackgroundUISpriteScript.gameObject.active = isActive;
		defaultBackgroundUISpriteScript.gameObject.active = !isActive;
		// The label is white on the active background and black on the default one.
		uiLabelScript.color = isActive ? Color.white : Color.black;
		
		isSetActive = isActive;
	}
	
	void OnClick()
	{
		// The active crumb stands for the node already shown, so its click is dropped.
		if (isSetActive)
		{
			return;
		}
		
		ButtonPressedAction(TargetNode);
	}

}

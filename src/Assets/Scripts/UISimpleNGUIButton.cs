/*
 * A basic clickable button that exposes its collider size, label text and a swappable icon, and
 * calls OnPressAction on click if one is set. Subclasses that override Awake must call the base
 * version to keep the collider check.
 */
using System;
using UnityEngine;

public class UISimpleNGUIButton : MonoBehaviour 
{
	[SerializeField]
	private BoxCollider boxCollider;
	
	[SerializeField]
	private UILabel labelUIScript;
	
	[SerializeField]
	private GameObject icon;

	public Action OnPressAction;
	
	public Vector2 Size
	{ 
		get 
		{
			// The size is the collider's x and y extent in its local units.
			return new Vector2(boxCollider.size.x, boxCollider.size.y);
		} 
	}
	
	public string Text
	{
		get
		{
			return labelUIScript.text;
		}
		set
		{
			labelUIScript.text = value;
		}
	}
	
	public GameObject Icon
	{
		get
		{
			return icon;
		}
		
		set
		{
			// The old icon's transform is recorded before the icon is destroyed, so the new copy
			// can take over its parent, position and scale.
			Transform iconTransform = null;
			
			if (icon != null)
			{
				iconTransform = icon.transform;
				Destroy(icon);
			}
			
			// A copy of the given object is made; the argument itself is not placed by this
			// setter.
			icon = (GameObject)Instantiate(value);
			icon.name = "Icon";
			
			// With no previous icon, the copy keeps the prefab's own transform and gets no parent
			// here.
			if (iconTransform != null)
			{
				icon.transform.parent = iconTransform.parent;
				icon.transform.localPosition = iconTransform.localPosition;
				icon.transform.localScale = iconTransform.localScale;
			}
			
		}
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(boxCollider != null,
			"UIDragPanelButton does not have its boxCollider set!");
	}
	
	protected virtual void Awake()
	{
		VerifySerializedFields();
	}
	
	void OnClick()
	{
		if (OnPressAction != null)
		{
			OnPressAction();	
		}
	}
}

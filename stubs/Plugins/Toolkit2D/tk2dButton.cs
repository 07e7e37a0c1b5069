// Stand-in for 2D Toolkit's tk2dButton, as the project's customised copy is used.
// A press is the OnClick message (the host sends it, or calls OnClick): unless the button is
// disabled or deactivated, it sends messageName to targetObject.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public GameObject targetObject;
	public string messageName = "";
	public bool buttonDisabled;
	public bool buttonDeactivated;
	public int buttonUpSpriteId;
	public int buttonDownSpriteId;

	public Camera viewCamera { get; set; }

	public tk2dSprite sprite
	{
		get { return GetComponent<tk2dSprite>(); }
	}

	public bool ButtonDisabled
	{
		get { return buttonDisabled; }
		set { buttonDisabled = value; }
	}

	public void OnClick()
	{
		if (buttonDisabled || buttonDeactivated)
		{
			return;
		}
		Pressed();
	}

	protected virtual void Pressed()
	{
		if (targetObject != null && messageName.Length > 0)
		{
			targetObject.SendMessage(messageName);
		}
	}
}

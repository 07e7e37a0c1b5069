using UnityEngine;

/// <summary>
/// A store tab button: a press sends messageName to targetObject with this button, whose storeTag names the tab.
/// </summary>
public class StoreRadioButton : tk2dButton
{
	public StoreScrollListTag storeTag;

	protected override void Pressed()
	{
		if (targetObject != null && messageName.Length > 0)
		{
			targetObject.SendMessage(messageName, this);
		}
	}
}

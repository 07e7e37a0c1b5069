using UnityEngine;

/// <summary>tk2dButton whose message carries the button itself, so the handler can read its index</summary>
public class tk2dButtonWithIndex : tk2dButton
{
	public int index;

	protected override void Pressed()
	{
		if (targetObject != null && messageName.Length > 0)
		{
			targetObject.SendMessage(messageName, this);
		}
	}
}

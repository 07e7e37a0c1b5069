using UnityEngine;

/// <summary>tk2dButton whose message carries the button itself, so one handler can tell its buttons apart by senderTag</summary>
public class tk2dButtonWithSender : tk2dButton
{
	public string senderTag;

	protected override void Pressed()
	{
		if (targetObject != null && messageName.Length > 0)
		{
			targetObject.SendMessage(messageName, this);
		}
	}
}

using UnityEngine;

/// <summary>tk2dButtonWithSender in a group of radio buttons (its siblings): a press shows it down and the others up</summary>
public class tk2dRadioButtonWithSender : tk2dButtonWithSender
{
	protected override void Pressed()
	{
		foreach (tk2dRadioButtonWithSender button in transform.parent.GetComponentsInChildren<tk2dRadioButtonWithSender>())
		{
			if (button.sprite != null)
			{
				button.sprite.spriteId = (button == this) ? button.buttonDownSpriteId : button.buttonUpSpriteId;
			}
		}
		base.Pressed();
	}
}

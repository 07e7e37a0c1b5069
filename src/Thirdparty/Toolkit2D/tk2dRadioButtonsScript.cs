using UnityEngine;

/// <summary>Group of tk2d buttons of which one is selected: PressButton shows it down and the others up</summary>
public class tk2dRadioButtonsScript : MonoBehaviour
{
	public tk2dButton[] buttons;

	public void PressButton(tk2dButton pressedButton)
	{
		foreach (tk2dButton button in buttons)
		{
			if (button.sprite != null)
			{
				button.sprite.spriteId = (button == pressedButton) ? button.buttonDownSpriteId : button.buttonUpSpriteId;
			}
		}
	}
}

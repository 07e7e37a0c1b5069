/*
 * Caches both sprite ids in Awake. ToggleOnline stores the state on the profile and, while the
 * object is active, swaps the online sprite's image and label and enables or disables the button
 * to match.
 */
using UnityEngine;


public class OnlineIconScript : MonoBehaviour
{
	public tk2dSprite offlineSprite;

	public tk2dSprite onlineSprite;

	public tk2dTextMesh onlineText;

	private int onlineSpriteId;

	private int offlineSpriteId;

	private void Awake()
	{
		onlineSpriteId = onlineSprite.spriteId;
		offlineSpriteId = offlineSprite.spriteId;
	}

	private void OnEnable()
	{
	}

	private void ToggleOnline(bool isOnline)
	{
		PlayerManager.ActiveProfile.IsOnline = isOnline;
		// The profile flag is set even when the visuals are skipped because the object is inactive
		// or the sprite is missing.
		if (onlineSprite != null && gameObject.active)
		{
			if (isOnline)
			{
				// Both states draw through onlineSprite, switching its image between the two
				// cached ids.
				onlineSprite.SwitchCollectionAndSprite(onlineSprite.collection, onlineSpriteId);
				onlineText.text = "ONLINE";
			}
			else
			{
				onlineSprite.SwitchCollectionAndSprite(onlineSprite.collection, offlineSpriteId);
				onlineText.text = "OFFLINE";
			}
			onlineText.Commit();
			tk2dButton button = gameObject.GetComponentInChildren<tk2dButton>();
			// The button is disabled while offline, both on tk2dButton and on its DRWButton.
			button.ButtonDisabled = !isOnline;
			button.GetComponent<DRWButton>().SetIsEnabled(isOnline);
		}
	}

	private void OnApplicationFocus(bool isFocus)
	{
		if (isFocus)
		{
			OnEnable();
		}
	}
}

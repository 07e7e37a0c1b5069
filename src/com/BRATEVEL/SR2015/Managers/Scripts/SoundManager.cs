using UnityEngine;

/// <summary>
/// Sound manager.
/// Turns the game's sound on and off, and follows the sound option of the profile that becomes active.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private void Awake()
	{
		BRATEVELEventManager.Instance.AddListener(ProfileBecameActive, "DRWBecameActiveProfile");
	}

	private void OnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener(ProfileBecameActive, "DRWBecameActiveProfile");
	}

	public void EnableSound()
	{
		AudioListener.volume = 1f;
	}

	public void DisableSound()
	{
		AudioListener.volume = 0f;
	}

	private bool ProfileBecameActive(object profile)
	{
		if (((DRWProfile)profile).IsSoundOn)
		{
			EnableSound();
		}
		else
		{
			DisableSound();
		}
		return false;
	}
}

// Stand-in for the Swrve Unity SDK's SwrveComponent (analytics): logs the events and user updates, sends nothing.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	public void Swrve_AddUserUpdateEvent(string userUpdateJson)
	{
		Debug.Log("Swrve user update (not sent): " + userUpdateJson);
	}

	public void Swrve_NamedEvent(string eventName, string payload)
	{
		Debug.Log("Swrve event (not sent): " + eventName + payload);
	}
}

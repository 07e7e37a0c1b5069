// Stand-in for the Swrve Unity SDK's SwrveComponent (analytics): logs the user update events, sends nothing.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	public void Swrve_AddUserUpdateEvent(string userUpdateJson)
	{
		Debug.Log("Swrve user update (not sent): " + userUpdateJson);
	}
}

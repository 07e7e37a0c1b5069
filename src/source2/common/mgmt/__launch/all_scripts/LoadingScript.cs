/*
 * Sets a 60 FPS target and initializes the helper, then starts profile setup one frame later.
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
	private void Awake()
	{
		Application.targetFrameRate = 60;
		
		BRATEVELUnityHelper.Init();
	}
	
	private System.Collections.IEnumerator Start()
	{
		yield return null;
		
		BRATEVELUnityHelper.Instance.NetworkManager.InitGameProfiles();
	}	
}

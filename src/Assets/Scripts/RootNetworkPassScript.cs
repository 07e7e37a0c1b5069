/*
 * Waits 1.5 seconds, then sends a guest profile to profile entry and a real profile to the online
 * main scene.
 */
using UnityEngine;
using System.Collections;

public class RootNetworkPassScript : BRATEVELRootBase 
{
	// Use this for initialization
	void Start () 
	{
		RootStart();
		StartCoroutine(ConnectOnline());
	}
	
	IEnumerator ConnectOnline()
	{
		yield return new WaitForSeconds(1.5f);

		// Profile entry gets the garage as its return scene.
		if (PlayerManager.ActiveProfile.IsReal == false)
			ManagerFactory.Instance.SceneManager.LoadProfileEnterScene(SceneEnum.GARAGE_SCENE);
		else
			ManagerFactory.Instance.SceneManager.TransitionToScene(SceneEnum.ONLINE_MAIN_SCENE);
	}
}

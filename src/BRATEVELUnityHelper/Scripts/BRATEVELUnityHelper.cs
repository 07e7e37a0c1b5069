/*
 * Init creates one persistent GameObject with this component and gives it a network manager from
 * ProfileCreatorFactory. Further calls return at once, and Instance stays null until the first
 * call. Each frame, Update runs the registered delegates and then delivers queued events. Pause
 * and quit are passed to the network manager.
 */
using UnityEngine;

/// <summary>
/// The game's always-present helper object: owns the network manager, runs coroutines for plain classes,
/// calls the registered update delegates and delivers queued events every frame.
/// </summary>
public class BRATEVELUnityHelper : MonoBehaviour
{
	public delegate void UpdateDelegate();

	private static BRATEVELUnityHelper instance = null;

	private BRATEVELNetworkManager networkManager;
	private UpdateDelegate updateDelegates;

	public static BRATEVELUnityHelper Instance
	{
		get
		{
			return instance;
		}
	}

	public BRATEVELNetworkManager NetworkManager
	{
		get
		{
			return networkManager;
		}
	}

	public static void Init()
	{
		if (instance != null)
		{
			return;
		}
		GameObject helper = new GameObject("BRATEVELUnityHelper");
		DontDestroyOnLoad(helper);
		instance = helper.AddComponent<BRATEVELUnityHelper>();
		instance.networkManager = ProfileCreatorFactory.Instance.CreateNetworkManager();
	}

	public void AddUpdateDelegate(UpdateDelegate updateDelegate)
	{
		// Removing first makes registration idempotent, so a delegate added twice is still called
		// once per frame.
		updateDelegates -= updateDelegate;
		updateDelegates += updateDelegate;
	}

	public void RemoveUpdateDelegate(UpdateDelegate updateDelegate)
	{
		updateDelegates -= updateDelegate;
	}

	private void Update()
	{
		if (updateDelegates != null)
		{
			updateDelegates();
		}
		// This runs after the delegates, so an event they queue this frame waits for a later
		// frame.
		BRATEVELEventManager.Instance.DeliverQueuedEvents();
	}

	private void OnApplicationPause(bool paused)
	{
		networkManager.OnApplicationPause(paused);
	}

	private void OnApplicationQuit()
	{
		networkManager.OnApplicationQuit();
	}
}

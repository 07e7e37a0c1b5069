using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Test helper: starts the game as the host does (the Loading scene) on a PlayerPrefs folder of its own,
// and runs frames until a screen is up.
public static class GameBoot
{
	public const int MAX_FRAMES = 3000;
	public const string FREE_STARTER_PACK = "drw.starterpack.free";

	public static string PrefsDir { get; private set; }

	public static DRWProfile Profile { get { return PlayerManager.ActiveProfile; } }

	public static SceneManager Scenes { get { return ManagerFactory.Instance.SceneManager; } }

	/// <summary>
	/// A fresh PlayerPrefs folder (or the given one, for a restart), then the Loading scene. With tutorialDone /
	/// seenStarterPacks set, the profile gets them as soon as it exists, before the splash decides where to go; with
	/// starterPack (an IAPManager starter pack id) the player takes that pack on the starter pack screen, which the
	/// splash shows after the tutorial until the packs are seen.
	/// </summary>
	public static void Start(string prefsDir = null, bool? tutorialDone = null, bool? seenStarterPacks = null, string starterPack = null)
	{
		PrefsDir = prefsDir ?? Directory.CreateTempSubdirectory("drw-prefs").FullName;
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", PrefsDir);
		PlayerPrefs.Reload();
		PlayerLoop.Reset();
		// the game's static state, as a new process has it
		PlayerManager.PrefsCleared();
		NewEventHub();
		// the billing events are static: the last run's dead managers would still get (and swallow) the purchases
		foreach (System.Reflection.FieldInfo f in typeof(IABAndroidManager).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)) f.SetValue(null, null);
		// so are the finger events: a race screen left running would still take the swipes
		foreach (System.Reflection.FieldInfo f in typeof(FingerGestures).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)) if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		Application.LoadLevel("Loading");
		PlayerLoop.Frame();
		if (tutorialDone == null && seenStarterPacks == null && starterPack == null) return;
		RunUntil(() => PlayerManager.HasActiveProfile, "a profile");
		if (tutorialDone != null) Profile.IsTutorialDone = tutorialDone.Value;
		if (seenStarterPacks != null) Profile.HasSeenStarterPacks = seenStarterPacks.Value;
		if (starterPack == null) return;
		// the pack's button on the starter pack screen, then OK on the confirmation the free pack asks for
		RunUntilScene("StarterPack_Scene");
		Scenes.ActiveRootObject.GetComponentsInChildren<tk2dButtonWithSender>().Single(b => b.senderTag == starterPack).OnClick();
		GameObject.Find("OK button").GetComponent<tk2dButton>().OnClick();
	}

	/// <summary>
	/// Boots and runs until the screen (scene name, e.g. "Garage_Scene") is the current one and the transition is over;
	/// by default as a player who did the tutorial and took the free starter pack (one car). The player then closes the
	/// popups that only tell something.
	/// </summary>
	public static void StartTo(string scene = "Garage_Scene", bool tutorialDone = true, string starterPack = FREE_STARTER_PACK)
	{
		Start(null, tutorialDone, starterPack == null, starterPack);
		RunUntilScene(scene);
		CloseInfoPopups();
	}

	// The player closes the popups that only tell something (OK without an event: "Goal Completed!").
	public static void CloseInfoPopups()
	{
		GenericConfirmationPopup popup;
		while ((popup = InfoPopup()) != null)
		{
			popup.SendMessage("OKPressed");
			PlayerLoop.Frame();
		}
	}

	static GenericConfirmationPopup InfoPopup()
	{
		GameObject active = ManagerFactory.Instance.PopupManager.ActivePopup;
		GenericConfirmationPopup popup = active != null ? active.GetComponent<GenericConfirmationPopup>() : null;
		return popup != null && string.IsNullOrEmpty(popup.okMessage) ? popup : null;
	}

	// What the game logs while the action runs (the stand-ins log the SDK and JNI calls they get).
	public static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		string quiet = Environment.GetEnvironmentVariable("UNITY_LOG_QUIET");
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		Environment.SetEnvironmentVariable("UNITY_LOG_QUIET", null);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
			Environment.SetEnvironmentVariable("UNITY_LOG_QUIET", quiet);
		}
		return log.ToString();
	}

	// a new process's event hub (the game keeps it in a static field)
	public static void NewEventHub()
	{
		typeof(BRATEVELEventManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(typeof(BRATEVELEventManager), true));
	}

	public static void RunUntilScene(string scene)
	{
		RunUntil(() => Scenes.CurrentScene == scene && !TransitionSceneScript.transitionInProgress, scene);
	}

	public static void RunUntil(Func<bool> done, string what)
	{
		for (int i = 0; !done(); i++)
		{
			if (i == MAX_FRAMES) throw new TimeoutException("not reached in " + MAX_FRAMES + " frames: " + what);
			PlayerLoop.Frame();
		}
	}
}

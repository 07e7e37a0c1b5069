// Stand-in for Unity's player loop, Time and Application: a frame loop that the host and tests drive, on simulated time.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public const float FrameSeconds = 1f / 60f;
		public static bool QuitRequested { get; private set; }

		// One frame: scene loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys.
		public static void Frame()
		{
			WWW.WaitForRequests();
			Time.Advance();
			Engine.LoadPendingScenes();
			Engine.RunFrame();
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }
		public static void RunSeconds(float seconds) { Run((int)System.Math.Ceiling(seconds / FrameSeconds - 1e-4)); }

		public static void Quit()
		{
			foreach (MonoBehaviour mb in Engine.LiveBehaviours().ToArray()) Engine.Call(mb, "OnApplicationQuit");
			QuitRequested = true;
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Engine.LiveBehaviours().ToArray()) Engine.Call(mb, "OnApplicationPause", paused);
		}

		// For tests: drops every object (without callbacks) and resets time and the engine's static state.
		public static void Reset()
		{
			Engine.Clear();
			Time.Reset();
			Resources.Clear();
			QuitRequested = false;
			Application.loadedLevelName = "";
			Random.seed = 0;
		}
	}

	public static class Time
	{
		internal static double timeD, realD;
		public static float deltaTime { get; private set; }
		public static float time { get { return (float)timeD; } }
		public static float realtimeSinceStartup { get { return (float)realD; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = PlayerLoop.FrameSeconds * timeScale;
			timeD += deltaTime;
			realD += PlayerLoop.FrameSeconds;
		}

		internal static void Reset() { timeD = realD = 0; deltaTime = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public static class Application
	{
		/// <summary>
		/// platform, isEditor and internetReachability return fixed values here, unlike Unity,
		/// which reports the real device and network.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Unity's default targetFrameRate is -1. Here it starts at 60 and is only stored; frames
		/// advance by FrameSeconds whatever it holds.
		/// </summary>
		public static int targetFrameRate { get; set; } = 60;
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>
		/// This only logs the URL; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { PlayerLoop.Quit(); }

		// Levels load at the start of the next frame, as in Unity.
		public static void LoadLevel(string name) { Engine.QueueScene(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueScene(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueScene(name, true); }
	}

	static partial class Engine
	{
		static readonly List<(string name, bool additive, AsyncOperation op)> pendingScenes = new List<(string, bool, AsyncOperation)>();

		internal static AsyncOperation QueueScene(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			pendingScenes.Add((name, additive, op));
			return op;
		}

		internal static void LoadPendingScenes()
		{
			foreach (var scene in pendingScenes.ToArray())
			{
				pendingScenes.Remove(scene);
				if (!scene.additive)
				{
					foreach (GameObject root in LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroy)) DestroyNow(root);
					Application.loadedLevelName = scene.name;
				}
				foreach (GameObject root in Resources.BuildScene(scene.name)) MakeLive(root);
				scene.op.isDone = true;
			}
		}

		internal static void RunFrame()
		{
			RunStarts();
			// FixedUpdate runs exactly once per frame here. Unity runs it on its own fixed
			// timestep, which can mean zero or several calls in one frame.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(false);
			Broadcast("LateUpdate");
			RunCoroutines(true);
			FlushDestroys();
		}

		static void RunStarts()
		{
			List<MonoBehaviour> todo;
			while ((todo = LiveBehaviours().Where(mb => mb.enabledState && !mb.started).ToList()).Count > 0)
			{
				foreach (MonoBehaviour mb in todo)
				{
					if (mb.started || !mb.enabledState || mb.destroyed) continue;
					mb.started = true;
					IEnumerator routine = Call(mb, "Start") as IEnumerator;
					if (routine != null) mb.StartCoroutine(routine);
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in LiveBehaviours().ToArray())
				if (mb.enabledState && mb.started && !mb.destroyed) Call(mb, message);
		}

		internal static void Clear()
		{
			foreach (GameObject g in live) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			live.Clear();
			pendingDestroy.Clear();
			pendingScenes.Clear();
			coroutines.Clear();
			invokes.Clear();
		}
	}
}

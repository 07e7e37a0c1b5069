// The start of Drag Racer World: does the Unity player's part (loads the first scene, runs the frame
// loop) and reads typed commands on stdin, one a line, each answered on stdout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	public const string FIRST_SCENE = "Loading";

	public static void Main(string[] args)
	{
		// the game's assembly is loaded before the first scene names its scripts
		Debug.Log("Loading " + typeof(LoadingScript).Assembly.GetName().Name);
		// `dotnet run --project host -- SCENE` loads that scene instead of the first one (the balancing simulator: RaceSimulation)
		Application.LoadLevel(args.Length > 0 ? args[0] : FIRST_SCENE);
		PlayerLoop.Run(2);
		Console.WriteLine("Drag Racer World started. Commands: send METHOD [OBJECT], type OBJECT TEXT, finger down|move|up|tap X Y, slide OBJECT VALUE, hold OBJECT, release OBJECT, wait SECONDS, frames N, pause, resume, show, quit (OBJECT: NAME, or NAME#N for the Nth active one)");
		string line;
		while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			try
			{
				Console.WriteLine(Execute(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		if (!PlayerLoop.QuitRequested) PlayerLoop.Quit();
		Console.WriteLine("bye");
	}

	// Runs one command and the frames it takes; returns its answer.
	public static string Execute(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string answer;
		switch (words[0])
		{
		case "send": answer = Send(words[1], words.Length > 2 ? words[2] : null); break;
		case "type": answer = Type(words[1], words.Length > 2 ? words[2] : ""); break;
		case "finger": answer = Finger(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); break;
		case "slide": answer = Slide(words[1], words[2]); break;
		case "hold": answer = Button(words[1]).Hold(); break;
		case "release": answer = Button(words[1]).Release(); break;
		case "wait": PlayerLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture)); return "ok";
		case "frames": PlayerLoop.Run(int.Parse(words[1])); return "ok";
		case "pause": PlayerLoop.Pause(true); return "paused";
		case "resume": PlayerLoop.Pause(false); return "resumed";
		case "show": return Show();
		case "quit": PlayerLoop.Quit(); return "ok";
		default: return "unknown command: " + words[0];
		}
		PlayerLoop.Frame();
		return answer;
	}

	// OBJECT: NAME is the first active object of that name (GameObject.Find), NAME#N the Nth, in the order `show` lists them.
	static GameObject Find(string name)
	{
		int hash = name.LastIndexOf('#'), n;
		if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out n)) return GameObject.Find(name);
		return Object.FindObjectsOfType<GameObject>().Where(go => go.name == name.Substring(0, hash)).ElementAtOrDefault(n - 1);
	}

	// A button press as the UI packages deliver it: METHOD on every active script that has it.
	static string Send(string method, string objectName)
	{
		GameObject argObject = null;
		if (objectName != null && (argObject = Find(objectName)) == null) return "no active object " + objectName;
		List<string> receivers = new List<string>();
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				if (mb == null || !mb.enabled || !go.active) continue;
				MethodInfo m = FindMethod(mb.GetType(), method);
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				// a press (OnClick, OnPress(true)) on OBJECT reaches OBJECT only, as NGUI sends it to the touched object
				bool press = ps.Length == 0 || ps[0].ParameterType == typeof(bool);
				if (press && argObject != null && go != argObject) continue;
				object[] args = ps.Length == 0 ? null : new[] { press ? true : Argument(ps[0].ParameterType, argObject, objectName) };
				receivers.Add(go.name + "." + mb.GetType().Name);
				try { m.Invoke(mb, args); }
				catch (TargetInvocationException e) { receivers[receivers.Count - 1] += " (failed: " + e.InnerException.Message + ")"; Debug.LogException(e.InnerException); }
			}
		}
		return receivers.Count == 0 ? "no receiver for " + method : "sent " + method + " to " + string.Join(", ", receivers);
	}

	static MethodInfo FindMethod(System.Type t, string name)
	{
		for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			if (m != null) return m;
		}
		return null;
	}

	static object Argument(System.Type type, GameObject go, string text)
	{
		if (go == null) return type == typeof(string) ? text : null;
		if (type == typeof(object) && go.GetComponent<tk2dButton>() != null) return go.GetComponent<tk2dButton>(); // handlers (object sender) get the pressed button
		if (type.IsAssignableFrom(typeof(GameObject))) return go;
		if (type == typeof(string)) return text;
		return go.GetComponent(type);
	}

	static string Type(string objectName, string text)
	{
		GameObject go = Find(objectName);
		if (go == null) return "no active object " + objectName;
		UITextField field = go.GetComponent<UITextField>();
		if (field != null) field.TypeText(text);
		else if (go.GetComponent<UILabel>() != null) go.GetComponent<UILabel>().text = text;
		else return objectName + " is not a text field";
		return "typed into " + objectName;
	}

	static string Finger(string[] w)
	{
		Vector2 pos = new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
		switch (w[1])
		{
		case "down": FingerGestures.RaiseFingerDown(0, pos); break;
		case "move": FingerGestures.RaiseFingerMove(0, pos); break;
		case "up": FingerGestures.RaiseFingerUp(0, pos); break;
		case "tap": FingerGestures.RaiseFingerTap(0, pos); break;
		default: return "finger down|move|up|tap X Y";
		}
		return "finger " + w[1];
	}

	// A slider dragged to VALUE and let go (EZ GUI's slider input RELEASE).
	static string Slide(string objectName, string value)
	{
		GameObject go = Find(objectName);
		UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
		if (slider == null) return "no slider " + objectName;
		slider.Value = float.Parse(value, CultureInfo.InvariantCulture);
		typeof(AutoSpriteControlBase).GetMethod("OnInput", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slider, new object[] { POINTER_INFO.INPUT_EVENT.RELEASE });
		return "slid " + objectName + " to " + value;
	}

	static HeldButton Button(string objectName)
	{
		GameObject go = Find(objectName);
		return new HeldButton(go != null ? go.GetComponent<UIButton>() : null, objectName);
	}

	class HeldButton
	{
		UIButton button; string name;
		public HeldButton(UIButton button, string name) { this.button = button; this.name = name; }
		public string Hold() { if (button == null) return "no button " + name; button.Hold(); return "holding " + name; }
		public string Release() { if (button == null) return "no button " + name; button.Release(); return "released " + name; }
	}

	// The screen in words: the current scene and the text of every active label.
	static string Show()
	{
		List<string> lines = new List<string>();
		SceneManager sm = ManagerFactory.Instance != null ? ManagerFactory.Instance.SceneManager : null;
		lines.Add("scene: " + (sm != null ? sm.CurrentScene : Application.loadedLevelName));
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
		{
			if (!go.active) continue;
			string text = Label(go);
			if (!string.IsNullOrEmpty(text)) lines.Add("  " + go.name + ": " + text.Replace("\n", " "));
		}
		return string.Join(Environment.NewLine, lines);
	}

	static string Label(GameObject go)
	{
		tk2dTextMesh mesh = go.GetComponent<tk2dTextMesh>();
		if (mesh != null) return mesh.text;
		SpriteText sprite = go.GetComponent<SpriteText>();
		if (sprite != null) return sprite.Text;
		UILabel label = go.GetComponent<UILabel>();
		if (label != null) return label.text;
		UITextField field = go.GetComponent<UITextField>();
		return field != null ? field.Text : null;
	}
}

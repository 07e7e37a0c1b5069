// Stand-in for iTween (Pixelplacement): the MoveTo and ShakePosition tweens the game starts, with Hashtable
// arguments (time, position, islocal, easetype; x/y/z shake amounts; oncomplete, oncompletetarget,
// oncompleteparams). A tween is a component on its target that runs over its time by frames, ends on its
// end value (a shake ends where it started) and then sends oncomplete. A new tween of the same kind on the
// same object replaces the running one, as iTween does.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutSine }

	string kind;
	Hashtable args;
	float time;
	float elapsed;
	bool isLocal;
	EaseType easeType;
	Vector3 from;
	Vector3 to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move");
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, "shake");
	}

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.kind == kind) Destroy(running);
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = args.Contains("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		tween.from = tween.Position;
		tween.to = kind == "move" ? (Vector3)args["position"] : tween.from;
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set { if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	float Amount(string axis)
	{
		return args.Contains(axis) ? System.Convert.ToSingle(args[axis]) : 0f;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		if (t < 1f)
		{
			if (kind == "move")
			{
				float eased = easeType == EaseType.easeInOutSine ? (float)(0.5 - 0.5 * System.Math.Cos(System.Math.PI * t)) : t;
				Position = Vector3.Lerp(from, to, eased);
			}
			else
			{
				float fade = 1f - t;
				Position = from + new Vector3(Random.Range(-1f, 1f) * Amount("x"), Random.Range(-1f, 1f) * Amount("y"), Random.Range(-1f, 1f) * Amount("z")) * fade;
			}
			return;
		}
		Position = to;
		Destroy(this);
		if (args.Contains("oncomplete"))
		{
			GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}

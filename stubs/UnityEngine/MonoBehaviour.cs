// Stand-in for Unity's MonoBehaviour: lifecycle messages found by reflection, coroutines, Invoke and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledState;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMessage(GetType(), methodName, value);
			// A name with no matching method gives a null routine, so this returns null without a
			// message. Unity logs an error that the coroutine couldn't be started.
			IEnumerator routine = m == null ? null : Engine.Call(this, m, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			return Engine.StartCoroutine(this, routine);
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.timeD + time, rate = repeatRate });
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int readyFrame;
		internal double until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	static partial class Engine
	{
		internal class PendingInvoke { internal MonoBehaviour owner; internal string method; internal double due; internal float rate; }
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool inEndOfFrame;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Runs Awake, OnEnable and OnDisable for every script below root whose active/enabled state changed.
		internal static void Refresh(GameObject root)
		{
			if (root == null || !root.live) return;
			foreach (Transform t in root.transform.GetComponentsInChildren<Transform>(true))
			{
				foreach (MonoBehaviour mb in t.go.components.OfType<MonoBehaviour>().ToArray())
				{
					bool act = t.go.activeFlag && !mb.destroyed;
					if (act && !mb.awoken)
					{
						mb.awoken = true;
						Call(mb, "Awake");
						act = t.go.activeFlag && !mb.destroyed;
					}
					bool on = act && mb.enabledFlag;
					if (on != mb.enabledState)
					{
						mb.enabledState = on;
						Call(mb, on ? "OnEnable" : "OnDisable");
					}
					if (!act) StopCoroutines(mb);
				}
			}
		}

		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			return m == null ? null : Call(mb, m, args.Length == 0 ? null : args);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, argc), out found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(Declared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition);
			return methods[(type, name, argc)] = found;
		}

		// The method SendMessage/StartCoroutine(string) calls: one taking the value, or one without parameters.
		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared).Where(m => m.Name == name && !m.IsGenericMethodDefinition))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
				}
			}
			return value == null ? none ?? one : one ?? none;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.go == null || !owner.go.live || !owner.go.activeFlag)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines) if (c.owner == owner) c.done = true;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (c.done) return;
				if (!moved)
				{
					c.stack.Pop();
					c.done = c.stack.Count == 0;
					continue;
				}
				if (top.Current is IEnumerator)
				{
					c.stack.Push((IEnumerator)top.Current);
					continue;
				}
				c.wait = top.Current;
				c.readyFrame = Time.frameCount + (c.wait is WaitForEndOfFrame && !inEndOfFrame ? 0 : 1);
				if (c.wait is WaitForSeconds) c.until = Time.timeD + ((WaitForSeconds)c.wait).seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame || Time.frameCount < c.readyFrame) return false;
			if (c.wait is WaitForSeconds) return Time.timeD >= c.until - 1e-6;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			if (c.wait is WWW) return ((WWW)c.wait).isDone;
			if (c.wait is AsyncOperation) return ((AsyncOperation)c.wait).isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner.destroyed) c.done = true;
				if (Ready(c, endOfFrame)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			inEndOfFrame = false;
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.timeD < i.due - 1e-6) continue;
				if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
				if (!i.owner.destroyed) Call(i.owner, i.method);
			}
			invokes.RemoveAll(i => i.owner.destroyed);
		}
	}
}

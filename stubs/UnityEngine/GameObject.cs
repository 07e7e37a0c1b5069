// Stand-in for Unity's GameObject: name, tag, layer, active state, components, messages and scene searches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool live, activeFlag = true, dontDestroy;
		readonly Transform transformComponent;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			transformComponent = new Transform();
			transformComponent.go = this;
			components.Add(transformComponent);
			if (live) Engine.MakeLive(this);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public string tag = "Untagged";
		public int layer;
		// Unity 3's rule: an object's active flag is its own, whatever its parents' flags are
		public bool active { get { return activeFlag; } set { if (activeFlag == value) return; activeFlag = value; Engine.Refresh(this); } }
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.GetComponentsInChildren<Transform>(true)) t.go.activeFlag = state;
			Engine.Refresh(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public Component AddComponent(Type componentType)
		{
			Component c = Engine.AddComponent(this, componentType, 0);
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(GameObject g, Type type, bool includeInactive, List<Component> found)
		{
			if (includeInactive || g.activeFlag) found.AddRange(g.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
			foreach (Transform child in g.transform.children.ToArray()) Collect(child.go, type, includeInactive, found);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (Transform t in transform.GetComponentsInChildren<Transform>()) any |= Deliver(t.go, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		static bool Deliver(GameObject g, string methodName, object value)
		{
			if (!g.activeFlag) return false;
			bool any = false;
			foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = Engine.FindMessage(mb.GetType(), methodName, value);
				if (m == null || mb.destroyed) continue;
				any = true;
				object result = Engine.Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
				if (result is System.Collections.IEnumerator) mb.StartCoroutine((System.Collections.IEnumerator)result);
			}
			return any;
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject g in Engine.LiveObjects())
			{
				if (g.name != parts[0] || !g.activeFlag || (name.StartsWith("/") && g.transform.parent != null)) continue;
				if (parts.Length == 1) return g;
				Transform t = g.transform.Find(parts[1]);
				if (t != null && t.go.activeFlag) return t.go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).LastOrDefault(); }
		/// <summary>
		/// FindWithTag and FindGameObjectsWithTag give null or an empty array for a tag that is not
		/// defined, unlike Unity, which throws. FindWithTag returns the last match that LiveObjects
		/// yields.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.LiveObjects().Where(g => g.tag == tag && g.activeFlag).ToArray(); }
	}
}

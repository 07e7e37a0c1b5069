// Stand-in for Unity's native scene core: the live objects, AddComponent, Instantiate, Destroy,
// and the blank placeholders that stand in for references a scene would have wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static partial class Engine
	{
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal const int PlaceholderDepth = 3;
		static readonly List<Type> wiring = new List<Type>();

		internal static GameObject[] LiveObjects() { return live.Where(g => !g.destroyed).ToArray(); }

		internal static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			return LiveObjects().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(mb => !mb.destroyed);
		}

		internal static void MakeLive(GameObject root)
		{
			foreach (Transform t in root.transform.GetComponentsInChildren<Transform>(true))
				if (!t.go.live) { t.go.live = true; live.Add(t.go); }
			Refresh(root);
		}

		internal static Type FindType(string name)
		{
			Type type;
			if (types.TryGetValue(name, out type)) return type;
			IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } });
			type = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
			if (type == null) Debug.LogError("Can't find the component type '" + name + "'");
			return types[name] = type;
		}

		internal static Component AddComponent(GameObject go, Type type, int depth)
		{
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { r.m_Type0, r.m_Type1 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req, depth);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			Wire(c, depth);
			return c;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared)) yield return f;
		}

		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		// What Unity's serialization leaves in a fresh script: empty strings, arrays and lists, new [Serializable] objects,
		// and, for a component, a blank placeholder child for each unset reference to a GameObject or component
		// (none for the script's own type or that of a placeholder above it; at most 3 deep).
		internal static void Wire(object target, int depth)
		{
			Component c = target as Component;
			foreach (FieldInfo f in Fields(target.GetType()).Where(IsSerialized))
			{
				Type ft = f.FieldType;
				object value = f.GetValue(target);
				if (value != null && !(value is Object && (Object)value == null)) continue;
				if (ft == typeof(string)) f.SetValue(target, "");
				else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
				else if (IsPlainSerializable(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null && depth < 5)
				{
					object o = Activator.CreateInstance(ft);
					Wire(o, depth + 1);
					f.SetValue(target, o);
				}
				else if (c != null && c.go != null && depth < PlaceholderDepth && (ft == typeof(GameObject) ||
					(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsAssignableFrom(c.GetType()) && !wiring.Any(ft.IsAssignableFrom))))
				{
					GameObject child = new GameObject(f.Name, c.go.live);
					child.transform.SetParent(c.transform);
					wiring.Add(c.GetType());
					f.SetValue(target, ft == typeof(GameObject) ? child : (object)AddComponent(child, ft, depth + 1));
					wiring.RemoveAt(wiring.Count - 1);
				}
			}
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, map);
			foreach (KeyValuePair<object, object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			MakeLive(copy);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, activeFlag = source.activeFlag };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = copy;
				if (c is Behaviour) ((Behaviour)n).enabledFlag = ((Behaviour)c).enabledFlag;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children.Where(t => !t.destroyed))
			{
				Transform t = CloneTree(child.go, map).transform;
				t.parentTransform = copy.transform;
				copy.transform.children.Add(t);
			}
			return copy;
		}

		// Copies every field; references into the copied tree point to the copies; arrays, lists and [Serializable]
		// objects are copied; where the copy would share another object (a dictionary...), an object its initializer made stays.
		static void CopyFields(object source, object copy, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				object own = f.GetValue(copy), value = f.GetValue(source), mapped = Map(value, map);
				if (own == null || f.FieldType.IsValueType || own is string || value is Object || !ReferenceEquals(mapped, value)) f.SetValue(copy, mapped);
			}
		}

		static object Map(object value, Dictionary<object, object> map)
		{
			object mapped;
			if (value == null || value is Object || value is string) return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Type t = value.GetType();
			if (value is Array && t.GetArrayRank() == 1)
			{
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)value) list.Add(Map(e, map));
				return list;
			}
			if (!IsPlainSerializable(t)) return value;
			object o = RuntimeHelpers.GetUninitializedObject(t);
			map[value] = o;
			CopyFields(value, o, map);
			return o;
		}

		internal static void Destroy(Object obj)
		{
			if (obj != null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component single = obj as Component;
			if (single is Transform) go = single.go;
			if (go == null && single == null) { obj.destroyed = true; return; }
			GameObject[] all = go != null ? go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToArray() : new GameObject[0];
			Component[] comps = go != null ? all.SelectMany(g => g.components).ToArray() : new[] { single };
			foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>().Where(m => m.enabledState))
			{
				mb.enabledState = false;
				Call(mb, "OnDisable");
			}
			foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>().Where(m => m.awoken)) Call(mb, "OnDestroy");
			foreach (Component c in comps) c.destroyed = true;
			if (single != null && go == null) { single.go.components.Remove(single); return; }
			foreach (GameObject g in all) { g.destroyed = true; live.Remove(g); }
			if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
			go.transform.parentTransform = null;
		}
	}
}

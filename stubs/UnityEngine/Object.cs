// Stand-in for the Unity engine (UnityEngine.dll): Object (with Unity's "fake null"), GameObject, Component,
// Behaviour, Transform and Instantiate's cloning of a hierarchy with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		[NonSerialized] internal int id = ++lastId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		/// <summary>
		/// Unity formats this as the name followed by the full type name in parentheses, such as
		/// "Cube (UnityEngine.GameObject)"; this stub gives the short type name and then the name
		/// in single quotes.
		/// </summary>
		public override string ToString() { return GetType().Name + " '" + name + "'"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// In Unity, DontDestroyOnLoad on an object that is not a root only logs a warning and
			// keeps nothing; this stub instead marks that object's root, so the whole hierarchy is
			// kept.
			if (go != null) go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool selfActive = true, isAsset, keep;
		public string tag = "Untagged";
		public int layer;

		/// <summary>
		/// Unity names a GameObject made this way "New Game Object"; this stub names it
		/// "GameObject".
		/// </summary>
		public GameObject() : this("GameObject") { }
		public GameObject(string name)
		{
			this.name = name;
			AddInternal(typeof(Transform));
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] types) : this(name) { foreach (Type t in types) AddComponent(t); }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get { for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.selfActive) return false; return true; }
		}
		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			Engine.Refresh(this);
		}
		/// <summary>
		/// Unity reports an error for a tag that is not defined; this stub compares any string and
		/// simply gives false.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		internal Component AddInternal(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			components.Add(c);
			return c;
		}
		public Component AddComponent(Type t)
		{
			Component c = AddInternal(t);
			Engine.Refresh(this);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t)
		{
			foreach (Component c in components) if (t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		// Unity 4: only active objects are searched
		public Component GetComponentInChildren(Type t)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(t);
			if (c != null) return c;
			foreach (Transform ch in transform.children)
			{
				c = ch.gameObject.GetComponentInChildren(t);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			var r = new List<T>();
			Collect(this, includeInactive, r);
			return r.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> r) where T : Component
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (c is T) r.Add((T)c);
			foreach (Transform ch in g.transform.children) Collect(ch.gameObject, inactive, r);
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, false, null, true); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, true, value, true); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, true, value, options == SendMessageOptions.RequireReceiver);
		}

		// Unity 4 shortcuts
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string name)
		{
			// Unity's Find also follows a path of names split by '/'; this stub compares the whole
			// string with each object's name, so a path matches nothing unless an object carries
			// that exact name.
			foreach (GameObject g in Engine.scene) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// Unity throws for a tag that is not defined; this stub just finds no match and gives
			// null.
			foreach (GameObject g in Engine.scene) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Camera camera { get { return go.camera; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; Engine.Refresh(go); }
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		Vector3 lpos, lscale = Vector3.one;
		Quaternion lrot = Quaternion.identity;
		[NonSerialized] Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		public Vector3 position
		{
			get { return parentT == null ? lpos : parentT.TransformPoint(lpos); }
			set { lpos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? lrot : parentT.rotation * lrot; }
			set { lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lpos + lrot * Vector3.Scale(lscale, p);
			return parentT == null ? q : parentT.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(lrot) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lpos);
			return new Vector3(Div(q.x, lscale.x), Div(q.y, lscale.y), Div(q.z, lscale.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.Refresh(go);
		}
		internal void Attach(Transform p) { parentT = p; p.children.Add(this); }
		internal void Detach() { if (parentT != null) parentT.children.Remove(this); parentT = null; }

		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	// Object.Instantiate: clones a hierarchy; each component is built anew and gets the original's serialized fields.
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, bool place, Vector3 pos, Quaternion rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("Instantiate was given null or a destroyed object: there is nothing to copy");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Unity clones any other Object as well, such as a Material, and returns the new copy;
			// this stub hands back the same instance.
			if (src == null) return original; // assets (sprites, clips, textures) are shared
			var map = new Dictionary<Object, Object>();
			Engine.cloning++;
			GameObject root;
			try
			{
				root = CloneObject(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (var kv in map)
					if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map, 0);
				if (place) { root.transform.localPosition = pos; root.transform.localRotation = rot; }
				else { root.transform.localPosition = src.transform.position; root.transform.localRotation = src.transform.rotation; }
			}
			finally { Engine.cloning--; }
			Engine.Refresh(root);
			return original is Component ? map[original] : root;
		}

		static GameObject CloneObject(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, selfActive = s.selfActive };
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			if (parent != null) g.transform.Attach(parent);
			for (int i = 1; i < s.components.Count; i++) map[s.components[i]] = g.AddInternal(s.components[i].GetType());
			foreach (Transform ch in s.transform.children) CloneObject(ch.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		// Unity's rule for the game's classes; the engine's own components keep every field not marked [NonSerialized].
		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (f.DeclaringType.Namespace == "UnityEngine") return true;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return SerializableType(f.FieldType, true);
		}

		static bool SerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && SerializableType(t.GetGenericArguments()[0], false);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
				&& t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// Unity's serializer never leaves a field of a custom serializable class null and
			// gives it a new default instance instead; this stub keeps the null.
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth));
				return n;
			}
			if (t.Namespace == "UnityEngine" || !SerializableType(t, false)) return v; // engine-side shared data
			if (depth >= 7) return null;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}

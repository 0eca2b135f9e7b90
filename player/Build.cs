// Small helpers to build objects in code: named children, blank placeholder art, texts, buttons with colliders,
// clips with events, and the defaults Unity gives a component's serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	static class B
	{
		public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
		{
			var g = new GameObject(name);
			if (parent != null) g.transform.parent = parent.transform;
			g.transform.localPosition = new Vector3(x, y, z);
			g.transform.localScale = Vector3.one;
			return g;
		}

		// blank placeholder art: a sprite named after its object
		public static Sprite Blank(string name, float w = 100, float h = 100)
		{
			var tex = new Texture2D((int)w, (int)h) { name = name };
			return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f);
		}

		public static GameObject Spr(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
		{
			GameObject g = Obj(name, parent, x, y, z);
			g.AddComponent<SpriteRenderer>().sprite = Blank(name);
			return g;
		}

		public static GameObject Txt(string name, GameObject parent, string text, float x = 0, float y = 0, float z = -0.05f)
		{
			GameObject g = Obj(name, parent, x, y, z);
			g.AddComponent<MeshRenderer>();
			g.AddComponent<TextMesh>().text = text;
			return g;
		}

		// a button: blank sprite and a box collider, tagged with its name unless told otherwise
		public static GameObject Btn(string name, GameObject parent, float x, float y, float w = 1.4f, float h = 0.6f, string tag = null)
		{
			GameObject g = Spr(name, parent, x, y, -0.1f);
			g.tag = tag ?? name;
			Box(g, w, h);
			return g;
		}

		public static BoxCollider Box(GameObject g, float w, float h, bool trigger = false)
		{
			var c = g.AddComponent<BoxCollider>();
			c.size = new Vector3(w, h, 0.2f);
			c.isTrigger = trigger;
			return c;
		}

		public static T Add<T>(GameObject g) where T : Component
		{
			T c = g.AddComponent<T>();
			Defaults(c);
			return c;
		}

		// Unity fills a component's serialized fields: empty arrays and lists, "" strings, new [Serializable] objects
#pragma warning disable SYSLIB0050
		static void Defaults(object c)
		{
			for (Type t = c.GetType(); t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
						&& ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object o = Activator.CreateInstance(ft);
						Defaults(o);
						f.SetValue(c, o);
					}
				}
		}
#pragma warning restore SYSLIB0050

		public static AnimationClip Clip(string name, float length, params (float time, string fn)[] events)
		{
			var clip = new AnimationClip { name = name, length = length };
			foreach (var e in events) clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.fn });
			return clip;
		}

		// a clip that grows its object from nothing to full size (the stars)
		public static AnimationClip Grow(string name, float length)
		{
			AnimationClip c = Clip(name, length);
			foreach (string axis in new[] { "x", "y", "z" }) c.SetCurve("", typeof(Transform), "localScale." + axis, AnimationCurve.Linear(0, 0, length, 1));
			return c;
		}

		// legacy Animation with named clips; the first is the default one played by Play(); the scripts play them
		// (playAutomatically off, as those prefabs have it)
		public static Animation Anim(GameObject g, params AnimationClip[] clips)
		{
			Animation a = g.AddComponent<Animation>();
			a.playAutomatically = false;
			foreach (AnimationClip c in clips) a.AddClip(c, c.name);
			return a;
		}
	}
}

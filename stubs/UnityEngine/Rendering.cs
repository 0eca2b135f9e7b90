// Stand-in for the Unity engine (UnityEngine.dll): Renderer, MeshRenderer, SpriteRenderer, Sprite, Texture,
// Texture2D, Material, TextMesh (state only, nothing is drawn), AudioSource and AudioClip (silent, but "playing"
// for the clip's length), legacy Animation and the Animator (clips with a length and events sent by SendMessage;
// legacy clips may also move a Transform's scale or position along straight-line curves; as in Unity, an enabled
// Animation plays its default clip unless playAutomatically is off, and an enabled Animator its current state).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool on = true;
		public Material sharedMaterial;
		[NonSerialized] bool ownMaterial;
		public bool enabled { get { return on; } set { on = value; } }
		// like Unity, the first use gives this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material("default") : new Material(sharedMaterial); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Texture : Object
	{
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
	}

	public sealed class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	// ---- audio (silent) ----
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		[NonSerialized] bool playing;
		[NonSerialized] float endTime;

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			endTime = Time.time + clip.length / (pitch == 0 ? 1 : Mathf.Abs(pitch));
		}
		public void Stop() { playing = false; }
		public bool isPlaying { get { return playing && enabled && gameObject.activeInHierarchy && (loop || Time.time < endTime); } }
	}

	// ---- animation ----
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		readonly List<AnimationEvent> list = new List<AnimationEvent>();
		public AnimationEvent[] events { get { return list.ToArray(); } }
		public void AddEvent(AnimationEvent e)
		{
			int i = list.FindLastIndex(x => x.time <= e.time);
			list.Insert(i + 1, e);
		}
		// legacy curves: a Transform's localScale/localPosition axis (of the holder, or of the child at relativePath)
		internal readonly List<(string path, Type type, string property, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
			if (curve != null) curves.Add((relativePath, type, propertyName, curve));
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// only straight-line curves (AnimationCurve.Linear); Evaluate holds the end values outside the keys
	public sealed class AnimationCurve
	{
		public Keyframe[] keys;
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { keys = new[] { new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd) } };
		}
		public float Evaluate(float time)
		{
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	// One clip playing on a GameObject: time advances while the holder is enabled and active; the clip's events go
	// by SendMessage to the holder's GameObject when their time is reached; the clip ends after its length.
	internal sealed class ClipPlayer : IAnimated
	{
		internal Behaviour holder;
		internal AnimationClip clip;
		internal float t;
		int next;

		internal static ClipPlayer Start(Behaviour holder, AnimationClip clip, ClipPlayer old)
		{
			if (old != null) old.Stop();
			var p = new ClipPlayer { holder = holder, clip = clip };
			Engine.animated.Add(p);
			return p;
		}
		internal void Stop() { Engine.animated.Remove(this); clip = null; }
		internal bool Playing { get { return clip != null; } }

		public void Tick(float dt)
		{
			if (holder.destroyed) { Stop(); return; }
			if (!holder.enabled || !holder.gameObject.activeInHierarchy || clip == null) return;
			t += dt;
			Sample(Math.Min(t, clip.length));
			AnimationEvent[] evs = clip.events;
			AnimationClip playing = clip;
			while (next < evs.Length && (evs[next].time <= t || t >= clip.length))
			{
				Fire(holder.gameObject, evs[next++]);
				if (clip != playing || holder.destroyed) return; // restarted or stopped by the event
			}
			if (t >= clip.length) Stop();
		}

		void Sample(float time)
		{
			foreach (var c in clip.curves)
			{
				Transform tr = c.path == "" ? holder.transform : holder.transform.Find(c.path);
				if (tr == null || c.type != typeof(Transform)) continue;
				string[] p = c.property.Split('.');
				float v = c.curve.Evaluate(time);
				if (p[0] == "localScale" || p[0] == "m_LocalScale") tr.localScale = Axis(tr.localScale, p[1], v);
				else if (p[0] == "localPosition" || p[0] == "m_LocalPosition") tr.localPosition = Axis(tr.localPosition, p[1], v);
			}
		}
		static Vector3 Axis(Vector3 v, string axis, float value)
		{
			if (axis == "x") v.x = value; else if (axis == "y") v.y = value; else v.z = value;
			return v;
		}

		static void Fire(GameObject g, AnimationEvent e)
		{
			bool any = false;
			if (g.activeInHierarchy)
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.destroyed) continue;
					MethodInfo[] ms = Engine.Methods(c.GetType(), e.functionName);
					MethodInfo m = null;
					object arg = null;
					foreach (MethodInfo x in ms)
					{
						ParameterInfo[] ps = x.GetParameters();
						if (ps.Length > 1) continue;
						Type pt = ps.Length == 0 ? null : ps[0].ParameterType;
						if (pt == null) { if (m == null) m = x; continue; }
						if (pt != typeof(AnimationEvent)) continue;
						arg = e;
						m = x;
						break;
					}
					if (m == null) continue;
					any = true;
					Engine.Run(c, m, m.GetParameters().Length == 0 ? null : new[] { arg });
				}
			if (!any) Debug.LogError("Animation event: no active script on " + g.name + " has a method " + e.functionName + " (taking nothing or an AnimationEvent)");
		}
	}

	// the engine plays an Animation's default clip (playAutomatically) and an Animator's state each time it is enabled
	internal interface IAutoPlay { void Live(bool on); }

	public sealed class Animation : Behaviour, IAutoPlay
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[NonSerialized] bool live;
		void IAutoPlay.Live(bool on)
		{
			if (on && !live && playAutomatically && !isPlaying) Play();
			live = on;
		}
		List<string> names = new List<string>();
		List<AnimationClip> clips = new List<AnimationClip>();
		[NonSerialized] ClipPlayer player;

		public void AddClip(AnimationClip c, string newName)
		{
			int i = names.IndexOf(newName);
			if (i >= 0) clips[i] = c; else { names.Add(newName); clips.Add(c); }
			if (clip == null) clip = c;
		}
		public AnimationClip GetClip(string name) { int i = names.IndexOf(name); return i < 0 ? null : clips[i]; }
		public bool Play()
		{
			if (clip == null) return false;
			player = ClipPlayer.Start(this, clip, player);
			return true;
		}
		public bool Play(string animation)
		{
			AnimationClip c = GetClip(animation);
			if (c == null)
			{
				Debug.LogError("Animation.Play: " + name + " has no clip named " + animation + "; nothing plays");
				return false;
			}
			player = ClipPlayer.Start(this, c, player);
			return true;
		}
		public void Stop() { if (player != null) player.Stop(); }
		public bool isPlaying { get { return player != null && player.Playing; } }
	}

	public sealed class Animator : Behaviour, IAutoPlay
	{
		sealed class State { public string parameter; public int value; public AnimationClip clip; }
		List<State> states = new List<State>();
		[NonSerialized] Dictionary<string, int> values;
		[NonSerialized] ClipPlayer player;
		[NonSerialized] bool live;
		// enabled: plays the state of its parameters' current values (0 until set)
		void IAutoPlay.Live(bool on)
		{
			State s = on && !live ? states.Find(x => GetInteger(x.parameter) == x.value) : null;
			if (s != null) player = ClipPlayer.Start(this, s.clip, player);
			live = on;
		}

		// host side, not Unity's: SetInteger(parameter, value) plays the clip
		public void AddState(string parameter, int value, AnimationClip clip)
		{
			states.RemoveAll(s => s.parameter == parameter && s.value == value);
			states.Add(new State { parameter = parameter, value = value, clip = clip });
		}

		public int GetInteger(string name) { int v; return values != null && values.TryGetValue(name, out v) ? v : 0; }
		public void SetInteger(string name, int value)
		{
			bool changed = GetInteger(name) != value;
			if (values == null) values = new Dictionary<string, int>();
			values[name] = value;
			if (!changed) return;
			State s = states.Find(x => x.parameter == name && x.value == value);
			if (s != null) player = ClipPlayer.Start(this, s.clip, player);
		}
	}
}

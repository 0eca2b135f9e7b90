// Stand-in for the Unity engine (UnityEngine.dll): Input (touches as the host sets them; the mouse is simulated
// from the first touch, as Unity does on a phone), Screen, Camera (orthographic), Physics (raycasts, rigidbodies,
// trigger enters), Collider, BoxCollider, Rigidbody, Ray, RaycastHit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public struct Touch
	{
		internal int id;
		internal Vector2 pos, delta;
		internal TouchPhase ph;
		internal float dt;
		public int fingerId { get { return id; } }
		public Vector2 position { get { return pos; } }
		public Vector2 deltaPosition { get { return delta; } }
		public float deltaTime { get { return dt; } }
		public TouchPhase phase { get { return ph; } }
	}

	public static class Input
	{
		static readonly List<Touch> list = new List<Touch>();
		static readonly Dictionary<int, Vector2> lastPos = new Dictionary<int, Vector2>();
		static Vector3 mouse;
		internal static DeviceOrientation orientation = DeviceOrientation.Portrait;

		// host side: the touch seen from the next frame on; Began/Moved turn Stationary after a frame, Ended goes away
		public static void SetTouch(int fingerId, Vector2 screenPos, TouchPhase phase)
		{
			Vector2 prev;
			if (phase == TouchPhase.Began || !lastPos.TryGetValue(fingerId, out prev)) prev = screenPos;
			var t = new Touch { id = fingerId, pos = screenPos, delta = screenPos - prev, ph = phase, dt = Time.deltaTime };
			int i = list.FindIndex(x => x.id == fingerId);
			if (i >= 0) list[i] = t; else list.Add(t);
			lastPos[fingerId] = screenPos;
			// The simulated mouse follows only the touch at index 0, so moving a second finger
			// leaves mousePosition unchanged.
			if (list[0].id == fingerId) mouse = screenPos;
		}
		public static void ClearTouches() { list.Clear(); lastPos.Clear(); }

		internal static void EndFrame()
		{
			for (int i = list.Count - 1; i >= 0; i--)
			{
				Touch t = list[i];
				if (t.ph == TouchPhase.Ended || t.ph == TouchPhase.Canceled) { list.RemoveAt(i); lastPos.Remove(t.id); continue; }
				t.ph = TouchPhase.Stationary;
				t.delta = Vector2.zero;
				list[i] = t;
			}
		}

		public static int touchCount { get { return list.Count; } }
		public static Touch GetTouch(int index) { return list[index]; }

		public static Vector3 mousePosition { get { return mouse; } }
		static bool Phase(int button, Func<TouchPhase, bool> test) { return button == 0 && list.Count > 0 && test(list[0].ph); }
		public static bool GetMouseButton(int button) { return Phase(button, p => p != TouchPhase.Ended && p != TouchPhase.Canceled); }
		public static bool GetMouseButtonDown(int button) { return Phase(button, p => p == TouchPhase.Began); }
		public static bool GetMouseButtonUp(int button) { return Phase(button, p => p == TouchPhase.Ended || p == TouchPhase.Canceled); }

		public static DeviceOrientation deviceOrientation { get { return orientation; } }
	}

	public static class Screen
	{
		static int w = 720, h = 1280;
		static ScreenOrientation o = ScreenOrientation.Portrait;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		/// <summary>
		/// The fullscreen argument is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width; h = height;
			o = w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}
		// the phone turns the picture: a landscape orientation makes the screen wider than high
		public static ScreenOrientation orientation
		{
			get { return o; }
			set
			{
				if (value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight ? w < h : (value != ScreenOrientation.AutoRotation && w > h))
				{ int t = w; w = h; h = t; }
				o = value;
			}
		}
		internal static void Reset() { SetResolution(720, 1280, true); Input.orientation = DeviceOrientation.Portrait; }
	}

	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f, nearClipPlane = 0.3f, depth;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// the enabled camera tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.scene)
					if (!g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy)
					{
						Camera c = g.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The orthographic flag is never read. Points are always mapped as for an orthographic
			// camera, whereas Unity projects in perspective when orthographic is false.
			float hh = orthographicSize * 2, ww = hh * aspect;
			var local = new Vector3((p.x / Screen.width - 0.5f) * ww, (p.y / Screen.height - 0.5f) * hh, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float hh = orthographicSize * 2, ww = hh * aspect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / ww + 0.5f) * Screen.width, (local.y / hh + 0.5f) * Screen.height, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			// The ray always runs along the camera's forward axis from a point on the near plane,
			// as for an orthographic camera, even with orthographic false. In Unity the rays of a
			// perspective camera fan out from its position.
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } set { o = value; } }
		public Vector3 direction { get { return d; } set { d = value.normalized; } }
		public Vector3 GetPoint(float distance) { return o + d * distance; }
	}

	public struct RaycastHit
	{
		internal Collider col;
		internal float dist;
		internal Vector3 pt;
		public Collider collider { get { return col; } }
		public Transform transform { get { return col == null ? null : col.transform; } }
		public Rigidbody rigidbody { get { return col == null ? null : col.attachedRigidbody; } }
		public float distance { get { return dist; } }
		public Vector3 point { get { return pt; } }
	}

	public class Collider : Component
	{
		bool on = true;
		public bool isTrigger;
		public bool enabled { get { return on; } set { on = value; } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		// distance along the ray to the surface; a ray starting inside hits nothing, as in Unity
		internal virtual bool Hit(Ray r, out float dist) { return bounds.RayEnter(r, out dist); }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	// mass 1 and no gravity; moved in the fixed steps
	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f, drag;
		public bool isKinematic;
		[NonSerialized] Vector3 force;

		public void AddForce(Vector3 f) { force += f; }
		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += force / mass * dt;
				velocity *= Mathf.Clamp01(1f - drag * dt);
				transform.position += velocity * dt;
			}
			force = Vector3.zero;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
		internal static readonly HashSet<long> touching = new HashSet<long>();

		static List<Collider> Colliders(List<Rigidbody> bodies)
		{
			var r = new List<Collider>();
			foreach (GameObject g in Engine.scene)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					if (c is Collider col && col.enabled) r.Add(col);
					else if (bodies != null && c is Rigidbody rb) bodies.Add(rb);
				}
			}
			return r;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hitInfo = default(RaycastHit);
			foreach (RaycastHit h in all) if (hitInfo.col == null || h.dist < hitInfo.dist) hitInfo = h;
			return hitInfo.col != null;
		}
		public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(null))
			{
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out d) && d <= distance)
					hits.Add(new RaycastHit { col = c, dist = d, pt = ray.GetPoint(d) });
			}
			return hits.ToArray();
		}

		// one fixed step: move the rigidbodies, then OnTriggerEnter for pairs that began to overlap (one a trigger,
		// one with a rigidbody), sent to both sides
		internal static void Step(float dt)
		{
			// Only OnTriggerEnter is delivered. There is no OnTriggerStay, OnTriggerExit or
			// collision message, and colliders that are not triggers pass through each other.
			// Unity sends all of these and resolves contacts.
			var bodies = new List<Rigidbody>();
			Colliders(bodies);
			foreach (Rigidbody rb in bodies) if (!rb.destroyed) rb.Integrate(dt);
			List<Collider> cols = Colliders(null);
			int n = cols.Count;
			var rbs = new Rigidbody[n];
			var bounds = new Bounds[n];
			for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; bounds[i] = cols[i].bounds; }
			var now = new HashSet<long>();
			var enters = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < n; i++)
			{
				if (rbs[i] == null) continue;
				for (int j = 0; j < n; j++)
				{
					if (j == i || rbs[j] == rbs[i] || (!cols[i].isTrigger && !cols[j].isTrigger)) continue;
					int a = Math.Min(cols[i].id, cols[j].id), b = Math.Max(cols[i].id, cols[j].id);
					long key = ((long)a << 32) | (uint)b;
					if (now.Contains(key) || !Overlap(bounds[i], bounds[j])) continue;
					now.Add(key);
					if (!touching.Contains(key)) enters.Add(new KeyValuePair<Collider, Collider>(cols[i], cols[j]));
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach (var p in enters) { Deliver(p.Key, p.Value); Deliver(p.Value, p.Key); }
		}

		/// <summary>
		/// Overlap compares world-aligned bounds, so a rotated box counts as touching anywhere
		/// inside the box that encloses it, which is looser than Unity's test on the real shape.
		/// </summary>
		static bool Overlap(Bounds ba, Bounds bb)
		{
			return Axis(ba.min.x, ba.max.x, bb.min.x, bb.max.x) && Axis(ba.min.y, ba.max.y, bb.min.y, bb.max.y)
				&& Axis(ba.min.z, ba.max.z, bb.min.z, bb.max.z);
		}
		// flat colliders (no thickness on an axis) still meet on that axis
		static bool Axis(float amin, float amax, float bmin, float bmax)
		{
			if (amin == amax || bmin == bmax) return amin <= bmax && bmin <= amax;
			return amin < bmax && bmin < amax;
		}

		static void Deliver(Collider self, Collider other)
		{
			if (self.destroyed || other.destroyed) return;
			Send(self.gameObject, other);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Send(rb.gameObject, other);
		}
		static void Send(GameObject g, Collider other)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.CallMessage(c, "OnTriggerEnter", true, other);
		}
	}
}

// Stand-in for the Unity engine (UnityEngine.dll): HOST SIDE, not Unity's API. What Unity's editor and player do
// outside the scripts (scenes in build order, prefabs, the frame clock, device orientation) is driven from here by
// the player program and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		// Build order; the index is Application.loadedLevel.
		public static string[] Scenes = new string[0];
		// Creates the objects of the named scene; their lifecycle runs when it returns.
		public static Action<string> BuildScene;
		// While true, new GameObjects and AddComponent run no lifecycle (for building prefabs).
		public static bool Building;
		// URLs given to Application.OpenURL and scripts given to Application.ExternalEval.
		public static readonly List<string> Opened = new List<string>();

		// Messages given to Debug.LogError and exceptions thrown by the game's code (logged, as Unity does).
		public static readonly List<string> Errors = new List<string>();

		// Puts an asset at a path of the Resources folder (several at one path make an atlas for LoadAll).
		public static void AddResource(string path, Object asset) { Resources.Add(path, asset); }

		public static void LoadScene(string name) { Engine.LoadScene(name); }

		// Marks a hierarchy as an asset: out of the scene, no lifecycle, kept over scene loads, cloned by Instantiate.
		public static void Prefab(GameObject root)
		{
			root.isAsset = true;
			Engine.scene.Remove(root);
			if (root.transform.parent == null) Engine.assets.Add(root);
			foreach (Transform ch in root.transform) Prefab(ch.gameObject);
		}

		public static void Frame() { Engine.Frame(); }

		public static void Run(float seconds)
		{
			float end = Engine.time + seconds;
			while (Engine.time < end - 1e-4f) Engine.Frame();
		}

		public static void Reset() { Engine.Reset(); }

		// Every live scene GameObject, active or not, in creation order.
		public static List<GameObject> Objects { get { return Engine.scene.FindAll(g => !g.destroyed); } }

		public static void SetOrientation(DeviceOrientation orientation) { Input.orientation = orientation; }
	}
}

// Not a product: the queue through which the SDK stand-ins (Facebook, Chartboost, Google Mobile Ads, OpenIAB) call
// the game back on the next frame, as the native SDKs do (their answers arrive later through UnitySendMessage).
// A callback that throws is logged, as Unity logs an exception thrown in a message handler, and the rest still run.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class SdkCallbacks
{
	static readonly List<Action> queue = new List<Action>();
	static SdkCallbackRunner runner;

	public static void Later(Action action)
	{
		if (runner == null)
		{
			queue.Clear();  // the runner went with the world it served (Host.Reset): so did its pending calls
			GameObject go = new GameObject("SdkCallbacks");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<SdkCallbackRunner>();
		}
		queue.Add(action);
	}

	internal static void RunDue()
	{
		Action[] due = queue.ToArray();
		queue.Clear();
		foreach (Action action in due)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}

public class SdkCallbackRunner : MonoBehaviour
{
	void Update() { SdkCallbacks.RunDue(); }
}

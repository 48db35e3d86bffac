// Not a stand-in for a library itself: the frame driver that the Photon and Unity IAP stand-ins answer
// from, so that a reply comes on a later frame, as a reply from a server or a store would. It lives on
// one hidden object kept across scene loads; Engine.Reset destroys it, and with it what was pending.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class LaterDriver : MonoBehaviour
{
	static LaterDriver current;
	readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

	/// <summary>The live driver, made when there is none (first use, or after Engine.Reset).</summary>
	internal static LaterDriver Current
	{
		get {
			if (current == null || current.gameObject == null) {
				var go = new GameObject("LibraryStandIns");
				DontDestroyOnLoad(go);
				current = go.AddComponent<LaterDriver>();
			}
			return current;
		}
	}

	/// <summary>Runs the action on a later frame than this one, in the order queued.</summary>
	internal static void Run(Action action) { Current.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action)); }

	void Update()
	{
		while (queue.Count > 0 && queue[0].Key < Time.frameCount) {
			Action a = queue[0].Value;
			queue.RemoveAt(0);
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}

// Stand-in for Photon PUN's PhotonView, PunRPC, PhotonTargets, PhotonStream, PhotonMessageInfo and
// Photon.MonoBehaviour. An RPC runs the [PunRPC] method of that name on the view's GameObject here when
// this client is among its targets, and goes through the room service (when PhotonNetwork is linked to
// one) to the same view, the object of the same path in the scene, on each other client it targets. One
// that comes before its view is there waits for it while the client stays in the room.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonStream { }

public struct PhotonMessageInfo { }

public class PhotonView : MonoBehaviour
{
	static readonly Dictionary<(Type, string), MethodInfo[]> rpcs = new Dictionary<(Type, string), MethodInfo[]>();

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.offlineMode && !PhotonNetwork.inRoom) { Debug.LogError("RPC " + methodName + " not sent: the client is in no room."); return; }
		bool toMe = target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
		if (toMe) Execute(methodName, parameters ?? new object[0]);
		PhotonNetwork.SendRpc(Path(transform), methodName, target, parameters ?? new object[0]);
	}

	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	/// <summary>An RPC from another client, run on the active view of that path; false while there is none.</summary>
	internal static bool Receive(string view, string methodName, object[] parameters)
	{
		// A Photon.MonoBehaviour's object has its view, as the editor would have put one there.
		GameObject go = FindObjectsOfType<PhotonView>().Select(x => x.gameObject).Concat(FindObjectsOfType<Photon.MonoBehaviour>().Select(x => x.gameObject))
			.FirstOrDefault(x => Path(x.transform) == view);
		if (go == null) return false;
		PhotonView v = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
		try { v.Execute(methodName, parameters); } catch (Exception e) { Debug.LogException(e); }
		return true;
	}

	void Execute(string methodName, object[] parameters)
	{
		int found = 0;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) {
			MethodInfo m = RpcMethods(mb.GetType(), methodName).FirstOrDefault(x => x.GetParameters().Length == parameters.Length);
			if (m == null) continue;
			found++;
			try {
				object r = m.Invoke(mb, parameters);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			} catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		if (found == 0) Debug.LogError("PhotonView on '" + name + "' has no [PunRPC] method " + methodName + " taking " + parameters.Length + " parameters.");
	}

	static MethodInfo[] RpcMethods(Type type, string name)
	{
		if (rpcs.TryGetValue((type, name), out MethodInfo[] found)) return found;
		var list = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.Name == name && m.GetCustomAttribute<PunRPC>() != null));
		return rpcs[(type, name)] = list.ToArray();
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		/// <summary>The PhotonView beside this script (added if the object has none, as the editor would have put one there).</summary>
		public PhotonView photonView { get { return GetComponent<PhotonView>() ?? gameObject.AddComponent<PhotonView>(); } }
	}
}

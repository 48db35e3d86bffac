// Stands in for NGUI's EventDelegate: a call kept in a list (a C# callback, or a target component and
// the name of its method with the objects it is handed, as the inspector wires them) and the list helpers
// the game uses.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	/// <summary>Taken off its list once it has run.</summary>
	public bool oneShot;
	/// <summary>What the named method is handed, one for each of its parameters.</summary>
	public Parameter[] parameters;
	[NonSerialized] Callback callback;

	/// <summary>An argument of the named method: an object of the scene or prefab (copied with it).</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public Parameter() { }
		public Parameter(UnityEngine.Object obj) { this.obj = obj; }
	}

	public EventDelegate() { }
	public EventDelegate(Callback call) { callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool isValid { get { return callback != null || (target != null && !string.IsNullOrEmpty(methodName)); } }

	/// <summary>Runs the call: the callback, or the named method of the target (public or not) with its parameters.</summary>
	public bool Execute()
	{
		if (callback != null) { callback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		Parameter[] args = parameters ?? new Parameter[0];
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, a => a.obj.GetType()), null);
			if (m == null) continue;
			try { m.Invoke(target, Array.ConvertAll(args, a => (object)a.obj)); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "(" + string.Join(", ", Array.ConvertAll(args, a => a.obj.GetType().Name)) + ")");
		return false;
	}

	/// <summary>Runs every call of the list, in order (a call added while it runs runs in the same pass); one-shot calls leave it.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++) {
			EventDelegate d = list[i];
			if (d == null) continue;
			d.Execute();
			int at = list.IndexOf(d);
			if (d.oneShot && at >= 0) list.RemoveAt(at);
			i = at >= 0 ? at - (d.oneShot ? 1 : 0) : i - 1;
		}
	}

	/// <summary>Makes the callback the only call of the list.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback call)
	{
		list.Clear();
		return Add(list, call);
	}

	/// <summary>Adds the callback to the list, unless it is there already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback call) { return Add(list, call, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback call, bool oneShot)
	{
		foreach (EventDelegate d in list) if (d != null && d.callback == call) return d;
		var ed = new EventDelegate(call) { oneShot = oneShot };
		list.Add(ed);
		return ed;
	}
}

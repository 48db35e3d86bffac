// Stands in for NGUI's NGUITools (the library is not here): the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Whether the object is active in the scene.</summary>
	public static bool GetActive(this GameObject go) { return go != null && go.activeInHierarchy; }
}

// Stand-in for iTween's path add-on, iTweenPath (no engine here): a component naming a list of path
// points; GetPath finds the points of a live path by its name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	/// <summary>The points of the active path of that name (any case), or null when there is none.</summary>
	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath p = FindObjectsOfType<iTweenPath>().FirstOrDefault(x => string.Equals(x.pathName, requestedName, System.StringComparison.OrdinalIgnoreCase));
		if (p == null) { Debug.Log("iTweenPath: no path named " + requestedName); return null; }
		return p.nodes.ToArray();
	}
}

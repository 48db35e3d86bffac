using UnityEngine;

/// <summary>
/// Holds no behaviour; only the Unity lifecycle stubs exist.
/// </summary>
public class AccessoryInfoWindow : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}
}

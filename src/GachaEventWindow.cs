using UnityEngine;

/// <summary>
/// Empty scene behaviour; Start and Update hold no logic, so attaching it changes nothing at
/// runtime.
/// </summary>
public class GachaEventWindow : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
	}
}

using UnityEngine;

/// <summary>
/// Target of the animation events added in BtlResultDropBox.Create; each forwards to its callback
/// if one is set.
/// </summary>
public class BtlResultDropBoxAnimation : MonoBehaviour {

    public System.Action middleCallback;
    public System.Action endCallback;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnOpenMiddle()
    {
        if (middleCallback != null)
        {
            middleCallback();
        }
    }

    public void OnOpenEnd()
    {
        if (endCallback != null)
        {
            endCallback();
        }
    }
}

/*
 * Loads every background prefab under strBGResroucePath on Awake and shows the one at
 * iBGResourceNo as a child, replacing the previous instance each time Start runs.
 */
using UnityEngine;

public class BGChange : MonoBehaviour {

	public GameObject goBGCanvas;
	public string strBGResroucePath = "BG";
	public int iBGResourceNo = 0;
	public GameObject[] sGameObjects;

	public GameObject goBG = null;

	public GameObject[] sGameObjectHides;

	// Use this for initialization
	void Awake () {
		sGameObjects = Resources.LoadAll <GameObject> (strBGResroucePath);
	}

	void Start (){
		if (sGameObjects.Length > 0) {
			if(goBG != null) {
				Destroy(goBG);
			}
			goBG = Instantiate(sGameObjects[iBGResourceNo]);
			goBG.transform.parent = this.transform;
		}
	}
	
	public void OnBGNext () {
		// The index wraps both ways; with three backgrounds, Next from 2 goes to 0 and Back from 0
		// goes to 2.
		if (iBGResourceNo < sGameObjects.Length - 1) {
			iBGResourceNo += 1;
		} else {
			iBGResourceNo = 0;
		}
		Start ();
	}
	public void OnBGBack () {
		if (iBGResourceNo > 0) {
			iBGResourceNo -= 1;
		} else {
			iBGResourceNo = sGameObjects.Length - 1;
		}
		Start ();
	}
	public void OnHide () {
		goBGCanvas.SetActive (false);
	}
	public void OnDisplay () {
        foreach (GameObject obj in sGameObjectHides)
        {
            obj.SetActive(true);
        }
	}
}

using UnityEngine;

public class StampButton : MonoBehaviour {
	public UISprite imgStamp;
	public System.Action<string> callback;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnButton() {

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		if (callback != null) {
			// The stamp is identified by its sprite name, which is also what is sent to the other
			// players.
			callback(imgStamp.spriteName);
		}

	}
}

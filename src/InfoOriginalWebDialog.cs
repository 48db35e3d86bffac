/*
 * Web page pop-up. Set clones the webViewOrigin template under this object, replacing any view
 * left from an earlier Set, and points its WebView at the URL using the TopBar view type.
 * OnBackButton plays a sound, runs the stored callback and destroys the dialog along with its
 * view.
 */
using UnityEngine;

public class InfoOriginalWebDialog : MonoBehaviour 
{
	private System.Action callback;

	public GameObject webViewOrigin;
	private GameObject webViewObject;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Set(string _url, System.Action _callback = null)
	{
		callback = _callback;
		
		// コンポーネント消す
		if(webViewObject != null)
		{
			Destroy(webViewObject);
		}

		webViewObject = Instantiate(webViewOrigin, Vector3.zero, Quaternion.identity) as GameObject;

		webViewObject.transform.SetParent(this.transform);
		// Resets local position and scale after parenting, because SetParent keeps the world
		// transform by default.
		webViewObject.transform.localPosition = Vector3.zero;
		webViewObject.transform.localScale = Vector3.one;
		webViewObject.SetActive(true);

		WebView wv = webViewObject.GetComponent<WebView>();
		wv.Url = _url;
		wv.viewtype = WebView.ViewType.TopBar;
	}

	public void OnBackButton()
	{
		SoundManager.Instance.PlaySE("button_back");

		if(callback != null)
		{
			callback();
		}

		Destroy(this.gameObject);
	}

}

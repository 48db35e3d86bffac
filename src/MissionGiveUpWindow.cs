/*
 * A dialog placed under a shared dialog root. Giving up spawns the end dialog from endDialogOrigin
 * under the same root, centres it, calls its Set and destroys this dialog, so the root stays
 * visible. Cancelling hides the root and then destroys this dialog.
 */
using UnityEngine;

public class MissionGiveUpWindow : MonoBehaviour
{
	public UISprite imgGauge;

	public UILabel lblCompleteCnt;

	/// <summary>ダイアログオブジェクト</summary>
	public GameObject missionDialogRoot;
	
	public GameObject endDialogOrigin;
	// Use this for initialization

	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}

	public void Set()
	{

	}

	public void OnGiveUpButton()
	{
		GameObject item = GameObject.Instantiate(this.endDialogOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		item.transform.SetParent(this.missionDialogRoot.transform);
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		
		item.SetActive(true);
		MissionGiveUpEndWindow giveUpEndWindow = item.GetComponent<MissionGiveUpEndWindow>();		
		giveUpEndWindow.Set();
		
		Destroy(this.gameObject);
	}

	public void OnCancelButton()
	{
		this.missionDialogRoot.SetActive(false);
		Destroy(this.gameObject);
	}
}

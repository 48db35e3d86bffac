using UnityEngine;

public class MissionGiveUpEndWindow : MonoBehaviour
{
	public UILabel lblTitle;

	/// <summary>ダイアログオブジェクト</summary>
	public GameObject missionDialogRoot;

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

	public void OnButton()
	{
		// Hides the shared dialog root along with this window, ending the give-up flow.
		this.missionDialogRoot.SetActive(false);
		Destroy(this.gameObject);
	}
}

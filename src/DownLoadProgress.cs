using UnityEngine;

public class DownLoadProgress : MonoBehaviour
{
	public UILabel lblProgressCnt;
	public UISlider progressBar;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// _progress feeds UISlider.value and is expected in 0 to 1. _bundleCnt is shown as given.
	/// </summary>
	public void UpdateProgress(float _progress , string _bundleCnt)
	{
		lblProgressCnt.text = _bundleCnt;
		progressBar.value = _progress;
	}
}

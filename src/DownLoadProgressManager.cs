/*
 * Singleton that creates the download-progress dialog from Resources and forwards progress values
 * to its DownLoadProgress component. Draw must run before UpdateProgress, because progress is
 * assigned there. Draw also resets the bar to zero with empty text. Destroy removes the dialog and
 * then this manager's own GameObject.
 */
using UnityEngine;

public class DownLoadProgressManager : SingletonMonoBehaviour<DownLoadProgressManager> 
{
	private const string Path = "Dialog/DownLoading";

	private DownLoadProgress progress;

	private void Awake()
	{
		if (this != DownLoadProgressManager.Instance)
		{
			Destroy(this);
			return;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Draw()
	{
		GameObject gObj = Instantiate(Resources.Load(Path) , Vector3.zero
		                                 , Quaternion.identity) as GameObject;
		
		if(gObj == null)
		{
			Debug.Log("gObj is null");
		}

		gObj.transform.localScale = Vector3.one;
		progress = gObj.GetComponent<DownLoadProgress>();
		progress.UpdateProgress(0.0f,string.Empty);

		Resources.UnloadUnusedAssets();
	}

	public void Destroy()
	{
		if(progress != null)
		{
			Destroy(progress.gameObject);
		}

		// Unlike the duplicate check in Awake, this removes the whole GameObject holding the
		// manager.
		Destroy(this.gameObject);
	}

	public void UpdateProgress(float _progress , string _bundleCnt)
	{
		progress.UpdateProgress(_progress, _bundleCnt);
	}
}

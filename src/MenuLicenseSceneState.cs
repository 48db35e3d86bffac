using UnityEngine;

/// <summary>
/// Registers its back handler with the shared header so the header back button returns to the menu.
/// </summary>
public class MenuLicenseSceneState : MonoBehaviour
{
    void Awake()
    {
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(this.BackButton);
    }

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}

    /// <summary>戻るボタン</summary>
    public void BackButton()
    {
        SceneControl.Load(SceneType.Menu);
    }
}

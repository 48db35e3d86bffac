using UnityEngine;
using System.Collections;
using System;

public class OptionSceneState : MonoBehaviour 
{
	public Fade fade;

	/// <summary>
	/// Static and unused in the shown code.
	/// </summary>
	private static Action bnd;

	// Use this for initialization
	void Awake () 
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);
    }
	
	// Use this for initialization
	void Start () 
	{			
		StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		// Starts fully opaque and waits 0.05 seconds before fading in, so the scene is never shown
		// before the fade begins.
		fade.SetFadeAlpha(1f);
		
		yield return new WaitForSeconds(0.05f);
		
		fade.FadeIn(0.35f, null);
	}
	
    public void BackButton()
    {
		// The menu scene loads only after the 0.35-second fade-out ends.
		fade.FadeOut(0.35f, () => {
			SceneControl.Load(SceneType.Menu, true);
		});
    }
    
}

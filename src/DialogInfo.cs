/*
 * Transient message pop-up that does not derive from DialogCommon. Set shows the text, tweens the
 * dialog's scale to one and starts a coroutine. After 1.1 seconds the coroutine runs the end
 * callback, then closes by tweening Y scale to zero and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogInfo : MonoBehaviour
{
	public GameObject dialogObj;

	[Header("----- 各ラベル -----")]
	public UILabel lblMessage;

	// ---- コールバック -----
	private System.Action endCallback;

	// Use this for initialization
	private void Start()
	{
	
	}
	
	// Update is called once per frame
	private void Update()
	{
	
	}

	public void Set(string _mes, System.Action _endCallback)
	{
		lblMessage.text = _mes;
		endCallback = _endCallback;
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, delegate (){
			Destroy(ts);
		});

		StartCoroutine(IE_EndSet());
	}

	private IEnumerator IE_EndSet()
	{
		// WaitForSeconds uses scaled time, so a timeScale of zero holds the dialog open.
		yield return new WaitForSeconds(1.1f);

		if(endCallback != null)
		{
			endCallback();
		}

		End();
	}

	// End -----
	private void End()
	{
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1.0f, 0.0f, 1.0f));
		EventDelegate.Set(ts.onFinished, delegate (){
			Destroy(this.gameObject);
		});
	}
}

/*
 * Base for pop-up dialogs. A dialog opens by tweening its Y scale from 0 to 1 over 0.1 seconds and
 * closes by tweening it back to 0. isShow is true only from the end of the opening tween until
 * End. TapOutFrame acts only while isShow is true. End closes the dialog, then destroys the whole
 * GameObject.
 */
using UnityEngine;

public class DialogCommon : MonoBehaviour
{
	public GameObject dialogObj;

	protected bool isShow;
	protected System.Action outFrameMethod;

	// Use this for initialization
	private void Start()
	{
		isShow = false;
		dialogObj.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, delegate (){
			isShow = true;
			Destroy(ts);
		});
	}

	protected virtual void Close(System.Action _callback = null)
	{
		// The closing tween is kept, because End's callback destroys the whole object anyway.
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1.0f, 0.0f, 1.0f));
		EventDelegate.Set(ts.onFinished, delegate (){
			if(_callback != null)
			{
				_callback();
			}
		});
	}

	protected virtual void Open(System.Action _callback = null)
	{
		isShow = false;
		dialogObj.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, delegate (){
			isShow = true;
			Destroy(ts);
		});		
	}

	protected virtual void End()
	{
		isShow = false;

		Close(() => {
			Destroy(this.gameObject);
		});
	}

	public void TapOutFrame()
	{
		// Ignores outside taps while the opening tween is still running or after End has begun.
		if(!isShow){return;}
		if(outFrameMethod != null)
		{
			outFrameMethod();
		}
	}

}

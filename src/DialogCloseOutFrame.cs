/*
 * Turns its object into a button that sends TapOutFrame to a target when clicked, with no receiver
 * required. The target defaults to the object's parent. DialogCommon.TapOutFrame then runs that
 * dialog's outside-tap action. Start fills in the target before Init runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCloseOutFrame : AddColliderWidgetSize
{
	public GameObject sendMessageTarget;

	// Use this for initialization
	void Start () 
	{
		if(sendMessageTarget == null)
		{
			sendMessageTarget = this.gameObject.transform.parent.gameObject;
		}
		Init();
	}

	private void DestroyParent()
	{
		sendMessageTarget.SendMessage("TapOutFrame" , null , SendMessageOptions.DontRequireReceiver);
	}

	protected override void Init()
	{
		base.Init();

		UIButton btn;

		if(GetComponent<UIButton>() == null)
		{
			btn = this.gameObject.AddComponent<UIButton>();
		}
		else
		{
			btn = GetComponent<UIButton>();
		}

		// Replaces any existing onClick entries with one delegate that calls DestroyParent by
		// name, so that method's name must not change.
		List<EventDelegate> OnClick = new List<EventDelegate>();
		
		EventDelegate Pressed = new EventDelegate();

		Pressed.target = this;
		Pressed.methodName = "DestroyParent";
		
		OnClick.Add(Pressed);
		
		btn.onClick = OnClick;

	}



}

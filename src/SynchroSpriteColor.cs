/*
 * Copies the base sprite's color onto the listed sprites and textures whenever the object is
 * pressed or released, through a UIEventTrigger that Awake finds or adds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SynchroSpriteColor : MonoBehaviour
{
	private UIEventTrigger trigger;

	[SerializeField]
	private UISprite baseSprite;

	[SerializeField]
	private UISprite[] synchroTargets;

	[SerializeField]
	private UITexture[] synchroTargetsTex;

	private void Awake()
	{
		trigger = GetComponent<UIEventTrigger>();
		if (trigger == null)
		{
			trigger = base.gameObject.AddComponent<UIEventTrigger>();
		}
		List<EventDelegate> onPress = new List<EventDelegate>();
		EventDelegate onPressEvent = new EventDelegate();
		onPressEvent.target = this;
		onPressEvent.methodName = "OnPress";
		onPress.Add(onPressEvent);
		// Assigning new lists replaces any press and release handlers already on the trigger; the
		// delegates look the methods up by name, so renaming OnPress or OnRelease breaks them.
		trigger.onPress = onPress;
		List<EventDelegate> onRelease = new List<EventDelegate>();
		EventDelegate onReleaseEvent = new EventDelegate();
		onReleaseEvent.target = this;
		onReleaseEvent.methodName = "OnRelease";
		onRelease.Add(onReleaseEvent);
		trigger.onRelease = onRelease;
	}

	public void OnPress()
	{
		CommonAct();
	}

	public void OnRelease()
	{
		CommonAct();
	}

	private void CommonAct()
	{
		// A null array is skipped; targets get the base sprite's color as it is at the moment of
		// the event.
		if (synchroTargets != null)
		{
			UISprite[] array = synchroTargets;
			foreach (UISprite target in array)
			{
				target.color = baseSprite.color;
			}
		}
		if (synchroTargetsTex == null)
		{
			return;
		}
		UITexture[] array2 = synchroTargetsTex;
		foreach (UITexture target2 in array2)
		{
			target2.color = baseSprite.color;
		}
	}
}

// Stands in for NGUI's controls: UIButtonColor, UIButton, UIEventTrigger, UIProgressBar, UISlider and
// UIInput. A tap is the messages NGUI's camera would send: a host sends "OnPress" (true, then false)
// and "OnClick" to the button's GameObject; OnClick runs the button's onClick list with
// UIButton.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The object whose widget takes the colour (and, for a button, the sprite) of the state; this one if none.</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public float duration = 0.2f;
	[SerializeField] Color mDefaultColor = Color.white;
	State mState;
	bool mInit;

	/// <summary>The colour of the Normal state: the widget's own colour at first use.</summary>
	public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; } }
	public State state { get { return mState; } set { Init(); mState = value; OnState(value); } }

	protected void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = TargetWidget<UIWidget>();
		if (w != null) mDefaultColor = w.color;
		OnInit();
	}
	protected virtual void OnInit() { }
	protected T TargetWidget<T>() where T : UIWidget
	{
		T[] all = tweenTarget != null ? tweenTarget.GetComponents<T>() : null;
		return all != null && all.Length > 0 ? all[0] : null;
	}

	/// <summary>Tweens the target's colour to that of the state.</summary>
	protected virtual void OnState(State s)
	{
		Color c = s == State.Hover ? hover : s == State.Pressed ? pressed : mDefaultColor;
		UIWidget w = TargetWidget<UIWidget>();
		if (w == null) return;
		if (duration > 0f && isActiveAndEnabled) TweenColor.Begin(tweenTarget, duration, c);
		else w.color = c;
	}

	/// <summary>The press message (true when the finger goes down, false when it lifts).</summary>
	public void OnPress(bool isPressed)
	{
		if (isActiveAndEnabled) state = isPressed ? State.Pressed : State.Normal;
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>The sprite of the Normal state: the target sprite's own at first use. Setting it shows it.</summary>
	public string normalSprite
	{
		get { Init(); return mNormalSprite; }
		set { Init(); mNormalSprite = value; if (state == State.Normal) ShowSprite(value); }
	}

	protected override void OnInit()
	{
		UISprite s = TargetWidget<UISprite>();
		if (string.IsNullOrEmpty(mNormalSprite) && s != null) mNormalSprite = s.spriteName;
	}

	protected override void OnState(State s)
	{
		base.OnState(s);
		ShowSprite(s == State.Hover ? hoverSprite : s == State.Pressed ? pressedSprite : s == State.Disabled ? disabledSprite : mNormalSprite);
	}

	void ShowSprite(string name)
	{
		UISprite s = TargetWidget<UISprite>();
		if (s != null && !string.IsNullOrEmpty(name)) s.spriteName = name;
	}

	/// <summary>The tap: runs the onClick list with current set to this button.</summary>
	public void OnClick()
	{
		if (!isActiveAndEnabled) return;
		UIButton before = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = before; }
	}
}

/// <summary>Runs its lists on the press and click messages.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick()
	{
		if (isActiveAndEnabled) EventDelegate.Execute(onClick);
	}

	public void OnPress(bool isPressed)
	{
		if (isActiveAndEnabled) EventDelegate.Execute(isPressed ? onPress : onRelease);
	}
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	/// <summary>0 to 1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] string mValue = "";
	[SerializeField] UILabel mLabel;

	/// <summary>The label that shows the text: the one under the input, made if there is none.</summary>
	public UILabel label
	{
		get {
			if (mLabel == null) {
				UILabel[] found = GetComponentsInChildren<UILabel>(true);
				if (found.Length > 0) mLabel = found[0];
				else {
					var go = new GameObject("Label");
					go.transform.SetParent(transform, false);
					mLabel = go.AddComponent<UILabel>();
				}
			}
			return mLabel;
		}
		set { mLabel = value; }
	}

	/// <summary>The typed text; a change shows it on the label and runs onChange.</summary>
	public string value
	{
		get { return mValue; }
		set {
			value = value ?? "";
			if (value == mValue) return;
			mValue = value;
			label.text = value;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>The return key: runs onSubmit.</summary>
	public void Submit() { EventDelegate.Execute(onSubmit); }
}

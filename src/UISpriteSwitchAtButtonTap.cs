/*
 * Swaps between a base sprite and a tap sprite as the button's state changes, and hides the listed
 * objects while the button is pressed. Awake snapshots the color tween's settings. Update watches
 * the button state each frame and, on leaving the pressed state, restores that snapshot and
 * re-enables the tween.
 */
using UnityEngine;

public class UISpriteSwitchAtButtonTap : MonoBehaviour
{
	private struct TweenerValues
	{
		public AnimationCurve curve;

		public UITweener.Style style;

		public Color fromColor;

		public Color toColor;

		public float duration;
	}

	private UIButton thisBtn;

	private UIButtonColor.State savedState;

	private AnimationCurve curve;

	private UITweener.Style style;

	private Color fromColor;

	private Color toColor;

	private float duration;

	[SerializeField]
	private UISprite baseSprite;

	[SerializeField]
	private UISprite tapSprite;

	[SerializeField]
	private TweenColor cutTargetTweenColor;

	/// <summary>
	/// Settings of cutTargetTweenColor, captured in Awake and written back by ResetTweenColor.
	/// </summary>
	private TweenerValues colorValue;

	[SerializeField]
	private TweenAlpha cutTargetTweenAlpha;

	[SerializeField]
	private GameObject[] cutTargetObjs;

	private bool isInit;

	private void Awake()
	{
		thisBtn = GetComponent<UIButton>();
		if (baseSprite != null && tapSprite != null)
		{
			baseSprite.enabled = true;
			tapSprite.enabled = false;
		}
		if (cutTargetTweenColor != null)
		{
			SetTweenColor();
		}
	}

	private void Update()
	{
		// On the first frame the button is forced to Normal, so the state comparison starts from a
		// known value.
		if (!isInit)
		{
			if (thisBtn != null)
			{
				thisBtn.state = UIButtonColor.State.Normal;
			}
			savedState = UIButtonColor.State.Normal;
			isInit = true;
		}
		if (baseSprite != null && tapSprite != null && savedState != thisBtn.state)
		{
			savedState = thisBtn.state;
			// savedState still records Hover, so a move from Hover back to Normal counts as a
			// change and runs the restore branch.
			if (savedState == UIButtonColor.State.Hover)
			{
				return;
			}
			if (savedState == UIButtonColor.State.Pressed)
			{
				baseSprite.enabled = false;
				tapSprite.enabled = true;
				if (cutTargetObjs != null)
				{
					GameObject[] array = cutTargetObjs;
					foreach (GameObject target in array)
					{
						target.SetActive(false);
					}
				}
			}
			else
			{
				// Normal, Disabled or any other non-pressed state shows the base sprite, resets
				// the tween to its Awake settings before enabling it, and reactivates the hidden
				// objects.
				baseSprite.enabled = true;
				tapSprite.enabled = false;
				if (cutTargetTweenColor != null)
				{
					ResetTweenColor();
					cutTargetTweenColor.enabled = true;
				}
				if (cutTargetObjs != null)
				{
					GameObject[] array2 = cutTargetObjs;
					foreach (GameObject target2 in array2)
					{
						target2.SetActive(true);
					}
				}
			}
		}
	}

	private void SetTweenColor()
	{
		colorValue.curve = cutTargetTweenColor.animationCurve;
		colorValue.style = cutTargetTweenColor.style;
		colorValue.fromColor = cutTargetTweenColor.from;
		colorValue.toColor = cutTargetTweenColor.to;
		colorValue.duration = cutTargetTweenColor.duration;
	}

	private void ResetTweenColor()
	{
		cutTargetTweenColor.animationCurve = colorValue.curve;
		cutTargetTweenColor.style = colorValue.style;
		cutTargetTweenColor.from = colorValue.fromColor;
		cutTargetTweenColor.to = colorValue.toColor;
		cutTargetTweenColor.duration = colorValue.duration;
	}
}

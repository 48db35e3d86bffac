/*
 * On Awake, sets the button's state colors so that a press shows as a gray level, and gives the
 * sprite on its tween target one of three materials.
 */
using UnityEngine;

public class OverrideDoubleColorSetting : MonoBehaviour
{
	[SerializeField]
	private Material doubleColor;

	[SerializeField]
	private Material doubleColor1;

	[SerializeField]
	private Material doubleColor2;

	[SerializeField]
	private bool isNGUIScrooll;

	[SerializeField]
	private bool isNGUIScroollHorizontal;

	[SerializeField]
	private float shineValue = 0.5f;

	private void Awake()
	{
		UIButton btn = GetComponent<UIButton>();
		if (btn == null)
		{
			Debug.LogWarning("OverrideDoubleColorSetting, UIButton is Null");
			return;
		}
		// Zero duration makes color changes instant; the normal and hover colors stay black.
		btn.duration = 0f;
		btn.defaultColor = Color.black;
		btn.hover = Color.black;
		// Clamped to 0..1, so 1.5 presses at white and -0.2 at black.
		if (shineValue < 0f)
		{
			shineValue = 0f;
		}
		if (shineValue > 1f)
		{
			shineValue = 1f;
		}
		btn.pressed = new Color(shineValue, shineValue, shineValue);
		GameObject goSprite = btn.tweenTarget;
		if (goSprite == null)
		{
			Debug.LogWarning("OverrideDoubleColorSetting, tweenTarget is Null");
			return;
		}
		UISprite sprite = goSprite.GetComponent<UISprite>();
		if (sprite == null)
		{
			Debug.LogWarning("OverrideDoubleColorSetting, UISprite in tweenTarget is Null");
			return;
		}
		// The first flag wins when both are set; each early return above still leaves the button
		// colors applied.
		if (isNGUIScrooll)
		{
			sprite.material = doubleColor1;
		}
		else if (isNGUIScroollHorizontal)
		{
			sprite.material = doubleColor2;
		}
		else
		{
			sprite.material = doubleColor;
		}
	}
}

/*
 * Each frame eases two RectTransforms toward the layout of the current mode. Mode 0 targets y 317
 * and height 265; mode 1 targets y 51 and height 0. OnModeNext and OnModeBack cycle between the
 * two modes with wraparound.
 */
using UnityEngine;

public class UIMode : MonoBehaviour
{
	public int			iUIMode;			// UIモード
	public RectTransform	sRectTransform2;
	public RectTransform	sRectTransform3;
	public float			fUISpped = 5f;


	void Update ()
	{

		// ノーマルUI
		if (iUIMode == 0)
		{
			// Each frame covers a fraction fUISpped × deltaTime of the remaining distance, about 5
			// × 0.016 ≈ 8% at 60 fps; Lerp clamps fractions above 1. Mode values other than 0 or 1
			// leave both transforms where they are.
			sRectTransform3.anchoredPosition = Vector2.Lerp(sRectTransform3.anchoredPosition,
				new Vector3(sRectTransform3.anchoredPosition.x, 317f), fUISpped * Time.deltaTime);

			sRectTransform2.sizeDelta = Vector2.Lerp(sRectTransform2.sizeDelta,
				new Vector2(sRectTransform2.sizeDelta.x, 265f), fUISpped * Time.deltaTime);
		}

		// ミニ
		if (iUIMode == 1)
		{
			sRectTransform3.anchoredPosition = Vector2.Lerp(sRectTransform3.anchoredPosition,
				new Vector3(sRectTransform3.anchoredPosition.x, 51f), fUISpped * Time.deltaTime);

			sRectTransform2.sizeDelta = Vector2.Lerp(sRectTransform2.sizeDelta,
				new Vector2(sRectTransform2.sizeDelta.x, 0), fUISpped * Time.deltaTime);
		}

	}

	public void OnModeNext()
	{
		iUIMode ++;
		if (iUIMode > 1)
		{
			iUIMode = 0;
		}
	}

	public void OnModeBack()
	{
		iUIMode --;
		if (iUIMode < 0)
		{
			iUIMode = 1;
		}
	}

	public void OnModeHide()
	{
		gameObject.SetActive(false);
	}
}

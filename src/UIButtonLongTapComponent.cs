using System;
using UnityEngine;

/// <summary>
/// 長押しボタン: calls OnLongTap once the button has been held down for longTapTime seconds.
/// </summary>
public class UIButtonLongTapComponent : MonoBehaviour
{
	public float longTapTime = 0.5f;
	public Action OnLongTap;

	float pressTime = -1f;

	void OnPress(bool _isPressed)
	{
		pressTime = _isPressed ? 0f : -1f;
	}

	void Update()
	{
		if (pressTime < 0f) { return; }
		pressTime += Time.deltaTime;
		if (pressTime >= longTapTime) {
			pressTime = -1f;
			if (OnLongTap != null) { OnLongTap(); }
		}
	}
}

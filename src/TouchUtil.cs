using UnityEngine;

/// <summary>
/// タッチ入力: the first touch, or the left mouse button when nothing touches. While isTouchOff is
/// set (tutorial steps) no touch is reported.
/// </summary>
public static class TouchUtil
{
	public static bool isTouchOff = false;

	/// <summary>
	/// Phase of the touch: Began, Moved (also while held still), Ended (also cancelled), or none
	/// (TouchInfo -1).
	/// </summary>
	public static TouchInfo GetTouch()
	{
		const TouchInfo none = (TouchInfo)(-1);
		if (isTouchOff) return none;
		if (Input.touchCount > 0) {
			switch (Input.GetTouch(0).phase) {
			case TouchPhase.Began: return TouchInfo.Began;
			case TouchPhase.Ended:
			case TouchPhase.Canceled: return TouchInfo.Ended;
			default: return TouchInfo.Moved;
			}
		}
		if (Input.GetMouseButtonDown(0)) return TouchInfo.Began;
		if (Input.GetMouseButtonUp(0)) return TouchInfo.Ended;
		if (Input.GetMouseButton(0)) return TouchInfo.Moved;
		return none;
	}

	/// <summary> Screen position of the touch (or the mouse). </summary>
	public static Vector3 GetTouchPosition()
	{
		if (Input.touchCount > 0) {
			Vector2 pos = Input.GetTouch(0).position;
			return new Vector3(pos.x, pos.y, 0f);
		}
		return Input.mousePosition;
	}

	public static Vector3 GetTouchWorldPosition(Camera _camera)
	{
		return _camera.ScreenToWorldPoint(GetTouchPosition());
	}
}

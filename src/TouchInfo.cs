/// <summary>
/// タッチ状態 (TouchUtil.GetTouch; same numbers as TouchPhase, None when nothing touches)
/// </summary>
public enum TouchInfo {
	None = -1,
	Began = 0,
	Moved = 1,
	Ended = 3,
}

/// <summary>
/// 自由スクロールのセルのドラッグ: drags the list's scroll view (turned off to hold a cell still).
/// </summary>
public class FreeDragScrollView : UIDragScrollView
{
}

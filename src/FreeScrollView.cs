/// <summary>
/// 自由スクロールのスクロールビュー: the scroll view of the FreeScrollGrid lists.
/// </summary>
public class FreeScrollView : UIScrollView
{
}

/// <summary>
/// 共通定義
/// </summary>
public class GameCore
{
	/// <summary> マルチ部屋の公開設定 (isOpenRoom) </summary>
	public enum RoomType { Open, Friend, Close }
}

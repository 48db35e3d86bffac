/// <summary>
/// ゲームデータの列挙体
/// </summary>
namespace GameDataEnum
{
	/// <summary>
	/// フレンド状態 (server status: 0 after a request is sent, 2 after it is approved)
	/// </summary>
	public enum FriendState {
		NONE = 0,
		UNAPPROVED = 1,
		FRIENDS = 2,
		NO_FRIENDS = 3,
	}
}

/// <summary>
/// フレンド詳細のタイプ
/// </summary>
public enum FriendDetailType {
	/// <summary>
	/// フレンド
	/// </summary>
	Friend,
	/// <summary>
	/// 非フレンド
	/// </summary>
	NoFriend,
}

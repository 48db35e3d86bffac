/// <summary>
/// フレンド一覧でのソート
/// </summary>
public enum FriendSortType {
	/// <summary>
	/// 最終ログイン
	/// </summary>
	Time,
	/// <summary>
	/// ユーザーLv
	/// </summary>
	UserLv,
	/// <summary>
	/// ユニットLv
	/// </summary>
	UnitLv,
}

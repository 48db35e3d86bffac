/// <summary>
/// フレンドリストの状態
/// </summary>
public enum FLType {
	/// <summary>
	/// 通常
	/// </summary>
	Normal,
	/// <summary>
	/// 承認待ち
	/// </summary>
	Approval,
	/// <summary>
	/// 申請中
	/// </summary>
	Applying,
	/// <summary>
	/// ユニット譲渡
	/// </summary>
	Donation,
}

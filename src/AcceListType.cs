/// <summary>
/// リストのタイプ
/// </summary>
public enum AcceListType {
	/// <summary>
	/// 通常
	/// </summary>
	Normal,
	/// <summary>
	/// 錬成
	/// </summary>
	Strengthening,
}

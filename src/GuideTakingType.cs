/// <summary>
/// 図鑑入手状態
/// </summary>
public enum GuideTakingType {
	/// <summary>
	/// -1 means neither met nor obtained; Encount stays at 0.
	/// </summary>
	None = -1,
	
	/// <summary>
	/// 遭遇済み
	/// </summary>
	Encount = 0,
	
	/// <summary>
	/// 入手済み
	/// </summary>
	Get,
}

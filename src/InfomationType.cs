/// <summary>
/// インフォメーションタイプ
/// </summary>
public enum InfomationType {
	/// <summary>
	/// イベント
	/// </summary>
	Event,
	/// <summary>
	/// ニュース
	/// </summary>
	News,
	/// <summary>
	/// お詫び
	/// </summary>
	Apologize,
	/// <summary>
	/// 重要
	/// </summary>
	Important,
	/// <summary>
	/// アップデート
	/// </summary>
	Update,
}

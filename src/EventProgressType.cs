/// <summary>
/// イベント進行タイプ
/// </summary>
public enum EventProgressType {
	/// <summary>
	/// メイン
	/// </summary>
	Main = 1,
	/// <summary>
	/// イベント・無
	/// </summary>
	EventNon,
	/// <summary>
	/// イベント・炎
	/// </summary>
	EventFire,
	/// <summary>
	/// イベント・水
	/// </summary>
	EventWater,
	/// <summary>
	/// イベント・地
	/// </summary>
	EventEarth,
	/// <summary>
	/// イベント・風
	/// </summary>
	EventWind,
	/// <summary>
	/// イベント・光
	/// </summary>
	EventLight,
	/// <summary>
	/// イベント・闇
	/// </summary>
	EventDark,
}

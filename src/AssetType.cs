/// <summary>
/// アセットパスのタイプ
/// </summary>
public enum AssetType {
	/// <summary>
	/// アセットバンドル
	/// </summary>
	AssetBundle,
	/// <summary>
	/// Voice
	/// </summary>
	Voice,
	/// <summary>
	/// Movie
	/// </summary>
	Movie,
	/// <summary>
	/// Sound
	/// </summary>
	Sound,
	/// <summary>
	/// Story
	/// </summary>
	Story,
}

/// <summary>
/// 称号の種類
/// </summary>
public enum ArenaHonorType {
	/// <summary>
	/// Numbering starts at 1, so 0 matches no honor type.
	/// </summary>
	Class = 1,
	Point = 2,
	Win = 3,
	EntryCnt = 4,
}

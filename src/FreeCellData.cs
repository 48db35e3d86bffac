using System;

/// <summary>
/// 自由オブジェクトの状態を示すデータIF
/// </summary>
public interface FreeCellData {
	/// <summary>
	/// オブジェクトをどの場所においておくか
	/// </summary>
	int Index {
		get;
		// Writable so callers can move the object to another slot.
		set;
	}
}

/// <summary>
/// リストの種類
/// </summary>
public enum ItemListType {
	/// <summary>
	/// 通常
	/// </summary>
	Normal = 0,
	/// <summary>
	/// 元素の種
	/// </summary>
	Element,
	/// <summary>
	/// 装備品
	/// </summary>
	Equip,
	/// <summary>
	/// 陣形
	/// </summary>
	Formation,
}

/// <summary>
/// データ定義
/// </summary>
public static class DataDefine
{
	/// <summary>
	/// プレゼントアイテムの種類: an item type number, cast from and passed as an int.
	/// </summary>
	public struct PresentItemType {
		public const int PresentItem_Accessory = (int)ItemData.BaseType.ACCESSORY;
		int value;
		public static explicit operator PresentItemType(int _value) { return new PresentItemType { value = _value }; }
		public static implicit operator int(PresentItemType _type) { return _type.value; }
	}
}

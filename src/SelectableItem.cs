/// <summary>
/// 選択できる素材
/// </summary>
public static class SelectableItem
{
	/// <summary>
	/// 素材の種類 (UpgradeMaterial.item_type)
	/// </summary>
	public enum Type {
		Accessory = (int)ItemData.BaseType.ACCESSORY,
	}
}

/*
 * Request body for the upgrade call, serialized with JsonUtility: the target accessory and each
 * material.
 */
using System.Collections.Generic;

public class ReqUpgradeAccessory {
	public uint user_id;
	public int target_unique_accessory_id;
	public List<MaterialItem> material_items;

    [System.Serializable]
	public class MaterialItem{
		public int item_type;
		public int unique_accessory_id;
	}
}

/*
 * Holds a battle item's display and effect values, copied from a MasterBattleItem record by the
 * static GetItemStatus factory. The enums name the integer effect, target-range and element codes,
 * and status effect ids are parsed from a bracketed, comma-separated string.
 */
using System;
using System.Collections.Generic;

public class BtlItemStatus
{
    public int itemIndex;
    public int item_id;
    public int item_type;
    public string name;
    public string detail;
    public int rarity;

    public ItemEffType effectType;
    public ItemBounds bounds;

    public List<int> statusEffectIds;

    public float value;
    public int valueType;

    public int specialEffect;
    public ItemElementAttribute elementAttribute;

    public enum ItemEffType
    {
        None = 0,
        Attack = 1,
        Recovery = 2,
        Buff = 3,
        Resuscitation = 4,
        Debuff = 5
    }

    public enum ItemBounds
    {
        None = 0,
        Mine = 1,
        One = 2,
        All = 3,
        EneOne = 4,
        EneAll = 5
    }

    public enum ItemElementAttribute
    {
        Nothing = 0,
        Fire = 1,
        Water = 2,
        Earth = 3,
        Wind = 4,
        Light = 5,
        Darkness = 6,
    }

    /// <summary>
    /// itemData and its status_effect_ids must be non-null, because the string's Length is read
    /// directly.
    /// </summary>
    public static BtlItemStatus GetItemStatus(int _index, MasterBattleItem.Param itemData)
    {
        BtlItemStatus itemStatus = new BtlItemStatus();
        itemStatus.itemIndex = _index;
        itemStatus.item_id = itemData.item_id;
        itemStatus.item_type = itemData.item_type;
        itemStatus.name = itemData.name;
        itemStatus.detail = itemData.short_desc;
        itemStatus.rarity = itemData.rarity;
        // Enum casts do no range check, so an undefined code is kept as its raw number.
        itemStatus.effectType = (ItemEffType) itemData.effect_type;
        itemStatus.bounds = (ItemBounds) itemData.bounds;
        itemStatus.value = itemData.value;
        itemStatus.valueType = itemData.value_type;
        itemStatus.specialEffect = itemData.special_effect;
        itemStatus.elementAttribute = (ItemElementAttribute) itemData.element_attribute;
        itemStatus.statusEffectIds = new List<int>();

        // The first and last characters are cut and the rest is split on commas. Example: "[3,7]"
        // gives 3 and 7, while "[]" leaves one empty piece, which is skipped. Any other piece must
        // parse as an int or int.Parse throws.
        string statusEffectIdsStr = itemData.status_effect_ids;
        if (statusEffectIdsStr.Length > 1)
        {
            //先頭と末尾の文字を削除
            statusEffectIdsStr = statusEffectIdsStr.Substring(1);
            statusEffectIdsStr = statusEffectIdsStr.Remove(statusEffectIdsStr.Length - 1);
            string[] ids = statusEffectIdsStr.Split(',');
            foreach (var id in ids)
            {
                if (id != string.Empty)
                {
                    itemStatus.statusEffectIds.Add(int.Parse(id));
                }
            }
        }

        return itemStatus;
    }
}

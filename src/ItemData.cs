/// <summary>
/// アイテムの機能面のデータのみ格納
/// </summary>
public class ItemData
{
    /// <summary>
    /// Server-side id of the owned entry. ItemBox merges and matches on it, and it stays 0 for
    /// entries made by ItemBox.AddItem or the static GetItemData.
    /// </summary>
    public int uniqueId;
    public int itemId;
    /// <summary>
    /// Type number compared against the ItemType constants; ItemBox switches on it to pick the
    /// master table.
    /// </summary>
    public byte itemType;
    public string name;
    public int rarity;
    public string desc;
    /// <summary>
    /// Owned quantity; ItemBox removes an entry when a decrease brings this to zero or below.
    /// </summary>
    public int count;
    public uint formationId;
    public byte no;
    public byte editType;
    public int set_limit_num;
    public int price;
    public int index;
    public string effectName;
    /// <summary>
    /// Reading of the name, used by ItemBox's name sort; every master-table branch fills it.
    /// </summary>
    public string hira_name;
    /// <summary>
    /// Filled only when an entry is built from a raw five-field record in
    /// ItemBox.AddData(string[]).
    /// </summary>
    public uint userId;
    public int listIndex;
    public int ticket_type;
    public int ticket_icon_id;

    /// <summary>
    /// アイテム種類 (item_type numbers, as GameDataManager.GetItemSpriteType; the global ItemType names this class)
    /// </summary>
    public static class ItemType {
        /// <summary>
        /// Several names are aliases of the same number: Ticket and CHANGE_TICKET are 15, Item is
        /// 6, Cost is 5, RareCost is 17 and LimitCost is 18. Because of this, a switch cannot list
        /// both an alias and its original as cases.
        /// </summary>
        public const int 進化素材_ユニット = 3, 進化素材_アクセサリ = 4, 経験値素材 = 5, バトルアイテム = 6, 調合素材 = 7, ルーン素材_アクティブ = 8, ルーン素材_パッシブ = 9,
            チケット = 15, 回復アイテム = 16, アクセサリ経験値素材 = 17, 育成アイテムforユニット = 18, Ticket = チケット, CHANGE_TICKET = チケット,
            Item = バトルアイテム, Cost = 経験値素材, RareCost = アクセサリ経験値素材, LimitCost = 育成アイテムforユニット,
            Ind = 1, Ex = 2;    // ids of the gacha tickets that are exchanged for a unit (GachaView)
    }
    /// <summary>
    /// 報酬・レシピの種類 (2 accessory, 10/11 active/passive skill)
    /// </summary>
    public enum BaseType { ACCESSORY = 2, SKILL_ACTIVE = 10, SKILL_PASSIVE = 11 }

    /// <summary>
    /// Copies field by field into this instance; userId and ticket_icon_id are not copied, and the
    /// string fields end up referring to the same string objects.
    /// </summary>
    public void DataCopy(ItemData _data)
    {
        uniqueId = _data.uniqueId;
        itemId = _data.itemId;
        itemType = _data.itemType;
        name = _data.name;
        rarity = _data.rarity;
        desc = _data.desc;
        count = _data.count;
        formationId = _data.formationId;
        no = _data.no;
        editType = _data.editType;
        price = _data.price;
        index = _data.index;
        effectName = _data.effectName;
        set_limit_num = _data.set_limit_num;
        hira_name = _data.hira_name;
        listIndex = _data.listIndex;
        ticket_type = _data.ticket_type;
    }

    /// <summary>
    /// Builds a standalone entry from master data alone. count and uniqueId stay 0, and itemId and
    /// itemType come from the master row rather than from the arguments. A type with no case
    /// returns an entry whose fields are all defaults.
    /// </summary>
    public static ItemData GetItemData(int _type, int _id)
    {
        ItemData item = new ItemData();

        //アイテム名の取得
        switch (_type)
        {
            // The evolution and rune cases pass the type to the lookup because one table serves
            // both variants.
            case (int)ItemType.進化素材_ユニット:
            case (int)ItemType.進化素材_アクセサリ:
            {
                MasterEvolutionMaterial.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvoMaterial(_type, _id);
                item.name = json_data.name;
                item.hira_name = json_data.hira_name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
            }
                break;
                
            case (int)ItemType.経験値素材:
            {
                MasterExperienceMaterial.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExpMaterial(_id);
                item.name = json_data.name;
                item.hira_name = json_data.hira_name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
            }
                break;

            case (int)ItemType.バトルアイテム:
            {
                MasterBattleItem.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(_id);
                item.name = json_data.name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
                item.effectName = json_data.effect_names;
                item.set_limit_num = json_data.set_limit_num;



            }
                break;
                
            case (int)ItemType.調合素材:
            {
                MasterPreparationMaterial.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompoundingMaterial(_id);
                item.name = json_data.name;
                item.hira_name = json_data.hira_name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
            }
                break;
            
            case (int)ItemType.ルーン素材_アクティブ:
            case (int)ItemType.ルーン素材_パッシブ:
            {
                MasterRuneMaterial.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRuneMaterial(_type, _id);
                item.name = json_data.name;
                item.hira_name = json_data.hira_name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
            }
                break;
            
            case (int)ItemType.チケット:
            {
                MasterTicket.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(_id);
                item.name = json_data.name;
                item.hira_name = json_data.hira_name;
                item.desc = json_data.desc;
                // Tickets also carry ticket_type and icon_id, and the recovery case below uses
                // long_desc instead of short_desc.
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = json_data.rarity;
                item.ticket_type = json_data.ticket_type;
                item.ticket_icon_id = json_data.icon_id;
            }
                break;

            case (int)ItemType.回復アイテム:
            {
                MasterRecoveryItem.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecoveryItem(_id);
                item.name = json_data.name;
                item.hira_name = json_data.hira_name;
                item.desc = json_data.long_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = json_data.rarity;
            }
                break;

            case (int)ItemType.アクセサリ経験値素材:
            {
                MasterAccessoryExperienceMaterial.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceExpMaterial(_id);
                item.name = json_data.name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
            }
                break;

            case (int)ItemType.育成アイテムforユニット:
            {
                MasterUpgradedTrustItemForUnit.Param json_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(_id);
                item.name = json_data.name;
                item.desc = json_data.short_desc;
                item.itemId = json_data.item_id;
                item.itemType = (byte)json_data.item_type;
                item.rarity = (byte)json_data.rarity;
                item.hira_name = json_data.hira_name;
            }
                break;

            default:
                break;
        }

        return item;
    }

    /// <summary>
    /// Asks MasterDataManager for the sale price keyed by this entry's current itemType and itemId;
    /// nothing is cached.
    /// </summary>
    public int GetSalePrice()
    {
        return SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemSalePrice(itemType, itemId);

    }
}

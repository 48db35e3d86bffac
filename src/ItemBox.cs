/*
 * Holds the player's owned items as a list of ItemData and keeps it in step with server responses.
 * Entries arrive either as typed response records or as text in which '@' separates records and
 * ',' separates fields. Each path parses the values and fills the display fields (name, reading,
 * description, rarity) from the MasterDataManager table for the item's type. It then merges into,
 * replaces or appends to the shared items list. Lookup and Decrease methods find entries by type
 * and id, and the Decrease methods remove an entry once its count reaches zero or below. The list
 * methods filter and sort that same list for display, and a Construct overload that creates the
 * list must run before anything else reads it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテムボックス
/// </summary>
public class ItemBox
{
    /// <summary>
    /// Shared by every method. It stays null until Construct(List&lt;ResItemBoxInfo&gt;) or
    /// Construct(string) creates it and becomes null again after ClearData, and no method checks it
    /// for null before enumerating it. Entries are references, so lists returned by the getters
    /// point at the same ItemData objects.
    /// </summary>
    public List<ItemData> items;

    /// <summary>
    /// Largest count SplitItemCnt puts in one piece; a count of 2000 becomes pieces of 999, 999 and
    /// 2.
    /// </summary>
    const int MaxItemCnt = 999;


    /// <summary>
    /// アイテムデータ構築------------------------------------------
    /// </summary>
    /// <param name="_list"></param>
    public void Construct(List<ResItemBoxInfo> _list)
    {
        // Emptying the old list before replacing it also empties it for anyone still holding it,
        // such as a caller that kept the list returned by GetItemList(SortType), which is this
        // field itself.
        if (items != null)
        {
            items.Clear();
        }
        items = new List<ItemData>();

        // Each record passes through AddData(ResItemBoxInfo) with isUnique 0. Two records with the
        // same id are therefore folded into one entry with their counts summed, and a merged total
        // of zero or below drops the entry.
        foreach (ResItemBoxInfo box in _list)
        {
            AddData(box);
        }

        if (items.Count > 1)
        {
            // Orders by itemId and then by uniqueId, so entries of the same item sit together in
            // server-id order; for example (itemId 5, uniqueId 9) comes before (5, 12), which
            // comes before (7, 1). Lists of zero or one entry skip the sort.
            items.Sort((a, b) =>
           {
               int sort = a.itemId - b.itemId;
               return sort != 0 ? sort : a.uniqueId - b.uniqueId;
           });
        }
    }

    /// <summary>
    /// Rebuilds the box from text. Unlike the typed-list overload it does not merge duplicate ids
    /// and does not sort, so entries keep the order they have in the string.
    /// </summary>
    public void Construct(string _list)
    {
        if (items != null)
        {
            items.Clear();
        }
        items = new List<ItemData>();

        // An empty string leaves an empty but non-null list; a null string is not equal to
        // string.Empty and fails at Split.
        if (_list == string.Empty)
        {
            return;
        }
        Debug.Log("item_box : " + _list);

        List<string[]> param = new List<string[]>();
        // Records are separated by '@' and fields within a record by ','. A trailing '@' yields an
        // empty record whose int.Parse throws FormatException, and the entries parsed before it
        // stay in the list.
        string[] responses = _list.Split('@');
        foreach (string response in responses)
        {
            string[] items = response.Split(',');
            param.Add(items);
        }

        foreach (string[] p in param)
        {
            // Each record needs at least five fields (id, user id, item type, item id, count); a
            // shorter record throws IndexOutOfRangeException.
            AddData(p);
        }
    }

    /// <summary>
    /// アイテムデータ構築------------------------------------------
    /// </summary>
    /// <param name="_list"></param>
    public void Construct(List<ResMaterialBoxInfo> _list)
    {
        // Appends to the current list without clearing or recreating it, so items must already be
        // non-null. Records merge by id through AddData(ResMaterialBoxInfo), and the whole list,
        // including entries from earlier calls, is then re-sorted by itemId and uniqueId.
        foreach (ResMaterialBoxInfo box in _list)
        {
            AddData(box);
        }

        if (items.Count > 1)
        {
            items.Sort((a, b) =>
           {
               int sort = a.itemId - b.itemId;
               return sort != 0 ? sort : a.uniqueId - b.uniqueId;
           });
        }
    }

    /// <summary>
    /// Leaves items null, so every method that enumerates it throws NullReferenceException until a
    /// Construct overload that creates the list runs again;
    /// Construct(List&lt;ResMaterialBoxInfo&gt;) does not create it.
    /// </summary>
    public void ClearData()
    {
        if (items != null)
        {
            items.Clear();
        }
        items = null;
    }

    /// <summary>
    /// アイテムの所持数が上限を超えている場合は、上限に沿った数で分割したリストを返す
    /// </summary>
    /// <param name="_cnt"></param>
    /// <returns></returns>
    public List<int> SplitItemCnt(int _cnt)
    {
        // Cuts a count into pieces of at most MaxItemCnt. For example, 2500 gives [999, 999, 502],
        // 999 gives [999] and 998 gives [998]. Zero or any negative count gives an empty list.
        List<int> splitList = new List<int>();
        int tempCnt = _cnt;

        // Integer division truncates, so 2500 / 999 gives 2 full pieces and leaves the remainder
        // in tempCnt.
        int splitNum = tempCnt / MaxItemCnt;
        if (splitNum > 0)
        {
            for (int i = 0; i < splitNum; i++)
            {
                tempCnt -= MaxItemCnt;
                splitList.Add(MaxItemCnt);
            }
        }

        // Adds the remainder only when it is positive, so an exact multiple such as 1998 ends with
        // two pieces and no zero piece.
        if (tempCnt > 0)
        {
            splitList.Add(tempCnt);
        }

        return splitList;
    }

    /// <summary>
    /// アイテムの追加
    /// 上限数を超えている場合、分割して一つずつ追加する
    /// </summary>
    /// <param name="_data"></param>
    private void AddSplitData(ItemData _data)
    {
        // Fits an oversized stack into MaxItemCnt pieces. Every piece except the last is added to
        // items as a fresh copy, while the last piece's count is written back into _data, which
        // this method never adds itself, so the caller must add _data. For count 2500, two copies
        // of 999 are added and _data keeps 502. An empty split leaves _data unchanged and adds
        // nothing.
        List<int> splitList = SplitItemCnt(_data.count);
        
        int idx = 0;
        
        // 上限数を超えているかチェック
        foreach (int count in splitList)
        {
            idx++;
            
            // 最後の要素は最初に作ったデータを登録
            if (idx == splitList.Count)
            {
                _data.count = count;
                break;
            }
            
            // 上限数を超えている場合、作成したデータを別に追加
            ItemData newItem = new ItemData();
            // DataCopy brings over ids, display text and list fields but not userId or
            // ticket_icon_id, so those stay at their defaults on each copy.
            newItem.DataCopy(_data);
            newItem.count = count;
            items.Add(newItem);
        }
    }
    

    // アイテムの追加
    public void AddData(ResItemBoxInfo _info)
    {
        // isUnique 0 makes AddData merge into any entry with the same uniqueId instead of adding a
        // second one; user_id is not passed on.
        AddData(_info.id, _info.item_id, _info.item_type, _info.count, 0);
    }
    // 調合素材アイテムの追加
    public void AddData(ResMaterialBoxInfo _info)
    {
        // Material records carry no type, so every one is stored as ItemType.調合素材 and looked up in
        // the compounding-material master.
        AddData(_info.id, _info.item_id, (byte)ItemType.調合素材, _info.count, 0);
    }

    /// <summary>
    /// Parses the same '@' and ',' text as Construct(string) but goes through the merging AddData
    /// path. A record whose id is already in the box adds to that entry's count rather than
    /// appending. An empty string does nothing.
    /// </summary>
    public void AddData(string _response)
    {
        if (_response == string.Empty)
        {
            return;
        }

        List<string[]> param = new List<string[]>();
        string[] responses = _response.Split('@');
        foreach (string response in responses)
        {
            string[] items = response.Split(',');
            param.Add(items);
        }

        foreach (string[] p in param)
        {
            ResItemBoxInfo info = new ResItemBoxInfo();
            // Field order is id, user_id, item_type, item_id, count; user_id is parsed here but
            // AddData(ResItemBoxInfo) does not use it.
            info.id = int.Parse(p[0]);
            info.user_id = uint.Parse(p[1]);
            info.item_type = byte.Parse(p[2]);
            info.item_id = int.Parse(p[3]);
            info.count = int.Parse(p[4]);
            AddData(info);
        }
    }
    // 素材アイテムの追加
    public void AddDataMaterial(string _response)
    {
        if (_response == string.Empty)
        {
            return;
        }

        List<string[]> param = new List<string[]>();
        // Material text has four fields per record (id, user_id, item_id, count), one fewer than
        // the item layout because the type is implied.
        string[] responses = _response.Split('@');
        foreach (string response in responses)
        {
            string[] items = response.Split(',');
            param.Add(items);
        }

        foreach (string[] p in param)
        {
            ResMaterialBoxInfo info = new ResMaterialBoxInfo();
            info.id = int.Parse(p[0]);
            info.user_id = uint.Parse(p[1]);
            info.item_id = int.Parse(p[2]);
            info.count = int.Parse(p[3]);
            AddData(info);
        }
    }

    /// <summary>
    /// Builds one entry straight from a five-field record and always appends it, so the same id can
    /// appear twice. Unlike the merging path, it also keeps userId from the second field.
    /// </summary>
    public void AddData(string[] _addItem)
    {
        ItemData data = new ItemData();
        data.uniqueId = int.Parse(_addItem[0]);
        data.userId = uint.Parse(_addItem[1]);
        data.itemType = byte.Parse(_addItem[2]);
        data.itemId = int.Parse(_addItem[3]);
        data.count = int.Parse(_addItem[4]);


        //アイテム名の取得
        switch (data.itemType)
        {
            // Each type reads its display data from its own master table. The two evolution types
            // and the two rune types share a lookup that takes the type as well as the id.
            case (int)ItemType.進化素材_ユニット:
            case (int)ItemType.進化素材_アクセサリ:
                {
                    MasterEvolutionMaterial.Param json_data = MasterDataManager.Instance.GetEvoMaterial(data.itemType, data.itemId);
                    // Only this lookup is null-checked here, so an unknown evolution material
                    // keeps default name, description and rarity instead of stopping the add.
                    if (json_data != null)
                    {
                        data.name = json_data.name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                        data.hira_name = json_data.hira_name;
                    }
                }
                break;

            case (int)ItemType.経験値素材:
                {
                    MasterExperienceMaterial.Param json_data = MasterDataManager.Instance.GetExpMaterial(data.itemId);
                    data.name = json_data.name;
                    data.desc = json_data.short_desc;
                    data.rarity = (byte)json_data.rarity;
                    data.hira_name = json_data.hira_name;
                    
                }
                break;

            case (int)ItemType.バトルアイテム:
                {
                    MasterBattleItem.Param json_data = MasterDataManager.Instance.GetItem(data.itemId);
                    data.name = json_data.name;
                    data.desc = json_data.short_desc;
                    data.rarity = (byte)json_data.rarity;
                    // Battle items also take effect names and set_limit_num from the master row.
                    data.effectName = json_data.effect_names;
                    data.set_limit_num = json_data.set_limit_num;
                    data.hira_name = json_data.hira_name;

                }
                break;

            case (int)ItemType.調合素材:
                {
                    MasterPreparationMaterial.Param json_data = MasterDataManager.Instance.GetCompoundingMaterial(data.itemId);
                    data.name = json_data.name;
                    data.desc = json_data.short_desc;
                    data.rarity = (byte)json_data.rarity;
                    data.hira_name = json_data.hira_name;
                }
                break;

            case (int)ItemType.ルーン素材_アクティブ:
            case (int)ItemType.ルーン素材_パッシブ:
                {
                    MasterRuneMaterial.Param json_data = MasterDataManager.Instance.GetRuneMaterial(data.itemType, data.itemId);
                    data.name = json_data.name;
                    data.desc = json_data.short_desc;
                    data.rarity = (byte)json_data.rarity;
                    data.hira_name = json_data.hira_name;
                }
                break;

            case (int)ItemType.チケット:
                {
                    MasterTicket.Param json_data = MasterDataManager.Instance.GetTicket(data.itemId);
                    data.name = json_data.name;
                    data.hira_name = json_data.hira_name;
                    data.desc = json_data.desc;
                    // For tickets, the stored id and type are replaced by the ticket master row's
                    // item_id and item_type, so the entry no longer carries the id and type from
                    // the record.
                    data.itemId = (byte)json_data.item_id;
                    data.itemType = (byte)json_data.item_type;
                    data.rarity = json_data.rarity;
                    data.ticket_type = json_data.ticket_type;
                    data.ticket_icon_id = json_data.icon_id;
                }
                break;

            case (int)ItemType.回復アイテム:
                {
                    MasterRecoveryItem.Param json_data = MasterDataManager.Instance.GetRecoveryItem(data.itemId);
                    data.name = json_data.name;
                    data.hira_name = json_data.hira_name;
                    // Recovery items take long_desc where other types take short_desc; as with
                    // tickets, id and type are replaced from the master row.
                    data.desc = json_data.long_desc;
                    data.itemId = (byte)json_data.item_id;
                    data.itemType = (byte)json_data.item_type;
                    data.rarity = json_data.rarity;
                }
                break;

            case (int)ItemType.アクセサリ経験値素材:
                {
                    MasterAccessoryExperienceMaterial.Param json_data = MasterDataManager.Instance.GetAcceExpMaterial(data.itemId);
                    data.name = json_data.name;
                    data.desc = json_data.short_desc;
                    data.rarity = (byte)json_data.rarity;
                    data.hira_name = json_data.hira_name;
                }
                break;
            case (int)ItemType.育成アイテムforユニット:
                {
                    MasterUpgradedTrustItemForUnit.Param json_data = MasterDataManager.Instance.GetUpgradedTrustItemForUnit(data.itemId);
                    data.name = json_data.name;
                    data.desc = json_data.short_desc;
                    data.rarity = (byte)json_data.rarity;
                    data.hira_name = json_data.hira_name;
                }
                break;
            // Types without a case are still added, with only ids, type, user id and count set.
            default:
                break;
        }

        items.Add(data);
    }

    /// <summary>
    /// アイテムの追加
    /// </summary>
    /// <param name="uniqueId"></param>
    /// <param name="itemId"></param>
    /// <param name="itemType"></param>
    /// <param name="itemCount"></param>
    public void AddData(int uniqueId, int itemId, byte itemType, int itemCount, int isUnique)
    {
        // Created before the merge check; it is only filled and added when no existing entry was
        // merged into.
        ItemData data = new ItemData();
        bool is_new = true;

        // Any non-zero isUnique skips the id search and always appends, even if the id is already
        // held.
        if (isUnique == 0)
        {
            foreach (ItemData item in items)
            {
                if (item.uniqueId == uniqueId)
                {
                    // 所持アイテムを増やす
                    item.count += itemCount;
                    // A negative itemCount can bring the total to zero or below, and the entry is
                    // then removed. The break that follows keeps the foreach from advancing over a
                    // list it has just changed, which would throw InvalidOperationException.
                    if (item.count <= 0)
                    {
                        items.Remove(item);
                    }
                    is_new = false;
                    break;
                }
            }
        }

        // A new entry takes itemCount as given, even zero or negative, since only merged totals
        // are checked against zero.
        if (is_new)
        {
            // 新規獲得したアイテム
            data.uniqueId = uniqueId;
            data.itemId = itemId;
            data.itemType = itemType;
            data.count = itemCount;

            //アイテム名の取得
            switch (itemType)
            {
                case (int)ItemType.進化素材_ユニット:
                case (int)ItemType.進化素材_アクセサリ:
                    {
                        MasterEvolutionMaterial.Param json_data = MasterDataManager.Instance.GetEvoMaterial(itemType, itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                    }
                    break;

                case (int)ItemType.経験値素材:
                    {
                        MasterExperienceMaterial.Param json_data = MasterDataManager.Instance.GetExpMaterial(itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                    }
                    break;

                case (int)ItemType.バトルアイテム:
                    {
                        MasterBattleItem.Param json_data = MasterDataManager.Instance.GetItem(itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                        data.effectName = json_data.effect_names;
                        data.set_limit_num = json_data.set_limit_num;
                    }
                    break;

                case (int)ItemType.調合素材:
                    {
                        MasterPreparationMaterial.Param json_data = MasterDataManager.Instance.GetCompoundingMaterial(itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                    }
                    break;

                case (int)ItemType.ルーン素材_アクティブ:
                case (int)ItemType.ルーン素材_パッシブ:
                    {
                        MasterRuneMaterial.Param json_data = MasterDataManager.Instance.GetRuneMaterial(itemType, itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                    }
                    break;

                // Unlike AddData(string[]) and UpdateItemData, the ticket case here keeps the
                // passed itemId and itemType instead of taking them from the ticket master row.
                case (int)ItemType.チケット:
                    {
                        MasterTicket.Param json_data = MasterDataManager.Instance.GetTicket(itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.desc;
                        data.rarity = json_data.rarity;
                        data.ticket_type = json_data.ticket_type;
                        data.ticket_icon_id = json_data.icon_id;
                    }
                    break;

                case (int)ItemType.回復アイテム:
                    {
                        MasterRecoveryItem.Param json_data = MasterDataManager.Instance.GetRecoveryItem(itemId);
                        data.name = json_data.name;
                        data.hira_name = json_data.hira_name;
                        data.desc = json_data.long_desc;
                        data.rarity = json_data.rarity;
                    }
                    break;

                case (int)ItemType.アクセサリ経験値素材:
                    {
                        MasterAccessoryExperienceMaterial.Param json_data = MasterDataManager.Instance.GetAcceExpMaterial(itemId);
                        data.name = json_data.name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                        data.hira_name = json_data.hira_name;
                    }
                    break;

                case (int)ItemType.育成アイテムforユニット:
                    {
                        MasterUpgradedTrustItemForUnit.Param json_data = MasterDataManager.Instance.GetUpgradedTrustItemForUnit(itemId);
                        data.name = json_data.name;
                        data.desc = json_data.short_desc;
                        data.rarity = (byte)json_data.rarity;
                        data.hira_name = json_data.hira_name;
                    }
                    break;

                default:
                    break;
            }

            // Only new entries reach this add; merged ones were updated in place above.
            items.Add(data);
        }
    }

    /// <summary>
    /// Applies absolute counts from '@' and ',' delimited records (id, user id, type, item id,
    /// count) to the box. With isFormation false, a record matches an entry of the same type by
    /// comparing uniqueId with field 0; with isFormation true, it compares itemId with field 3.
    /// Matched entries take the new count or are removed at zero, and unmatched records become new
    /// entries filled from the master tables.
    /// </summary>
    public void UpdateItemData(string _list, bool isFormation = false)
    {
        if (_list == string.Empty)
        {
            return;
        }

        List<string[]> param = new List<string[]>();
        string[] responses = _list.Split('@');
        foreach (string response in responses)
        {
            string[] items = response.Split(',');
            param.Add(items);
        }

        foreach (string[] p in param)
        {
            // Reset for each record; it stays true when no entry of the same type matches,
            // including when the box is empty.
            bool isNew = true;
            int id, item_id;
            byte item_type;

            foreach (ItemData item in items)
            {
                item_type = byte.Parse(p[2]);
                if (item.itemType != item_type)
                {
                    continue;
                }
                // Example: record "12,1,6,40,5" with isFormation false looks for a type-6 entry
                // whose uniqueId is 12; with isFormation true it looks for a type-6 entry whose
                // itemId is 40.
                id = isFormation == false ? item.uniqueId : item.itemId;
                item_id = isFormation == false ? int.Parse(p[0]) : int.Parse(p[3]);
                if (id == item_id)
                {
                    // 所持アイテムを増やす
                    int newCnt = int.Parse(p[4]);
                    // Only an exact zero removes the entry, and a negative count is stored as is.
                    // The break after the removal keeps enumeration off the changed list.
                    if (newCnt == 0)
                    {
                        items.Remove(item);
                    }
                    else
                    {
                        // Entries without a server id, such as those made by AddItem whose
                        // uniqueId stays 0, take the record's id once matched.
                        if (item.uniqueId <= 0)
                        {
                            item.uniqueId = int.Parse(p[0]);
                        }
                        // Replaces the count rather than adding to it, unlike AddData and AddItem.
                        item.count = newCnt;
                    }
                    isNew = false;
                    break;
                }
            }

            if (isNew)
            {
                // New entries from this path leave userId at 0 because field 1 is never read.
                ItemData data = new ItemData();
                data.uniqueId = int.Parse(p[0]);
                data.itemType = byte.Parse(p[2]);
                data.itemId = int.Parse(p[3]);
                data.count = int.Parse(p[4]);

                //アイテム名の取得
                switch (data.itemType)
                {
                    case (int)ItemType.進化素材_ユニット:
                    case (int)ItemType.進化素材_アクセサリ:
                        {
                            MasterEvolutionMaterial.Param json_data = MasterDataManager.Instance.GetEvoMaterial(data.itemType, data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    case (int)ItemType.経験値素材:
                        {
                            MasterExperienceMaterial.Param json_data = MasterDataManager.Instance.GetExpMaterial(data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    case (int)ItemType.バトルアイテム:
                        {
                            MasterBattleItem.Param json_data = MasterDataManager.Instance.GetItem(data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.effectName = json_data.effect_names;
                            data.set_limit_num = json_data.set_limit_num;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    case (int)ItemType.調合素材:
                        {
                            MasterPreparationMaterial.Param json_data = MasterDataManager.Instance.GetCompoundingMaterial(data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    case (int)ItemType.ルーン素材_アクティブ:
                    case (int)ItemType.ルーン素材_パッシブ:
                        {
                            MasterRuneMaterial.Param json_data = MasterDataManager.Instance.GetRuneMaterial(data.itemType, data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    case (int)ItemType.チケット:
                        {
                            MasterTicket.Param json_data = MasterDataManager.Instance.GetTicket(data.itemId);
                            data.name = json_data.name;
                            data.hira_name = json_data.hira_name;
                            data.desc = json_data.desc;
                            data.itemId = (byte)json_data.item_id;
                            data.itemType = (byte)json_data.item_type;
                            data.rarity = json_data.rarity;
                            data.ticket_type = json_data.ticket_type;
                            data.ticket_icon_id = json_data.icon_id;
                        }
                        break;

                    case (int)ItemType.回復アイテム:
                        {
                            MasterRecoveryItem.Param json_data = MasterDataManager.Instance.GetRecoveryItem(data.itemId);
                            data.name = json_data.name;
                            data.hira_name = json_data.hira_name;
                            data.desc = json_data.long_desc;
                            data.itemId = (byte)json_data.item_id;
                            data.itemType = (byte)json_data.item_type;
                            data.rarity = json_data.rarity;
                        }
                        break;

                    case (int)ItemType.アクセサリ経験値素材:
                        {
                            MasterAccessoryExperienceMaterial.Param json_data = MasterDataManager.Instance.GetAcceExpMaterial(data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    case (int)ItemType.育成アイテムforユニット:
                        {
                            MasterUpgradedTrustItemForUnit.Param json_data = MasterDataManager.Instance.GetUpgradedTrustItemForUnit(data.itemId);
                            data.name = json_data.name;
                            data.desc = json_data.short_desc;
                            data.rarity = (byte)json_data.rarity;
                            data.hira_name = json_data.hira_name;
                        }
                        break;

                    default:
                        break;
                }

                items.Add(data);
            }

        }
    }

    /// <summary>
    /// アイテムの追加
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_id"></param>
    /// <param name="_cnt"></param>
    public void AddItem(int _type, int _id, int _cnt)
    {
        // Adds _cnt to every entry whose itemId and itemType both match. The loop does not stop at
        // the first match, and no entry is removed when its total falls to zero or below.
        bool is_new = true;

        foreach (ItemData item in items)
        {
            if (item.itemId == _id && item.itemType == _type)
            {
                // 所持アイテムを増やす
                item.count += _cnt;
                is_new = false;
            }
        }

        if (is_new)
        {
            // 新規獲得したアイテム
            ItemData data = new ItemData();
            data.itemType = (byte)_type;
            data.itemId = _id;
            data.count = _cnt;
            MasterBattleItem.Param json_data = MasterDataManager.Instance.GetItem(data.itemId);
            if (json_data != null)
            {
                data.name = json_data.name;
                data.desc = json_data.short_desc;
                data.rarity = (byte)json_data.rarity;
                data.set_limit_num = json_data.set_limit_num;
                data.hira_name = json_data.hira_name;
            }
            items.Add(data);
        }
    }

    /// <summary>
    /// Returns the first entry matching both type and id, or null when none does; only the first of
    /// several duplicates is found.
    /// </summary>
    public ItemData GetItemData(int _itemType, int _itemId)
    {
        ItemData data = null;

        foreach (ItemData item in items)
        {
            if (item.itemId == _itemId && item.itemType == _itemType)
            {
                data = item;
                break;
            }
        }
        return data;
    }
    /// <summary>
    /// Subtracts from the first entry matching type and id and removes it once its count is zero or
    /// below; an item not held is ignored. The break after Remove matters because the foreach would
    /// otherwise continue over a list it has just changed.
    /// </summary>
    public void DecreaseItem(int _itemType, int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == _itemType && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Same search as GetItemData with the type fixed to ItemType.バトルアイテム.
    /// </summary>
    public ItemData GetBattleItemData(int _itemId)
    {
        ItemData data = null;

        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.バトルアイテム && item.itemId == _itemId)
            {
                data = item;
                break;
            }
        }
        return data;
    }

    /// <summary>
    /// Follows DecreaseItem with the type fixed to ItemType.バトルアイテム; for example, a stack of 3
    /// decreased by 5 reaches -2 and is removed.
    /// </summary>
    public void DecreaseBattleItem(int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.バトルアイテム && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Fixed to ItemType.経験値素材; returns null when the id is not held.
    /// </summary>
    public ItemData GetUpgradeItem(int _id)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.経験値素材 && item.itemId == _id)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Same subtract-and-remove rule as DecreaseItem, for ItemType.経験値素材.
    /// </summary>
    public void DecreaseUpgradeItem(int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.経験値素材 && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Same subtract-and-remove rule as DecreaseItem, for ItemType.アクセサリ経験値素材.
    /// </summary>
    public void DecreaseAcceUpgradeItem(int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.アクセサリ経験値素材 && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Matches whatever type is passed, not only evolution types, and returns the first hit or
    /// null.
    /// </summary>
    public ItemData GetEvoMaterial(int _type, int _id)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == _type && item.itemId == _id)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Same subtract-and-remove rule as DecreaseItem, for ItemType.進化素材_ユニット.
    /// </summary>
    public void DecreaseUnitEvoMaterialCnt(int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.進化素材_ユニット && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Same subtract-and-remove rule as DecreaseItem, for ItemType.進化素材_アクセサリ.
    /// </summary>
    public void DecreaseAcceEvoMaterialCnt(int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.進化素材_アクセサリ && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first ItemType.調合素材 entry with this id, or null.
    /// </summary>
    public ItemData GetPreparationItem(int _id)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.調合素材 && item.itemId == _id)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Same subtract-and-remove rule as DecreaseItem, for ItemType.調合素材.
    /// </summary>
    public void DecreasePreparation(int _id, int _cnt = 1)
    {
        foreach (ItemData item in items)
        {
            if (item.itemType == (byte)ItemType.調合素材 && item.itemId == _id)
            {
                // 所持アイテムを減らす
                item.count -= _cnt;
                if (item.count <= 0)
                {
                    items.Remove(item);
                }
                break;
            }
        }
    }

    /// <summary>
    /// 指定したタイプのみのリスト取得
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public List<ItemData> GetItemList(byte _type)
    {
        // Builds a new list holding the same ItemData objects in the box's current order, so
        // changing an entry through it changes the box.
        List<ItemData> list = new List<ItemData>();

        foreach (ItemData item in items)
        {
            if (item.itemType == _type)
            {
                list.Add(item);
            }
        }

        return list;
    }

    /// <summary>
    /// 所持アイテム一覧（中間素材は、除く）
    /// </summary>
    /// <param name="_sort"></param>
    /// <param name="_order"></param>
    /// <returns></returns>
    public List<ItemData> GetHaveItemList(SortType _sort, SortOrderType _order = SortOrderType.Ascending)
    {
        // FindAll returns a new list, so the sort below reorders only that copy. The types kept
        // are ItemType.バトルアイテム, 経験値素材, アクセサリ経験値素材 and 育成アイテムforユニット.
        List<ItemData> list = items.FindAll(p => p.itemType == (int)ItemType.バトルアイテム ||
                                                 p.itemType == (int)ItemType.経験値素材 ||
                                                 p.itemType == (int)ItemType.アクセサリ経験値素材 ||
                                                 p.itemType == (int)ItemType.育成アイテムforユニット);

        list = GetItemList(list, _sort, _order);
        return list;
    }
    /// <summary>
    /// 中間素材、バトルアイテムを除いた素材一覧
    /// </summary>
    /// <param name="_sort"></param>
    /// <param name="_order"></param>
    /// <returns></returns>
    public List<ItemData> GetMaterialItemList(SortType _sort, SortOrderType _order = SortOrderType.Ascending)
    {
        // Defined by exclusion: any entry whose type is not among the six listed is kept. This
        // covers the evolution, rune and compounding materials and any type number with no case
        // here.
        List<ItemData> list = items.FindAll(p => p.itemType != (int)ItemType.経験値素材 &&
                                                 p.itemType != (int)ItemType.バトルアイテム &&
                                                 p.itemType != (int)ItemType.チケット &&
                                                 p.itemType != (int)ItemType.回復アイテム &&
                                                 p.itemType != (int)ItemType.アクセサリ経験値素材 &&
                                                 p.itemType != (int)ItemType.育成アイテムforユニット);

        list = GetItemList(list, _sort, _order);
        return list;
    }
    /// <summary>
    /// 所持アイテムリストの取得（デフォルトは昇順）
    /// </summary>
    /// <param name="_sort"></param>
    /// <param name="_order"></param>
    /// <returns></returns>
    public List<ItemData> GetItemList(SortType _sort, SortOrderType _order = SortOrderType.Ascending)
    {
        // Passes the field itself, so this sorts items in place and returns the same list object
        // rather than a copy.
        List<ItemData> list = GetItemList(items, _sort, _order);

        return list;
    }
    /// <summary>
    /// ソートしたアイテムリストの取得（デフォルトは昇順）
    /// </summary>
    /// <param name="_sort"></param>
    /// <param name="_order"></param>
    /// <returns></returns>
    public List<ItemData> GetItemList(List<ItemData> list, SortType _sort, SortOrderType _order = SortOrderType.Ascending)
    {
        // Sorts the given list in place and returns it; a SortType other than No, Name and Rare
        // leaves the order untouched.
        switch (_sort)
        {
            case SortType.No:
                {
                    list.Sort((a, b) =>
                    {
                        if (_order == SortOrderType.Ascending)
                        {
                            // The key packs type above id: type 6, id 12 gives 60012 and type 5,
                            // id 300 gives 50300. Entries therefore group by type and then by id
                            // while ids stay below 10000.
                            int _a = a.itemType * 10000 + a.itemId;
                            int _b = b.itemType * 10000 + b.itemId;
                            int no = _a - _b;
                            return no != 0 ? no : a.itemId - b.itemId;
                        }
                        else
                        {
                            int _a = a.itemType * 10000 + a.itemId;
                            int _b = b.itemType * 10000 + b.itemId;
                            int no = _b - _a;
                            return no != 0 ? no : b.itemId - a.itemId;
                        }
                    });
                }
                break;
            case SortType.Name:
                {
                    list.Sort((a, b) =>
                    {
                        if (_order == SortOrderType.Ascending)
                        {
                            int _a = a.itemType * 10000 + a.itemId;
                            int _b = b.itemType * 10000 + b.itemId;
                            // string.Compare orders readings using the current culture and puts a
                            // null reading before any non-null one; equal readings fall back to
                            // the type-and-id key.
                            int no = string.Compare(a.hira_name, b.hira_name);
                            return no != 0 ? no : _a - _b;
                        }
                        else
                        {
                            int _a = a.itemType * 10000 + a.itemId;
                            int _b = b.itemType * 10000 + b.itemId;
                            int no = string.Compare(b.hira_name, a.hira_name);
                            return no != 0 ? no : _b - _a;
                        }
                    });
                }
                break;
            case SortType.Rare:
                {
                    list.Sort((a, b) =>
                    {
                        if (_order == SortOrderType.Ascending)
                        {
                            // Rarity first, then itemId; descending reverses both, so rarities 3
                            // and 5 compare as -2 ascending and 2 descending.
                            int rarity = a.rarity - b.rarity;
                            return rarity != 0 ? rarity : a.itemId - b.itemId;
                        }
                        else
                        {
                            int rarity = b.rarity - a.rarity;
                            return rarity != 0 ? rarity : b.itemId - a.itemId;
                        }
                    });
                }
                break;


        }
        return list;
    }

    /// <summary>
    /// アイテムリストをフィルターにかける
    /// </summary>
    /// <param name="_list"></param>
    /// <param name="_filter"></param>
    /// <returns></returns>
    public List<ItemData> GetItemListWithFilter(List<ItemData> _list, ListFilterData _filter)
    {
        // Keeps the entries that pass every filter group that is set: rarity, item kind and
        // material kind.
        List<ItemData> ret_list = new List<ItemData>();
        if (_filter.set_flag == false)
        {
            // With no filter set, the input list itself is returned, not a copy.
            return _list;
        }
        foreach (ItemData item in _list)
        {
            bool isAdd = true;

            // レアリティ
            if (_filter.IsSetRarity())
            {
                // Rarity r is tested against the ListFilter value r - 1, so rarity 1 checks flag
                // value 0 and rarity 3 checks flag value 2.
                int i = (int)(item.rarity - 1);
                ListFilter f = (ListFilter)i;
                if (_filter.IsFlag(f) == false)
                {
                    isAdd = false;
                    continue;
                }
            }

            // アイテム種別
            if (_filter.IsSetItemType())
            {
                // These numbers equal ItemData.ItemType.バトルアイテム, 経験値素材, アクセサリ経験値素材 and
                // 育成アイテムforユニット. Position i is paired with the flag
                // FILTER_MATERIAL_TYPE_BATTLE_ITEM + i, so the four flags must be consecutive in
                // that order.
                List<int> array = new List<int>() { 6, 5, 17, 18 };
                for (int i = 0; i < array.Count; i++)
                {
                    int j = i + (int)ListFilter.FILTER_MATERIAL_TYPE_BATTLE_ITEM;
                    ListFilter f = (ListFilter)j;
                    // An item passes when its type matches any checked flag and fails when some
                    // flags are checked but none matches. If none of the four flags is checked,
                    // isAdd keeps its earlier true value.
                    if (_filter.IsFlag(f))
                    {
                        if (item.itemType == array[i])
                        {
                            isAdd = true;
                            break;
                        }
                        else
                        {
                            isAdd = false;
                        }
                    }
                }

                if (isAdd == false)
                {
                    continue;
                }
            }
            // 素材の種類
            if (_filter.IsSetMaterialType())
            {
                // 3, 4, 8, 9 and 7 equal the two evolution types, the two rune types and the
                // compounding type in ItemData.ItemType. They are paired with
                // FILTER_MATERIAL_TYPE_EVO_MATERIAL + i in the same way.
                List<int> array = new List<int>() { 3, 4, 8, 9, 7 };
                for (int i = 0; i < array.Count; i++)
                {
                    int j = i + (int)ListFilter.FILTER_MATERIAL_TYPE_EVO_MATERIAL;
                    ListFilter f = (ListFilter)j;
                    if (_filter.IsFlag(f))
                    {
                        if (item.itemType == array[i])
                        {
                            isAdd = true;
                            break;
                        }
                        else
                        {
                            isAdd = false;
                        }
                    }
                }

                // When both the kind and the material groups are set, an item must match a checked
                // flag in each, because the material loop can turn a passing isAdd back to false.
                if (isAdd == false)
                {
                    continue;
                }
            }

            if (isAdd)
            {
                ret_list.Add(item);
            }
        }
        return ret_list;
    }
}

/*
 * Keeps the player's battle-item loadout of up to four slots in step with the item box held by
 * GameDataManager. Construct builds the slot list, a separate copy of the server's state, and a
 * merged list of every owned battle item. The set, remove and refill methods move counts between
 * the slots and the item box, then call CreateReqItemFormation. That method compares the slots
 * with the copy and, only when they differ, fills a request and registers ItemFormationCallback
 * with SceneControl. A successful post brings the copy in line with the slots and rebuilds the box
 * and the merged list; the rest sorts, filters and looks up items.
 */
using System.Collections.Generic;

public class ItemFormation
{
	//ブキ枠情報
    const byte BattleItemType = (byte)ConstValue.ItemType.BattleItem;
    /// <summary>
    /// Number of slots kept by Construct. It matches the four blank entries that Construct adds to
    /// battleFormation.
    /// </summary>
    const byte FormationMax = 4;
	/// <summary>
	/// Editable slots, where index = slot no − 1. An emptied slot keeps its entry with itemId 0
	/// instead of being removed, so indexes stay aligned with formationOrigin.
	/// </summary>
	public List<ItemData> formation;

	/// <summary>
	/// Separate ItemData objects holding the last state the server accepted. CreateReqItemFormation
	/// compares formation against it index by index. Only Construct, UpdateOriginData and
	/// BattleItemExchangeResult write to it.
	/// </summary>
	private List<ItemData> formationOrigin;

	/// <summary>
	/// Four blank entries created by Construct and searched by GetBattleItemData.
	/// </summary>
	public List<ItemData> battleFormation;

	/// <summary>
	/// The slot that CheckItemFormation, SetItemFormation and RemoveItemFormation act on. It must
	/// be below formation.Count, or the indexing in those methods throws.
	/// </summary>
	public int changeIndex = 0;

	/// <summary>
	/// The last item passed to SetItemFormation; its count is changed in place there.
	/// </summary>
	public ItemData choiceItem;

	/// <summary>
	/// Request body built by CreateReqItemFormation and serialized by ItemFormationCallback. It is
	/// set to null after a successful post and by ClearData.
	/// </summary>
	public ReqItemFormation reqItemFormation;

	/// <summary>
	/// Merged view of owned battle items, one entry per itemId, combining box stock with slot
	/// counts. GetItemList sorts it in place.
	/// </summary>
	public List<ItemData> itemList;

    /// <summary>
    /// コンストラクタ
    /// </summary>
	public ItemFormation()
	{

	}

    /// <summary>
    /// 初期データ作成
    /// </summary>
    /// <param name="_list"></param>
	public void Construct(List<BattleItem> _list)
	{
		// ブキ枠データ
		if(this.formation != null)
		{
			this.formation.Clear();
		}
        // Clearing before replacing means any earlier reference to the old list now sees it empty.
        this.formation = new List<ItemData>();

        if(this.formationOrigin != null)
        {
            this.formationOrigin.Clear();
        }
        this.formationOrigin = new List<ItemData>();
        
        // Counts only the entries that are kept, so each slot's no is its 1-based position; the
        // third server entry gets no 3.
        byte no = 0;
        foreach(var item in _list)
        {
			ItemData data = new ItemData();
            // Every field is copied into a second object so that later edits to formation leave
            // the server snapshot untouched.
            ItemData originData = new ItemData();
            data.itemId = item.item_id;
            data.count = item.item_count;
            data.formationId = item.id;
            data.no = (byte)(no + 1);

			data.editType = item.edit_type;
            data.itemType = ItemFormation.BattleItemType;

            data.userId = GameDataManager.Instance.UserId;

            originData.itemId = item.item_id;
            originData.count = item.item_count;
            originData.formationId = item.id;
            originData.no = (byte)(no + 1);
            originData.editType = item.edit_type;
            originData.itemType = ItemFormation.BattleItemType;

            originData.userId = GameDataManager.Instance.UserId;

            // Display fields come from master data. If GetItem returns null, rarity, name,
            // description, effect names and limit keep their defaults.
            MasterBattleItem.Param iParam = MasterDataManager.Instance.GetItem(data.itemId);
            if(iParam != null)
            {
                data.rarity = iParam.rarity;
                data.name = iParam.name;
                data.desc = iParam.short_desc;
                data.effectName = iParam.effect_names;
                data.set_limit_num = iParam.set_limit_num;

                originData.rarity = iParam.rarity;
                originData.name = iParam.name;
                originData.desc = iParam.short_desc;
                originData.effectName = iParam.effect_names;
                originData.set_limit_num = iParam.set_limit_num;
            }

            // With four slots already kept, the loop stops. A server list shorter than four leaves
            // formation with fewer entries.
            if(this.formation.Count >= ItemFormation.FormationMax)
            {
                // 枠数4までは登録
                break;
            }

            no++;
			this.formation.Add(data);
            this.formationOrigin.Add(originData);
        }        

        // バトル用ブキフォーメーション
        this.battleFormation = new List<ItemData>();
        // battleFormation always gets four blank entries, however many slots were kept.
        this.battleFormation.Add(new ItemData());
        this.battleFormation.Add(new ItemData());
        this.battleFormation.Add(new ItemData());
        this.battleFormation.Add(new ItemData());

        // ブキフォーメーションアイテムリスト
        CreateFormationItemList();
    }
	
    /// <summary>
    /// 初期化
    /// </summary>
	public void ClearData()
	{
        //----------------------------
        // ブキ枠情報
        if(this.formation != null)
		{
			this.formation.Clear();
		}
        // From here formation is null, so any slot method throws until Construct runs again.
        this.formation = null;

        if(this.formationOrigin != null)
        {
            this.formationOrigin.Clear();
        }
        this.formationOrigin = null;

        if(this.formationOrigin != null)
        {
            this.formationOrigin.Clear();
        }
        this.formationOrigin = null;

        if(this.battleFormation != null)
        {
            this.battleFormation.Clear();
        }
        this.battleFormation = null;

		// Resets the slot selection, the pending choice and the pending request along with the
		// lists.
		this.changeIndex = 0;
		this.choiceItem = null;
		this.reqItemFormation = null;
		if(this.itemList != null)
		{
			this.itemList.Clear();
		}
		this.itemList = null;
    }

    /// <summary>
    /// フォーメーションアイテムチェック
    /// </summary>
    /// <returns></returns>
    public bool CheckItemFormation()
    {
        // True when the slot at changeIndex holds an item; itemId 0 marks an empty slot throughout
        // this class.
        return (this.formation[this.changeIndex].itemId != 0);
    }

    /// <summary>
    /// ブキを枠に入れる
    /// </summary>
    /// <param name="_choice"></param>
    /// <param name="_cnt"></param>
    public void SetItemFormation(ItemData _choice, int _cnt, bool isFormation = false)
    {
        // 新しく枠にセットするブキ
		this.choiceItem = _choice;
        // _cnt units come off the chosen entry and off the item box first. For example, a choice
        // count of 5 with _cnt 2 leaves the choice at 3, and the box loses 2.
        this.choiceItem.count -= _cnt;

        // ブキボックスの数を減らす
        GameDataManager.Instance.itemBox.DecreaseBattleItem(this.choiceItem.itemId, _cnt);

        // 選択したブキを枠からいったん削除する
		for(int i = 0; i < this.formation.Count; i++)
        {
            // 枠変更するブキは削除しない
            if(i != this.changeIndex)
            {
                // Any other slot holding the same item is emptied and its count credited to
                // choiceItem.count, so one item id occupies only one slot.
                if(this.formation[i].itemId == this.choiceItem.itemId)
                {
					this.choiceItem.count += this.formation[i].count;
					this.formation[i].itemId = 0;
                    this.formation[i].count = 0;
                }
            }
        }

        // 枠変更対象のデータが存在する
		if(this.formation[this.changeIndex].itemId != 0)
        {
            // 枠変更対象とデータが存在するブキを変更する
            if(this.formation[this.changeIndex].itemId != this.choiceItem.itemId)
            {
				// A different item sits in the target slot. Its current count goes back to the
				// item box through AddFormationItemCount, and then the slot is overwritten with
				// the chosen item.
				GameDataManager data = GameDataManager.Instance;

                // 枠変更対象ブキをアイテムリストに追加
                AddFormationItemCount(this.formation[this.changeIndex].itemId, 
									  this.formation[this.changeIndex].count,
									  this.formation[this.changeIndex].uniqueId);

                // 枠変更先にブキデータを登録
                this.formation[this.changeIndex].name = this.choiceItem.name;
                this.formation[this.changeIndex].desc = this.choiceItem.desc;
                // no, formationId and editType are not copied, so the slot keeps its position and
                // server identity.
                this.formation[this.changeIndex].uniqueId = this.choiceItem.uniqueId;
                this.formation[this.changeIndex].itemId = this.choiceItem.itemId;
                this.formation[this.changeIndex].itemType = this.choiceItem.itemType;
                this.formation[this.changeIndex].effectName = this.choiceItem.effectName;
                this.formation[this.changeIndex].set_limit_num = this.choiceItem.set_limit_num;
                // The slot receives _cnt, not choiceItem.count; choiceItem keeps the remainder.
                this.formation[this.changeIndex].count = _cnt;
                this.formation[this.changeIndex].rarity = this.choiceItem.rarity;
                this.formation[this.changeIndex].userId = data.UserId;
            }
            else
            {
                // The same item is already in the slot, so the counts add: a slot count of 3 plus
                // _cnt 2 gives 5.
                this.formation[this.changeIndex].count += _cnt;
            }
        }
        else
        {
            // 枠変更先にブキデータを登録
            this.formation[this.changeIndex].name = this.choiceItem.name;
            // Empty target slot: the same field copy as above, with nothing to hand back to the
            // box.
            this.formation[this.changeIndex].desc = this.choiceItem.desc;
            this.formation[this.changeIndex].uniqueId = this.choiceItem.uniqueId;
            this.formation[this.changeIndex].itemId = this.choiceItem.itemId;
            this.formation[this.changeIndex].itemType = this.choiceItem.itemType;
            this.formation[this.changeIndex].effectName = this.choiceItem.effectName;
            this.formation[this.changeIndex].set_limit_num = this.choiceItem.set_limit_num;
            this.formation[this.changeIndex].count = _cnt;
            this.formation[this.changeIndex].rarity = this.choiceItem.rarity;
            this.formation[this.changeIndex].userId = GameDataManager.Instance.UserId;
        }

        // Rebuilds the request so SceneControl's callback reflects whether the loadout now differs
        // from the server.
        CreateReqItemFormation();
    }

    /// <summary>
    /// ブキを外す
    /// </summary>
    public void RemoveItemFormation()
    {
        // アイテムリストに追加
        AddFormationItemCount(this.formation[this.changeIndex].itemId, 
                              this.formation[this.changeIndex].count,
							  this.formation[this.changeIndex].uniqueId);

        // 枠変更対象ブキを削除
		this.formation[this.changeIndex].uniqueId = 0;
        // Runs after AddFormationItemCount, because that call reads the id, count and uniqueId
        // being cleared. The entry stays in the list; no, formationId, itemType and set_limit_num
        // keep their values.
        this.formation[this.changeIndex].itemId = 0;
        this.formation[this.changeIndex].count = 0;
        this.formation[this.changeIndex].effectName = string.Empty;
		this.formation[this.changeIndex].name = string.Empty;
		this.formation[this.changeIndex].desc = string.Empty;
        this.formation[this.changeIndex].rarity = 0;

        // Refreshes the pending request and the SceneControl callback after the removal.
        CreateReqItemFormation();
    }

    /// <summary>
    /// ブキを全部外す
    /// </summary>
    public void RemoveItemFormationAll()
    {
        // 枠変更対象ブキを削除
        for (int i = 0; i < this.formation.Count; i++)
        {
            // Empty slots are skipped, so AddFormationItemCount is not called with id 0 from this
            // loop.
            if(this.formation[i].itemId == 0) { continue; }

            // アイテムリストに追加
            AddFormationItemCount(this.formation[i].itemId, 
                                  this.formation[i].count, 
                                  this.formation[i].uniqueId);

            // Blanks the same fields as RemoveItemFormation, keeping the entry and its no.
            this.formation[i].uniqueId = 0;
            this.formation[i].itemId = 0;
            this.formation[i].count = 0;
            this.formation[i].effectName = string.Empty;
			this.formation[i].name = string.Empty;
			this.formation[i].desc = string.Empty;
            this.formation[i].rarity = 0;
        }

        CreateReqItemFormation();
    }

    /// <summary>
    /// ブキを補充する
    /// </summary>
    public void RepleItemFormation()
    {
        for (int i = 0; i < this.formation.Count; i++)
        {
            // Only occupied slots are refilled.
            if(this.formation[i].itemId == 0) { continue; }

            GameDataManager iData = GameDataManager.Instance;

			// ブキボックスから枠数までの個数にする
			ItemData item = iData.itemBox.GetBattleItemData(this.formation[i].itemId);
            // A slot whose item is not found in the box is left as it is.
            if(item == null) { continue; }
            int fCount = this.formation[i].count;
            // The limit is read from the box entry, not from the slot.
            int maxCount = item.set_limit_num;

            // Need = limit − slot count. With a limit of 10 and 7 in the slot, the need is 3; with
            // only 2 in stock, the clamp below lowers it to 2.
            int reqCount = maxCount - fCount;
            // A slot at or above its limit needs nothing.
            if(reqCount <= 0) { continue; }

            int iCount = item.count;
            if(reqCount > iCount)
            {
                reqCount = iCount;
            }

            // The same amount is then taken from the box, so the total owned stays the same.
            this.formation[i].count += reqCount;

            // ブキの数を減らす
            GameDataManager.Instance.itemBox.DecreaseBattleItem(this.formation[i].itemId, reqCount);
        }

        // Refreshes the pending request and the SceneControl callback after refilling.
        CreateReqItemFormation();
    }

    /// <summary>
    /// ブキフォーメーションサーバ送信用データ作成
    /// </summary>
    public void CreateReqItemFormation()
    {
		GameDataManager iManager = GameDataManager.Instance;

        // A new request is made on every call, so a previous one is discarded. If nothing has
        // changed, it stays with an empty exchange list.
        this.reqItemFormation = new ReqItemFormation();
        this.reqItemFormation.user_id = iManager.UserId;
        this.reqItemFormation.exchange = new List<ReqItemExchange>();

        bool chg = false;
        int cnt = 0;
        foreach(var item in this.formation)
        {
            // Compares itemId and count by index. formationOrigin needs at least as many entries
            // as formation, which Construct ensures by adding to both together.
            if(item.itemId != this.formationOrigin[cnt].itemId ||
               item.count != this.formationOrigin[cnt].count)
            {
                chg = true;
                break;
            }

            cnt++;
        }

        if(chg == true)
        {
            // When something changed, the post is handed to SceneControl as its callback;
            // otherwise the callback is cleared and nothing more is built.
            SceneControl.callback = this.ItemFormationCallback;
        }
        else
        {
            SceneControl.callback = null;
            return ;
        }

        cnt = 0;
        // Once any slot differs, every slot is written into the request, not only the changed
        // ones.
        foreach(var item in this.formation)
        {
            if(item.itemId == 0)
            {
                // サーバから取得したデータが外されてる場合のみ
                if(this.formationOrigin[cnt].itemId != 0)
                {
                    AddRemoveData(this.formationOrigin[cnt]);
                }
                else
                {
                    AddExchange(item);
                }
            }
            else
            {
                // 通常リクエスト送信
                AddExchange(item);
            }

            cnt++;
        }

        // Logs the request as JSON for debugging.
        UnityEngine.Debug.Log(UnityEngine.JsonUtility.ToJson(this.reqItemFormation));
    }

    /// <summary>
    /// リクエスト用データ
    /// </summary>
    /// <param name="_data"></param>
    private void AddExchange(ItemData _data)
    {
        // One entry per slot, keyed by its 1-based no, carrying the slot's current id and count.
        ReqItemExchange data = new ReqItemExchange();
        data.no = _data.no;
        data.item_id = _data.itemId;
        data.item_count = _data.count;
        this.reqItemFormation.exchange.Add(data);
    }

    /// <summary>
    /// リムーブ用データ
    /// </summary>
    /// <param name="_data"></param>
    private void AddRemoveData(ItemData _data)
    {
        // Same shape as AddExchange, but id and count are zeroed so that slot no is sent as
        // emptied.
        ReqItemExchange data = new ReqItemExchange();
        data.no = _data.no;
        data.item_id = 0;
        data.item_count = 0;
        this.reqItemFormation.exchange.Add(data);
    }

    /// <summary>
    /// ブキフォーメーションアイテムリスト作成
    /// </summary>
    public void CreateFormationItemList()
    {
        // Rebuilt from scratch with new objects, so counts changed later in this list do not touch
        // the box or the slots.
        this.itemList = new List<ItemData>();

        // ブキボックスから
        List<ItemData> boxItemList = GameDataManager.Instance.itemBox.GetItemList(ItemFormation.BattleItemType);
        // Box rows with the same itemId are folded into one entry. Two rows of id 5 holding 3 and
        // 4 give a single entry of 7.
        foreach(var item in boxItemList)
        {
            bool flag = true;
            foreach(var old in this.itemList)
            {
                if(item.itemId == old.itemId)
                {
                    old.count += item.count;
                    flag = false;
                }
            }

            if(flag)
            {
                // 見つからないものを追加
                ItemData data = new ItemData();
                data.itemId = item.itemId;
                data.itemType = item.itemType;
                data.count = item.count;
                data.desc = item.desc;
                data.editType = item.editType;
                data.formationId = item.formationId;
                data.name = item.name;
                data.no = item.no;
                data.rarity = item.rarity;
                data.effectName = item.effectName;
                data.set_limit_num = item.set_limit_num;
				data.rarity = item.rarity;
				data.userId = GameDataManager.Instance.UserId;
                this.itemList.Add(data);
            }
        }

        // ブキ枠アイテムから
        for (int i = 0; i < this.formation.Count; i++)
        {
            // Items in slots count as owned too. Their slot count is added to the box total, so 7
            // in the box plus 2 in a slot shows 9, and items found only in slots get their own
            // entry.
            if(this.formation[i].itemId > 0)
            {
                bool flag = true;
                foreach(var old in this.itemList)
                {
                    if(this.formation[i].itemId == old.itemId)
                    {
                        old.count += this.formation[i].count;
                        flag = false;
                    }
                }

                if(flag)
                {
                    // 見つからないものを追加
                    ItemData data = new ItemData();
                    data.itemId = this.formation[i].itemId;
                    data.itemType = this.formation[i].itemType;
                    data.count = this.formation[i].count;
                    data.desc = this.formation[i].desc;
                    data.editType = this.formation[i].editType;
                    data.formationId = this.formation[i].formationId;
                    data.name = this.formation[i].name;
                    data.no = this.formation[i].no;
                    data.rarity = this.formation[i].rarity;
                    data.effectName = this.formation[i].effectName;
                    data.set_limit_num = this.formation[i].set_limit_num;
                    data.rarity = this.formation[i].rarity;
                    data.userId = GameDataManager.Instance.UserId;
                    this.itemList.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// ブキフォーメーションアイテムリスト再作成
    /// </summary>
    public void UpdateFormationItemList()
    {
        // Unlike CreateFormationItemList, existing entries are kept and zeroed, so outside
        // references stay valid. Items now missing from both the box and the slots remain with
        // count 0.
        foreach(var old in this.itemList)
        {
            old.count = 0;
        }

        // ブキリストから
        List<ItemData> boxItemList = GameDataManager.Instance.itemBox.GetItemList(ItemFormation.BattleItemType);
        foreach(var item in boxItemList)
        {
            bool flag = true;
            foreach(var old in this.itemList)
            {
                if(item.itemId == old.itemId)
                {
                    // The box count is assigned here, not added, so when the box has several rows
                    // with one id, the last row's count is kept.
                    old.count = item.count;
                    flag = false;
                }
            }

            if(flag)
            {
                // 見つからないものを追加
                ItemData data = new ItemData();
                data.itemId = item.itemId;
                data.itemType = item.itemType;
                data.count = item.count;
                data.desc = item.desc;
                data.editType = item.editType;
                data.formationId = item.formationId;
                data.name = item.name;
                data.no = item.no;
                data.rarity = item.rarity;
                data.effectName = item.effectName;
                data.set_limit_num = item.set_limit_num;
                data.rarity = item.rarity;
                data.userId = GameDataManager.Instance.UserId;
                this.itemList.Add(data);
            }
        }

        // ブキ枠アイテムから
        for (int i = 0; i < this.formation.Count; i++)
        {
            if(this.formation[i].itemId > 0)
            {
                bool flag = true;
                foreach(var old in this.itemList)
                {
                    if(this.formation[i].itemId == old.itemId)
                    {
                        // Slot counts are added on top of the box count, as in
                        // CreateFormationItemList.
                        old.count += this.formation[i].count;
                        flag = false;
                    }
                }

                if(flag)
                {
                    // 見つからないものを追加
                    ItemData data = new ItemData();
                    data.itemId = this.formation[i].itemId;
                    data.itemType = this.formation[i].itemType;
                    data.count = this.formation[i].count;
                    data.desc = this.formation[i].desc;
                    data.editType = this.formation[i].editType;
                    data.formationId = this.formation[i].formationId;
                    data.name = this.formation[i].name;
                    data.no = this.formation[i].no;
                    data.rarity = this.formation[i].rarity;
                    data.effectName = this.formation[i].effectName;
                    data.set_limit_num = this.formation[i].set_limit_num;
                    data.rarity = this.formation[i].rarity;
                    data.userId = GameDataManager.Instance.UserId;
                    this.itemList.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// フォーメーションアイテムを再登録の場合は個数を増やす
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_count"></param>
    public void AddFormationItemCount(int _id, int _count, int _uniqueId = 0)
    {
        // Returns _count units of _id to the box. _count is added to the first matching entry of
        // the list GetItemList returns; if none matches, a new ItemData is appended to
        // itemBox.items.
        bool add = true;
        List<ItemData> boxItemList = GameDataManager.Instance.itemBox.GetItemList(ItemFormation.BattleItemType);
        foreach(var old in boxItemList)
        {
            if(old.itemId == _id)
            {
                old.count += _count;
                add = false;
                break;
            }
        }

        if(add)
        {
            // Master fields are read directly below, so _id is expected to have a master entry.
            var item = MasterDataManager.Instance.GetItem(_id);

            ItemData data = new ItemData();
            // The slot's uniqueId is carried over to the new box entry.
            data.uniqueId = _uniqueId;
            data.itemId = _id;
            data.itemType = (byte)(item.item_type);
            data.count = _count;
            data.name = item.name;
            data.desc = item.short_desc;
            data.rarity = (byte)(item.rarity);
            data.effectName = item.effect_names;
            data.set_limit_num = item.set_limit_num;
            data.rarity = item.rarity;
            data.userId = GameDataManager.Instance.UserId;
            GameDataManager.Instance.itemBox.items.Add(data);
        }
    }

    /// <summary>
    /// формация оружия
    /// </summary>
    /// <param name="_callback"></param>
    public void ItemFormationCallback(System.Action _callback)
    {
        // Posts reqItemFormation to the edit endpoint. On success, the snapshot, box and merged
        // list are refreshed, the request is dropped, and then _callback runs. On error, only
        // _callback runs. The last delegate repeats the same call with the same _callback.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResItemFormation>(
																					"battle_item_format/edit/",
                                                                                    () => 
                                                                                    { 
                                                                                        // Serializing inside the delegate means the body
                                                                                        // reflects reqItemFormation at send time, including
                                                                                        // on a repeat.
                                                                                        return UnityEngine.JsonUtility.ToJson(this.reqItemFormation); 
                                                                                    },
                                                                                    (ResItemFormation _res) =>
                                                                                    {
																						// 更新
                                                                                        UpdateOriginData(_res.itembox_list);

                                                                                        // 不要データを削除
                                                                                        this.reqItemFormation.exchange.Clear();
                                                                                        // After this, a new request needs
                                                                                        // CreateReqItemFormation again before another post.
                                                                                        this.reqItemFormation = null;
																						_callback();
                                                                                    }, 
                                                                                    (ResStatus _error) =>
                                                                                    {
                                                                                        _callback();	
                                                                                    }, 
                                                                                    () => 
                                                                                    {
                                                                                        // Re-enters this method, which builds a new post
                                                                                        // from the current reqItemFormation.
                                                                                        ItemFormationCallback(_callback); 
                                                                                    });
    }

    /// <summary>
    /// オリジナルデータを更新
    /// </summary>
	/// <param name="_list"></param>
    public void UpdateOriginData(string _list)
    {
        // フォーメーションオリジナルデータ更新
        for (int i = 0; i < this.formation.Count; i++) 
		{
            // Copies only itemId and count, the two fields CreateReqItemFormation compares, so the
            // next comparison starts from the accepted state.
            this.formationOrigin[i].itemId = this.formation[i].itemId;
            this.formationOrigin[i].count = this.formation[i].count;
        }

        // ブキボックス更新
        GameDataManager.Instance.itemBox.UpdateItemData(_list, true);

        // ブキフォーメーションアイテムリスト再作成
        CreateFormationItemList();
    }

    /// <summary>
    /// ブキセット処理結果
    /// </summary>
    /// <param name="no"></param>
    /// <param name="item_id"></param>
    /// <param name="item_count"></param>
    public void BattleItemExchangeResult(int no, int item_id, int item_count)
    {
        // no is the 1-based slot number, so no 1 updates index 0. Writing the same values to both
        // lists makes this slot count as unchanged.
        this.formation[no - 1].itemId = item_id;
        this.formation[no - 1].count = item_count;

        this.formationOrigin[no - 1].itemId = item_id;
        this.formationOrigin[no - 1].count = item_count;

        if(item_id == 0)
        {
            // A result of item_id 0 also clears uniqueId in both lists.
            this.formation[no - 1].uniqueId = 0;
            this.formationOrigin[no - 1].uniqueId = 0;
        }
    }

    /// <summary>
    /// ソートリスト取得
    /// </summary>
    /// <param name="_sort"></param>
    /// <param name="_order"></param>
    /// <returns></returns>
    public List<ItemData> GetItemList(SortType _sort, SortOrderType _order = SortOrderType.Ascending)
    {
        // Sorts itemList in place and returns that same list, so the stored order changes too. A
        // SortType without a case here leaves the list unsorted.
        List<ItemData> list = this.itemList;
        switch(_sort)
        {
            case SortType.No:
            // No順
            list.Sort((ItemData a, ItemData b) =>
            {
                if(_order == SortOrderType.Ascending)
                {
                    // 正順
                    int _a = (a.itemType * 10000) + a.itemId;
                    int _b = (b.itemType * 10000) + b.itemId;
                    int ret = _a - _b;
                    if(ret != 0) { return ret; }

                    return a.itemId - b.itemId;
                }

                // 逆順
                int _c = (a.itemType * 10000) + a.itemId;
                int _d = (b.itemType * 10000) + b.itemId;
                int ret1 = _d - _c;
                if(ret1 != 0) { return ret1; }

                return b.itemId - a.itemId;
            });
            break;

            case SortType.Name:
            // Name順
            list.Sort((ItemData a, ItemData b) =>
            {
                if(_order == SortOrderType.Ascending)
                {
                    // 正順
                    int ret = string.Compare(a.name, b.name);
                    if(ret != 0) { return ret; }

                    return a.itemId - b.itemId;
                }

                // 逆順
                int ret1 = string.Compare(b.name, a.name);
                if(ret1 != 0) { return ret1; }

                return b.itemId - a.itemId;
            });
            break;
	        
            case SortType.Rare:
            // レア順
            list.Sort((ItemData a, ItemData b) =>
            {
                if(_order == SortOrderType.Ascending)
                {
                    // 正順
                    int ret = a.rarity - b.rarity;
                    if(ret != 0) { return ret; }

                    return a.itemId - b.itemId;
                }

                // 逆順
                int ret1 = b.rarity - a.rarity;
                if(ret1 != 0) { return ret1; }

                return b.itemId - a.itemId;
            });
            break;
        }

        return list;
    }

    /// <summary>
    /// フィルター処理
    /// </summary>
    /// <param name="_list"></param>
    /// <param name="_filter"></param>
    /// <returns></returns>
    public List<ItemData> GetItemListWithFilter(List<ItemData> _list, ListFilterData _filter)
    {
        List<ItemData> list = new List<ItemData>();
        // With set_flag false, the input list itself is returned, not a copy. Otherwise, a new
        // list holds the items that pass.
        if(_filter.set_flag == false)
        {
            return _list;
        }

        // フィルター設定されてます
        foreach(var item in _list)
        {
            bool add = true;

            // レアリティ
            if(_filter.IsSetRarity() == true)
            {
                // Rarity r checks the flag at index r − 1, so rarity 3 checks index 2. When that
                // flag is off, the item is dropped and the type check is skipped.
                int f = item.rarity - 1;
                if(_filter.IsFlag((ListFilter)f) == false) { add = false; continue; }
            }

            // ブキ種類 種類
            if(_filter.IsSetItemType() == true)
            {
                List<int> types = new List<int>() { 
                                                    (int)ConstValue.ItemType.BattleItem,
                                                    (int)ConstValue.ItemType.Equipment,
                                                    (int)ConstValue.ItemType.EquipUpMaterial,
                                                    (int)ConstValue.ItemType.SkillUpMaterial,
                                                    (int)ConstValue.ItemType.EquipSell,
                                                    (int)ConstValue.ItemType.CoinItem
                                                  };

                // The six types map in order to consecutive flags starting at
                // ListFilter.BattleItem; EquipUpMaterial, the third type, checks BattleItem + 2.
                // An item passes if its type matches any enabled flag, and passes this check too
                // when none of these six flags is on.
                int index = 0;
                foreach(var type in types)
                {
                    int _index = index + (int)ListFilter.BattleItem;
                    if(_filter.IsFlag((ListFilter)_index) == true)
                    {
                        if(item.itemType == type) { add = true; break; }
                        
                        add = false;
                    }

                    index++;
                }

                if(add == false) { continue; }
            }

            if(add == true)
            {
                list.Add(item);
            }
        }

        return list;
    }

    /// <summary>
    /// バトル用ブキデータ
    /// </summary>
    /// <param name="_itemId"></param>
    /// <returns></returns>
    public ItemData GetBattleItemData(int _itemId)
    {
        // Returns the first battleFormation entry with this id, or null.
        foreach(var item in this.battleFormation)
        {
            if(item.itemId == _itemId)
            {
                return item;
            }
        }

        return null;
    }
}

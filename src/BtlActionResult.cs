/*
 * Holds the outcome of one battle action (who acted, per-target results in actionDataList,
 * passive-skill ids keyed by a "group_index" string, and end-of-turn heal and damage totals keyed
 * by effect type) and converts it to and from a single text string for network play. Callers fill
 * it through the AddInvokePassive, RemoveInvokePassive and AddTurnEnd methods. ConstructStringData
 * then writes stringResult, and on the receiving side SetStringData parses such a string back into
 * an instance, optionally swapping Player and Enemy for arena matches. Clear empties the
 * collections and flags so an instance can be reused, while SetStringData only adds to what is
 * already there.
 */
using UnityEngine;
using System.Collections.Generic;
using BattleTypes;

/// <summary>
/// バトルでのアクション抽選結果を格納するクラス
/// </summary>
public class BtlActionResult
{
    /// <summary> アクションを行ったユニットの属性 プレイヤー（味方）か 敵か </summary>
    public GroupType actionUnitGroup;
    /// <summary> アクションを行ったユニットのインデックス </summary>
    public int actionUnitIndex;
    /// <summary> アクションの種類 </summary>
    public ActionType actionType;
    /// <summary> アクション結果の情報を格納するリスト </summary>
    public List<BtlActionData> actionDataList;
    /// <summary> パッシブスキルに影響を受けたユニットデータリスト groupType_index(int)型 </summary>
    public Dictionary<string, List<int>> dicInvokePassive;
    /// <summary> 設置制パッシブスキルに影響を受けたユニットデータリスト groupType_index(int)型 </summary>
    public Dictionary<string, List<int>> dicRemovePassive;
	/// <summary> ターン終了時回復値 </summary>
	public Dictionary<int,int> dicEndHeal;
    /// <summary> ターン終了ダメージ値 </summary>
    public Dictionary<int, int> dicEndDamage;
    /// <summary> ターン終了の麻痺行動遷移用フラグ </summary>
    public bool isParalysisActionEnd = false;
    /// <summary> ターン終了のバーサク行動遷移用フラグ </summary>
    public bool isSleepActionEnd = false;
    /// <summary> ターン終了の霧行動遷移用フラグ </summary>
    public bool isFogActionEnd = false;
    /// <summary> 味方誤爆 </summary>
    public bool isFriendlyFire = false;
    /// <summary> 敵ネット対戦用のターゲットインデックス </summary>
    public int enemyTargetIndex;

    /// <summary> データ保存用文字列 </summary>
    public string stringResult;

    // データ文字列保存時の代替文字
    const string DS = "@";  // Data Separate
    /// <summary>
    /// Besides these constants, the format also uses the literal separators '|', ':', '/', '&amp;'
    /// and '_', and ConstructStringData and SetStringData must keep all of them in step.
    /// </summary>
    const string KS = "=";  // Key Separate
    const string ES = ",";  // Element Separate
    /// <summary>
    /// Written in place of an empty section so that every '@' and '|' field stays present;
    /// SetStringData compares each section against it and skips parsing when it matches.
    /// </summary>
    const string ND = "non";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BtlActionResult()
    {
        // The collections are created once here; Clear and SetStringData only empty or fill them,
        // so references taken to these collections keep pointing at the same objects.
        actionDataList = new List<BtlActionData>();
        dicInvokePassive = new Dictionary<string, List<int>>();
        dicRemovePassive = new Dictionary<string, List<int>>();
        dicEndHeal = new Dictionary<int, int>();
        dicEndDamage = new Dictionary<int, int>();
    }

    /// <summary>
    /// データ初期化
    /// </summary>
    public void Clear()
    {
        // enemyTargetIndex is not reset here; it keeps its value until the next SetStringData
        // call.
        actionUnitGroup = GroupType.Player;
        actionUnitIndex = 0;
        actionType = ActionType.Non;
        actionDataList.Clear();
        dicInvokePassive.Clear();
        dicRemovePassive.Clear();
        dicEndHeal.Clear();
        dicEndDamage.Clear();
        isParalysisActionEnd = false;
        isSleepActionEnd = false;
        isFogActionEnd = false;
        isFriendlyFire = false;
        stringResult = string.Empty;
    }

    /// <summary>
    /// 指定番号のアクションデータを取得
    /// </summary>
    /// <param name="_actionNum">対象番号 0 から 大きな数はだめ</param>
    /// <returns></returns>    
    public BtlActionData GetNowActionData(int _actionNum)
    {
        // A number at or past Count gets a fresh default BtlActionData instead of an exception,
        // e.g. with 2 stored entries, number 2 returns a new object; a negative number passes the
        // check and the list indexer throws ArgumentOutOfRangeException.
        BtlActionData d = new BtlActionData();		
        if(_actionNum < actionDataList.Count)
        {
            d = actionDataList[_actionNum];
        }
        return d;
    }

    /// <summary>
    /// インボークパッシブスキルを追加
    /// </summary>
    /// <param name="_gType"></param>
    /// <param name="_index"></param>
    /// <param name="_id"></param>
    public void AddInvokePassive(GroupType _gType, int _index, int _id)
    {
        Debug.Log("<color=lime> BtlActionResult : AddInvokePassive</color>");
        // The key is the group's integer value, an underscore and the unit index, e.g. group 1 and
        // index 3 give "1_3"; the arena swap in SetStringData relies on the part before the
        // underscore.
        string key = ((int)_gType).ToString() + "_" + _index.ToString();
        if(dicInvokePassive.ContainsKey(key))
        {
            // Ids are appended with no duplicate check, so adding id 7 twice for the same unit
            // stores [7, 7].
            dicInvokePassive[key].Add(_id);
        }
        else
        {
            List<int> listId = new List<int>();
            listId.Add(_id);
            dicInvokePassive.Add(key, listId);
        }
    }

    /// <summary>
    /// インボークパッシブスキルを追加
    /// </summary>
    /// <param name="_gType"></param>
    /// <param name="_index"></param>
    /// <param name="_addList"></param>
    public void AddInvokePassive(GroupType _gType, int _index, List<int> _addList)
    {
        // An empty list is ignored and leaves any existing entry untouched; a null list throws at
        // Count.
        if(_addList.Count <= 0)
        {
            return;
        }
        Debug.Log("<color=lime> BtlActionResult : AddInvokePassive</color>");
        string key = ((int)_gType).ToString() + "_" + _index.ToString();
        if (dicInvokePassive.ContainsKey(key))
        {
            // Unlike the single-id overload, this replaces the whole stored list with the caller's
            // list object, so later changes the caller makes to that list also show up here.
            dicInvokePassive[key] = _addList;
        }
        else
        {
            dicInvokePassive.Add(key, _addList);
        }
    }

    /// <summary>
    /// 設置制パッシブスキルを追加
    /// </summary>
    /// <param name="_gType"></param>
    /// <param name="_index"></param>
    /// <param name="_id"></param>
    public void RemoveInvokePassive(GroupType _gType, int _index, int _id)
    {
        Debug.Log("<color=lime> BtlActionResult : RemoveInvokePassive</color>");
        // Same key format and appending behaviour as AddInvokePassive, but stored in
        // dicRemovePassive, which is serialized as its own section.
        string key = ((int)_gType).ToString() + "_" + _index.ToString();
        if (dicRemovePassive.ContainsKey(key))
        {
            dicRemovePassive[key].Add(_id);
        }
        else
        {
            List<int> listId = new List<int>();
            listId.Add(_id);
            dicRemovePassive.Add(key, listId);
        }
    }

    /// <summary>
    /// 設置制パッシブスキルを追加
    /// </summary>
    /// <param name="_gType"></param>
    /// <param name="_index"></param>
    /// <param name="_addList"></param>
    public void RemoveInvokePassive(GroupType _gType, int _index, List<int> _addList)
    {
        // As in the list overload of AddInvokePassive, an empty list is skipped and a non-empty
        // one replaces the stored list by reference.
        if (_addList.Count <= 0)
        {
            return;
        }
        Debug.Log("<color=lime> BtlActionResult : RemoveInvokePassive</color>");
        string key = ((int)_gType).ToString() + "_" + _index.ToString();
        if (dicRemovePassive.ContainsKey(key))
        {
            dicRemovePassive[key] = _addList;
        }
        else
        {
            dicRemovePassive.Add(key, _addList);
        }
    }

    /// <summary>
    /// ターン終了回復値を追加
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_value"></param>
    public void AddTurnEndHeal(TurnEndEffectType _type, int _value)
    {
        // Values for the same effect type are summed, e.g. adding 20 and then 15 for one type
        // stores 35; the key is the enum's integer value, which is what the string format carries.
        int key = (int)_type;
        if(dicEndHeal.ContainsKey(key))
        {
            dicEndHeal[key] += _value;
        }
        else
        {
            dicEndHeal.Add(key, _value);
        }
    }

    /// <summary>
    /// ターン終了ダメージ値を追加
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_value"></param>
    public void AddTurnEndDamage(TurnEndEffectType _type, int _value)
    {
        // Sums exactly like AddTurnEndHeal, but into a separate dictionary so heal and damage
        // serialize as separate sections.
        int key = (int)_type;
        if (dicEndDamage.ContainsKey(key))
        {
            dicEndDamage[key] += _value;
        }
        else
        {
            dicEndDamage.Add(key, _value);
        }
    }

    #region Network
    /// <summary>
    /// データ文字列保存 "通信用"
    /// </summary>
    public void ConstructStringData()
    {
        // Each call rebuilds the whole string. Top-level fields are joined by DS in the fixed
        // order SetStringData reads by position: group, unit index, action type, action list,
        // invoke passives, remove passives, end heal, end damage, four flags and the target index,
        // 13 fields in all.
        stringResult = string.Empty;

        // アクションユニット属性 + @
        stringResult += ((int)actionUnitGroup).ToString()     + DS;
        // アクションユニットインデックス + @
        stringResult += actionUnitIndex.ToString()          + DS;
        // アクション種別 + @
        stringResult += ((int)actionType).ToString()        + DS;

        // アクションデータ登録1 + | (1 ~ n)
        int cnt = 0;
        // Each action entry becomes eight '|'-separated fields (group, index, skill id, item id,
        // item index, value results, added statuses, removed statuses), and entries are joined
        // with '&'; an empty list writes ND in place of the whole section.
        if (actionDataList.Count > 0)
        {
            foreach (BtlActionData aData in actionDataList)
            {
                // グループタイプ
                stringResult += ((int)aData.groupType).ToString()  + "|";
                // インデックス
                stringResult += aData.groupIndex.ToString()           + "|";
                // スキルID
                stringResult += aData.skillId.ToString()              + "|";
                // アイテムID
                stringResult += aData.itemId.ToString()               + "|";
                // アイテムインデックス
                stringResult += aData.itemIndex.ToString()            + "|";
                // アクション結果1 + : (1 ~ n)
                if (aData.dicValueData.Count > 0)
                {
                    // Each target key is written as key=records, with records separated by '/' and
                    // keys by ':'. A record has eleven comma fields, six integers then five 0/1
                    // flags, e.g. "1_0=120,0,0,0,0,0,1,0,0,0,0" for one critical HP hit of 120.
                    int cntTar = 0;
                    foreach (string key in aData.dicValueData.Keys)
                    {
                        // キー
                        stringResult += key + KS;

                        int cntValue = 0;
                        // アクション結果2 + / (1 ~ n)
                        foreach (BtlActionValueData vData in aData.dicValueData[key])
                        {
                            // HPダメージ + ,
                            stringResult += vData.valueHp + ES;
                            // SPダメージ + ,
                            stringResult += vData.valueSp + ES;
                            // HP回復 + ,
                            stringResult += vData.healHpValue + ES;
                            // SP回復 + ,
                            stringResult += vData.healSpValue + ES;
                            // HP吸い取り + ,
                            stringResult += vData.absorptionHpValue + ES;
                            // SP吸い取り + ,
                            stringResult += vData.absorptionSpValue + ES;
                            // クリティカルか
                            stringResult += (vData.isCritical ? "1" : "0") + ES;
                            // 弱点か
                            stringResult += (vData.isWeak     ? "1" : "0") + ES;
                            // 対象不倒か
                            stringResult += (vData.isResist   ? "1" : "0") + ES;
                            // 対象ミスか
                            stringResult += (vData.isMiss     ? "1" : "0") + ES;
                            // 対象死亡か
                            stringResult += (vData.isDeath    ? "1" : "0");

                            // The '/' is written only between records, so the last record of a key
                            // has no trailing separator for Split('/') to turn into an empty part.
                            cntValue++;
                            // まだデータがあった場合は除算を記載
                            if(cntValue < aData.dicValueData[key].Count)
                            {
                                stringResult += "/";
                            }
                        }
                        
                        // ':' likewise goes only between keys, matching Split(':') on the reading
                        // side.
                        cntTar++;
                        // 結果がまだ続いている場合はコロンを入れる
                        if (cntTar < aData.dicValueData.Count)
                        {
                            stringResult += ":";
                        }
                    }
                }
                else
                {
                    // ND keeps the field present so the reader still finds all eight '|' parts of
                    // the entry.
                    stringResult += ND;
                }

                stringResult += "|";

                // ステータスデータ付与1 + : (1 ~ n)
                if (aData.dicAddStatusEffect.Count > 0)
                {
                    // Added statuses are written per key as key=id_turn pairs joined by ',', e.g.
                    // "0_1=5_3,8_2" for ids 5 and 8 with turn values 3 and 2.
                    int cntTar = 0;
                    foreach (string key in aData.dicAddStatusEffect.Keys)
                    {
                        // キー
                        stringResult += key + KS;

                        int cntVal = 0;
                        // ステータスデータ付与2 + , (1 ~ n)
                        foreach (AddStatusEffect AddData in aData.dicAddStatusEffect[key])
                        {
                            // The comma is written before every pair except the first, so the list
                            // never ends with a comma.
                            if(cntVal != 0)
                            {
                                stringResult += ",";
                            }
                            
                            // ID_turn + ,
                            stringResult += AddData.id + "_" + AddData.turn;

                            cntVal++;
                        }

                        cntTar++;
                        // 結果がまだ続いている場合はコロンを入れる
                        if (cntTar < aData.dicAddStatusEffect.Count)
                        {
                            stringResult += ":";
                        }
                    }
                }
                else
                {
                    stringResult += ND;
                }

                stringResult += "|";

                // ステータスデータ解除1 + : (1 ~ n)
                if (aData.dicRemoveStatusEffect.Count > 0)
                {
                    // Removed statuses use the same key=list layout, but each item is a bare id,
                    // e.g. "1_0=4,9".
                    int cntTar = 0;
                    foreach (string key in aData.dicRemoveStatusEffect.Keys)
                    {
                        // キー
                        stringResult += key + KS;

                        int cntVal = 0;
                        // ステータスデータ解除2 + , (1 ~ n)
                        foreach (int removeId in aData.dicRemoveStatusEffect[key])
                        {
                            if (cntVal != 0)
                            {
                                stringResult += ",";
                            }

                            // ID + ,
                            stringResult += removeId;

                            cntVal++;
                        }

                        cntTar++;
                        // 結果がまだ続いている場合はコロンを入れる
                        if (cntTar < aData.dicRemoveStatusEffect.Count)
                        {
                            stringResult += ":";
                        }
                    }
                }
                else
                {
                    stringResult += ND;
                }

                // '&' goes only between entries, so the last entry ends the section directly
                // before the next DS.
                cnt++;
                // まだ結果がある場合は格納文字列追加
                if (cnt < actionDataList.Count)
                {
                    stringResult += "&";
                }
            }
        }
        else
        {
            // An empty action list makes the whole fourth '@' field ND, which SetStringData checks
            // before splitting on '&'.
            stringResult += ND;
        }

        // This DS closes the action section; each later section is preceded by its own DS for the
        // same reason.
        stringResult += DS;
        // インボークパッシブ1 + : (1 ~ n)
        if (dicInvokePassive.Count > 0)
        {
            // Invoke passives are written as key=id,id with keys joined by ':', e.g.
            // "0_2=11,14:1_0=3", and read back as field 4.
            int cnt1 = 0;
            foreach (string key in dicInvokePassive.Keys)
            {
                // キー
                stringResult += key + KS;

                int cnt2 = 0;
                // インボークパッシブ2 + , (1 ~ n)
                foreach (int id in dicInvokePassive[key])
                {
                    if (cnt2 != 0)
                    {
                        stringResult += ",";
                    }

                    // ID
                    stringResult += id;

                    cnt2++;
                }

                cnt1++;
                // 結果がまだ続いている場合はコロンを入れる
                if (cnt1 < dicInvokePassive.Count)
                {
                    stringResult += ":";
                }
            }
        }
        else
        {
            stringResult += ND;
        }

        stringResult += DS;
        // 設置パッシブ1 + : (1 ~ n)
        if (dicRemovePassive.Count > 0)
        {
            // Remove passives use the same layout as invoke passives and are read back as field 5.
            int cnt1 = 0;
            foreach (string key in dicRemovePassive.Keys)
            {
                // キー
                stringResult += key + KS;

                int cnt2 = 0;
                // 設置パッシブ2 + , (1 ~ n)
                foreach (int id in dicRemovePassive[key])
                {
                    if (cnt2 != 0)
                    {
                        stringResult += ",";
                    }

                    // ID
                    stringResult += id;

                    cnt2++;
                }

                cnt1++;
                // 結果がまだ続いている場合はコロンを入れる
                if (cnt1 < dicRemovePassive.Count)
                {
                    stringResult += ":";
                }
            }
        }
        else
        {
            stringResult += ND;
        }

        stringResult += DS;
        // ターン終了回復値 + : (1 ~ n)
		if (dicEndHeal.Count > 0)
		{
            // Unlike the other sections, key and value are joined by ',' rather than KS, e.g.
            // effect types 0 and 2 healing 30 and 15 give "0,30:2,15".
            int cntHeal = 0;
			foreach (int key in dicEndHeal.Keys)
			{
                // キー + ,
                stringResult += key + ",";

                // 効果値
				stringResult += dicEndHeal[key];
                
                cntHeal++;
                // 結果がまだ続いている場合はコロンを入れる
                if (cntHeal < dicEndHeal.Count)
                {
                    stringResult += ":";
                }
			}
		}
		else
		{
            stringResult += ND;
		}

        stringResult += DS;
        // ターン終了ダメージ値 + : (1 ~ n)
        if (dicEndDamage.Count > 0)
        {
            // Same "type,value" pairs as the heal section, read back as field 7.
            int cntDamage = 0;
            foreach (int key in dicEndDamage.Keys)
            {
                // キー + ,
                stringResult += key + ",";

                // 効果値
                stringResult += dicEndDamage[key];

                cntDamage++;
                // 結果がまだ続いている場合はコロンを入れる
                if (cntDamage < dicEndDamage.Count)
                {
                    stringResult += ":";
                }
            }
        }
        else
        {
            stringResult += ND;
        }

        // The flags follow in the order paralysis, fog, sleep, friendly fire, which differs from
        // the field declaration order; SetStringData reads them back in this same order as fields
        // 8 to 11.
        stringResult += DS;
        // ターン終了の麻痺行動遷移用フラグ + @
        stringResult += (isParalysisActionEnd ? "1" : "0") + DS;
        // ターン終了の霧行動遷移用フラグ + @
        stringResult += (isFogActionEnd      ? "1" : "0") + DS;
        // ターン終了のバーサク行動遷移用フラグ + @
        stringResult += (isSleepActionEnd    ? "1" : "0") + DS;
        // 味方誤爆用フラグ + @
        stringResult += (isFriendlyFire      ? "1" : "0") + DS;
        // 敵ネット対戦用のターゲットインデックス
        int local = BattleUIManager.Instance.GetPlayerToEnemyTargetIndex(actionUnitIndex);
        // The last field comes from BattleUIManager for the acting unit's index, not from
        // enemyTargetIndex, and has no DS after it, so it ends the string.
        stringResult += local.ToString();

        Debug.Log("stringResult : " + stringResult);
    }

    /// <summary>
    /// データ文字列耕作 "通信用"
    /// </summary>
    /// <param name="_data"></param>
    public void SetStringData(string _data, bool _isArena = false)
    {
        // Keeps the raw text, splits it on '@' and reads fields by position. A string with fewer
        // than 13 fields throws IndexOutOfRangeException, and a non-numeric value throws
        // FormatException from int.Parse. Existing contents are not cleared: actions are appended
        // to actionDataList and keys in the string overwrite older dictionary entries, so call
        // Clear first when reusing an instance.
        stringResult = _data;

        // 分割
        string[] data = stringResult.Split('@');
        // アクションユニット属性
        actionUnitGroup = (GroupType)int.Parse(data[0]);
        // アクションユニットインデックス
        actionUnitIndex = int.Parse(data[1]);
        // アクション種別
        actionType = (ActionType)int.Parse(data[2]);

        // アリーナの場合はグループ逆転
        if(_isArena)
        {
            // With _isArena, Player becomes Enemy and any other group becomes Player; the same
            // swap is applied to each entry's group and to the group part of every key below.
            actionUnitGroup = (actionUnitGroup == GroupType.Player) ? GroupType.Enemy: GroupType.Player;
        }

        // 以下はnon = null
        // アクションデータ登録1 + & (1 ~ n)
        if (data[3] != ND)
        {
            // 分割
            string[] actionDataRoot = data[3].Split('&');
            // Each '&' part is one action entry with the eight '|' fields written by
            // ConstructStringData; a new BtlActionData is built for each part and appended at the
            // end of the loop.
            foreach (string text in actionDataRoot)
            {
                // 分割
                string[] aData = text.Split('|');
                // アクションデータ参照
                BtlActionData targetData = new BtlActionData();
                // グループタイプ
                targetData.groupType = (GroupType)int.Parse(aData[0]);
                // インデックス
                targetData.groupIndex = int.Parse(aData[1]);
                // スキルID
                targetData.skillId = int.Parse(aData[2]);
                // アイテムID
                targetData.itemId = int.Parse(aData[3]);
                // アイテムインデックス
                targetData.itemIndex = int.Parse(aData[4]);

                // アリーナの場合はグループ逆転
                if(_isArena)
                {
                    // Swaps the entry's own group in the same way as the acting unit's group
                    // above.
                    targetData.groupType = (targetData.groupType == GroupType.Player) ? GroupType.Enemy : GroupType.Player;
                }

                // アクション結果1 + : (1 ~ n)
                if (aData[5] != ND)
                {
                    // 分割
                    string[] valueRoot = aData[5].Split(':');
                    // Each ':' part is key=records; splitting on KS[0] puts the key in [0] and the
                    // '/'-joined records in [1].
                    foreach (string valueText in valueRoot)
                    {
                        // 分割
                        string[] updateValue = valueText.Split(KS[0]);
                        // キー
                        string keyString = updateValue[0];
                        // アリーナの場合はキー文字列の0_0の属性反転
                        if (_isArena)
                        {
                            // The swap rewrites only the part before the underscore: "0" becomes
                            // "1" and any other value becomes "0", e.g. "0_2" becomes "1_2".
                            string[] keySplit = keyString.Split('_');
                            keySplit[0] = (keySplit[0] == "0") ? "1" : "0";
                            keyString = keySplit[0] + "_" + keySplit[1];
                        }

                        // アクション結果2 + / (1 ~ n)
                        string[] valueData = updateValue[1].Split('/');
                        foreach (string s in valueData)
                        {
                            // Fields are read in the order they were written; each flag is true
                            // only for the exact text "1".
                            BtlActionValueData vData = new BtlActionValueData();
                            
                            // 分割
                            string[] dataText = s.Split(',');
                            // HPダメージ
                            vData.valueHp = int.Parse(dataText[0]);
                            // SPダメージ
                            vData.valueSp = int.Parse(dataText[1]);
                            // HP回復
                            vData.healHpValue = int.Parse(dataText[2]);
                            // SP回復
                            vData.healSpValue = int.Parse(dataText[3]);
                            // HP吸収
                            vData.absorptionHpValue = int.Parse(dataText[4]);
                            // SP吸収
                            vData.absorptionSpValue = int.Parse(dataText[5]);
                            // クリティカルか
                            vData.isCritical = (dataText[6] == "1") ? true : false;
                            // 弱点か
                            vData.isWeak = (dataText[7] == "1") ? true : false;
                            // 対象が不倒か
                            vData.isResist = (dataText[8] == "1") ? true : false;
                            // 攻撃がミスか
                            vData.isMiss = (dataText[9] == "1") ? true : false;
                            // 対象が死亡したか
                            vData.isDeath = (dataText[10] == "1") ? true : false;

                            // ターゲット参照に適合データを追加
                            if (targetData.dicValueData.ContainsKey(keyString))
                            {
                                // Records for a key that is already present are appended, so
                                // repeated keys add up their records instead of replacing them.
                                targetData.dicValueData[keyString].Add(vData);
                            }
                            else
                            {
                                List<BtlActionValueData> values = new List<BtlActionValueData>();
                                values.Add(vData);
                                targetData.dicValueData.Add(keyString, values);
                            }
                        }
                    }
                }

                // ステータスデータ付与1 + : (1 ~ n)
                if (aData[6] != ND)
                {
                    // 分割
                    string[] valueRoot = aData[6].Split(':');
                    foreach (string valueText in valueRoot)
                    {
                        // 分割
                        string[] updateValue = valueText.Split(KS[0]);
                        // キー
                        string keyString = updateValue[0];
                        // アリーナの場合はキー文字列の0_0の属性反転
                        if (_isArena)
                        {
                            string[] keySplit = keyString.Split('_');
                            keySplit[0] = (keySplit[0] == "0") ? "1" : "0";
                            keyString = keySplit[0] + "_" + keySplit[1];
                        }

                        // Each ',' item is id_turn, so splitting it on '_' gives the status id in
                        // [0] and the turn value in [1].
                        string[] addStatus = updateValue[1].Split(',');
                        List<AddStatusEffect> addData = new List<AddStatusEffect>();
                        int cnt = 0;
                        foreach (string s in addStatus)
                        {
                            string[] statusText = s.Split('_');
                            AddStatusEffect addTarget = new AddStatusEffect();
                            addTarget.id = int.Parse(statusText[0]);
                            addTarget.turn = int.Parse(statusText[1]);
                            addData.Add(addTarget);
                            cnt++;
                        }

                        // Unlike the value results, a repeated key here replaces the earlier list
                        // instead of extending it.
                        if (!targetData.dicAddStatusEffect.ContainsKey(keyString))
                        {
                            targetData.dicAddStatusEffect.Add(keyString, addData);
                        }
                        else
                        {
                            targetData.dicAddStatusEffect[keyString] = addData;
                        }
                    }
                }

                // ステータスデータ解除1 + : (1 ~ n)
                if (aData[7] != ND)
                {
                    string[] valueRoot = aData[7].Split(':');
                    foreach (string valueText in valueRoot)
                    {
                        // 分割
                        string[] updateValue = valueText.Split(KS[0]);

                        // キー
                        string keyString = updateValue[0];

                        // アリーナの場合はキー文字列の0_0の属性反転
                        if (_isArena)
                        {
                            string[] keySplit = keyString.Split('_');
                            keySplit[0] = (keySplit[0] == "0") ? "1" : "0";
                            keyString = keySplit[0] + "_" + keySplit[1];
                        }

                        // Removed statuses are plain ids separated by ','; a repeated key replaces
                        // the earlier list.
                        string[] removeStatus = updateValue[1].Split(',');
                        List<int> removeData = new List<int>();
                        int cnt = 0;
                        foreach (string s in removeStatus)
                        {
                            removeData.Add(int.Parse(s));
                            cnt++;
                        }

                        if (!targetData.dicRemoveStatusEffect.ContainsKey(keyString))
                        {
                            targetData.dicRemoveStatusEffect.Add(keyString, removeData);
                        }
                        else
                        {
                            targetData.dicRemoveStatusEffect[keyString] = removeData;
                        }
                    }
                }

                // アクションデータへ登録
                actionDataList.Add(targetData);
            }
        }

        // インボークパッシブ1 + : (1 ~ n)
        if (data[4] != ND)
        {
            // 分割
            string[] invokeRoot = data[4].Split(':');
            // Field 4 holds invoke passives as key=id,id parts; the group part of each key is
            // swapped for arena play in the same way as the action keys.
            foreach (string invokeText in invokeRoot)
            {
                // 分割
                string[] updateInvoke = invokeText.Split(KS[0]);

                // キー
                string keyString = updateInvoke[0];

                // アリーナの場合はキー文字列の0_0の属性反転
                if (_isArena)
                {
                    string[] keySplit = keyString.Split('_');
                    keySplit[0] = (keySplit[0] == "0") ? "1" : "0";
                    keyString = keySplit[0] + "_" + keySplit[1];
                }
                string[] invokeData = updateInvoke[1].Split(',');
                List<int> addData = new List<int>();
                int cnt = 0;
                foreach (string iText in invokeData)
                {
                    addData.Add(int.Parse(iText));
                    cnt++;
                }

                // A key that is already stored is overwritten with the parsed list, the same
                // result as the list overload of AddInvokePassive.
                if (!dicInvokePassive.ContainsKey(keyString))
                {
                    dicInvokePassive.Add(keyString, addData);
                }
                else
                {
                    dicInvokePassive[keyString] = addData;
                }
            }
        }

        // 設置パッシブ1 + : (1 ~ n)
        if (data[5] != ND)
        {
            // 分割
            string[] removeRoot = data[5].Split(':');
            // Field 5 holds remove passives in the same layout as field 4 and is handled the same
            // way.
            foreach (string removeText in removeRoot)
            {
                // 分割
                string[] updateRemove = removeText.Split(KS[0]);

                // キー
                string keyString = updateRemove[0];

                // アリーナの場合はキー文字列の0_0の属性反転
                if (_isArena)
                {
                    string[] keySplit = keyString.Split('_');
                    keySplit[0] = (keySplit[0] == "0") ? "1" : "0";
                    keyString = keySplit[0] + "_" + keySplit[1];
                }
                string[] removeData = updateRemove[1].Split(',');
                List<int> chgData = new List<int>();
                int cnt = 0;
                foreach (string rText in removeData)
                {
                    chgData.Add(int.Parse(rText));
                    cnt++;
                }

                if (!dicRemovePassive.ContainsKey(keyString))
                {
                    dicRemovePassive.Add(keyString, chgData);
                }
                else
                {
                    dicRemovePassive[keyString] = chgData;
                }
            }
        }

        // ターン終了回復値 + : (1 ~ n)
		if (data[6] != ND)
		{
			// 分割
			string[] endHealRoot = data[6].Split (':');
			// Each ':' part is "type,value"; both halves are parsed as integers, with no arena
			// swap because the key is an effect type, not a unit.
			foreach (string healText in endHealRoot)
			{
				// 分割
				string[] healData = healText.Split(','); 

				// キーは,効果値
				int key = int.Parse(healData[0]);
				int value = int.Parse(healData[1]);
				
				if (!dicEndHeal.ContainsKey(key))
				{
					dicEndHeal.Add(key, value);
				}
				else
				{
					// A type already in dicEndHeal is overwritten with the received value, not
					// added to as AddTurnEndHeal would do.
					dicEndHeal[key] = value;
				}
			}
		}

        // ターン終了ダメージ値 + : (1 ~ n)
        if (data[7] != ND)
        {
            // 分割
            string[] endDamageRoot = data[7].Split(':');
            // Field 7 is parsed exactly like the heal section, and repeated types likewise
            // overwrite.
            foreach (string damageText in endDamageRoot)
            {
                // 分割
                string[] damageData = damageText.Split(',');

                // キー,効果値
                int key = int.Parse(damageData[0]);
                int value = int.Parse(damageData[1]);

                if (!dicEndDamage.ContainsKey(key))
                {
                    dicEndDamage.Add(key, value);
                }
                else
                {
                    dicEndDamage[key] = value;
                }
            }
        }

        // ターン終了の麻痺行動遷移用フラグ
        isParalysisActionEnd = (data[8] == "1") ? true : false;
        // ターン終了の霧行動遷移用フラグ
        isFogActionEnd = (data[9] == "1") ? true : false;
        // ターン終了のバーサク行動遷移用フラグ
        isSleepActionEnd = (data[10] == "1") ? true : false;
        // 味方誤爆用フラグ
        isFriendlyFire = (data[11] == "1") ? true : false;
        // 敵ネット対戦用のターゲットインデックス
        enemyTargetIndex = int.Parse(data[12]);
    }
    #endregion
}

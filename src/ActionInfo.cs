/*
 * Records one battle unit's action: its targets, per-target results, absorbed HP and SP, status
 * flags and applied effects. It converts that record into a single delimited string and back. A
 * sender fills the fields and calls ConstructStringData, which writes stData. A receiver calls
 * SetStringData, which rebuilds every collection and can swap the Enemy and Player sides for arena
 * battles. BtlActionData gathers value data, added effects and removed effects per target, keyed
 * by the same "group number_index" strings that ActionInfo uses. BtlActionValueData and
 * AddStatusEffect are the entries stored in those lists.
 */
using System;
using System.Collections.Generic;
using BattleTypes;
using UnityEngine;

// 転送用のデータクラスです
public class ActionInfo                     // 行動情報クラス
{
    /// <summary>
    /// The group and index are the first two '@' fields of stData; SetStringData swaps the group
    /// when isArena is set.
    /// </summary>
    public GroupType actionUnitGroupType;           // 行動ユニットのグループタイプ
    public int actionUnitIndex;                             // 行動ユニットのインデックス
    /// <summary>
    /// One entry per action; in stData the entries are joined by '&amp;', and an empty list is
    /// written as "0".
    /// </summary>
    public List<ActionInfoData> actionInfoList = new List<ActionInfoData>();       // 行動リスト

    /// <summary>
    /// The seven flags from isParalysis to isGuard are written as 1 or 0 into '@' fields 3 to 9, in
    /// the order they are declared.
    /// </summary>
    public bool isParalysis;            // 麻痺していた場合true
    public bool isSleep;               // 睡眠していた場合true
    public bool isFog;                      // 霧状態の場合true
    public bool isSilence;              // 沈黙状態の場合true
    public bool isActionEnd;          // 行動終了した場合true
    public bool isDead;                      // 死亡した場合true

    public bool isGuard;                     //ガードしてたらtrue

    /// <summary>
    /// Keys are "(int)group_index" strings and values are effect ids; an entry's list is written
    /// after its key as "1_3,5,7".
    /// </summary>
    public Dictionary<string, List<int>> dicAddStatusEffects = new Dictionary<string, List<int>>();      // 付与したエフェクト情報
    /// <summary>
    /// Maps a key to a summed value; AddDicTurnEndStatusEffect adds repeated keys together instead
    /// of replacing them.
    /// </summary>
    public Dictionary<int, int> dicTurnEndStatusEffects = new Dictionary<int, int>();       // 付与したターン終了時のステート

    /// <summary>
    /// Not written by ConstructStringData and not restored by SetStringData, so it never travels in
    /// stData.
    /// </summary>
    public List<BtlPassiveAbilityData> invokePassiveList = new List<BtlPassiveAbilityData>();     // 発動したパッシブアビリティ

    /// <summary>
    /// Holds the last string built by ConstructStringData or passed to SetStringData.
    /// </summary>
    public string stData;

    /// <summary>
    /// Returns the entry at that position, or null when the position is at or past the end of the
    /// list.
    /// </summary>
    public ActionInfoData GetNowActionInfoData(int _actionNum)
    {
        ActionInfoData actionData = null;

        if (_actionNum < actionInfoList.Count)
        {
            actionData = actionInfoList[_actionNum];
        }

        return actionData;
    }

    /// <summary>
    /// An empty list returns early, so this never stores an empty list; a key already present has
    /// its list replaced, not merged, and the caller's list itself is stored.
    /// </summary>
    public void AddDicStatusEffects(GroupType _gType, int _index, List<int> _addList)
    {
        if (_addList.Count <= 0)
        {
            return;
        }

        Debug.Log("<color=lime>ステータス効果追加</color>");

        if (dicAddStatusEffects == null)
        {
            dicAddStatusEffects = new Dictionary<string, List<int>>();
        }

        // For a group that casts to 1 and index 3, the key is "1_3"; SetStringData splits it on
        // '_' to swap sides in arena mode.
        string strKey = (int)_gType + "_" + _index;
        if (dicAddStatusEffects.ContainsKey(strKey))
        {
            //すでになにかしらのステート効果がある場合は、差し替える
            dicAddStatusEffects[strKey] = _addList;
        }
        else
        {
            dicAddStatusEffects.Add(strKey,_addList);
        }
    }

    /// <summary>
    /// Calling with (4, 2) and then (4, 3) leaves key 4 holding 5.
    /// </summary>
    public void AddDicTurnEndStatusEffect(int _key, int _value)
    {
        if (dicTurnEndStatusEffects == null)
        {
            dicTurnEndStatusEffects = new Dictionary<int, int>();
        }

        if (dicTurnEndStatusEffects.ContainsKey(_key))
        {
            dicTurnEndStatusEffects[_key] += _value; 
        }
        else
        {
            dicTurnEndStatusEffects.Add(_key,_value);
        }
    }

    //データ初期化
    public void ClearData()
    {
        // The collections are emptied in place rather than replaced. actionUnitGroupType,
        // actionUnitIndex and invokePassiveList keep their values.
        if (actionInfoList != null)
        {
            actionInfoList.Clear();
        }

        if (dicAddStatusEffects != null)
        {
            dicAddStatusEffects.Clear();
        }

        if (dicTurnEndStatusEffects != null)
        {
            dicTurnEndStatusEffects.Clear();
        }

        isParalysis = false;      
        isSleep = false;
        isFog = false;
        isSilence = false;
        isActionEnd = false;

        isDead = false;

        isGuard = false;

        stData = string.Empty;
    }

    //データを送る前に使用すると、シンプルな文字列に変化する
    public void ConstructStringData()
    {
        // cnt is reused to turn each bool into 1 or 0 before it is appended.
        int cnt = 0;
        stData = string.Empty;
        // Layout is group@index@actions@seven flags@added effects@turn-end effects, so twelve '@'
        // fields. For a group that casts to 1, index 2, no actions, only isDead set and no
        // effects, the result is "1@2@0@0@0@0@0@0@1@0@0@0".
        stData += (int)actionUnitGroupType + "@";
        stData += actionUnitIndex + "@";

        int cnt1 = 0;

        if (actionInfoList != null && actionInfoList.Count > 0)
        {
            foreach (var data in actionInfoList)
            {
                // Each action is written as
                // targetGroup|targetIndex|actionType|skillId|itemId|results|absorption, and
                // SetStringData reads it back by these positions.
                stData += (int)data.targetGroupType + "|";
                stData += data.targetIndex + "|";
                stData += (int)data.actionType + "|";
                stData += data.skillId + "|";
                stData += data.itemId + "|";

                // A null dictionary on the entry is replaced with an empty one here, so building
                // the string also changes the data objects.
                if (data.dicResult == null)
                {
                    data.dicResult = new Dictionary<int, List<ActionResultData>>();
                }
                if (data.dicResult.Count > 0)
                {
                    int cnt2 = 0;
                    // Results are written as key=entry/entry with ':' between keys. Each entry has
                    // six comma values: damageType, value, then critical, resist, weak and miss as
                    // 1 or 0.
                    foreach (var key in data.dicResult.Keys)
                    {
                        stData += key + "=";
                        int cnt3 = 0;

                        foreach (var data1 in data.dicResult[key])
                        {
                            stData += data1.damageType + ",";
                            stData += data1.value + ",";
                            cnt = (data1.isCritical) ? 1 : 0;
                            stData += cnt + ",";
                            cnt = (data1.isResist) ? 1 : 0;
                            stData += cnt + ",";
                            cnt = (data1.isWeak) ? 1 : 0;
                            stData += cnt + ",";
                            cnt = (data1.isMiss) ? 1 : 0;
                            stData += cnt;

                            // The counters put separators only between items, so no separator
                            // trails the last item.
                            cnt3++;
                            if (cnt3 < data.dicResult[key].Count)
                            {
                                stData += "/";
                            }
                        }

                        cnt2++;
                        if (cnt2 < data.dicResult.Count)
                        {
                            stData += ":";
                        }
                    }
                }
                else
                {
                    stData += "0";
                }

                stData += "|";

                // Absorption is written as key=hp,sp, with ':' between keys, or "0" when there are
                // none.
                if (data.dicAbsorResult == null)
                {
                    data.dicAbsorResult = new Dictionary<int, AbsorptionResultData>();
                }
                if (data.dicAbsorResult.Count > 0)
                {
                    int cnt4 = 0;
                    foreach (var key1 in data.dicAbsorResult.Keys)
                    {
                        stData += key1 + "=";
                        AbsorptionResultData data1 = data.dicAbsorResult[key1];
                        stData += data1.valueHp + ",";
                        stData += data1.valueSp;

                        cnt4++;
                        if (cnt4 < data.dicAbsorResult.Count)
                        {
                            stData += ":";
                        }
                    }
                }
                else
                {
                    stData += "0";
                }

                cnt1++;
                // '&' goes only between actions; a single action has none.
                if (cnt1 < actionInfoList.Count)
                {
                    stData += "&";
                }
            }
        }
        else
        {
            stData += "0";
        }

        stData += "@";
        // Each flag is followed by '@', and that also closes the field before the added-effects
        // section.
        cnt = (isParalysis) ? 1 : 0;
        stData += cnt + "@";
        cnt = (isSleep) ? 1 : 0;
        stData += cnt + "@";
        cnt = (isFog) ? 1 : 0;
        stData += cnt + "@";
        cnt = (isSilence) ? 1 : 0;
        stData += cnt + "@";
        cnt = (isActionEnd) ? 1 : 0;
        stData += cnt + "@";
        cnt = (isDead) ? 1 : 0;
        stData += cnt + "@";
        cnt = (isGuard) ? 1 : 0;
        stData += cnt + "@";

        if (dicAddStatusEffects == null)
        {
            dicAddStatusEffects = new Dictionary<string, List<int>>();
        }

        if (dicAddStatusEffects.Count > 0)
        {
            int cnt5 = 0;

            // Each key is written followed by its ids, all comma-separated, with ':' between keys,
            // for example "1_3,5,7:2_0,9".
            foreach (var key in dicAddStatusEffects.Keys)
            {
                stData += key + ",";
                int cnt6 = 0;

                foreach (var eff in dicAddStatusEffects[key])
                {
                    if (cnt6 != 0)
                    {
                        stData += ",";
                    }
                    stData += eff;
                    cnt6++;
                }

                cnt5++;
                if (cnt5 < dicAddStatusEffects.Count)
                {
                    stData += ":";
                }
            }
        }
        else
        {
            stData += "0";
        }

        stData += "@";

        if (dicTurnEndStatusEffects == null)
        {
            dicTurnEndStatusEffects = new Dictionary<int, int>();
        }

        if (dicTurnEndStatusEffects.Count > 0)
        {
            int cnt7 = 0;

            // Each pair is written as key,value, with ':' between pairs, or "0" when the
            // dictionary is empty.
            foreach (var key in dicTurnEndStatusEffects.Keys)
            {
                stData += key + "," + dicTurnEndStatusEffects[key];
                cnt7++;
                if (cnt7 < dicTurnEndStatusEffects.Count)
                {
                    stData += ":";
                }
            }
        }
        else
        {
            stData += "0";
        }

        Debug.Log("string = " + stData);
    }

    //自分の文字列からデータを作成する
    public void SetStringData(string _data, bool isArena=false)
    {
        // Parses the layout written by ConstructStringData. The input needs at least twelve '@'
        // fields holding integers, because int.Parse and the array indexes throw on shorter or
        // non-numeric input.
        stData = _data;

        // Field 2 is split again on '&', '|', ':', '=', '/' and ',', so the numeric values written
        // into the string must never contain these characters.
        string[] split = _data.Split('@');

        actionUnitGroupType = (GroupType)int.Parse(split[0]);           // 行動ユニットのグループタイプ
        actionUnitIndex = int.Parse(split[1]);                             // 行動ユニットのインデックス

        //アリーナは攻撃側と防御側が逆になっているため逆を設定する
        if (isArena)
        {
            // Enemy becomes Player and any other group becomes Enemy, because attacker and
            // defender are stored reversed in the arena.
            actionUnitGroupType = (actionUnitGroupType == GroupType.Enemy) ? GroupType.Player : GroupType.Enemy;
        }

        // Every collection is rebuilt as a new instance, so references held from before this call
        // keep the old data.
        actionInfoList = new List<ActionInfoData>();        // 行動リスト
        if (split[2] != "0")
        {
            string[] split2 = split[2].Split('&');
            foreach (var action in split2)                                                  // ActionInfoDataを処理
            {
                string[] split3 = action.Split('|');
                ActionInfoData info = new ActionInfoData();

                info.targetGroupType = (GroupType)int.Parse(split3[0]);        // グループタイプ
                info.targetIndex = int.Parse(split3[1]);                          // インデックス
                info.actionType = (ActionType)int.Parse(split3[2]);             // 行動タイプ
                info.skillId = int.Parse(split3[3]);                                  // 技ID
                info.itemId = int.Parse(split3[4]);                                   // アイテムID

                //アリーナは攻撃側と防御側が逆になっているため逆を設定する
                if (isArena)
                {
                    info.targetGroupType = (info.targetGroupType == GroupType.Enemy) ? GroupType.Player : GroupType.Enemy;
                }

                info.dicResult = new Dictionary<int, List<ActionResultData>>();
                // "0" marks an empty section. Results are decoded in the order they were written,
                // and each target keeps its list order.
                if (split3[5] != "0")
                {
                    string[] split4 = split3[5].Split(':');
                    foreach (var data in split4)
                    {
                        string[] split5 = data.Split('=');
                        int targetIndex = int.Parse(split5[0]);
                        var resList = new List<ActionResultData>();

                        info.dicResult.Add(targetIndex, resList);

                        string[] split6 = split5[1].Split('/');

                        foreach (var data1 in split6)
                        {
                            ActionResultData resData = new ActionResultData();
                            string[] split7 = data1.Split(',');
                            resData.damageType = int.Parse(split7[0]);
                            resData.value = int.Parse(split7[1]);
                            // Only the exact text "1" gives true; any other text gives false.
                            resData.isCritical = split7[2] == "1"? true:false;
                            resData.isResist = split7[3] == "1" ? true : false;
                            resData.isWeak = split7[4] == "1" ? true : false;
                            resData.isMiss = split7[5] == "1" ? true : false;
                            info.dicResult[targetIndex].Add(resData);
                        }
                    }
                }

                info.dicAbsorResult = new Dictionary<int, AbsorptionResultData>();
                if (split3[6] != "0")
                {
                    string[] split4 = split3[6].Split(':');
                    foreach (var data in split4)
                    {
                        string[] split5 = data.Split('=');
                        int targetIndex = int.Parse(split5[0]);
                        AbsorptionResultData resData = new AbsorptionResultData();
                        string[] split6 = split5[1].Split(',');
                        resData.valueHp = int.Parse(split6[0]);
                        resData.valueSp = int.Parse(split6[1]);

                        info.dicAbsorResult.Add(targetIndex, resData);
                    }
                }


                actionInfoList.Add(info);
            }
        }

        // Flags are read from fields 3 to 9, matching the order in which ConstructStringData
        // writes them.
        isParalysis = split[3] == "1"? true:false;      // 麻痺していた場合true
        isSleep = split[4] == "1" ? true : false;               // 睡眠していた場合true
        isFog = split[5] == "1" ? true : false;                      // 霧状態の場合true
        isSilence = split[6] == "1" ? true : false;              // 沈黙状態の場合true
        isActionEnd = split[7] == "1" ? true : false;         // 行動終了した場合true
        isDead = split[8] == "1" ? true : false;                     // 死亡した場合true

        isGuard = split[9] == "1" ? true : false;               //ガードした場合true

        dicAddStatusEffects = new Dictionary<string, List<int>>();      // 付与したステータス効果
        if (split[10] != "0")
        {
            string[] split9 = split[10].Split(':');
            foreach (string str in split9)
            {
                string[] split1 = str.Split(',');
                int cnt = 0;
                string key = string.Empty;
                List<int> list = new List<int>();

                // The first comma item is the key and the rest are parsed as effect ids.
                foreach (string str1 in split1)
                {
                    if (cnt == 0)
                    {
                        key = str1;

                        //アリーナは攻撃側と防御側が逆になっているため逆を設定する
                        if (isArena)
                        {
                            // With isArena, key "1_3" has its group part swapped by the same
                            // Enemy/Player rule while the index part is kept.
                            string[] keyParts = str1.Split('_');
                            GroupType keyGroup = (GroupType)int.Parse(keyParts[0]);
                            keyGroup = (keyGroup == GroupType.Enemy) ? GroupType.Player : GroupType.Enemy;
                            key = (int)keyGroup + "_" + keyParts[1];
                        }
                    }
                    else
                    {
                        list.Add(int.Parse(str1));
                    }
                    cnt++;
                }

                // When two parts give the same key, the first is kept and later ones are dropped.
                if (!dicAddStatusEffects.ContainsKey(key))
                {
                    dicAddStatusEffects.Add(key, list);
                }
            }
        }

        dicTurnEndStatusEffects = new Dictionary<int, int>();       // 付与したターン終了時のステート
        if (split[11] != "0")
        {
            string[] split1 = split[11].Split(':');
            foreach (string str1 in split1)
            {
                string[] split2 = str1.Split(',');

                int key = int.Parse(split2[0]);
                int value = int.Parse(split2[1]);

                // Duplicate keys are dropped here too; the first pair wins.
                if (!dicTurnEndStatusEffects.ContainsKey(key))
                {
                    dicTurnEndStatusEffects.Add(key, value);
                }
            }
        }
    }
}

// アクションの検証データ作成用クラス
public class BtlActionValueData
{
    /// <summary>
    /// valueHp and valueSp hold the amounts for the target; the heal and absorption fields hold the
    /// amounts for their own kinds.
    /// </summary>
    public int valueHp;
    public int valueSp;

    public int healHpValue;
    public int healSpValue;

    public int absorptionHpValue;
    public int absorptionSpValue;

    public bool isCritical;
    public bool isWeak;
    public bool isResist;
    public bool isMiss;
    public bool isDeath;

    //死んだ時のために死亡フラグもまとめる
    public BtlActionValueData()
    {
        // Every amount starts at -1 rather than 0, and every flag starts false, including isDeath.
        valueHp = -1;
        valueSp = -1;

        healHpValue = -1;
        healSpValue = -1;

        absorptionHpValue = -1;
        absorptionSpValue = -1;

        isCritical = false;
        isWeak = false;
        isResist = false;
        isMiss = false;
        isDeath = false;
    }
}

public class AddStatusEffect
{
    /// <summary>
    /// An effect id paired with its turn count; BtlActionData keeps the larger turn when ids
    /// repeat.
    /// </summary>
    public int id;
    public int turn;
}

// アクションのコールバイン用クラス
public class BtlActionData
{
    /// <summary>
    /// groupIndex is the slot number when the unit is a character.
    /// </summary>
    public GroupType groupType;         // アクションのグループタイプ
    public int groupIndex;              // アクションのインデックス（キャラの場合スロット番号）

    /// <summary>
    /// skillId, itemId and itemIndex carry values other than -1 only when a skill or item was used.
    /// </summary>
    public int skillId;                 // スキルを使っていた場合、-1以外が入る
    public int itemId;                  // アイテムを使っていた場合、-1以外が入る
    public int itemIndex;               // アイテムを使っていた場合、-1以外が入る

    /// <summary>
    /// All three dictionaries use "(int)group_index" keys and are created in the constructor, so
    /// they are never null after it.
    /// </summary>
    public Dictionary<string, List<BtlActionValueData>> dicValueData;           // ダメージなどの処理が入ったディクショナリー
    public Dictionary<string, List<AddStatusEffect>> dicAddStatusEffect;        // 付与した状態異常効果情報
    public Dictionary<string, List<int>> dicRemoveStatusEffect;                 // 削除した毒などの状態異常の回復情報

    public BtlActionData()
    {
        dicValueData = new Dictionary<string, List<BtlActionValueData>>();
        dicAddStatusEffect = new Dictionary<string, List<AddStatusEffect>>();
        dicRemoveStatusEffect = new Dictionary<string, List<int>>();
    }

    /// <summary>
    /// Appends to the key's list and creates the list when the key is missing or maps to null;
    /// repeated calls keep every entry in call order.
    /// </summary>
    public void SetActionData(string _key, BtlActionValueData _data)
    {
        if (dicValueData.ContainsKey(_key))
        {
            if (dicValueData[_key] == null)
            {
                 dicValueData[_key] = new List<BtlActionValueData>();
            }

            dicValueData[_key].Add(_data);
        }
        else
        {
            List<BtlActionValueData> setList = new List<BtlActionValueData>();

            setList.Add(_data);

            dicValueData.Add(_key, setList);
        }
    }

    /// <summary>
    /// Adds each element in list order through the single-item overload.
    /// </summary>
    public void SetActionData(string _key, List<BtlActionValueData> _list)
    {
        foreach (BtlActionValueData data in _list)
        {
            SetActionData(_key, data);
        }
    }

    /// <summary>
    /// Always appends a new entry, even when the id is already listed for that key.
    /// </summary>
    public void AddDicStatusEffects(GroupType _gType, int _index, int _id, int _turn)
    {
        Debug.Log("<color=lime> BtlActionData : AddDicStatusEffects</color>");

        string strKey = (int)_gType + "_" + _index;
        if (dicAddStatusEffect.ContainsKey(strKey))
        {
            AddStatusEffect addStatusEffect = new AddStatusEffect();
            addStatusEffect.id = _id;
            addStatusEffect.turn = _turn;
            dicAddStatusEffect[strKey].Add(addStatusEffect);
        }
        else
        {
            List<AddStatusEffect> effectList = new List<AddStatusEffect>();
            AddStatusEffect addStatusEffect = new AddStatusEffect();
            addStatusEffect.id = _id;
            addStatusEffect.turn = _turn;
            effectList.Add(addStatusEffect);
            dicAddStatusEffect.Add(strKey,effectList);
        }
    }

    /// <summary>
    /// Merges by id: an id already present keeps the larger turn, and a new id is added as a copy.
    /// For example, existing [5:2] merged with [5:4, 6:1] gives [5:4, 6:1].
    /// </summary>
    public void AddDicStatusEffects(GroupType _gType, int _index, List<AddStatusEffect> _addList)
    {
        if (_addList.Count <= 0)
        {
            return;
        }

        Debug.Log("<color=lime> BtlActionData : AddDicStatusEffects</color>");

        string strKey = (int)_gType + "_" + _index;
        if (dicAddStatusEffect.ContainsKey(strKey))
        {
            foreach (var eff in _addList)
            {
                bool isAdd = true;
                foreach (var eff1 in dicAddStatusEffect[strKey])
                {
                    if (eff.id == eff1.id)
                    {
                        isAdd = false;

                        if (eff1.turn < eff.turn)
                        {
                            eff1.turn = eff.turn;
                        }

                        break;
                    }
                }

                if (isAdd)
                {
                    if (dicAddStatusEffect[strKey] == null)
                    {
                        dicAddStatusEffect[strKey] = new List<AddStatusEffect>();
                    }

                    AddStatusEffect addStatusEffect = new AddStatusEffect();
                    addStatusEffect.id = eff.id;
                    addStatusEffect.turn = eff.turn;
                    dicAddStatusEffect[strKey].Add(addStatusEffect);
                }
            }
        }
        else
        {
            // For a new key the caller's list itself is stored, so later changes to that list show
            // up here.
            dicAddStatusEffect.Add(strKey, _addList);
        }
    }

    /// <summary>
    /// Appends the id for the key, keeping duplicates.
    /// </summary>
    public void RemoveDicStatusEffects(GroupType _gType, int _index, int _id)
    {
        Debug.Log("<color=lime> BtlActionResult : RemoveDicStatusEffects</color>");

        string strKey = (int)_gType + "_" + _index;
        if (dicRemoveStatusEffect.ContainsKey(strKey))
        {
            dicRemoveStatusEffect[strKey].Add(_id);
        }
        else
        {
            List<int> effectList = new List<int>();

            effectList.Add(_id);

            dicRemoveStatusEffect.Add(strKey, effectList);
        }
    }

    /// <summary>
    /// An empty list returns early; otherwise the key's list is replaced by the caller's list, not
    /// merged.
    /// </summary>
    public void RemoveDicStatusEffects(GroupType _gType, int _index, List<int> _addList)
    {
        if (_addList.Count <= 0)
        {
            return;
        }

        Debug.Log("<color=lime> BtlActionResult : RemoveDicStatusEffects</color>");

        string strKey = (int)_gType + "_" + _index;
        if (dicRemoveStatusEffect.ContainsKey(strKey))
        {
            dicRemoveStatusEffect[strKey] = _addList;
        }
        else
        {
            dicRemoveStatusEffect.Add(strKey, _addList);
        }
    }
}

/*
 * Keeps a list of learned skills for each key. It is built from parallel server lists and extended
 * from delimited update strings. Construct pairs keys with value lists by position. AddData(int,
 * int, int) appends unconditionally, while AddData(string) skips exact type/id duplicates.
 * SkillInfo loads extra skill fields from master data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasteredSkillData
{
    /// <summary>
    /// The key is the id given in _keys or as _uniqueId; each value lists that key's skills in
    /// arrival order.
    /// </summary>
    public Dictionary<int, List<SkillInfo>> data;

    // コンストラクタ
    public MasteredSkillData()
    {
    }

    /// <summary>
    /// データ作成
    /// </summary>
    /// <param name="_keys"></param>
    /// <param name="_values"></param>
    public void Construct(List<int> _keys, List<ResLearnSkillValues> _values)
    {
        this.data = new Dictionary<int, List<SkillInfo>>();

        int index = 0;
        foreach(var key in _keys)
        {
            // Pairs _values with the key at the same position, so _values needs at least as many
            // entries as _keys. Types and ids are read in parallel up to ability_ids.Count.
            var vlist = _values[index];
            List<SkillInfo> info = new List<SkillInfo>();
            
            // 技登録
            for(int i = 0; i < vlist.ability_ids.Count; i++)
            {
                SkillInfo sInfo = new SkillInfo(vlist.ability_types[i], vlist.ability_ids[i]);
                info.Add(sInfo);
            }

            // Dictionary.Add throws if a key repeats.
            this.data.Add(key, info);

            index++;
        }

        // Empties the caller's lists after use; setting the parameters to null affects only the
        // local references.
        _keys.Clear();
        _keys = null;
        _values.Clear();
        _values = null;
    }

    /// <summary>
    /// データ初期化
    /// </summary>
    public void ClearData()
    {
        // 個体別スキルデータ
        if(this.data != null)
        {
            this.data.Clear();
        }
        this.data = null;
    }

    /// <summary>
    /// データ追加
    /// </summary>
    /// <param name="_uniqueId"></param>
    /// <param name="_type"></param>
    /// <param name="_id"></param>
    public void AddData(int _uniqueId, int _type, int _id)
    {
        SkillInfo sInfo = new SkillInfo(_type, _id);

        // This overload appends without checking for duplicates.
        if(this.data.ContainsKey(_uniqueId))
        {
            this.data[_uniqueId].Add(sInfo);
        }
        else
        {
            List<SkillInfo> list = new List<SkillInfo>();
            list.Add(sInfo);       
            this.data.Add(_uniqueId, list);
        }
    }

    /// <summary>
    /// データ追加
    /// _list  -> uniqueId, type, id  -> スキルレベルアップ
    /// _list  -> uniqueId, orbNo, type, id -> スキル獲得
    /// </summary>
    /// <param name="_list"></param>
    public void AddData(string _list)
    {
        // Only the empty string returns early; null would throw at Split.
        if(_list == string.Empty) { return ; }

        List<string[]> list = new List<string[]>();
        string[] delim = new string[]{ "@" };
        // Records are split on '@' and fields on ','. Field 0 is not read, and field 1 is the key.
        string[] datas = _list.Split(delim, StringSplitOptions.None);
        foreach (var data in datas)
        {
            string[] delim2 = new string[]{ "," };
            string[] params1 = data.Split(delim2, StringSplitOptions.None);
            list.Add(params1);
        }

        foreach(var param in list)
        {
            int _uniqueId = int.Parse(param[1]);

            SkillInfo sInfo = new SkillInfo();
            // Four fields or fewer are read as key, type, id; more are read as key, orb, type, id.
            // "x,12,1,305" gives key 12, type 1, id 305.
            if(param.Length <= 4)
            {
                // スキルLvUP専用
                sInfo.type = int.Parse(param[2]);
                sInfo.id = int.Parse(param[3]);
            }
            else
            {
                // スキル獲得専用
                sInfo.type = int.Parse(param[3]);
                sInfo.id = int.Parse(param[4]);
            }
            
            // Needed because the parameterless constructor skips master lookup.
            sInfo.SetOtherData();

            if(this.data.ContainsKey(_uniqueId))
            {
                List<SkillInfo> dList = this.data[_uniqueId];
                bool add = true;
                foreach (var dInfo in dList)
                {
                    // An entry with the same type and id is not added again.
                    if(dInfo.type == sInfo.type && dInfo.id == sInfo.id)
                    {
                        add = false;
                        break;
                    }
                }

                if(add)
                {
                    this.data[_uniqueId].Add(sInfo);
                }
            }
            else
            {
                List<SkillInfo> list2 = new List<SkillInfo>();
                list2.Add(sInfo);       
                this.data.Add(_uniqueId, list2);
            }
        }
    }

    /// <summary>
    /// Writes every key and its skill types and ids to the debug log.
    /// </summary>
    private void Log()
    {
        foreach (var key in this.data.Keys)
        {
            Debug.Log("++++++++++++++++++++++++++");
            Debug.Log("key = " + key);
            foreach (var item in this.data[key])
            {
                Debug.Log("-----------------------");
                Debug.Log("type : " + item.type);
                Debug.Log("id   : " + item.id);
            }
        }
    }
}

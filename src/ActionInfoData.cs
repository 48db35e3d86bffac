/*
 * Holds one action's target, kind and results, collecting hit results as lists and absorption
 * amounts keyed by index; both dictionaries are created on first use.
 */
using System.Collections.Generic;

public class ActionResultData
{
    public int damageType;
    public int value;
    public bool isCritical;
    public bool isResist;
    public bool isWeak;
    public bool isMiss;
}

public class AbsorptionResultData
{
    public int valueHp;
    public int valueSp;
}

public class ActionInfoData
{
    public BattleTypes.GroupType targetGroupType;
    public int targetIndex;

    public BattleTypes.ActionType actionType;
    public int skillId;
    public int itemId;

    public Dictionary<int, List<ActionResultData>> dicResult;
    public Dictionary<int, AbsorptionResultData> dicAbsorResult;

    public void SetResultData(int _index, ActionResultData _data)
    {
        if (this.dicResult == null)
        {
            this.dicResult = new Dictionary<int, List<ActionResultData>>();
        }

        // Appends to the index's list, creating the list when the key is missing or its value is
        // null; e.g. two hits on index 1 leave a list of two entries.
        if (this.dicResult.ContainsKey(_index))
        {
            if (this.dicResult[_index] == null)
            {
                this.dicResult[_index] = new List<ActionResultData>();
            }
            this.dicResult[_index].Add(_data);
        }
        else
        {
            List<ActionResultData> list = new List<ActionResultData>();
            list.Add(_data);
            this.dicResult.Add(_index, list);
        }
    }

    public void SetResultData(int _index, List<ActionResultData> _list)
    {
        foreach (ActionResultData data in _list)
        {
            this.SetResultData(_index, data);
        }
    }

    public void SetAbsorptionResult(int _index, AbsorptionResultData _data)
    {
        if (this.dicAbsorResult == null)
        {
            this.dicAbsorResult = new Dictionary<int, AbsorptionResultData>();
        }

        // The first object passed for an index is stored itself, and later calls add their HP and
        // SP into it; e.g. (10, 0) then (5, 3) for index 2 leaves (15, 3).
        if (this.dicAbsorResult.ContainsKey(_index))
        {
            this.dicAbsorResult[_index].valueHp += _data.valueHp;
            this.dicAbsorResult[_index].valueSp += _data.valueSp;
        }
        else
        {
            this.dicAbsorResult.Add(_index, _data);
        }
    }
}

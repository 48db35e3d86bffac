/*
 * Turns one passive-ability master row into battle data and applies its stat changes to a unit's
 * status. Each constructor copies the row's scalar fields, parses four comma-separated integer
 * columns into lists, and then calls SetAddStatusValue. That method works out one change amount
 * per listed status type from the unit's base stats and keeps it in dicAddValue. AddStatusValue
 * adds those stored amounts to the unit's current stats, and RemoveStatusValue subtracts the very
 * same amounts; isInvoke records which of the two ran last. Because the amounts are fixed once,
 * removing a passive undoes exactly what applying it added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class BtlPassiveAbilityData
{
    public int abilityId;			//アビリティID
	public string name;				//アビリティ名
	public string shortDesc;		//短い説明文
	public string longDesc;			//長い説明文
    /// <summary>
    /// Cast straight from the row's integer. A number with no matching enum member is kept as it
    /// is, with no error.
    /// </summary>
    public PassiveTypes.InvokeType invokeType;
    /// <summary>
    /// Taken from the row's effect_type column.
    /// </summary>
    public PassiveTypes.AbilityTypes type;
    public int coverage;
    public int conditionType;
    public float conditionValue;
    public int conditionPoint;
    /// <summary>
    /// statusTypes, valueList and valueTypes are read side by side by index in SetAddStatusValue,
    /// so entry j of each list describes one stat change.
    /// </summary>
    public List<int> statusTypes;
    public List<int> valueList;
    public List<int> valueTypes;
    public List<int> statusEffectIds;
    public float otherRate;
    public int otherType;
    /// <summary>
    /// Set true by AddStatusValue and false by RemoveStatusValue and by both constructors, so it
    /// shows whether the amounts are on the unit right now.
    /// </summary>
    public bool isInvoke = false;

    /// <summary>
    /// Keyed by the UnitTypes.Status value as an int and holds the amount worked out once from base
    /// stats. There is one key per status type, because Dictionary.Add rejects duplicates.
    /// </summary>
    public Dictionary<int, int> dicAddValue;
    /// <summary>
    /// The unit status the amounts are computed from and written back to. Only the two-argument
    /// constructor assigns it.
    /// </summary>
    public BtlUnitStatusData status;

    /// <summary>
    /// Builds the same lists and fields as the two-argument constructor, except that status is not
    /// assigned.
    /// </summary>
    public BtlPassiveAbilityData(MasterPassiveAbility.Param _data)
    {
        abilityId = _data.ability_id;
        name = _data.name;
        shortDesc = _data.short_desc;
        longDesc = _data.long_desc;
        invokeType = (PassiveTypes.InvokeType)_data.invoke_type;
        type = (PassiveTypes.AbilityTypes)_data.effect_type;
        coverage = _data.coverage;
        conditionType = _data.condition_type;
        conditionValue = _data.condition_value;
        conditionPoint = _data.condition_point;
        dicAddValue = new Dictionary<int, int>();

        // Each list column must hold integers separated by commas; for example "10,5" gives [10,
        // 5]. An empty or non-numeric piece makes int.Parse throw FormatException, and
        // construction fails.
        var valueList_data = _data.value_list.Split(',');
        valueList = new List<int>();
        foreach (var data in valueList_data)
        {
            valueList.Add(int.Parse(data));
        }

        var valueTypes_data = _data.value_types.Split(',');
        valueTypes = new List<int>();
        foreach (var data in valueTypes_data)
        {
            valueTypes.Add(int.Parse(data));
        }

        Debug.Log("_data.status_types : " + _data.status_types);
        var statusTypes_data = _data.status_types.Split(',');
        statusTypes = new List<int>();
        foreach (var data in statusTypes_data)
        {
            int statusData = int.Parse(data);
            statusTypes.Add(statusData);
        }

        var statusEffectIds_data = _data.status_effect_ids.Split(',');
        statusEffectIds = new List<int>();
        foreach (string id in statusEffectIds_data)
        {
            statusEffectIds.Add(int.Parse(id));
        }

        // ステータス増減系のアビリティの能力値を登録
        SetAddStatusValue();

        // Copied after SetAddStatusValue, which does not read these two fields, so the order here
        // has no effect on the amounts.
        otherRate = _data.other_rate;
        otherType = _data.other_type;

        isInvoke = false;
    }

	/// <summary>
	/// Ties the ability to one unit's status. The amounts come from that unit's base values as they
	/// stand when this runs.
	/// </summary>
	public BtlPassiveAbilityData(BtlUnitStatusData _status, MasterPassiveAbility.Param _data)
	{
        // Assigned first because SetAddStatusValue, called near the end, reads the base values
        // through status.
        status = _status;
		abilityId = _data.ability_id;
		name = _data.name;
		shortDesc = _data.short_desc;
		longDesc = _data.long_desc;
		invokeType = (PassiveTypes.InvokeType)_data.invoke_type;
		type = (PassiveTypes.AbilityTypes)_data.effect_type;
		coverage = _data.coverage;
		conditionType = _data.condition_type;
		conditionValue = _data.condition_value;
		conditionPoint = _data.condition_point;
        dicAddValue = new Dictionary<int, int>();

        // valueList and valueTypes need at least as many entries as statusTypes, or the indexing
        // in SetAddStatusValue throws ArgumentOutOfRangeException.
        var valueList_data = _data.value_list.Split(',');
        valueList = new List<int>();
        foreach (var data in valueList_data)
        {
            valueList.Add(int.Parse(data));
        }

        var valueTypes_data = _data.value_types.Split(',');
        valueTypes = new List<int>();
        foreach (var data in valueTypes_data)
        {
            valueTypes.Add(int.Parse(data));
        }

        Debug.Log("_data.status_types : " + _data.status_types);
        var statusTypes_data = _data.status_types.Split(',');
        statusTypes = new List<int>();
        foreach (var data in statusTypes_data)
        {
            int statusData = int.Parse(data);
            statusTypes.Add(statusData);
        }

        var statusEffectIds_data = _data.status_effect_ids.Split(',');
        statusEffectIds = new List<int>();
        foreach (string id in statusEffectIds_data)
        {
            statusEffectIds.Add(int.Parse(id));
        }

        // ステータス増減系のアビリティの能力値を登録
        SetAddStatusValue();

        otherRate = _data.other_rate;
        otherType = _data.other_type;

        isInvoke = false;
	}

    /// <summary>
    /// ステータス上昇系のアビリティの能力値を事前に計算 ※アビリティがかかるとステータスが変動してしまうため
    /// </summary>
    public void SetAddStatusValue()
    {
        // Walks statusTypes and reads valueTypes[j] and valueList[j] alongside it. It is meant to
        // run once per instance: a second call adds keys that already exist, and Dictionary.Add
        // throws ArgumentException.
        for (int j = 0; j < statusTypes.Count; j++)
        {
            var status_type = (UnitTypes.Status)statusTypes[j];

            // A status type with no case in the switch keeps 0 and is still stored, so it changes
            // nothing later.
            int addValue = 0;
            switch (status_type)
            {
                case UnitTypes.Status.Pow:
                    // Each amount comes from status.GetValue, using the entry's value type and
                    // value against the base stat (basePower here) rather than the current power.
                    // Passives already applied to power therefore do not feed into the amount.
                    addValue = status.GetValue(valueTypes[j], valueList[j], status.basePower, 0);
                    break;
                case UnitTypes.Status.Def:
                    addValue = status.GetValue(valueTypes[j], valueList[j], status.baseDefense, 0);
                    break;
                case UnitTypes.Status.Int:
                    addValue = status.GetValue(valueTypes[j], valueList[j], status.baseIntelligence, 0);
                    break;
                case UnitTypes.Status.Spd:
                    addValue = status.GetValue(valueTypes[j], valueList[j], status.baseSpeed, 0);
                    break;
                case UnitTypes.Status.Fire:
                    // Resist bases are cast to int before the call, which drops any fraction
                    // toward zero; a base of 12.7 is passed as 12.
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseFireResist, 0);
                    break;
                case UnitTypes.Status.Water:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseWaterResist, 0);
                    break;
                case UnitTypes.Status.Wind:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseWindResist, 0);
                    break;
                case UnitTypes.Status.Earth:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseEarthResist, 0);
                    break;
                case UnitTypes.Status.Light:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseLightResist, 0);
                    break;
                case UnitTypes.Status.Dark:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseDarkResist, 0);
                    break;
                case UnitTypes.Status.Poison:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.basePoisonResist, 0);
                    break;
                case UnitTypes.Status.Darkness:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseDarknessResist, 0);
                    break;
                case UnitTypes.Status.Silence:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseSilenceResist, 0);
                    break;
                case UnitTypes.Status.Sleep:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseSleepResist, 0);
                    break;
                case UnitTypes.Status.Fog:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseFogResist, 0);
                    break;
                case UnitTypes.Status.Paralyze:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseParalyzeResist, 0);
                    break;
                case UnitTypes.Status.Attack:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseAttackResist, 0);
                    break;
                case UnitTypes.Status.Spell:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseSpellResist, 0);
                    break;
                case UnitTypes.Status.Bless:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseBlessResist, 0);
                    break;
                case UnitTypes.Status.Critical:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseCritical, 0);
                    break;
                case UnitTypes.Status.Accuracy:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseAccuracy, 0);
                    break;
                case UnitTypes.Status.Avoidance:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseAvoidance, 0);
                    break;
                case UnitTypes.Status.Hate:
                    addValue = status.GetValue(valueTypes[j], valueList[j], (int)status.baseHate, 0);
                    break;
            }
            // A status type listed twice in the column throws here, because the key already
            // exists.
            dicAddValue.Add((int)status_type, addValue);
        }
    }

	/// <summary>
	/// パッシブ効果を反映
	/// </summary>
    public void AddStatusValue()
    {
        Debug.Log("<color=lime>ステータス上昇系のパッシブの反映</color>");
        // Adds each stored amount to the matching current stat; a Pow amount of 12 raises power by
        // 12. Keys with no case change nothing.
        foreach (int id in dicAddValue.Keys)
        {
            switch ((UnitTypes.Status)id)
            {
                case UnitTypes.Status.Pow:
                    status.power += dicAddValue[id];
                    break;
                case UnitTypes.Status.Def:
                    status.defense += dicAddValue[id];
                    break;
                case UnitTypes.Status.Int:
                    status.intelligence += dicAddValue[id];
                    break;
                case UnitTypes.Status.Spd:
                    status.speed += dicAddValue[id];
                    break;
                case UnitTypes.Status.Fire:
                    status.fireResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Water:
                    status.waterResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Wind:
                    status.windResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Earth:
                    status.earthResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Light:
                    status.lightResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Dark:
                    status.darkResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Poison:
                    status.poisonResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Darkness:
                    status.darknessResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Silence:
                    status.silenceResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Sleep:
                    status.sleepResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Fog:
                    status.fogResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Paralyze:
                    status.paralyzeResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Attack:
                    status.attackResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Spell:
                    status.spellResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Bless:
                    status.blessResist += dicAddValue[id];
                    break;
                case UnitTypes.Status.Critical:
                    status.critical += dicAddValue[id];
                    break;
                case UnitTypes.Status.Accuracy:
                    status.accuracy += dicAddValue[id];
                    break;
                case UnitTypes.Status.Avoidance:
                    status.avoidance += dicAddValue[id];
                    break;
                case UnitTypes.Status.Hate:
                    status.hate += dicAddValue[id];
                    break;
            }
        }

        // isInvoke is not checked when this method starts. Each call must be paired with one
        // RemoveStatusValue, because two calls in a row add every amount twice.
        isInvoke = true;
    }

	/// <summary>
	/// パッシブを解除
	/// </summary>
    public void RemoveStatusValue()
    {
        Debug.Log("<color=lime>ステータス上昇系のパッシブの解除</color>");
        // Subtracts the same stored amounts, so power returns exactly to its value before the add
        // (+12, then −12), even if basePower has changed in between.
        foreach (int id in dicAddValue.Keys)
        {
            switch ((UnitTypes.Status)id)
            {
                case UnitTypes.Status.Pow:
                    status.power -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Def:
                    status.defense -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Int:
                    status.intelligence -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Spd:
                    status.speed -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Fire:
                    status.fireResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Water:
                    status.waterResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Wind:
                    status.windResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Earth:
                    status.earthResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Light:
                    status.lightResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Dark:
                    status.darkResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Poison:
                    status.poisonResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Darkness:
                    status.darknessResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Silence:
                    status.silenceResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Sleep:
                    status.sleepResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Fog:
                    status.fogResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Paralyze:
                    status.paralyzeResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Attack:
                    status.attackResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Spell:
                    status.spellResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Bless:
                    status.blessResist -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Critical:
                    status.critical -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Accuracy:
                    status.accuracy -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Avoidance:
                    status.avoidance -= dicAddValue[id];
                    break;
                case UnitTypes.Status.Hate:
                    status.hate -= dicAddValue[id];
                    break;
            }
        }

        // After this, AddStatusValue can reapply the same amounts without recomputing them.
        isInvoke = false;
    }
}

using System.Collections.Generic;

/// <summary>
/// アビリティ装着情報: the abilities equipped on each unit, keyed by the unit's unique id
/// (one store for the normal loadout and one for the arena loadout).
/// </summary>
public class SettingSkillData
{
	public Dictionary<int, List<EquipSkill>> data = new Dictionary<int, List<EquipSkill>>();

	/// <summary>
	/// _keys[i] is the unit of _values[i]. Both loadouts are kept alike; _isArena only names which.
	/// </summary>
	public void Construct(List<int> _keys, List<ResSettingSkillValues> _values, bool _isArena)
	{
		data = new Dictionary<int, List<EquipSkill>>();
		if (_keys == null) return;
		for (int i = 0; i < _keys.Count; i++) {
			ResSettingSkillValues values = _values[i];
			List<EquipSkill> list = new List<EquipSkill>();
			for (int j = 0; j < values.unique_ability_ids.Count; j++) {
				EquipSkill skill = new EquipSkill();
				skill.no = values.no[j];
				skill.uniqueId = values.unique_ability_ids[j];
				skill.type = values.ability_types[j];
				skill.id = values.ability_ids[j];
				list.Add(skill);
			}
			data[_keys[i]] = list;
		}
	}

	public void ClearData()
	{
		data.Clear();
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Abilities equipped on one unit (the key at the same index). The lists are parallel; entry i is
/// the ability in slot no[i].
/// </summary>
[Serializable]
public class ResSettingSkillValues
{
    public List<int> no;
    public List<int> unique_ability_ids;
    public List<int> ability_types;
    public List<int> ability_ids;
}

using System;
using System.Collections.Generic;

/// <summary>
/// Default abilities of a unit: MasterUnit.Param.default_abilities wrapped as {"abilities":[...]}.
/// </summary>
[Serializable]
public class DefaultAbilities
{
	public List<DefaultAbilityInfo> abilities;
}

/// <summary>
/// at: ability type, ai: ability id.
/// </summary>
[Serializable]
public class DefaultAbilityInfo
{
	public int at;
	public int ai;
}

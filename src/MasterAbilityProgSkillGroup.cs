/// <summary>
/// アビリティのスキルグループ
/// </summary>
public static class MasterAbilityProgSkillGroup
{
	/// <summary>
	/// グループ (魔法, スキル, 支援)
	/// </summary>
	public enum AbilityType {
		Magic = 1,
		Skill,
		Support,
	}
}

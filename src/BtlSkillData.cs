/// <summary>
/// バトルスキルの種別 (MasterSkill.Param.type と比較する)
/// </summary>
public class BtlSkillData
{
	public enum Type
	{
		Mag,
	}
}

/// <summary>
/// 技情報
/// </summary>
public class SkillInfo
{
    public int type;
    public int id;
	public int skillType = 0;
	public int element = 0;
	public int sp = 0;
	public int priority = 0;

	/// <summary>Ability type of a skill; the Notagility ones are folded into Active/Passive</summary>
	public enum Type { Active = (int)AbilityType.Active, Passive = (int)AbilityType.Passive, NotagilitySkill = (int)AbilityType.ActiveEx, NotagilityPassive = (int)AbilityType.PassiveEx }
	/// <summary>Skill type (SkillTypes.Type) as the icon names it</summary>
	public enum AttackType { ATTACK = (int)SkillTypes.Type.Attack, RECOVER = (int)SkillTypes.Type.Heal, RESURRECTION = (int)SkillTypes.Type.Resuscitation, REMOVEABNORMALSTATUS = (int)SkillTypes.Type.AbnormalHeal, ADDABNORMALSTATUS = (int)SkillTypes.Type.DeBuff }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public SkillInfo()
	{
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="_id"></param>
	public SkillInfo(int _type, int _id)
	{
		this.type = _type;
		this.id = _id;

		SetOtherData();
	}

	/// <summary>
	/// 技情報がすでに特殊技情報の場合はスキップ
	/// </summary>
	public void SetOtherData()
	{
        // Only SKILL-type entries get their data from the master table; others keep zero values.
        if(this.type != (int)ConstValue.SkillType.SKILL) { return ; }

		var param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(this.id);
		if(param != null)
		{
			this.skillType = param.type;
			this.element = param.element_attribute;
			this.sp = param.need_sp;
			this.priority = param.priority;
		}
	}
}

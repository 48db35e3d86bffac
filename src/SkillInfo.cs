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

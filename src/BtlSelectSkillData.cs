/// <summary>
/// Pairs a MasterSkill entry with a target index for a chosen battle action, and maps an ability
/// group and attack type to icon and frame sprite names. The name lookups are static and fall back
/// to the magic-attack names.
/// </summary>
public class BtlSelectSkillData
{
    public MasterSkill.Param skill;
    public int targetIndex;

    public BtlSelectSkillData()
    {

    }

    /// <summary>
    /// Looks _id up in BattleSkillManager's skills dictionary. If the id is absent, skill stays
    /// null.
    /// </summary>
    public BtlSelectSkillData(int _id)
    {
        if (BattleSkillManager.Instance.skills.ContainsKey(_id))
        {
            skill = BattleSkillManager.Instance.skills[_id];
        }
    }

    /// <summary>
    /// The skill reference is shared with _data, and targetIndex is reset to 0 instead of copied.
    /// </summary>
    public BtlSelectSkillData(BtlSelectSkillData _data)
    {
        skill = _data.skill;
        targetIndex = 0;
    }

    /// <summary>
    /// Magic and Skill each map attack, healing-type and abnormal-status types to their own icon.
    /// Support, any other group and any unlisted type fall through to "magic_attack_icon". Example:
    /// Skill with ADDABNORMALSTATUS gives "skill_abnormality_icon".
    /// </summary>
    public static string GetSkillIconName(int _baseId, int _type)
    {
        //魔法
        if (_baseId == (int)MasterAbilityProgSkillGroup.AbilityType.Magic)
        {
            switch (_type)
            {
                case (int)SkillInfo.AttackType.ATTACK:
                    return "magic_attack_icon";
                case (int)SkillInfo.AttackType.RECOVER:
                case (int)SkillInfo.AttackType.RESURRECTION:
                case (int)SkillInfo.AttackType.REMOVEABNORMALSTATUS:
                    return "magic_heal_icon";
                case (int)SkillInfo.AttackType.ADDABNORMALSTATUS:
                    return "magic_abnormality_icon";
            }
        }

        //スキル
        if (_baseId == (int)MasterAbilityProgSkillGroup.AbilityType.Skill)
        {
            switch (_type)
            {
                case (int)SkillInfo.AttackType.ATTACK:
                    return "skill_attack_icon";
                case (int)SkillInfo.AttackType.RECOVER:
                case (int)SkillInfo.AttackType.RESURRECTION:
                case (int)SkillInfo.AttackType.REMOVEABNORMALSTATUS:
                    return "skill_heal_icon";
                case (int)SkillInfo.AttackType.ADDABNORMALSTATUS:
                    return "skill_abnormality_icon";
            }
        }

        //支援
        if (_baseId == (int)MasterAbilityProgSkillGroup.AbilityType.Support)
        {
            return "magic_attack_icon";
        }

        return "magic_attack_icon";
    }
    /// <summary>
    /// Uses the same mapping as GetSkillIconName, giving the names without the "_icon" suffix, with
    /// "magic_attack" as the fallback.
    /// </summary>
    public static string GetSkillFrameName(int _baseId, int _type)
    {
        //魔法
        if (_baseId == (int)MasterAbilityProgSkillGroup.AbilityType.Magic)
        {
            switch (_type)
            {
                case (int)SkillInfo.AttackType.ATTACK:
                    return "magic_attack";
                case (int)SkillInfo.AttackType.RECOVER:
                case (int)SkillInfo.AttackType.RESURRECTION:
                case (int)SkillInfo.AttackType.REMOVEABNORMALSTATUS:
                    return "magic_heal";
                case (int)SkillInfo.AttackType.ADDABNORMALSTATUS:
                    return "magic_abnormality";
            }
        }

        //スキル
        if (_baseId == (int)MasterAbilityProgSkillGroup.AbilityType.Skill)
        {
            switch (_type)
            {
                case (int)SkillInfo.AttackType.ATTACK:
                    return "skill_attack";
                case (int)SkillInfo.AttackType.RECOVER:
                case (int)SkillInfo.AttackType.RESURRECTION:
                case (int)SkillInfo.AttackType.REMOVEABNORMALSTATUS:
                    return "skill_heal";
                case (int)SkillInfo.AttackType.ADDABNORMALSTATUS:
                    return "skill_abnormality";
            }
        }

        //支援
        if (_baseId == (int)MasterAbilityProgSkillGroup.AbilityType.Support)
        {
            return "magic_attack";
        }

        return "magic_attack";
    }
}

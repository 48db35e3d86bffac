/// <summary>
/// スキルの列挙体 (MasterSkill / MasterSkillSettings numbers)
/// </summary>
namespace SkillTypes
{
	/// <summary>
	/// スキル種類 (BtlUnitAi: 2, 4, 8, 9 are heal, debuff and ailment; BtlSkillBehavior: 1, 5, 6, 10 hit the other side)
	/// </summary>
	public enum Type {
		Attack = 1, Heal, Buff, DeBuff, Absorption, AttackAbsorption, Resuscitation, AbnormalHeal, HpAbnormalHeal, Cleer, Scapegoat,
	}

	/// <summary>
	/// 属性 (element 1..6, Non for none)
	/// </summary>
	public enum Attribute {
		Non = 0, Fire, Water, Wind, Earth, Light, Darkness,
	}

	/// <summary>
	/// エフェクト生成位置
	/// </summary>
	public enum CreateType {
		Overhead = 1, Head, Center, Foot, Front, FrontFoot, PartyCenter, PartyCenterFoot,
		TargetOverhead, TargetHead, TargetCenter, TargetFoot, TargetFront, TargetFrontFoot, TargetPartyCenter, TargetPartyCenterFoot, TargetOver,
	}

	/// <summary>
	/// 効果値の種類 (2 = rate, as AbilityValueType)
	/// </summary>
	public enum ValueType {
		Rate = 2,
	}

	/// <summary>
	/// 効果範囲 (bounds: 1 self, 3 and 5 every target)
	/// </summary>
	public enum Bouns {
		Mine = 1, All = 3, EneAll = 5,
	}

	/// <summary>
	/// 複数生成 (bits: start 1, move 2, end 4)
	/// </summary>
	public enum MultiType {
		Non = 0, Start = 1, Move = 2, StartAndMove = 3, End = 4, StartAndEnd = 5, MoveAndEnd = 6, All = 7,
	}

	/// <summary>
	/// ヒット
	/// </summary>
	public enum HitType {
		One = 1, All,
	}

	/// <summary>
	/// HP/SP判定 (以上, 以下, 満タン)
	/// </summary>
	public enum Judgement {
		Above = 1, Before, Equal,
	}

	/// <summary>
	/// 移動タイプ (10 = still effect, BtlEffectObject)
	/// </summary>
	public enum MoveType {
		FixationFrontOverhead = 10,
	}

	/// <summary>
	/// 終了タイミング
	/// </summary>
	public enum TimingType {
		EndTiming = 1,
	}

	/// <summary>
	/// 基本スキル種類 (0 normal, 2 bless; Burst2 and Free are burst skills)
	/// </summary>
	public enum BaseType {
		Burst2 = 3, Free,
	}
}

/// <summary>
/// ユニットの列挙体 (master data numbers, from 1)
/// </summary>
namespace UnitTypes
{
	/// <summary>
	/// ステータス種類 (passive status_types, status up types)
	/// </summary>
	public enum Status {
		Hp = 1, Sp, Pow, Def, Int, Spd, Luck,
		Fire, Water, Wind, Earth, Light, Dark, NonElement,
		Poison, Darkness, Silence, Sleep, Fog, Paralyze, Attack, Spell, Bless, Death,
		Critical, Accuracy, Avoidance, Hate,
		TribeSpirit, TribeBeast, TribeAngel, TribeDemon, TribeMachine, TribeDragon, TribeGod, TribeHero,
		TribeChibi, TribeMajyu, TribeMajin,
		SubElement,
		AttackAbsorptionHp, AttackAbsorptionSp, SkillAbsorptionHp, SkillAbsorptionSp,
		FireResistCut, WaterResistCut, WindResistCut, EarthResistCut, LightResistCut, DarkResistCut, NonResistCut,
	}

	/// <summary>
	/// 種族 (brood 1..8)
	/// </summary>
	public enum Tribe {
		Spirit = 1, Beast, Angel, Demon, Machine, Dragon, God, Hero,
	}

	/// <summary>
	/// 属性 (element 1..6, as the "element_N" sprites)
	/// </summary>
	public enum Attribute {
		Fire = 1, Water, Wind, Earth, Light, Darkness,
	}

	/// <summary>
	/// サイズ (unit_type 1..3: ちび, 魔獣, 魔人)
	/// </summary>
	public enum UnitSize {
		Mini = 1, Beast, Warlock,
	}
}

/// <summary>
/// パッシブアビリティの列挙体 (MasterPassiveAbility invoke_type / effect_type)
/// </summary>
namespace PassiveTypes
{
	/// <summary>
	/// 発動タイミング
	/// </summary>
	public enum InvokeType {
		Equip = 1, Always, TurnStart, TurnEnd, WaveStart, WaveEnd, HpChange, SpChange, Attack, Damage, EnemyDown,
	}

	/// <summary>
	/// 効果の種類
	/// </summary>
	public enum AbilityTypes {
		Status = 1, Recovery, Abnormality, DeBuff, Buff, Death, MyDamageUp, Absorption,
	}
}

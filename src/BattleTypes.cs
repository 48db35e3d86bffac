/// <summary>
/// バトルの列挙体
/// </summary>
namespace BattleTypes
{
	/// <summary>
	/// 陣営 (sent as an int in action strings; BattleUnitManager writes isPlayer ? 1 : 0)
	/// </summary>
	public enum GroupType {
		Enemy = 0,
		Player = 1,
	}

	/// <summary>
	/// バトル進行 (compared with &lt; and &gt;: Clear comes before ResultConnect)
	/// </summary>
	public enum ProgressType {
		BattleSetting,
		CamMove,
		ActionSelect,
		Battle,
		Wait,
		BattleWait,
		InvokeSustain,
		TurnEnd,
		GameOver,
		Clear,
		Drop,
		ResultConnect,
		ResultDirection,
		ResultWait,
	}

	/// <summary>
	/// 行動タイプ (Non is the default of a new action)
	/// </summary>
	public enum ActionType {
		Non = 0,
		Attack,
		Skill,
		Guard,
		Item,
	}

	/// <summary>
	/// 状態異常Tips (bits of User.data.tips_status_for_cond)
	/// </summary>
	[System.Flags]
	public enum AbnormalTips {
		Poison = 1,
		Paralysis = 2,
		Darkness = 4,
		Silence = 8,
		Fog = 16,
		Sleep = 32,
	}

	/// <summary>
	/// ガンビットの種類 (MasterEnemyGunBit kind_type)
	/// </summary>
	public enum GunbitKind {
		Buff = 1,
		AllStatusAndAllResist,
		BattleTurn,
	}

	/// <summary>
	/// ターン終了時効果
	/// </summary>
	public enum TurnEndEffectType {
		HpHeal,
		SpHeal,
	}
}

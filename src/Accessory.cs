/*
 * Moves accessory data between the server and the game and derives an accessory's stats.
 * ResUserAccessory and ReqLockAccessory are the serializable shapes for received accessories and
 * lock states. AccessoryData fills its base stats from the accessory master at its level via
 * MathStatus and gathers the sphere abilities it has mastered. MathUpStatus then turns the status
 * abilities among them into flat or percentage bonuses, which the Hp to Speed properties add on.
 * Level progress compares the cumulative exp against the MathTotalExp curve, which jobMod scales.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//HTTP受信用の装備情報クラス
[System.Serializable]
public class ResUserAccessory
{
	public int			id;                      // ユーザー装備情報ID
	public int			accessory_unique_id;      // 在庫装備品のユニークID
	public uint			user_id;                 // ユーザーID
	public int			accessory_id;            // 装備種別のID（ユニットマスタのID連番に従う。新規受領要素）
	public ushort		level;                   // 装備のレベル
	public int			experience;              // 装備種別ごとの経験値
	public bool			unit_lock_flag;          // ロック状態
	public float 		current_trust_cost;		//装備のTP
	public bool			evolution_flag;          // 進化したか、0:していない、1:している
	public long			create_time;             // 枠追加日時
	public long			update_time;             // 上記追加、進化のフラグ更新、外築モジュールスロット追加、外築アクティブに成功した日時
	public bool			isNew;
}

public class ReqLockAccessory
{
	public uint			user_id;                 // ユーザー基本情報ID
	/// <summary>
	/// Starts empty, so entries can be added without a null check. Each entry pairs an accessory's
	/// unique ID with a 0/1 lock state.
	/// </summary>
	public List<Locker>	locker = new List<Locker>();

    [System.Serializable]
    public class Locker
    {
	    public int unique_accessory_id;           // アクセサリのロック情報設定に使用。種別のIDではない。
	    public int	is_lock;                      // ロック状態（0:未ロック、1:ロック）
	}
}

public class AccessoryData {

	const int MathMaxLv = 80;

	public int	uniqueId;
	public int	accessoryId;					// 装備種別のID（装備マスタのID連番に従う。新規受領要素）
	public string name;
	/// <summary>
	/// Cast from the master rarity. GetSalePrice looks up the price by this value.
	/// </summary>
	public byte	rare;
	public int growType;
	public int expType;
	/// <summary>
	/// Multiplies the whole exp curve in MathTotalExp.
	/// </summary>
	public float jobMod;
	public ushort	lv;
	/// <summary>
	/// ConstructStatus takes this from the master max_level when evolved and from the level-cap
	/// type otherwise. CreateAcceData and Evolution always use max_level.
	/// </summary>
	public ushort	maxLv;
	public int hp;								//HP
	public int sp;								//SP
	public int power;							//攻撃力
	public int defence;							//防御力
	public int intelligence;					//魔法力
	public int speed;							//素早さ
	public int happiness;						//幸福度
	public float fireResist = 0;								//属性耐性　火
	public float waterResist = 0;								//属性耐性　水
	public float windResist = 0;								//属性耐性　風
	public float earthResist = 0;								//属性耐性　土
	public float lightResist = 0;								//属性耐性　光
	public float darkResist = 0;								//属性耐性　闇
	public float nonResist = 0;									//属性耐性　無
	public float poisonResist = 0;								//状態異常耐性　毒
	public float darknessResist = 0;							//状態異常耐性　暗闇
	public float silenceResist = 0;							//状態異常耐性　沈黙
	public float sleepResist = 0;								//状態異常耐性　睡眠
	public float fogResist = 0;								//状態異常耐性　魅了
	public float paralyzeResist = 0;							//状態異常耐性　麻痺
	public float attackResist = 0;								//状態異常耐性　物理攻撃
	public float spellResist = 0;								//状態異常耐性　魔法攻撃
	public float blessResist = 0;								//状態異常耐性　ブレス
	public float deathResist = 0;								//状態異常耐性　即死
	public ushort	skillId;							//覚醒スキルのID
	public ushort	sphereBoardId;						//球情報セットのID（スフィアボードID、ユニットマスターと共通）
	public uint	giveExp;                  //経験値付与用
	public int equipUnitId;						// 連結キーとして構成ユニットID
	public int equipArenaUnitId;					// 連結キーとして構成ユニットID
	public bool isEvo;
	/// <summary>
	/// Cumulative exp since level 1, so the progress methods subtract MathTotalExp(lv).
	/// </summary>
	public int exp;								//経験値
	public float trust;							//信頼度
	public bool isLock;							//ロック状態
	public bool isLockOrigin;
	public bool isNewGet;
	public int passive_skill_id;
	/// <summary>
	/// These bonuses are rebuilt by MathUpStatus. UpdateStatus leaves them as they were.
	/// </summary>
	public int upHp;
	public int upSp;
	public int upPower;
	public int upDefence;
	public int upIntelligence;
	public int upSpeed;
	public int saleType;
	public int saleBasePriceType;
	public byte element;					//属性
	public string desc;
	public string hira_name;

	/// <summary>
	/// Abilities learned from spheres. MathUpStatus iterates this list, so it must be non-null
	/// before that call.
	/// </summary>
	public List<SkillInfo> masterdSkillInfos;
	/// <summary>
	/// Filled only by CreateAcceData, as a copy of the sphere IDs passed in.
	/// </summary>
	public List<int> masterdSpheres;

	public AccessoryData()
	{
	}

	//=================================================================================
	//  Edit前の結果を取得
	//=================================================================================
	//合成後の体力
	public int Hp {
		get {
			// Base stat from the level curve plus the status-ability bonus. The five properties
			// below follow the same pattern.
			return hp + upHp;
		}
	}
	//合成後の魔力
	public int Sp {
		get {
			return sp + upSp;
		}
	}
	//合成後の攻撃力
	public int Power {
		get {
			return power + upPower;
		}
	}
	//合成後の防御力
	public int Defence {
		get {
			return defence + upDefence;
		}
	}
	//合成後の魔法力
	public int Intelligence {
		get {
			return intelligence + upIntelligence;
		}
	}
	//合成後の素早さ
	public int Speed {
		get {
			return speed + upSpeed;
		}
	}


	//NewTrustSpawner用初期化メソッド
	public void CreateAcceData( int _id, int _lv, List<int> _acceSpheres, int _isEvo = 0, float _trust = 0f ) {
		accessoryId = _id;
		lv = ( ushort )_lv;
		trust = _trust;
		//パラメータ渡して変更するように
		MasterAccessory.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(accessoryId);
		if( data != null ) {
			name = data.name;
			rare = ( byte )data.rarity;
			maxLv = ( ushort )data.max_level;
			growType = data.grow_type;
			expType = data.experience_type;
			jobMod = data.job_mod;
			//====================================
			hp = MathStatus(lv, data.max_level, data.min_hp, data.max_hp );
			sp = MathStatus(lv, data.max_level, data.min_sp, data.max_sp );
			power = MathStatus(lv, data.max_level, data.min_power, data.max_power );
			defence = MathStatus(lv, data.max_level, data.min_defence, data.max_defence );
			intelligence = MathStatus(lv, data.max_level, data.min_intelligence, data.max_intelligence );
			speed = MathStatus(lv, data.max_level, data.min_speed, data.max_speed );
			//====================================
			fireResist = data.fire_resistant;
			waterResist = data.water_resistant;
			windResist = data.wind_resistant;
			earthResist = data.earth_resistant;
			lightResist = data.light_resistant;
			darkResist = data.dark_resistant;
			nonResist = data.non_resistant;

			poisonResist = data.poison_resistant;
			darknessResist = data.darkness_resistant;
			silenceResist = data.silence_resistant;
			sleepResist = data.sleep_resistant;
			fogResist = data.fog_resistant;
			paralyzeResist = data.paralyze_resistant;
			attackResist = data.attack_resistant;
			spellResist = data.spell_resistant;
			blessResist = data.bless_resistant;
			deathResist = data.death_resistant;
			//====================================
			sphereBoardId = ( ushort )data.sphere_board_id;
			passive_skill_id = data.passive_skill_id;
			saleType = data.sale_type;
			saleBasePriceType = data.sale_base_price_type;
			hira_name = data.hira_name;
		}
		// Only 1 means evolved; any other value gives false.
		isEvo = _isEvo == 1 ? true : false;
		masterdSpheres = new List<int>(_acceSpheres);
		masterdSkillInfos = new List<SkillInfo>( );
		// Each sphere ID that has a sphere master entry contributes one SkillInfo with that
		// sphere's ability type and id. IDs without an entry are skipped.
		foreach (var acceSphere in _acceSpheres) {
			var p = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere(acceSphere);
			if(p != null) {
				var skillInfo = new SkillInfo(p.ability_type, p.ability_id);
				masterdSkillInfos.Add(skillInfo);
			}
		}
		// Runs last because percentage bonuses read the hp to speed values set above.
		MathUpStatus();
	}

	//ステータスを作ります
	public void ConstructStatus( )
	{
		GameDataManager gm = SingletonMonoBehaviour<GameDataManager>.Instance;
		MasterAccessory.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(accessoryId);

		if ( data != null ) {
			name = data.name;
			rare = ( byte )data.rarity;
			//世代用
			int maxLvFromLvCapType = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceEvoLvCap(data.level_cap_type);
			maxLv = isEvo ? ( ushort )data.max_level : ( ushort )maxLvFromLvCapType;
			growType = data.grow_type;
			expType = data.experience_type;
			jobMod = data.job_mod;
			//====================================
			hp = MathStatus(lv, data.max_level, data.min_hp, data.max_hp );
			sp = MathStatus(lv, data.max_level, data.min_sp, data.max_sp );
			power = MathStatus(lv, data.max_level, data.min_power, data.max_power );
			defence = MathStatus(lv, data.max_level, data.min_defence, data.max_defence );
			intelligence = MathStatus(lv, data.max_level, data.min_intelligence, data.max_intelligence );
			speed = MathStatus(lv, data.max_level, data.min_speed, data.max_speed );
			//====================================
			fireResist = data.fire_resistant;
			waterResist = data.water_resistant;
			windResist = data.wind_resistant;
			earthResist = data.earth_resistant;
			lightResist = data.light_resistant;
			darkResist = data.dark_resistant;
			nonResist = data.non_resistant;
			poisonResist = data.poison_resistant;
			darknessResist = data.darkness_resistant;
			silenceResist = data.silence_resistant;
			sleepResist = data.sleep_resistant;
			fogResist = data.fog_resistant;
			paralyzeResist = data.paralyze_resistant;
			attackResist = data.attack_resistant;
			spellResist = data.spell_resistant;
			blessResist = data.bless_resistant;
			deathResist = data.death_resistant;
			//====================================
			sphereBoardId = ( ushort )data.sphere_board_id;
			passive_skill_id = data.passive_skill_id;
			saleType = data.sale_type;
			saleBasePriceType = data.sale_base_price_type;
			hira_name = data.hira_name;
		}
		// Order matters: the skill infos must be rebuilt before MathUpStatus sums them, and the
		// base stats must already be set for percentage bonuses.
		UpdateMasterdSkillInfos();
		MathUpStatus();
	}

	public void ConstructStatus (int accessoryId, ushort lv, bool isEvo)
	{
		// isEvo is set before delegating, because ConstructStatus chooses maxLv from it.
		this.accessoryId = accessoryId;
		this.lv = lv;
		this.isEvo = isEvo;
		ConstructStatus();
	}

	public void UpdateMasterdSkillInfos() {
		var gm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// Always starts a new list, so an accessory with no entry for its uniqueId ends up with no
		// mastered skills.
		masterdSkillInfos = new List<SkillInfo>();

		List<SkillInfo> masterdSphereSkillInfos = null;
		// Entries are looked up by the inventory uniqueId, not by accessoryId, so uniqueId must be
		// set first.
		if (gm.masteredAcceSkill.data.ContainsKey(uniqueId)) {
			masterdSphereSkillInfos = gm.masteredAcceSkill.data[uniqueId];
			foreach (var skillInfo in masterdSphereSkillInfos) {
				masterdSkillInfos.Add(skillInfo);
			}
		}
	}

	public void UpdateStatus( ushort _lv, int _exp, float _trust )
	{
		// Refreshes only level, exp, trust and base stats. maxLv and the up bonuses are not
		// recomputed, so percentage bonuses reflect the old stats until MathUpStatus runs.
		lv = _lv;
		exp = _exp;
		trust = _trust;
		//パラメータ渡して変更するように
		MasterAccessory.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(accessoryId);
		if( data != null ) {
			hp = MathStatus(lv, data.max_level, data.min_hp, data.max_hp );
			sp = MathStatus(lv, data.max_level, data.min_sp, data.max_sp );
			power = MathStatus(lv, data.max_level, data.min_power, data.max_power );
			defence = MathStatus(lv, data.max_level, data.min_defence, data.max_defence );
			intelligence = MathStatus(lv, data.max_level, data.min_intelligence, data.max_intelligence );
			speed = MathStatus(lv, data.max_level, data.min_speed, data.max_speed );
		}
	}

	public void Evolution(ResEvoAcce.ResAcce _evo)
	{
        // Marks the accessory evolved and raises maxLv to the master max_level. Stats and bonuses
        // are left unchanged.
        isEvo = true;
        MasterAccessory.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(accessoryId);
        maxLv = (ushort)data.max_level;
    }

	public int MathStatus( ushort _lv, int _maxlv, float _min, float _max )
	{
		float calc = 0f;
		float diff = _max - _min;
		// Linear from _min at level 1 to _max at _maxlv. The per-level gain is (max - min) /
		// (maxlv - 1), added lv - 1 times and then rounded. For example, min 10, max 100, maxlv 10
		// and lv 4 give a gain of 10 and a result of 40.
		float gain = diff / ( _maxlv - 1 );

		calc += _min;

		for( int i=0; i<_lv-1; i++ )
		{
			calc += gain;
		}

		return Mathf.RoundToInt( calc );
	}


	//==================================================================
	//  ステータス結果
	//==================================================================
	public void MathUpStatus()
	{
		GameDataManager gm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Bonuses are reset first, so repeated calls don't stack.
		upHp = 0;
		upSp = 0;
		upPower = 0;
		upDefence = 0;
		upIntelligence = 0;
		upSpeed = 0;

		foreach(var skillInfo in masterdSkillInfos) {
			// Only status abilities (type 3) change stats. Other types and missing master rows are
			// skipped.
			if(skillInfo.type != 3){
				continue;
			}

			MasterStatusAbility.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(skillInfo.id);
			if(data == null){
				continue;
			}

			// up_type 1 adds flat values, and up_type 2 adds a percentage of the base stat,
			// floored per ability. For example, power 250 with a value of 10 adds 25. Other
			// up_type values add nothing.
			if(data.up_type == 1)
			{
				upHp += data.hp;
				upSp += data.sp;
				upPower += data.power;
				upDefence += data.defence;
				upIntelligence += data.intelligence;
				upSpeed += data.speed;
			}else if(data.up_type == 2){
				upHp += Mathf.FloorToInt( hp * ( data.hp / 100f ) );
				upSp += Mathf.FloorToInt( sp * ( data.sp / 100f ) );
				upPower += Mathf.FloorToInt( power * ( data.power / 100f ) );
				upDefence += Mathf.FloorToInt( defence * ( data.defence / 100f ) );
				upIntelligence += Mathf.FloorToInt( intelligence * ( data.intelligence / 100f ) );
				upSpeed += Mathf.FloorToInt( speed * ( data.speed / 100f ) );
			}
		}
	}

	//指定レベルまでに必要な総経験値
	public int MathTotalExp( int _lv )
	{
		// Level 1 and below need no exp.
		if( _lv <= 1 )
			return 0;

		float calc = 0f;

		float lv = _lv;
		float po = 4f;
		float fs = 3.05f;
		float ln = jobMod;
		// Total = (lv + 4)^3.05 * jobMod - 110 * lv * jobMod, rounded. With jobMod 1, level 2
		// gives about 16 and level 3 about 48.
		calc = ( Mathf.Pow( lv + po, fs ) * ln ) - ( 110f * lv * ln );
		return Mathf.RoundToInt( calc );
	}

	//レベルに必要な経験値
	public int MathNextLvExp(int _lv )
	{
		int totalExp = MathTotalExp (_lv);
		int nextTotalExp = MathTotalExp (_lv + 1);
		// Exp for the step from _lv to _lv + 1. With jobMod 1, level 2 needs 48 - 16 = 32.
		int nextLvExp = nextTotalExp - totalExp;
		return nextLvExp;
	}


	//次のレベルまでに必要な経験値
	public int MathNextLvExp()
	{
		// At or above the cap, no further exp is needed.
		if( lv >= maxLv )
			return 0;

		int totalExp = MathTotalExp(lv);
		int nextTotalExp = MathTotalExp(lv+1);
		int nextLvExp = nextTotalExp - totalExp;
		int _exp = exp - totalExp;
		// Remaining exp is the step size minus the exp already gained in this level. For example,
		// level 2 with exp 24 and jobMod 1 gives 32 - 8 = 24.
		return nextLvExp - _exp;
	}

	public int MathIncreasedExp()
	{
		int totalExp = MathTotalExp(lv);
		// Exp gained inside the current level, since exp is cumulative.
		int _exp = exp - totalExp;
		return _exp;
	}

	public float MathNextLvExpPer( bool isPer = true )
	{
		// isPer selects a 0-100 or a 0-1 scale. A capped accessory reports full progress.
		float per = isPer ? 100f : 1f;

		if( lv >= maxLv )
			return per;

		int totalExp = MathTotalExp(lv);
		int nextTotalExp = MathTotalExp(lv+1);
		int nextLvExp = nextTotalExp - totalExp;
		int _exp = exp - totalExp;

		// For example, level 2 with exp 24 and jobMod 1 gives 8 / 32 * 100 = 25. Exp below the
		// level's total is clamped to 0.
		float per_ = (float)_exp / (float)nextLvExp * per;

		if( per_ < 0f )
			per_ = 0f;

		return per_;
	}

	public int GetSalePrice()
	{
		// The price depends only on rarity. The 1.0 rate leaves it unchanged, and the int cast
		// truncates any fraction.
		float rarityPrice = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceSalePrice(rare);
		float upgradeRate = 1.0f;
		return (int)(rarityPrice * upgradeRate);
	}
}

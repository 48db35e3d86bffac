/*
 * Holds one unit's master data and player data, and derives the unit's combined status from them.
 * The construct methods copy the master unit row, scale the base stats by level through
 * MathStatus, and build two loadouts of four ability slots each, one normal and one arena.
 * ConstructStatus also links the player's equipped accessory and abilities from GameDataManager.
 * MathUpStatus zeroes every up* field, then adds the bonuses from the accessory, the equipped
 * abilities and the mastered skills, using the arena or normal loadout as
 * GameDataManager.isArenaScene says, and finally rebuilds battleSkillInfos. The getters add base,
 * up and trust values and apply clamps, and the exp helpers turn lv, exp and jobMod into level
 * progress.
 */
using UnityEngine;
using System.Collections.Generic;
using UnitTypes;
using PassiveTypes;

/// <summary>
/// Plain data holder whose public fields are written directly by callers as well as by its own
/// methods. It relies on the GameDataManager singleton for the equip tables, the ability box, the
/// accessory list, equipAbilityIndex and isArenaScene. Equipping an ability can also change another
/// UnitData instance that holds the same ability.
/// </summary>
public class UnitData
{
    /// <summary>
    /// Only ExpLog reads this, to print totals for levels 1 through 80. It does not cap lv or maxLv
    /// anywhere.
    /// </summary>
    private const int MathMaxLv = 80;
    /// <summary>
    /// Number of ability slots. Every slot list and slot dictionary is filled with exactly this
    /// many entries, GetUsedSkillList reads indices below it, and AddAbilityFrame stops
    /// abilityFrameCnt at it.
    /// </summary>
    private const int MaxEquipAbility = 4;

    //------------
    // Status
    //------------
    public uint userId;                         // UserData.userId
    public string userName;                     // UserData.userName
    public int uniqueId;                        // UserUnitData.uniqueId
    public int unitId;
    public string name;
    public string shortDesc;
    public string longDesc;
    /// <summary>
    /// rare is the rarity that GetSalePrice uses to look up the base price. max_rarity takes the
    /// rarity of the last unit in the same group, and is written only when that group holds more
    /// than one unit; otherwise it keeps its previous value.
    /// </summary>
    public byte rare;
    public int max_rarity;
    public int cost;
    public int aiType;
    public byte unitType;
    public float size;
    public int groupId;
    public int brood;
    public byte element;
    public int attackType;
    /// <summary>
    /// Passed to MathStatus as the curve selector. A value up to 4 takes the rising curve and a
    /// larger value takes the mirrored one, while this.growType also chooses the exponent fetched
    /// from master data.
    /// </summary>
    public int growType;
    public int expType;
    public int trustStatusType;

    /// <summary>
    /// lv and maxLv place the unit on the status curve in MathStatus, and they gate the exp
    /// helpers, which treat the unit as finished once lv reaches maxLv. MathStatus divides by maxLv
    /// - 1, so maxLv must be set, and above 1, before any stat is computed.
    /// </summary>
    public ushort lv;
    public ushort maxLv;
    /// <summary>
    /// Multiplies the whole experience table in MathTotalExp. With jobMod 0, every level costs 0
    /// exp.
    /// </summary>
    public float jobMod;
    public string hira_name;

    /// <summary>
    /// Level-scaled base values from MathStatus. The PascalCase getters add the up and trust values
    /// on top, and the Rate bonuses take their percentage of these base numbers only.
    /// </summary>
    public int hp;
    public int sp;
    public int power;
    public int defence;
    public int intelligence;
    public int speed;
    public int happiness;
    /// <summary>
    /// The construct methods set this to 25, and the Hate getter never reports less than 5.
    /// </summary>
    public float hate;

    /// <summary>
    /// critical comes from master data. The construct methods fix accuracy at 100 and avoidance at
    /// 0 before any bonus is added.
    /// </summary>
    public float critical;
    public float accuracy;
    public float avoidance;

    /// <summary>
    /// Copied from master data. The matching getters add the up and trust values and cap the sum at
    /// 100.
    /// </summary>
    public float fireResist;
    public float waterResist;
    public float windResist;
    public float earthResist;
    public float lightResist;
    public float darkResist;
    public float nonResist;

    public float poisonResist;
    public float darknessResist;
    public float silenceResist;
    public float sleepResist;
    public float fogResist;
    public float paralyzeResist;

    public float attackResist;
    public float spellResist;
    public float blessResist;
    public float deathResist;

    /// <summary>
    /// Each construct method zeroes these when the master row is found, so the Tribe getters report
    /// only the up bonus granted by passives.
    /// </summary>
    public float tribeSpilit;
    public float tribeBeast;
    public float tribeAngel;
    public float tribeDemon;
    public float tribeMachine;
    public float tribeDragon;
    public float tribeGod;
    public float tribeHero;
    public float tribeChibi;
    public float tribeMajyu;
    public float tribeMajin;

    /// <summary>
    /// -1 means no sub element. It is reset to -1 by UpStatusInit, and the last SubElement passive
    /// applied sets it, replacing any earlier value.
    /// </summary>
    public int subElement;

    /// <summary>
    /// These hold the highest value among the applied passives and are not summed. UpStatusInit
    /// resets them to 0, so a negative passive value can never lower them.
    /// </summary>
    public float attackAbsorptionHp;
    public float skillAbsorptionHp;
    public float attackAbsorptionSp;
    public float skillAbsorptionSp;

    /// <summary>
    /// Each cut value keeps the largest passive value seen since the last UpStatusInit. Like the
    /// absorption values, they start from 0 on every recalculation.
    /// </summary>
    public float fireResistCut;
    public float waterResistCut;
    public float windResistCut;
    public float earthResistCut;      
    public float lightResistCut;
    public float darkResistCut;
    public float nonResistCut;

    /// <summary>
    /// These are zeroed by the construct methods and by UpStatusInit. No case in UpStatusToPassive
    /// writes them, so they stay 0 unless set from outside.
    /// </summary>
    public float attackPoison;
    public float attackDarkness;
    public float attackSilence;
    public float attackSleep;
    public float attackFog;
    public float attackParalyze;

    // # 加算値
    public int upHp;
    public int upSp;
    public int upPower;
    public int upDefence;
    public int upIntelligence;
    public int upSpeed;
    public int upHappiness;

    /// <summary>
    /// Like the integer up* values above, these are scratch totals owned by MathUpStatus:
    /// UpStatusInit zeroes them and the UpStatusTo* methods add into them. Any value written here
    /// from outside is lost on the next recalculation.
    /// </summary>
    public float upCritical;
    public float upAccuracy;
    public float upAvoidance;
    public float upHate;

    public float upFireResist;
    public float upWaterResist;
    public float upWindResist;
    public float upEarthResist;
    public float upLightResist;
    public float upDarkResist;
    public float upNonResist;

    public float upPoisonResist;
    public float upDarknessResist;
    public float upSilenceResist;
    public float upSleepResist;
    public float upFogResist;
    public float upParalyzeResist;
    public float upAttackResist;
    public float upSpellResist;
    public float upBlessResist;
    public float upDeathResist;

    /// <summary>
    /// For the first eight tribes, UpStatusToPassive keeps the largest passive value instead of
    /// adding. Chibi, Majyu and Majin add up and support Rate values.
    /// </summary>
    public float upTribeSpilit;
    public float upTribeBeast;
    public float upTribeAngel;
    public float upTribeDemon;
    public float upTribeMachine;
    public float upTribeDragon;
    public float upTribeGod;
    public float upTribeHero;
    public float upTribeChibi;
    public float upTribeMajyu;
    public float upTribeMajin;

    // # やつき加算値
    public int trustHp;
    /// <summary>
    /// The trust values are added by the status getters, but neither UpStatusInit nor any method
    /// here writes them, so they survive each recalculation.
    /// </summary>
    public int trustSp;
    public int trustPower;
    public int trustDefence;
    public int trustIntelligence;
    public int trustSpeed;
    public int trustHappiness;

    public float trustCritical;

    public float trustFireResist;
    public float trustWaterResist;
    public float trustWindResist;
    public float trustEarthResist;
    public float trustLightResist;
    public float trustDarkResist;

    public float trustPoisonResist;
    public float trustDarknessResist;
    public float trustSilenceResist;
    public float trustSleepResist;
    public float trustFogResist;
    public float trustParalyzeResist;

    public float trustAttackResist;
    public float trustSpellResist;
    public float trustBlessResist;
    public float trustDeathResist;
    public float trustNonResist;

    //------------
    // bonus
    //------------
    public int giveUserExp;             // ユニットを放出したときの経験値
    public int giveUnitExp;
    public int giveZeny;
    
    //------------
    // other
    //------------
    public ushort sphereBoardId;
    public int openSphereType;
    
    //------------
    // UserUnitData
    //------------
    public uint exp;
    /// <summary>
    /// UpdateStatus clamps this to 100, and IsTrust reports true once it reaches 100.
    /// </summary>
    public float trust;
    public bool isLock;
    public bool isLockOrigin;
    public bool isNew;
    public bool isNewGet;
    public int saleBasePriceType;
    public int saleType;

    // # 装備中のアクセID,ユニークID
    public int equipAcceId;
    /// <summary>
    /// 0 means no accessory. A non-zero value makes MathUpStatus and GetUsedSkillList look the
    /// accessory up in userAccessory, while equipAcceId holds that accessory's master id.
    /// </summary>
    public int equipAcceUniqueId;
    /// <summary>
    /// ConstructStatus sets the origin ids equal to the current ids. No equip or remove method here
    /// changes them, so they keep the loadout as it was loaded.
    /// </summary>
    public int equipOriginUniqueId;

    /// <summary>
    /// The arena copy of the accessory link. MathUpStatus reads it instead of the normal one while
    /// isArenaScene is true.
    /// </summary>
    public int equipArenaAcceId;
    public int equipArenaAcceUniqueId;
    public int equipArenaOriginUniqueId;

    // # 装備可能スロット数
    public int abilityFrameCnt;

    // # 装備中のスキルID
    public List<int> equipAbilityIds;
    /// <summary>
    /// The ids, types, unique ids and origin unique ids are parallel lists indexed by slot number
    /// minus one, with one entry per slot. A unique id of 0 marks an empty slot.
    /// </summary>
    public List<int> equipAbilityUniqueIds;
    public List<int> equipOriginAbilityUniqueIds;
    public List<int> equipAbilityTypes;
    /// <summary>
    /// Keyed 0 to 3 with null for an empty slot. GetUsedSkillList indexes every key below
    /// MaxEquipAbility, so all four keys must exist.
    /// </summary>
    public Dictionary<int, AbilityData> equipAbilityDatas;

    /// <summary>
    /// The arena loadout has the same layout, kept apart from the normal one, so the same ability
    /// can occupy a slot in both.
    /// </summary>
    public List<int> equipArenaAbilityIds;
    public List<int> equipArenaAbilityUniqueIds;
    public List<int> equipArenaOriginAbilityUniqueIds;
    public List<int> equipArenaAbilityTypes;
    public Dictionary<int, AbilityData> equipArenaAbilityDatas;

    /// <summary>
    /// Recreated and refilled while the bonuses are applied. Ids are appended as each source is
    /// applied, so the same id can appear more than once.
    /// </summary>
    public List<int> passiveAbilityIds;

    // # マスタから取得したスキルID
    public List<DefaultAbilityInfo> defaultSkillIds;
    /// <summary>
    /// masterdSkillInfos holds the default abilities plus the mastered skills or spheres.
    /// battleSkillInfos is the sorted list of distinct Active skills that GetUsedSkillList builds
    /// after each recalculation.
    /// </summary>
    public List<SkillInfo> masterdSkillInfos;
    public List<SkillInfo> battleSkillInfos;

    /// <summary>
    /// These are inputs for MathUpStatusToFriend, which builds an AccessoryData from equipAcceId,
    /// this level, this trust and masterdAcceSkillIds, then keeps it in equipAcceData.
    /// </summary>
    public float equipAcceTrust;
    public int equipAcceLevel;
    public AccessoryData equipAcceData;
    
    // # マスタから取得したスキルID
    public List<int> masterdSkillIds;
    /// <summary>
    /// masterdAcceSkillIds is passed to AccessoryData.CreateAcceData. masterdSkillIds above is read
    /// as sphere ids by MathUpStatusToFriend.
    /// </summary>
    public List<int> masterdAcceSkillIds;


    /// <summary>
    /// The sum is floored at 1 so the unit never shows zero HP. For example, 100 + (-120) + 0 = -20
    /// is reported as 1.
    /// </summary>
    public int Hp
    {
        get
        {
            return ((this.hp + this.upHp + this.trustHp) <= 0) ? 1 : (this.hp + this.upHp + this.trustHp);
        }
    }

    /// <summary>
    /// Unlike Hp, the floor here is 0, so a negative sum such as 30 + (-50) is reported as 0.
    /// </summary>
    public int Sp
    {
        get
        {
            return ((this.sp + this.upSp + trustSp) <= 0) ? 0 : (this.sp + this.upSp + trustSp);
        }
    }

    /// <summary>
    /// Power, Defence, Intelligence, Speed and Happiness have no clamp, so a large negative bonus
    /// can make them negative.
    /// </summary>
    public int Power
    {
        get
        {
            return this.power + this.upPower + trustPower;
        }
    }
    
    public int Defence
    {
        get
        {
            return this.defence + this.upDefence + trustDefence;
        }
    }

    public int Intelligence
    {
        get
        {
            return this.intelligence + this.upIntelligence + trustIntelligence;
        }
    }

    public int Speed
    {
        get
        {
            return this.speed + this.upSpeed + trustSpeed;
        }
    }

    public int Happiness
    {
        get
        {
            return this.happiness + this.upHappiness + this.trustHappiness;
        }
    }

    /// <summary>
    /// Every resist getter caps at 100 with no lower bound. For example, 80 + 30 + 0 = 110 is
    /// reported as 100, while a sum of -20 stays -20.
    /// </summary>
    public float FireResist
    {
        get
        {
            return (this.fireResist + this.upFireResist + this.trustFireResist >= 100f) ? 100f : (this.fireResist + this.upFireResist + this.trustFireResist);
        }
    }

    public float WaterResist
    {
        get
        {
            return (this.waterResist + this.upWaterResist + this.trustWaterResist >= 100f) ? 100f : (this.waterResist + this.upWaterResist + this.trustWaterResist);
        }
    }

    public float WindResist
    {
        get
        {
            return (this.windResist + this.upWindResist + this.trustWindResist >= 100f) ? 100f : (this.windResist + this.upWindResist + this.trustWindResist);
        }
    }

    public float EarthResist
    {
        get
        {
            return (this.earthResist + this.upEarthResist + this.trustEarthResist >= 100f) ? 100f : (this.earthResist + this.upEarthResist + this.trustEarthResist);
        }
    }

    public float LightResist
    {
        get
        {
            return (this.lightResist + this.upLightResist + this.trustLightResist >= 100f) ? 100f : (this.lightResist + this.upLightResist + this.trustLightResist);
        }
    }

    public float DarkResist
    {
        get
        {
            return (this.darkResist + this.upDarkResist + this.trustDarkResist >= 100f) ? 100f : (this.darkResist + this.upDarkResist + this.trustDarkResist);
        }
    }

    public float NonResist
    {
        get
        {
            return (this.nonResist + this.upNonResist + this.trustNonResist >= 100f) ? 100f : (this.nonResist + this.upNonResist + this.trustNonResist);
        }
    }

    public float PoisonResist
    {
        get
        {
            return (this.poisonResist + this.upPoisonResist + this.trustPoisonResist >= 100f) ? 100f : (this.poisonResist + this.upPoisonResist + this.trustPoisonResist);
        }
    }

    public float DarknessResist
    {
        get
        {
            return (this.darknessResist + this.upDarknessResist + this.trustDarknessResist >= 100f) ? 100f : (this.darknessResist + this.upDarknessResist + this.trustDarknessResist);
        }
    }

    public float SilenceResist
    {
        get
        {
            return (this.silenceResist + this.upSilenceResist + this.trustSilenceResist >= 100f) ? 100f : (this.silenceResist + this.upSilenceResist + this.trustSilenceResist);
        }
    }

    public float SleepResist
    {
        get
        {
            return (this.sleepResist + this.upSleepResist + this.trustSleepResist >= 100f) ? 100f : (this.sleepResist + this.upSleepResist + this.trustSleepResist);
        }
    }

    public float FogResist
    {
        get
        {
            return (this.fogResist + this.upFogResist + this.trustFogResist >= 100f) ? 100f : (this.fogResist + this.upFogResist + this.trustFogResist);
        }
    }

    public float ParalyzeResist
    {
        get
        {
            return (this.paralyzeResist + this.upParalyzeResist + this.trustParalyzeResist >= 100f) ? 100f : (this.paralyzeResist + this.upParalyzeResist + this.trustParalyzeResist);
        }
    }

    public float AttackResist
    {
        get
        {
            return (this.attackResist + this.upAttackResist + this.trustAttackResist >= 100f) ? 100f : (this.attackResist + this.upAttackResist + this.trustAttackResist);
        }
    }

    public float SpellResist
    {
        get
        {
            return (this.spellResist + this.upSpellResist + this.trustSpellResist >= 100f) ? 100f : (this.spellResist + this.upSpellResist + this.trustSpellResist);
        }
    }

    public float BlessResist
    {
        get
        {
            return (this.blessResist + this.upBlessResist + this.trustBlessResist >= 100f) ? 100f : (this.blessResist + this.upBlessResist + this.trustBlessResist);
        }
    }

    public float DeathResist
    {
        get
        {
            return (this.deathResist + this.upDeathResist + this.trustDeathResist >= 100f) ? 100f : (this.deathResist + this.upDeathResist + this.trustDeathResist);
        }
    }

    /// <summary>
    /// Critical, Accuracy and Avoidance add only the base and up values. Trust values are not
    /// included.
    /// </summary>
    public float Critical
    {
        get
        {
            return this.critical + this.upCritical;
        }
    }

    public float Accuracy
    {
        get
        {
            return this.accuracy + this.upAccuracy;
        }
    }

    public float Avoidance
    {
        get
        {
            return this.avoidance + this.upAvoidance;
        }
    }

    /// <summary>
    /// Floored at 5. A base of 25 with an upHate of -30 gives -5, which is reported as 5.
    /// </summary>
    public float Hate
    {
        get
        {
            return (this.hate + this.upHate < 5f) ? 5f : (this.hate + this.upHate);
        }
    }

    /// <summary>
    /// The tribe getters add base and up values with no cap. The base is zero after construction,
    /// so in practice they report the passive bonus.
    /// </summary>
    public float TribeSpilit
    {
        get
        {
            return this.tribeSpilit + this.upTribeSpilit;
        }
    }

    public float TribeBeast
    {
        get
        {
            return this.tribeBeast + this.upTribeBeast;
        }
    }

    public float TribeAngel
    {
        get
        {
            return this.tribeAngel + this.upTribeAngel;
        }
    }

    public float TribeDemon
    {
        get
        {
            return this.tribeDemon + this.upTribeDemon;
        }
    }

    public float TribeMachine
    {
        get
        {
            return this.tribeMachine + this.upTribeMachine;
        }
    }

    public float TribeDragon
    {
        get
        {
            return this.tribeDragon + this.upTribeDragon;
        }
    }

    public float TribeGod
    {
        get
        {
            return this.tribeGod + this.upTribeGod;
        }
    }

    public float TribeHero
    {
        get
        {
            return this.tribeHero + this.upTribeHero;
        }
    }

    public float TribeChibi
    {
        get
        {
            return this.tribeChibi + this.upTribeChibi;
        }
    }

    public float TribeMajyu
    {
        get
        {
            return this.tribeMajyu + this.upTribeMajyu;
        }
    }

    public float TribeMajin
    {
        get
        {
            return this.tribeMajin + this.upTribeMajin;
        }
    }

    // プレイヤーデータから構築するステータス
    public void ConstructStatus()
    {
        // Before this call, unitId, lv and uniqueId must already be set; the overload below sets
        // the first two. It runs in order: master fields and level-scaled stats, then accessory
        // links, then both ability loadouts, then MathUpStatus. The recalculation needs the
        // loadouts, which is why it comes last. If the master row is missing, only the master part
        // is skipped.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;

        MasterUnit.Param unitParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(this.unitId);
        if (unitParam != null)
        {
            this.name = unitParam.name;
            this.shortDesc = unitParam.short_desc;
            this.longDesc = unitParam.long_desc;
            this.rare = (byte)unitParam.rarity;
            this.cost = unitParam.cost;
            this.groupId = unitParam.group_id;
            this.aiType = unitParam.ai_type;
            this.unitType = (byte)unitParam.unit_type;
            // maxLv is assigned here, before the MathStatus calls below, because the curve divides
            // by maxLv - 1.
            this.maxLv = (ushort)unitParam.max_level;
            this.size = unitParam.unit_size;
            this.element = (byte)unitParam.elements;
            this.brood = unitParam.brood;
            this.attackType = unitParam.attack_type;
            
            
            this.growType = unitParam.grow_type;
            this.expType = unitParam.experience_type;
            this.sphereBoardId = (ushort)unitParam.sphere_board_id;
            this.saleType = unitParam.sale_type;
            this.saleBasePriceType = unitParam.sale_base_price_type;
            this.trustStatusType = unitParam.trust_status_type;
            this.jobMod = unitParam.job_mod;
            this.hira_name = unitParam.hira_name;

            // For example, with lv 40, maxLv 80, min 100, max 1000 and a scale of 1, the rising
            // curve gives 900 * 39/79 + 100 ≈ 544.3, which becomes 544.
            this.hp = MathStatus(this.lv, unitParam.min_hp, unitParam.max_hp, unitParam.grow_type);
            this.sp = MathStatus(this.lv, unitParam.min_sp, unitParam.max_sp, unitParam.grow_type);
            this.power = MathStatus(this.lv, unitParam.min_power, unitParam.max_power, unitParam.grow_type);
            this.defence = MathStatus(this.lv, unitParam.min_defence, unitParam.max_defence, unitParam.grow_type);
            this.intelligence = MathStatus(this.lv, unitParam.min_intelligence, unitParam.max_intelligence, unitParam.grow_type);
            this.speed = MathStatus(this.lv, unitParam.min_speed, unitParam.max_speed, unitParam.grow_type);

            this.critical = unitParam.critical;
            // These defaults are set before MathUpStatus adds passive bonuses. Rate bonuses on
            // hate, accuracy or avoidance take their percentage of these values.
            this.hate = 25;
            this.accuracy = 100;
            this.avoidance = 0;

            this.fireResist = unitParam.fire_resistant;
            this.waterResist = unitParam.water_resistant;
            this.windResist = unitParam.wind_resistant;
            this.earthResist = unitParam.earth_resistant;
            this.lightResist = unitParam.light_resistant;
            this.darkResist = unitParam.dark_resistant;
            this.nonResist = unitParam.non_resistant;
            this.poisonResist = unitParam.poison_resistant;
            this.darknessResist = unitParam.darkness_resistant;
            this.silenceResist = unitParam.silence_resistant;
            this.sleepResist = unitParam.sleep_resistant;
            this.fogResist = unitParam.fog_resistant;
            this.paralyzeResist = unitParam.paralyze_resistant;
            this.attackResist = unitParam.attack_resistant;
            this.spellResist = unitParam.spell_resistant;
            this.blessResist = unitParam.bless_resistant;
            this.deathResist = unitParam.death_resistant;
            this.tribeSpilit = 0;
            this.tribeBeast = 0;
            this.tribeAngel = 0;
            this.tribeDemon = 0;
            this.tribeMachine = 0;
            this.tribeDragon = 0;
            this.tribeGod = 0;
            this.tribeHero = 0;
            this.tribeChibi = 0;
            this.tribeMajyu = 0;
            this.tribeMajin = 0;
            this.subElement = -1;
            this.attackAbsorptionHp = 0;
            this.skillAbsorptionHp = 0;
            this.attackAbsorptionSp = 0;
            this.skillAbsorptionSp = 0;
            this.fireResistCut = 0;
            this.waterResistCut = 0;
            this.windResistCut = 0;
            this.earthResistCut = 0;
            this.lightResistCut = 0;
            this.darkResistCut = 0;
            this.nonResistCut = 0;
            this.attackPoison = 0;
            this.attackDarkness = 0;
            this.attackSilence = 0;
            this.attackSleep = 0;
            this.attackFog = 0;
            this.attackParalyze = 0;
            this.sphereBoardId = (ushort)unitParam.sphere_board_id;
            this.openSphereType = unitParam.open_sphere_type;
            this.saleBasePriceType = unitParam.sale_base_price_type;
            this.saleType = unitParam.sale_type;

			this.defaultSkillIds = new List<DefaultAbilityInfo>();
            {
                // JsonUtility cannot parse a bare JSON array at the top level, so the master
                // string is wrapped as the abilities member of an object to match
                // DefaultAbilities. An empty string or "{}" skips parsing and leaves an empty
                // list.
                if (!string.IsNullOrEmpty(unitParam.default_abilities) &&
                    unitParam.default_abilities != "{}") //DefaultAbilitiesを空文字I空データでセットした時の例外避け
                {
                    string json_contents_name = "{\"abilities\":" + unitParam.default_abilities + "}";
                    DefaultAbilities abilities = UnityEngine.JsonUtility.FromJson<DefaultAbilities>(json_contents_name);
                    defaultSkillIds = new List<DefaultAbilityInfo>(abilities.abilities);
                }
            }
            
            // max_rarity is taken from the last element of the group list. A list with a single
            // unit leaves it unchanged.
            var listUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(this.groupId);

            if (listUnit != null && listUnit.Count > 1)
            {
                int index = listUnit.Count;
                this.max_rarity = listUnit[index - 1].rarity;
            }
        }

        // # 装備中のアクセサリーの情報を構築
        if (gameData.equipData.ContainsKey(this.uniqueId))
        {
            // The first entry of equipData for this unit is the accessory's unique id. The
            // accessory is marked with this unit as its owner, so each side points to the other.
            int accUniqueId = gameData.equipData[this.uniqueId][0];
            AccessoryData data = gameData.userAccessory.GetAccessoryData(accUniqueId);
            data.equipUnitId = this.uniqueId;
            this.equipAcceUniqueId = accUniqueId;
            this.equipAcceId = data.accessoryId;
            this.equipOriginUniqueId = equipAcceUniqueId;
        }

        // # 装備中のアクセサリーの情報を構築
        if (gameData.equipDataArena.ContainsKey(this.uniqueId))
        {
            int accUniqueId = gameData.equipDataArena[this.uniqueId][0];
            AccessoryData data = gameData.userAccessory.GetAccessoryData(accUniqueId);
            data.equipArenaUnitId = this.uniqueId;
            this.equipArenaAcceUniqueId = accUniqueId;
            this.equipArenaAcceId = data.accessoryId;
            this.equipArenaOriginUniqueId = equipArenaAcceUniqueId;
        }

        //------------------------------
        // # アビリティデータを取得
        //------------------------------
        // 装備中のアビリティ
        
        this.equipAbilityDatas = new Dictionary<int, AbilityData>();
        // All five slot collections are rebuilt with four empty entries before the player's
        // settings fill them, so every slot index is valid even for a unit with nothing equipped.
        this.equipAbilityIds = new List<int>();
        this.equipAbilityTypes = new List<int>();
        this.equipAbilityUniqueIds = new List<int>();
        this.equipOriginAbilityUniqueIds = new List<int>();

        for (int i = 0; i < MaxEquipAbility; i++)
        {
            this.equipAbilityUniqueIds.Add(0);
            this.equipOriginAbilityUniqueIds.Add(0);
            this.equipAbilityTypes.Add(0);
            this.equipAbilityIds.Add(0);
            this.equipAbilityDatas.Add(i, null);
        }

        if (gameData.settingSkill.data.ContainsKey(this.uniqueId))
        {
            List<EquipSkill> list = gameData.settingSkill.data[this.uniqueId];

            int index = 0;

            foreach (var item in list)
            {
                // item.no is a slot number starting at 1, so slot 1 goes to index 0. A number
                // outside 1 to 4 would index past the four entries and throw.
                index = item.no - 1;

                // The ability is marked as equipped by this unit, which EquipAbility later reads
                // when it takes the ability away from its holder.
                AbilityData abiData = gameData.abilityBox.GetData(item.uniqueId);
               
                abiData.equipUnitUniqueId = this.uniqueId;
                this.equipAbilityUniqueIds[index] = item.uniqueId;
                this.equipOriginAbilityUniqueIds[index] = item.uniqueId;
                this.equipAbilityTypes[index] = item.type;
                this.equipAbilityIds[index] = item.id;
                this.equipAbilityDatas[index] = abiData;
            }
        }

        // 装備中のアビリティ
        this.equipArenaAbilityDatas = new Dictionary<int, AbilityData>();
        this.equipArenaAbilityIds = new List<int>();
        this.equipArenaAbilityTypes = new List<int>();
        this.equipArenaAbilityUniqueIds = new List<int>();
        this.equipArenaOriginAbilityUniqueIds = new List<int>();
        for (int i = 0; i < MaxEquipAbility; i++)
        {
            this.equipArenaAbilityUniqueIds.Add(0);
            this.equipArenaOriginAbilityUniqueIds.Add(0);
            this.equipArenaAbilityTypes.Add(0);
            this.equipArenaAbilityIds.Add(0);
            this.equipArenaAbilityDatas.Add(i, null);
        }

        if (gameData.settingSkillArena.data.ContainsKey(this.uniqueId))
        {
            List<EquipSkill> list = gameData.settingSkillArena.data[this.uniqueId];

            int index = 0;

            foreach (var item in list)
            {
                index = item.no - 1;

                AbilityData abiData = gameData.abilityBox.GetData(item.uniqueId);
                abiData.equipArenaUnitUniqueId = this.uniqueId;
                this.equipArenaAbilityUniqueIds[index] = item.uniqueId;
                this.equipArenaOriginAbilityUniqueIds[index] = item.uniqueId;
                this.equipArenaAbilityTypes[index] = item.type;
                this.equipArenaAbilityIds[index] = item.id;
                this.equipArenaAbilityDatas[index] = abiData;
            }
        }

        // Applies the bonuses of the loadout matching the current scene and rebuilds the skill
        // lists, so the getters report combined values once this returns.
        this.MathUpStatus();
    }

    public void ConstructStatus(int unitId, ushort lv)
    {
        // Sets the two inputs that the parameterless ConstructStatus requires, then runs it.
        // uniqueId must still be set by the caller for the equipment lookups to find anything.
        this.unitId = unitId;
        this.lv = lv;

        this.ConstructStatus();
    }

    public void ConstructSimpleData(int _id)
    {
        // A lighter setup than ConstructStatus. It fills descriptive master fields and empty
        // loadouts, but it does not set lv, compute hp and the other base stats, copy resists,
        // link equipment or run MathUpStatus.
        this.unitId = _id;
        MasterUnit.Param unitParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(this.unitId);

        if (unitParam != null)
        {
            this.name = unitParam.name;
            this.rare = (byte)unitParam.rarity;
            this.unitType = (byte)unitParam.unit_type;
            this.maxLv = (ushort)unitParam.max_level;
            this.aiType = unitParam.ai_type;
            this.size = unitParam.unit_size;
            this.element = (byte)unitParam.elements;
            this.brood = unitParam.brood;
            this.attackType = unitParam.attack_type;

            this.growType = unitParam.grow_type;
            this.expType = unitParam.experience_type;
            this.trustStatusType = unitParam.trust_status_type;
            this.sphereBoardId = (ushort)unitParam.sphere_board_id;
            this.openSphereType = unitParam.open_sphere_type;
            this.jobMod = unitParam.job_mod;
            this.hira_name = unitParam.hira_name;

            this.critical = unitParam.critical;
            this.hate = 25;
            this.accuracy = 100;
            this.avoidance = 0;
            this.tribeSpilit = 0;
            this.tribeBeast = 0;
            this.tribeAngel = 0;
            this.tribeDemon = 0;
            this.tribeMachine = 0;
            this.tribeDragon = 0;
            this.tribeGod = 0;
            this.tribeHero = 0;
            this.tribeChibi = 0;
            this.tribeMajyu = 0;
            this.tribeMajin = 0;
            this.subElement = -1;
            this.attackAbsorptionHp = 0;
            this.skillAbsorptionHp = 0;
            this.attackAbsorptionSp = 0;
            this.skillAbsorptionSp = 0;
            this.fireResistCut = 0;
            this.waterResistCut = 0;
            this.windResistCut = 0;
            this.earthResistCut = 0;
            this.lightResistCut = 0;
            this.darkResistCut = 0;
            this.nonResistCut = 0;
            this.attackPoison = 0;
            this.attackDarkness = 0;
            this.attackSilence = 0;
            this.attackSleep = 0;
            this.attackFog = 0;
            this.attackParalyze = 0;
            this.saleType = unitParam.sale_type;
            this.saleBasePriceType = unitParam.sale_base_price_type;


            // Empty slot collections are created only when the master row exists. A missing row
            // leaves any previous loadout objects in place.
            this.equipAbilityDatas = new Dictionary<int, AbilityData>();
            this.equipAbilityIds = new List<int>();
            this.equipAbilityTypes = new List<int>();
            this.equipAbilityUniqueIds = new List<int>();
            this.equipOriginAbilityUniqueIds = new List<int>();

            for (int i = 0; i < MaxEquipAbility; i++)
            {
                this.equipAbilityUniqueIds.Add(0);
                this.equipOriginAbilityUniqueIds.Add(0);
                this.equipAbilityTypes.Add(0);
                this.equipAbilityIds.Add(0);
                this.equipAbilityDatas.Add(i, null);
            }

            this.equipArenaAbilityDatas = new Dictionary<int, AbilityData>();
            this.equipArenaAbilityIds = new List<int>();
            this.equipArenaAbilityTypes = new List<int>();
            this.equipArenaAbilityUniqueIds = new List<int>();
            this.equipArenaOriginAbilityUniqueIds = new List<int>();
            for (int i = 0; i < MaxEquipAbility; i++)
            {
                this.equipArenaAbilityUniqueIds.Add(0);
                this.equipArenaOriginAbilityUniqueIds.Add(0);
                this.equipArenaAbilityTypes.Add(0);
                this.equipArenaAbilityIds.Add(0);
                this.equipArenaAbilityDatas.Add(i, null);
            }

            //------------------------------
            // # マスタデータを取得
            //------------------------------
            this.defaultSkillIds = new List<DefaultAbilityInfo>();
            if (!string.IsNullOrEmpty(unitParam.default_abilities) &&
                unitParam.default_abilities != "{}") //DefaultAbilitiesを空文字I空データでセットした時の例外避け
            {
                string json_contents_name = "{\"abilities\":" + unitParam.default_abilities + "}";
                DefaultAbilities abilities = UnityEngine.JsonUtility.FromJson<DefaultAbilities>(json_contents_name);
                defaultSkillIds = new List<DefaultAbilityInfo>(abilities.abilities);
            }
            

            this.groupId = unitParam.group_id;
            this.shortDesc = unitParam.short_desc;
            this.longDesc = unitParam.long_desc;
            this.cost = unitParam.cost;

            var listUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(this.groupId);

            if (listUnit != null && listUnit.Count > 1)
            {
                int index = listUnit.Count;
                this.max_rarity = listUnit[index - 1].rarity;
            }
        }
    }

    // マスタデータから構築するステータス
    public void CreateUnitData(int _id, int _lv)
    {
        // Builds a unit from master data alone at the given level. Base stats and resists are
        // computed, and both loadouts start empty. No accessory or player ability is linked and
        // MathUpStatus is not run, so the up values keep whatever they held.
        this.unitId = _id;
        this.lv = (ushort)_lv;

        MasterUnit.Param unitParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(this.unitId);
        if (unitParam == null)
        {
            // Both the failure and success logs are written for diagnostics. On failure the fields
            // are left as they were, but the empty loadouts below are still created.
            Debug.Log("<color=red>マスターからユニットデータ取得失敗</color>");
        }
        if (unitParam != null)
        {
            Debug.Log("<color=lime>マスターからユニットデータ取得成功</color>");
            this.name = unitParam.name;
            this.rare = (byte)unitParam.rarity;
            this.unitType = (byte)unitParam.unit_type;
            this.maxLv = (ushort)unitParam.max_level;
            this.size = unitParam.unit_size;
            this.element = (byte)unitParam.elements;
            this.brood = unitParam.brood;
            this.attackType = unitParam.attack_type;

            this.growType = unitParam.grow_type;
            this.expType = unitParam.experience_type;
            this.trustStatusType = unitParam.trust_status_type;
            this.jobMod = unitParam.job_mod;
            this.hira_name = unitParam.hira_name;

            this.hp = MathStatus(this.lv, unitParam.min_hp, unitParam.max_hp, unitParam.grow_type);
            this.sp = MathStatus(this.lv, unitParam.min_sp, unitParam.max_sp, unitParam.grow_type);
            this.power = MathStatus(this.lv, unitParam.min_power, unitParam.max_power, unitParam.grow_type);
            this.defence = MathStatus(this.lv, unitParam.min_defence, unitParam.max_defence, unitParam.grow_type);
            this.intelligence = MathStatus(this.lv, unitParam.min_intelligence, unitParam.max_intelligence, unitParam.grow_type);
            this.speed = MathStatus(this.lv, unitParam.min_speed, unitParam.max_speed, unitParam.grow_type);

            this.critical = unitParam.critical;
            this.hate = 25;
            this.accuracy = 100;
            this.avoidance = 0;

            this.fireResist = unitParam.fire_resistant;
            this.waterResist = unitParam.water_resistant;
            this.windResist = unitParam.wind_resistant;
            this.earthResist = unitParam.earth_resistant;
            this.lightResist = unitParam.light_resistant;
            this.darkResist = unitParam.dark_resistant;
            this.nonResist = unitParam.non_resistant;
            this.poisonResist = unitParam.poison_resistant;
            this.darknessResist = unitParam.darkness_resistant;
            this.silenceResist = unitParam.silence_resistant;
            this.sleepResist = unitParam.sleep_resistant;
            this.fogResist = unitParam.fog_resistant;
            this.paralyzeResist = unitParam.paralyze_resistant;
            this.attackResist = unitParam.attack_resistant;
            this.spellResist = unitParam.spell_resistant;
            this.blessResist = unitParam.bless_resistant;
            this.deathResist = unitParam.death_resistant;
            this.tribeSpilit = 0;
            this.tribeBeast = 0;
            this.tribeAngel = 0;
            this.tribeDemon = 0;
            this.tribeMachine = 0;
            this.tribeDragon = 0;
            this.tribeGod = 0;
            this.tribeHero = 0;
            this.tribeChibi = 0;
            this.tribeMajyu = 0;
            this.tribeMajin = 0;
            this.subElement = -1;
            this.attackAbsorptionHp = 0;
            this.skillAbsorptionHp = 0;
            this.attackAbsorptionSp = 0;
            this.skillAbsorptionSp = 0;
            this.fireResistCut = 0;
            this.waterResistCut = 0;
            this.windResistCut = 0;
            this.earthResistCut = 0;
            this.lightResistCut = 0;
            this.darkResistCut = 0;
            this.nonResistCut = 0;
            this.attackPoison = 0;
            this.attackDarkness = 0;
            this.attackSilence = 0;
            this.attackSleep = 0;
            this.attackFog = 0;
            this.attackParalyze = 0;
            this.sphereBoardId = (ushort)unitParam.sphere_board_id;
            this.openSphereType = unitParam.open_sphere_type;
            this.saleType = unitParam.sale_type;
            this.saleBasePriceType = unitParam.sale_base_price_type;

            //------------------------------
            // # マスタデータを取得
            //------------------------------
            this.groupId = unitParam.group_id;
            this.shortDesc = unitParam.short_desc;
            this.longDesc = unitParam.long_desc;
            this.cost = unitParam.cost;

			this.defaultSkillIds = new List<DefaultAbilityInfo>();
			if (!string.IsNullOrEmpty(unitParam.default_abilities) && unitParam.default_abilities != "{}") //DefaultAbilitiesを空文字I空データでセットした時の例外避け
			{
				string json_contents_name = "{\"abilities\":" + unitParam.default_abilities + "}";
				DefaultAbilities abilities = UnityEngine.JsonUtility.FromJson<DefaultAbilities>(json_contents_name);
				defaultSkillIds = new List<DefaultAbilityInfo>(abilities.abilities);
			}

			var listUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(this.groupId);

            if (listUnit != null && listUnit.Count > 1)
            {
                int index = listUnit.Count;
                this.max_rarity = listUnit[index - 1].rarity;
            }
        }

        // #########################
        // # 初期化
        // #########################
        this.equipAbilityDatas = new Dictionary<int, AbilityData>();
        this.equipAbilityIds = new List<int>();
        this.equipAbilityTypes = new List<int>();
        this.equipAbilityUniqueIds = new List<int>();
        this.equipOriginAbilityUniqueIds = new List<int>();

        for (int i = 0; i < MaxEquipAbility; i++)
        {
            this.equipAbilityUniqueIds.Add(0);
            this.equipOriginAbilityUniqueIds.Add(0);
            this.equipAbilityTypes.Add(0);
            this.equipAbilityIds.Add(0);
            this.equipAbilityDatas.Add(i, null);
        }

        this.equipArenaAbilityDatas = new Dictionary<int, AbilityData>();
        this.equipArenaAbilityIds = new List<int>();
        this.equipArenaAbilityTypes = new List<int>();
        this.equipArenaAbilityUniqueIds = new List<int>();
        this.equipArenaOriginAbilityUniqueIds = new List<int>();
        for (int i = 0; i < MaxEquipAbility; i++)
        {
            this.equipArenaAbilityUniqueIds.Add(0);
            this.equipArenaOriginAbilityUniqueIds.Add(0);
            this.equipArenaAbilityTypes.Add(0);
            this.equipArenaAbilityIds.Add(0);
            this.equipArenaAbilityDatas.Add(i, null);
        }
    }

    // 経験値が増減したときのみ実行
    public void UpdateStatus(ushort _lv, uint _exp, float _trust)
    {
        // Call this only when exp changes. Trust is clamped to 100, and the base stats are
        // recomputed for the new level. The up values are not recalculated, so Rate bonuses still
        // reflect the old base values until MathUpStatus runs again.
        this.lv = _lv;
        this.exp = _exp;
        this.trust = _trust;

        if (this.trust > 100)
        {
            this.trust = 100;
        }

        MasterUnit.Param unitParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(this.unitId);
        if (unitParam != null)
        {
            this.hp = MathStatus(this.lv, unitParam.min_hp, unitParam.max_hp, unitParam.grow_type);
            this.sp = MathStatus(this.lv, unitParam.min_sp, unitParam.max_sp, unitParam.grow_type);
            this.power = MathStatus(this.lv, unitParam.min_power, unitParam.max_power, unitParam.grow_type);
            this.defence = MathStatus(this.lv, unitParam.min_defence, unitParam.max_defence, unitParam.grow_type);
            this.intelligence = MathStatus(this.lv, unitParam.min_intelligence, unitParam.max_intelligence, unitParam.grow_type);
            this.speed = MathStatus(this.lv, unitParam.min_speed, unitParam.max_speed, unitParam.grow_type);
            this.trustStatusType = unitParam.trust_status_type;
            
            this.jobMod = unitParam.job_mod;
            this.hira_name = unitParam.hira_name;
        }
    }

    // #スキルリスト更新
    private void UpdateMasterdSkillInfos()
    {

        // Runs only from MathUpStatus when _isUpdateMasterd is true, right after passiveAbilityIds
        // is recreated, because it appends passive ids to that list.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        // 初期化
        this.masterdSkillInfos = new List<SkillInfo>();

        // デフォルトスキルList作成
        if (this.defaultSkillIds != null)
        {
			foreach (DefaultAbilityInfo item in defaultSkillIds)
			{
				// Judging by how info.type and info.id are used below, each default entry gives
				// the ability type first and the ability id second.
				SkillInfo info = new SkillInfo(item.at, item.ai);
                this.masterdSkillInfos.Add(info);

                if (info.type == (int)AbilityType.Passive)
                {
                    this.passiveAbilityIds.Add(info.id);
                }
            }            
        }

        // 各ユニットのマスタースキルを作成
        List<SkillInfo> masterSkillDatas = null;
        // The mastered skills recorded for this unit's uniqueId are added as the same SkillInfo
        // objects held by GameDataManager, not as copies.
        if (gameData.masteredSkill.data.ContainsKey(this.uniqueId))
        {
            masterSkillDatas = gameData.masteredSkill.data[this.uniqueId];
            foreach (var item in masterSkillDatas)
            {
                this.masterdSkillInfos.Add(item);
                if (item.type == (int)AbilityType.Passive)
                {
                    this.passiveAbilityIds.Add(item.id);
                }
            }
        }
    }

    // 装備アビリティ
    public void EquipAbility(AbilityData _ability)
    {
        // The target slot comes from gameData.equipAbilityIndex, which must be set before the
        // call. If another unit holds the ability, it is first cleared from that unit and that
        // unit is recalculated. Any ability already in the target slot loses its owner link. Then
        // the new ability is written into the parallel lists, and this unit is recalculated.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        //装備具変更の際は他ユニットの装備を解除
        if(_ability.equipUnitUniqueId != 0)
        {
            // The holder is found by id through userUnit. Every slot of that unit holding this
            // unique id is cleared, but its origin list is left as is.
            UnitData eqUnitData = gameData.userUnit.GetUnitData(_ability.equipUnitUniqueId);
            for (int i = 0; i < eqUnitData.equipAbilityUniqueIds.Count; i ++)
            {
                if(eqUnitData.equipAbilityUniqueIds[i] == _ability.uniqueId)
                {
                    eqUnitData.equipAbilityUniqueIds[i] = 0;
                    eqUnitData.equipAbilityIds[i] = 0;
                    eqUnitData.equipAbilityTypes[i] = 0;
                    eqUnitData.equipAbilityDatas[i] = null;
                    eqUnitData.MathUpStatus();
                }
            }
        }
        //交換する場合の処理
        if (this.equipAbilityUniqueIds[gameData.equipAbilityIndex] != 0)
        {
            // The displaced ability is kept in the ability box with owner 0, so it shows as free
            // to equip again.
            AbilityData data =gameData.abilityBox.GetData(this.equipAbilityUniqueIds[gameData.equipAbilityIndex]);
            data.equipUnitUniqueId = 0;
        }
        //新規装着
        this.equipAbilityUniqueIds[gameData.equipAbilityIndex] = _ability.uniqueId;
        this.equipAbilityIds[gameData.equipAbilityIndex] = _ability.skillId;
        this.equipAbilityTypes[gameData.equipAbilityIndex] = _ability.type;
        this.equipAbilityDatas[gameData.equipAbilityIndex] = _ability;
        // The ability records its new owner so that a later EquipAbility on another unit can find
        // and clear this slot.
        _ability.equipUnitUniqueId = this.uniqueId;

        // The recalculation follows isArenaScene, not the loadout that changed, so the bonuses
        // shown come from whichever loadout the scene uses.
        this.MathUpStatus();
    }

    // 装備はずし
    public void RemoveEquipAbility()
    {
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        // The slot at gameData.equipAbilityIndex must hold an ability, because its unique id is
        // looked up in the ability box and then has its owner link cleared.
        AbilityData data = gameData.abilityBox.GetData(this.equipAbilityUniqueIds[gameData.equipAbilityIndex]);
        data.equipUnitUniqueId = 0;

        this.equipAbilityUniqueIds[gameData.equipAbilityIndex] = 0;
        this.equipAbilityIds[gameData.equipAbilityIndex] = 0;
        this.equipAbilityTypes[gameData.equipAbilityIndex] = 0;
        this.equipAbilityDatas[gameData.equipAbilityIndex] = null;

        this.MathUpStatus();
    }

    public void EquipAbilityArena(AbilityData _ability)
    {
        // Arena version of EquipAbility. It uses the arena lists and the equipArenaUnitUniqueId
        // owner link, but the same shared equipAbilityIndex to choose the slot.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        //装備具変更の際は他ユニットの装備を解除
        if (_ability.equipArenaUnitUniqueId != 0)
        {
            UnitData eqUnitData = gameData.userUnit.GetUnitData(_ability.equipArenaUnitUniqueId);
            for (int i = 0; i < eqUnitData.equipArenaAbilityUniqueIds.Count; i++)
            {
                if (eqUnitData.equipArenaAbilityUniqueIds[i] == _ability.uniqueId)
                {
                    eqUnitData.equipArenaAbilityUniqueIds[i] = 0;
                    eqUnitData.equipArenaAbilityIds[i] = 0;
                    eqUnitData.equipArenaAbilityTypes[i] = 0;
                    eqUnitData.equipArenaAbilityDatas[i] = null;
                    eqUnitData.MathUpStatus();
                }
            }
        }
        //交換する場合の処理
        if (this.equipArenaAbilityUniqueIds[gameData.equipAbilityIndex] != 0)
        {
            AbilityData data = gameData.abilityBox.GetData(this.equipArenaAbilityUniqueIds[gameData.equipAbilityIndex]);
            data.equipArenaUnitUniqueId = 0;
        }
        //新規装着
        this.equipArenaAbilityUniqueIds[gameData.equipAbilityIndex] = _ability.uniqueId;
        this.equipArenaAbilityIds[gameData.equipAbilityIndex] = _ability.skillId;
        this.equipArenaAbilityTypes[gameData.equipAbilityIndex] = _ability.type;
        this.equipArenaAbilityDatas[gameData.equipAbilityIndex] = _ability;
        _ability.equipArenaUnitUniqueId = this.uniqueId;

        // As in EquipAbility, MathUpStatus applies the arena loadout only while isArenaScene is
        // true.
        this.MathUpStatus();
    }

    // 装備はずし
    public void RemoveEquipAbilityArena()
    {
        // Arena version of RemoveEquipAbility. The slot again comes from the shared
        // equipAbilityIndex, and it must be occupied.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        AbilityData data = gameData.abilityBox.GetData(this.equipArenaAbilityUniqueIds[gameData.equipAbilityIndex]);
        data.equipArenaUnitUniqueId = 0;

        this.equipArenaAbilityUniqueIds[gameData.equipAbilityIndex] = 0;
        this.equipArenaAbilityIds[gameData.equipAbilityIndex] = 0;
        this.equipArenaAbilityTypes[gameData.equipAbilityIndex] = 0;
        this.equipArenaAbilityDatas[gameData.equipAbilityIndex] = null;

        this.MathUpStatus();
    }

    //セットアビリティスロット開放
    public void AddAbilityFrame()
    {
        // Each call opens one more slot, up to MaxEquipAbility. Further calls have no effect.
        if (abilityFrameCnt < MaxEquipAbility)
        {
            abilityFrameCnt++;
        }
    } 
    
    // 更新値を初期化
    private void UpStatusInit()
    {
        // Zeroes every up* bonus and resets the non-summed passive results, meaning sub element,
        // absorption, cuts and attack ailments, so each recalculation starts from base values
        // only. Trust values and base fields are left untouched.
        this.upHp = 0;
        this.upSp = 0;
        this.upPower = 0;
        this.upDefence = 0;
        this.upIntelligence = 0;
        this.upSpeed = 0;
        this.upHappiness = 0;

        this.upFireResist = 0;
        this.upWaterResist = 0;
        this.upWindResist = 0;
        this.upEarthResist = 0;
        this.upLightResist = 0;
        this.upDarkResist = 0;
        this.upNonResist = 0;
        this.upPoisonResist = 0;
        this.upDarknessResist = 0;
        this.upSilenceResist = 0;
        this.upSleepResist = 0;
        this.upFogResist = 0;
        this.upParalyzeResist = 0;
        this.upAttackResist = 0;
        this.upSpellResist = 0;
        this.upBlessResist = 0;
        this.upDeathResist = 0;

        this.upCritical = 0;
        this.upAccuracy = 0;
        this.upAvoidance = 0;
        this.upHate = 0;

        this.upTribeSpilit = 0;
        this.upTribeBeast = 0;
        this.upTribeAngel = 0;
        this.upTribeDemon = 0;
        this.upTribeMachine = 0;
        this.upTribeDragon = 0;
        this.upTribeGod = 0;
        this.upTribeHero = 0;
        this.upTribeChibi = 0;
        this.upTribeMajyu = 0;
        this.upTribeMajin = 0;
        this.subElement = -1;
        this.attackAbsorptionHp = 0;
        this.skillAbsorptionHp = 0;
        this.attackAbsorptionSp = 0;
        this.skillAbsorptionSp = 0;
        this.fireResistCut = 0;
        this.waterResistCut = 0;
        this.windResistCut = 0;
        this.earthResistCut = 0;
        this.lightResistCut = 0;
        this.darkResistCut = 0;
        this.nonResistCut = 0;
        this.attackPoison = 0;
        this.attackDarkness = 0;
        this.attackSilence = 0;
        this.attackSleep = 0;
        this.attackFog = 0;
        this.attackParalyze = 0;
    }

    /// <summary>
    /// With _isUpdateMasterd false, the existing passiveAbilityIds and masterdSkillInfos are reused
    /// rather than rebuilt. Both must therefore already exist from an earlier call with true, and
    /// the equipment's passive ids are appended to the old list.
    /// </summary>
    public void MathUpStatus(bool _isUpdateMasterd = true)
    {

        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;

        // Resetting first makes repeated calls idempotent for the summed bonuses; without it,
        // every equip change would stack the same bonuses again.
        this.UpStatusInit();
		if (_isUpdateMasterd)
		{
			this.passiveAbilityIds = new List<int>();
		}

		// Only one loadout applies: the arena accessory and arena abilities inside the arena
		// scene, the normal ones elsewhere. Empty slots (unique id 0) are skipped.
		if (gameData.isArenaScene)
        {
            // アクセサリが取得できてるか確認
            if (this.equipArenaAcceUniqueId != 0)
            {
                AccessoryData acce = gameData.userAccessory.GetAccessoryData(this.equipArenaAcceUniqueId);
                UpStatusToAcceData(acce);
            }

            foreach (int uniqueId in this.equipArenaAbilityUniqueIds)
            {
                if(uniqueId == 0)
                {
                    continue;
                }

                // Abilities are looked up again in the ability box by unique id rather than read
                // from the slot dictionaries, so what is applied is the box's current data.
                AbilityData abi = gameData.abilityBox.GetData(uniqueId);
                UpStatusToAbilityData(abi);
            }
        }
        else
        {
            // アクセサリが取得できてるか確認
            if (this.equipAcceUniqueId != 0)
            {
                AccessoryData acce = gameData.userAccessory.GetAccessoryData(this.equipAcceUniqueId);
                UpStatusToAcceData(acce);
            }

            foreach (int uniqueId in this.equipAbilityUniqueIds)
            {
                if(uniqueId == 0)
                {
                    continue;
                }

                AbilityData abi = gameData.abilityBox.GetData(uniqueId);
                UpStatusToAbilityData(abi);
            }
        }

        // #ユニットのステータスをスキル
		if (_isUpdateMasterd)
		{
			// The mastered skill list is rebuilt after the equipment is applied, because it
			// appends to the passiveAbilityIds list that was recreated above.
			UpdateMasterdSkillInfos();
		}

		// Each mastered skill adds its Status or Passive bonus. Rate bonuses use the base fields,
		// not the running up totals, so the order of sources does not change the summed results.
		foreach (SkillInfo info in this.masterdSkillInfos)
        {

            this.UpdateMasterdSkillToStatus(info);
        }
        
        // Rebuilt last, so that the Active skills list matches the skills just collected and the
        // current loadout.
        this.battleSkillInfos = this.GetUsedSkillList();
    }

    public void MathUpStatusToFriend()
    {
        // Recalculates a unit known only by ids, without the player's boxes. It uses the normal
        // loadout fields regardless of scene, rebuilds the accessory and abilities from master
        // ids, and takes its mastered skills from the default abilities plus the spheres in
        // masterdSkillIds. equipAbilityIds, equipAbilityTypes, equipAbilityDatas and
        // masterdSkillIds must all be filled first.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        this.UpStatusInit();
        this.passiveAbilityIds = new List<int>();

        //アクセサリを装備する
        if (equipAcceId != 0)
        {
            // A fresh AccessoryData is built from id, level, trust and skill ids. It is kept in
            // equipAcceData, which GetUsedSkillList reads when equipAcceUniqueId is 0.
            AccessoryData acceData = new AccessoryData();
            acceData.CreateAcceData(equipAcceId, equipAcceLevel, masterdAcceSkillIds);
            acceData.trust = equipAcceTrust;
            UpStatusToAcceData(acceData);
            this.equipAcceData = acceData;
        }

        for (int i = 0; i < this.equipAbilityIds.Count; i++)
        {
            int id = this.equipAbilityIds[i];
            int type = this.equipAbilityTypes[i];
            if (id == 0)
            {
                continue;
            }
            // Each non-empty slot gets a newly built AbilityData. It is applied as a bonus and
            // stored back into the slot dictionary, so GetUsedSkillList can see its Active skills.
            AbilityData abi = new AbilityData();
            abi.CreateAbilityData(id, type);
            UpStatusToAbilityData(abi);
            this.equipAbilityDatas[i] = abi;
        }

		masterdSkillInfos = new List<SkillInfo>();
		// デフォルトスキルList作成
		if (this.defaultSkillIds != null)
		{
			foreach (DefaultAbilityInfo item in defaultSkillIds)
			{
				SkillInfo info = new SkillInfo(item.at, item.ai);
				this.masterdSkillInfos.Add(info);

				if (info.type == (int)AbilityType.Passive)
				{
					this.passiveAbilityIds.Add(info.id);
				}
			}
		}

		// ユニットの球
		foreach (int _id in this.masterdSkillIds)
        {
            // Each sphere id becomes one skill with the sphere's ability type and id. Ids without
            // a master row are skipped.
            MasterSphere.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere(_id);
            if (param != null)
            {
                SkillInfo info = new SkillInfo(param.ability_type, param.ability_id);
                this.masterdSkillInfos.Add(info);
                if (info.type == (int)AbilityType.Passive)
                {
                    this.passiveAbilityIds.Add(info.id);
                }
            }
        }

        foreach (SkillInfo info in this.masterdSkillInfos)
        {

            this.UpdateMasterdSkillToStatus(info);
        }
        
        // GetUsedSkillList still branches on isArenaScene, so in the arena scene it reads the
        // arena fields even though this method built the normal ones.
        this.battleSkillInfos = this.GetUsedSkillList();
    }

    // アクセサリーでステータスアップ
    private void UpStatusToAcceData(AccessoryData acce)
    {
        // A null accessory adds nothing. Otherwise its stats and resists are added flat, its own
        // passive is recorded and applied, and only the Passive entries of its mastered skills are
        // applied here; its Active skills are collected later by GetUsedSkillList.
        if (acce != null)
        {
            this.upHp += acce.Hp;
            this.upSp += acce.Sp;
            this.upPower += acce.Power;
            this.upDefence += acce.Defence;
            this.upIntelligence += acce.Intelligence;
            this.upSpeed += acce.Speed;
            this.upHappiness += acce.happiness;
            this.upFireResist += acce.fireResist;
            this.upWaterResist += acce.waterResist;
            this.upWindResist += acce.windResist;
            this.upEarthResist += acce.earthResist;
            this.upLightResist += acce.lightResist;
            this.upDarkResist += acce.darkResist;
            this.upNonResist += acce.nonResist;
            this.upPoisonResist += acce.poisonResist;
            this.upDarknessResist += acce.darknessResist;
            this.upSilenceResist += acce.silenceResist;
            this.upSleepResist += acce.sleepResist;
            this.upFogResist += acce.fogResist;
            this.upParalyzeResist += acce.paralyzeResist;

            this.upAttackResist += acce.attackResist;
            this.upSpellResist += acce.spellResist;
            this.upBlessResist += acce.blessResist;
            this.upDeathResist += acce.deathResist;

            // A passive_skill_id of 0 means the accessory has no built-in passive.
            if (acce.passive_skill_id != 0)
            {
                this.passiveAbilityIds.Add(acce.passive_skill_id);
                this.UpStatusToAccePassive(acce);
            }

            foreach (SkillInfo info in acce.masterdSkillInfos)
            {
                if (info.type == (int)AbilityType.Passive)
                {
                    this.passiveAbilityIds.Add(info.id);
                    this.UpdateMasterdSkillToStatus(info);
                }
            }
        }
    }

    // アクセサリーの所持スキルでステータスアップ
    private void UpStatusToAccePassive(AccessoryData acce)
    {
        // The passive's master row must have invoke type Equip and effect type Fix to change
        // status. Other passives are ignored here, and so is a missing row.
        MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(acce.passive_skill_id);
        if (passive != null)
        {
            if (passive.invoke_type == (int)InvokeType.Equip && passive.effect_type == (int)EffectType.Fix){
                // status_types, value_types and value_list are comma-separated parallel lists, and
                // status_types sets the count. A shorter value list throws on indexing, and any
                // entry that is not an integer throws in int.Parse.
                string[] vl = passive.value_list.Split(',');
                var vl_list = new List<int>();
                foreach (var item in vl)
                {
                    vl_list.Add(int.Parse(item));
                }
                string[] vt = passive.value_types.Split(',');
                var vt_list = new List<int>();
                foreach (var item in vt)
                {
                    vt_list.Add(int.Parse(item));
                }
                string[] st = passive.status_types.Split(',');
                var st_list = new List<int>();
                foreach (var item in st)
                {
                    int stType = int.Parse(item);
                    st_list.Add(stType);
                    
                }
                // For example, with status types Hp and Pow, value types 1 and 2 and values 50 and
                // 10, Hp gains a flat 50 and Pow gains floor(power * 0.10).
                for (int i = 0; i < st_list.Count; i++)
                {
                    int stType = st_list[i];
                    int val = vl_list[i];
                    int valType = vt_list[i];
                    this.UpStatusToPassive(stType, valType, val);
                }
            }
        }
    }

    // アビリティでステータスアップ
    private void UpStatusToAbilityData(AbilityData abi)
    {
        // A Passive ability applies its Equip/Fix entries through UpStatusToPassive. A Status
        // ability adds six stats either flat or as a percentage of the base values. A null ability
        // or any other type adds nothing.
        if (abi != null)
        {
            if (abi.type == (int)AbilityType.Passive)
            {
                MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(abi.skillId);
                if (passive != null)
                {
                    if (passive.invoke_type == (int)InvokeType.Equip && passive.effect_type == (int)EffectType.Fix){
                        string[] vl = passive.value_list.Split(',');
                        var vl_list = new List<int>();
                        foreach (var item in vl)
                        {
                            vl_list.Add(int.Parse(item));
                        }
                        string[] vt = passive.value_types.Split(',');
                        var vt_list = new List<int>();
                        foreach (var item in vt)
                        {
                            vt_list.Add(int.Parse(item));
                        }
                        string[] st = passive.status_types.Split(',');
                        var st_list = new List<int>();
                        foreach (var item in st)
                        {
                            int stType = int.Parse(item);
                            st_list.Add(stType);
                            
                        }
                        for (int i = 0; i < st_list.Count; i++)
                        {
                            int stType = st_list[i];
                            int val = vl_list[i];
                            int valType = vt_list[i];
                            this.UpStatusToPassive(stType, valType, val);
                        }
                    }
                    else
                    {
                        Debug.Log("passive is null");
                    }
                    // The passive id is recorded whenever its master row exists, even if its
                    // invoke or effect type made it skip the status changes.
                    this.passiveAbilityIds.Add(abi.skillId);
                }
            }

            if (abi.type == (int)AbilityType.Status)
            {
                MasterStatusAbility.Param status = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(abi.skillId);
                if (status != null)
                {
                    // Fix adds the master numbers as they are. Rate treats them as percentages of
                    // the base stats. For example, power 200 with 15 gives floor(200 * 0.15) = 30.
                    if (status.up_type == (int)AbilityValueType.Fix)
                    {
                        this.upHp += status.hp;
                        this.upSp += status.sp;
                        this.upPower += status.power;
                        this.upDefence += status.defence;
                        this.upIntelligence += status.intelligence;
                        this.upSpeed += status.speed;
                    }
                    else if (status.up_type == (int)AbilityValueType.Rate)
                    {
                        this.upHp += Mathf.FloorToInt(hp * (status.hp / 100f));
                        this.upSp += Mathf.FloorToInt(sp * (status.sp / 100f));
                        this.upPower += Mathf.FloorToInt(power * (status.power / 100f));
                        this.upDefence += Mathf.FloorToInt(defence * (status.defence / 100f));
                        this.upIntelligence += Mathf.FloorToInt(intelligence * (status.intelligence / 100f));
                        this.upSpeed += Mathf.FloorToInt(speed * (status.speed / 100f));
                    }
                }
            }
        }
    }

    private void UpdateMasterdSkillToStatus(SkillInfo _info)
    {
        // Applies one mastered skill. A Status skill adds the six core stats either flat or as a
        // percentage of base, and a Passive skill with invoke type Equip and effect type Fix goes
        // through UpStatusToPassive. Other types and missing master rows change nothing.
        if (_info.type == (int)AbilityType.Status)
        {
            MasterStatusAbility.Param status = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(_info.id);
            if (status != null)
            {
                if (status.up_type == (int)AbilityValueType.Fix)
                {
                    this.upHp += status.hp;
                    this.upSp += status.sp;
                    this.upPower += status.power;
                    this.upDefence += status.defence;
                    this.upIntelligence += status.intelligence;
                    this.upSpeed += status.speed;
                }
                else if (status.up_type == (int)AbilityValueType.Rate)
                {
                    this.upHp += Mathf.FloorToInt(hp * (status.hp / 100f));
                    this.upSp += Mathf.FloorToInt(sp * (status.sp / 100f));
                    this.upPower += Mathf.FloorToInt(power * (status.power / 100f));
                    this.upDefence += Mathf.FloorToInt(defence * (status.defence / 100f));
                    this.upIntelligence += Mathf.FloorToInt(intelligence * (status.intelligence / 100f));
                    this.upSpeed += Mathf.FloorToInt(speed * (status.speed / 100f));
                }
            }
        }
        else if (_info.type == (int)AbilityType.Passive)
        {
            MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_info.id);
            if (passive != null)
            {
                if (passive.invoke_type == (int)InvokeType.Equip && passive.effect_type == (int)EffectType.Fix){
                    // The same parallel comma-separated lists as in UpStatusToAccePassive, with
                    // the same rule: status_types drives the count, and malformed entries throw.
                    string[] vl = passive.value_list.Split(',');
                    var vl_list = new List<int>();
                    foreach (var item in vl)
                    {
                        vl_list.Add(int.Parse(item));
                    }
                    string[] vt = passive.value_types.Split(',');
                    var vt_list = new List<int>();
                    foreach (var item in vt)
                    {
                        vt_list.Add(int.Parse(item));
                    }
                    string[] st = passive.status_types.Split(',');
                    var st_list = new List<int>();
                    foreach (var item in st)
                    {
                        int stType = int.Parse(item);
                        st_list.Add(stType);
                        
                    }
                    for (int i = 0; i < st_list.Count; i++)
                    {
                        int stType = st_list[i];
                        int val = vl_list[i];
                        int valType = vt_list[i];
                        this.UpStatusToPassive(stType, valType, val);
                    }
                }

            }
        }
    }

    private void UpStatusToPassive(int _statusType, int _valueType, int _value)
    {
        // Routes one passive entry to one status. A value type of 2, or of AbilityValueType.Rate,
        // means a percentage of the base field, rounded down. Any other value type adds the value
        // as given. A status type with no case is ignored.
        switch (_statusType)
        {
            case (int)Status.Hp:
                // Hp, Sp, Pow and Def compare the value type with the literal 2, while the cases
                // below compare it with AbilityValueType.Rate. For example, hp 1000 with a value
                // of 15 at type 2 adds floor(150) = 150.
                this.upHp += (_valueType == 2) ? Mathf.FloorToInt(hp * (_value / 100f)) : _value;
                break;

            case (int)Status.Sp:
                this.upSp += (_valueType == 2) ? Mathf.FloorToInt(sp * (_value / 100f)) : _value;
                break;

            case (int)Status.Pow:
                this.upPower += (_valueType == 2) ? Mathf.FloorToInt(power * (_value / 100f)) : _value;
                break;

            case (int)Status.Def:
                this.upDefence += (_valueType == 2) ? Mathf.FloorToInt(defence * (_value / 100f)) : _value;
                break;

            case (int)Status.Int:
                this.upIntelligence += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(intelligence * (_value / 100f)) : _value;
                break;

            case (int)Status.Spd:
                this.upSpeed += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(speed * (_value / 100f)) : _value;
                break;

            case (int)Status.Luck:
                this.upHappiness += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(happiness * (_value / 100f)) : _value;
                break;

            case (int)Status.Fire:
                // The resists are floats, but Rate bonuses are still rounded down to whole
                // numbers. For example, a fire resist of 25 with 10 adds floor(2.5) = 2.
                this.upFireResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(fireResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Water:
                this.upWaterResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(waterResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Wind:
                this.upWindResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(windResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Earth:
                this.upEarthResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(earthResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Light:
                this.upLightResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(lightResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Dark:
                this.upDarkResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(darkResist * (_value / 100f)) : _value;
                break;

            case (int)Status.NonElement:
                this.upNonResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(nonResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Poison:
				// While the accumulated bonus is negative, the incoming value replaces it outright
				// and ignores the value type. Once it is zero or above, values add as usual. For
				// example, -10 followed by 20 gives 20, not 10.
				if (upPoisonResist < 0) {
					this.upPoisonResist = _value;
				}
				else {
					this.upPoisonResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(poisonResist * (_value / 100f)) : _value;
				}
                break;

            case (int)Status.Darkness:
				if (upDarknessResist < 0) {
					this.upDarknessResist = _value;
				}
				else {
					this.upDarknessResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(darknessResist * (_value / 100f)) : _value;
				}
                break;

            case (int)Status.Silence:
				if (upSilenceResist < 0) {
					this.upSilenceResist = _value;
				}
				else {
					this.upSilenceResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(silenceResist * (_value / 100f)) : _value;
				}
                break;

            case (int)Status.Sleep:
				if (upSleepResist < 0) {
					this.upSleepResist = _value;
				}
				else {
					this.upSleepResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(sleepResist * (_value / 100f)) : _value;
				}
                break;

            case (int)Status.Fog:
				if (upFogResist < 0) {
					this.upFogResist = _value;
				}
				else {
					this.upFogResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(fogResist * (_value / 100f)) : _value;
				}
                break;

            case (int)Status.Paralyze:
				if (upParalyzeResist < 0) {
					this.upParalyzeResist = _value;
				}
				else {
					this.upParalyzeResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(paralyzeResist * (_value / 100f)) : _value;
				}
                break;

            case (int)Status.Attack:
                this.upAttackResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(attackResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Spell:
                this.upSpellResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(spellResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Bless:
                this.upBlessResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(blessResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Death:
                this.upDeathResist += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(deathResist * (_value / 100f)) : _value;
                break;

            case (int)Status.Critical:
                this.upCritical += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(critical * (_value / 100f)) : _value;
                break;

            case (int)Status.Accuracy:
                this.upAccuracy += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(accuracy * (_value / 100f)) : _value;
                break;

            case (int)Status.Avoidance:
                this.upAvoidance += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(avoidance * (_value / 100f)) : _value;
                break;

            case (int)Status.Hate:
                this.upHate += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(hate * (_value / 100f)) : _value;
                break;

            case (int)Status.TribeSpirit:
                // The tribe values before Chibi keep only the largest value seen, and value type
                // is ignored. For example, passives of 10 and 20 leave 20, in either order.
                if (upTribeSpilit < _value)
                {
                    this.upTribeSpilit = _value;
                }
                break;

            case (int)Status.TribeBeast:
                if (upTribeBeast < _value)
                {
                    this.upTribeBeast = _value;
                }
                break;

            case (int)Status.TribeAngel:
                if (upTribeAngel < _value)
                {
                    this.upTribeAngel = _value;
                }
                break;

            case (int)Status.TribeDemon:
                if (upTribeDemon < _value)
                {
                    this.upTribeDemon = _value;
                }
                break;

            case (int)Status.TribeMachine:
                if (upTribeMachine < _value)
                {
                    this.upTribeMachine = _value;
                }
                break;

            case (int)Status.TribeDragon:
                if (upTribeDragon < _value)
                {
                    this.upTribeDragon = _value;
                }
                break;

            case (int)Status.TribeGod:
                if (upTribeGod < _value)
                {
                    this.upTribeGod = _value;
                }
                break;

            case (int)Status.TribeHero:
                if (upTribeHero < _value)
                {
                    this.upTribeHero = _value;
                }
                break;

            case (int)Status.TribeChibi:
                // Chibi, Majyu and Majin add up instead of taking the maximum, and Rate here uses
                // the base tribe value, which the construct methods set to zero.
                this.upTribeChibi += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(tribeChibi * (_value / 100f)) : _value;
                break;

            case (int)Status.TribeMajyu:
                this.upTribeMajyu += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(tribeMajyu * (_value / 100f)) : _value;
                break;

            case (int)Status.TribeMajin:
                this.upTribeMajin += (_valueType == (int)AbilityValueType.Rate) ? Mathf.FloorToInt(tribeMajin * (_value / 100f)) : _value;
                break;

            case (int)Status.SubElement:
                // The last SubElement passive applied wins, so with several sources the order of
                // application decides which one counts.
                this.subElement = _value;
                break;

            case (int)Status.AttackAbsorptionHp:
                // The absorption and cut values keep the largest value seen, with the value type
                // ignored, just like the first eight tribes.
                if (attackAbsorptionHp < _value)
                {
                    this.attackAbsorptionHp = _value;
                }
                break;

            case (int)Status.AttackAbsorptionSp:
                if (attackAbsorptionSp < _value)
                {
                    this.attackAbsorptionSp = _value;
                }
                break;

            case (int)Status.SkillAbsorptionHp:
                if (skillAbsorptionHp < _value)
                {
                    this.skillAbsorptionHp = _value;
                }
                break;

            case (int)Status.SkillAbsorptionSp:
                if (skillAbsorptionSp < _value)
                {
                    this.skillAbsorptionSp = _value;
                }
                break;

            case (int)Status.FireResistCut:
                if (fireResistCut < _value)
                {
                    this.fireResistCut = _value;
                }
                break;

            case (int)Status.WaterResistCut:
                if (waterResistCut < _value)
                {
                    this.waterResistCut = _value;
                }
                break;

            case (int)Status.WindResistCut:
                if (windResistCut < _value)
                {
                    this.windResistCut = _value;
                }
                break;

            case (int)Status.EarthResistCut:
                if (earthResistCut < _value)
                {
                    this.earthResistCut = _value;
                }
                break;

            case (int)Status.LightResistCut:
                if (lightResistCut < _value)
                {
                    this.lightResistCut = _value;
                }
                break;

            case (int)Status.DarkResistCut:
                if (darkResistCut < _value)
                {
                    this.darkResistCut = _value;
                }
                break;

            case (int)Status.NonResistCut:
                if (nonResistCut < _value)
                {
                    this.nonResistCut = _value;
                }
                break;
        }
	}
	
    public List<SkillInfo> GetUsedSkillList()
    {
		// Collects the Active skills from the mastered list, the equipped abilities of the scene's
		// loadout and the equipped accessory, without duplicates, and returns them sorted.
		// masterdSkillInfos must not be null.
		List<SkillInfo> dp_skillinfo = new List<SkillInfo>();
        foreach (SkillInfo info in this.masterdSkillInfos)
        {
			// Duplicates are filtered by List.Contains, which relies on SkillInfo's equality. So
			// whether a freshly built SkillInfo matches an existing one depends on how SkillInfo
			// compares.
			if (info.type == (int)AbilityType.Active && !dp_skillinfo.Contains(info))
            {
				dp_skillinfo.Add(info);
            }
        }

        // In the arena scene only the arena slots and arena accessory count. Elsewhere the normal
        // ones count, which keeps battleSkillInfos in line with the bonuses MathUpStatus applied.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene)
        {
            if (equipArenaAbilityDatas != null)
            {
                for (int i = 0; i < MaxEquipAbility; i++)
                {
                    AbilityData data = this.equipArenaAbilityDatas[i];

                    if (data != null)
                    {
                        if (data.type == (int)AbilityType.Active)
                        {
                            SkillInfo info = new SkillInfo(data.type, data.skillId);
                            if (!dp_skillinfo.Contains(info))
                            {
								dp_skillinfo.Add(info);
                            }
                        }
                    }
                }
            }

            // The arena accessory's skills are read only when both its master id and its unique id
            // are set, and they are looked up in userAccessory.
            if (this.equipArenaAcceId != 0 && this.equipArenaAcceUniqueId != 0)
            {
                AccessoryData data = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(this.equipArenaAcceUniqueId);
                foreach (SkillInfo info in data.masterdSkillInfos)
                {
                    if (info.type == (int)AbilityType.Active)
                    {
						if (!dp_skillinfo.Contains(info))
                        {
							dp_skillinfo.Add(info);
                        }
                    }
                }
            }
        }
        else
        {
            if (equipAbilityDatas != null)
            {
                for (int i = 0; i < MaxEquipAbility; i++)
                {
                    AbilityData data = this.equipAbilityDatas[i];

                    if (data != null)
                    {
                        if (data.type == (int)AbilityType.Active)
                        {
                            SkillInfo info = new SkillInfo(data.type, data.skillId);
                            if (!dp_skillinfo.Contains(info))
                            {
								dp_skillinfo.Add(info);
                            }
                        }
                    }
                }
            }

            // A normal accessory with a master id but no unique id is a friend accessory. Its
            // skills come from equipAcceData built in MathUpStatusToFriend, or from none if that
            // was never built.
            if (this.equipAcceId != 0)
            {
                if (this.equipAcceUniqueId == 0)
                {
                    if (this.equipAcceData != null)
                    {
                        foreach (SkillInfo info in this.equipAcceData.masterdSkillInfos)
                        {
                            if (info.type == (int)AbilityType.Active)
                            {
								if (!dp_skillinfo.Contains(info))
                                {
									dp_skillinfo.Add(info);
                                }
                            }
                        }
                    }
                }
                else
                {
                    AccessoryData data = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(this.equipAcceUniqueId);
                    foreach (SkillInfo info in data.masterdSkillInfos)
                    {
                        if (info.type == (int)AbilityType.Active)
                        {
							if (!dp_skillinfo.Contains(info))
                            {
								dp_skillinfo.Add(info);
                            }
                        }
                    }
                }
            }
        }

        // 必殺技順に並び変える
		List<SkillInfo> skillList = SkillSortUtillity.GetSortSkillInfoList(dp_skillinfo);
        		
		return skillList;
    }

    private int GetValue(int _type, int _value, int _max)
    {
        // Type 2 turns _value into a percentage of _max, rounded down. For example, (2, 25, 400)
        // gives floor(100) = 100. Any other type returns _value unchanged.
        int result = _value;
        if (_type == 2)
        {
            result = Mathf.FloorToInt(_max * (_value / 100f));
        }

        return result;
    }

    private float GetValue(int _type, float _value, float _max)
    {
        // The float version of the integer overload, with no rounding. For example, (2, 12.5, 80)
        // gives 10.
        float result = _value;
        if (_type == 2)
        {
            result = _max * (_value / 100f);
        }

        return result;
    }

    public int MathStatus(ushort _lv, float _min, float _max, int _type)
    {
        // Maps a level onto a min-to-max curve whose exponent comes from this unit's grow type, so
        // that lv 1 yields _min and lv maxLv yields _max. A type up to 4 raises (lv-1)/(maxLv-1)
        // to the exponent and adds it above _min. A larger type mirrors this, subtracting from
        // _max using (maxLv-lv)/(maxLv-1).
        float f = 0;
        float result;

        float rateMin;
        float transitionLv;
        float limitLv;

        // The exponent is looked up from this.growType, not from _type, so growType must be
        // assigned before this call; the construct methods do that.
        float gTS = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGrowTypeScale(this.growType);

        if (_type <= 4)
        {
            rateMin = _max - _min;
            transitionLv = _lv - 1;
            limitLv = maxLv - 1;
            f = rateMin * Mathf.Pow(transitionLv / limitLv, gTS) + _min;
        }
        else
        {
            // Both the numerator and the denominator are negative for levels below maxLv, so the
            // ratio stays positive. For example, with lv 40, maxLv 80 and a scale of 1, the result
            // is max - (max-min) * 40/79.
            rateMin = _max - _min;
            transitionLv = _lv - maxLv;
            limitLv = 1 - maxLv;
            f = -rateMin * Mathf.Pow(transitionLv / limitLv, gTS) + _max;
        }
        
        // Rounded to the nearest integer, with a .5 result going to the even integer under
        // Mathf.RoundToInt. The second rounding leaves the value unchanged.
        result = Mathf.RoundToInt(f);
        return Mathf.RoundToInt(result);
    }

    // 現在のレベルの必要絶対経験値
    public int MathTotalExp(int _lv)
    {
        // Total exp needed to reach _lv, computed as (lv+4)^3.05 * jobMod - 110 * lv * jobMod, and
        // 0 for level 1 or below. With jobMod 1, level 2 gives about 236.25 - 220, which rounds to
        // 16, and level 3 gives about 378.05 - 330, which rounds to 48.
        if (_lv <= 1)
        {
            return 0;
        }
        float result = 0;
        float lv = _lv;
        float lvCoef = 4;
        float power = 3.05f;
        float jm = jobMod;
        
        result = Mathf.Pow(lv + lvCoef, power) * jm - 110 * lv * jm;

        return Mathf.RoundToInt(result);
    }

    // 次のレベルに必要な経験値
    public int MathNextLvExp(int _lv) 
    {
        // Gives the exp span of one level, as the difference between two totals, and 0 from maxLv
        // on. With jobMod 1, level 2 gives 48 - 16 = 32.
        if(_lv >= maxLv)
        {
            return 0;
        }
        int eTL = MathTotalExp(_lv);
        int nextTL = MathTotalExp(_lv+1);

        int result = nextTL - eTL;
        return result;
    }

    // 次のレベルに必要な残り経験値
    public int MathNextLvExp()
    {
        // Exp still missing to level up, measured from this.exp, which is a running total rather
        // than exp within the level. For example, at lv 2 with exp 30 and jobMod 1: a span of 32,
        // 14 already earned, so 18 remain.
        if (this.lv >= this.maxLv)
        {
            return 0;
        }
        int eTL = MathTotalExp(this.lv);
        int nextTL = MathTotalExp(this.lv + 1);

        // 次のレベルに必要な経験値
        int result = nextTL - eTL;

        // 現在の経験値
        int curExp = (int)this.exp - eTL;

        return result - curExp;
    }

    // 現在経験値
    public int MathIncreasedExp()
    {
        // Exp earned inside the current level, as this.exp minus the level's total, and 0 at
        // maxLv. For example, lv 2 with exp 30 gives 14. It can be negative if exp is below the
        // level's total.
        if (this.lv >= this.maxLv)
        {
            return 0;
        }
        int eTL = MathTotalExp(this.lv);

        // 現在の経験値
        int curExp = (int)this.exp - eTL;

        return curExp;
    }

    //次のレベルまでの経験値パーセンテージ
    public float MathNextLvExpPer(bool isPer = true)
    {
        // Progress through the current level, as 0 to 100 or, with isPer false, 0 to 1. Finished
        // units report full progress. For example, 14 of 32 gives 43.75, and a negative progress
        // is raised to 0.
        float isPerValue = isPer ? 100f : 1f;

        if (this.lv >= this.maxLv)
        {
            return isPerValue;
        }
        int eTL = MathTotalExp(this.lv);
        int nextTL = MathTotalExp(this.lv + 1);

        // 次のレベルに必要な経験値
        int needExp = nextTL - eTL;

        // 現在の経験値
        int curExp = (int)this.exp - eTL;

        float result = (float)(curExp / (float)needExp) * isPerValue;
        if (result < 0)
        {
            result = 0;
        }
        return result;
    }

    // ベース売却ゼニーを取得
    public int GetSalePrice()
    {
        // The base price depends only on the rarity. The multiplier is fixed at 1, and the cast
        // truncates toward zero.
        int basePrice = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitSalePrice(this.rare);

        float sale_value = 1f;

        return (int)(basePrice * sale_value);
    }

    public void ExpLog()
    {
        // Logs the total exp for levels 1 through MathMaxLv, using this unit's jobMod, so the
        // output differs between units.
        for (int i = 1; i < MathMaxLv + 1; i++)
        {
            Debug.Log("Lv : " + i + "exp : " + MathTotalExp(i));
        }
    }

    public bool IsTrust()
    {
        // Since UpdateStatus clamps trust at 100, this is true exactly when trust has reached its
        // maximum.
        return this.trust >= 100f;
    }
}

/*
 * Holds one battle unit's live combat numbers and the status effects on it, and changes them as
 * the battle runs. The constructor copies starting values from the unit's UnitData, keeping most
 * stats as a base value, a current value and a stage from -2 to 2; Copy clones another instance,
 * rebuilding skills, effects and the passive handler. Effects enter through the Add and CalcAdd
 * methods: they roll chance and resist (except the NoCheck variants), replace an applied effect of
 * the same kind, join the list, and are then turned into stages by AffectedStatusEffects.
 * UpdateTurnStatusEffects counts turns down and undoes expired effects. Stat stages scale the base
 * value, while resist stages push the current value to fixed marks. HP and SP amounts go through
 * GetValue, and most HP and SP changes notify the passive ability handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtlUnitStatusData
{
    public uint userId;
    /// <summary>
    /// Byte element from unit data; GetElement returns it as an int unless subElement holds a value
    /// other than -1.
    /// </summary>
    public byte element;
    public int sizeType;
    public int tribe;
    public float size;
    /// <summary>
    /// Current HP. HpRecovery caps it at maxHp, DamageHp floors it at 0 (or holds it at 1 when the
    /// unit may not die), and ChangeBaseStatus refills it to the new maximum.
    /// </summary>
    public int hp;
    public int maxHp;
    /// <summary>
    /// Starting maximum HP. Only ChangeBaseStatus moves it, and it then overwrites maxHp and hp
    /// with the new value.
    /// </summary>
    public int baseMaxHp;
    public int sp;
    public int maxSp;
    /// <summary>
    /// SP uses the same three-field layout as HP: current, maximum and base maximum.
    /// </summary>
    public int baseMaxSp;
    /// <summary>
    /// Power shows the base/current/stage layout most stats use: basePower is the value without
    /// stages, power is what battle math reads, and powerStage picks the percent StatusStageChange
    /// adds to or takes from basePower.
    /// </summary>
    public int power;
    public int basePower;
    /// <summary>
    /// Kept within -2..2 by SetStatusStage, and set back to 0 by RestoreAllStatus or by
    /// ResetStatusStage when asked to zero stages.
    /// </summary>
    public int powerStage;
    public int defense;
    public int baseDefense;
    public int defenseStage;
    public int intelligence;
    public int baseIntelligence;
    public int intelligenceStage;
    public int speed;
    public int baseSpeed;
    public int speedStage;
    /// <summary>
    /// Luck has no stage. Only BuffStatusDown and BuffStatusRestore change the current value, and
    /// RestoreAllStatus leaves it alone.
    /// </summary>
    public int happiness;
    public int baseHappiness;
    /// <summary>
    /// Elemental resists use the same base/current/stage layout, but a resist stage does not scale
    /// the base: ResistStageChange moves the current value to fixed marks of 50 or 75, positive or
    /// negative.
    /// </summary>
    public float fireResist;
    public float baseFireResist;
    public int fireResistStage;
    public float waterResist;
    public float baseWaterResist;
    public int waterResistStage;
    public float windResist;
    public float baseWindResist;
    public int windResistStage;
    public float earthResist;
    public float baseEarthResist;
    public int earthResistStage;
    public float lightResist;
    public float baseLightResist;
    public int lightResistStage;
    public float darkResist;
    public float baseDarkResist;
    public int darkResistStage;
    public float nonResist;
    public float baseNonResist;
    public int nonResistStage;
    /// <summary>
    /// Ailment resists are percentages. CheckAddStatusEffect blocks the ailment outright at 100 or
    /// more and rolls against the value when it is above 0, and ChangeBaseStatus caps their base at
    /// 100.
    /// </summary>
    public float poisonResist;
    public float basePoisonResist;
    public int poisonResistStage;
    public float darknessResist;
    public float baseDarknessResist;
    public int darknessResistStage;
    public float silenceResist;
    public float baseSilenceResist;
    public int silenceResistStage;
    public float sleepResist;
    public float baseSleepResist;
    public int sleepResistStage;
    public float fogResist;
    public float baseFogResist;
    public int fogResistStage;
    public float paralyzeResist;
    public float baseParalyzeResist;
    public int paralyzeResistStage;
    /// <summary>
    /// The attack, spell and bless resists take stages like the others. ChangeBaseStatus treats a
    /// value of 100 or more as an overwrite rather than an addition.
    /// </summary>
    public float attackResist;
    public float baseAttackResist;
    public int attackResistStage;
    public float spellResist;
    public float baseSpellResist;
    public int spellResistStage;
    public float blessResist;
    public float baseBlessResist;
    public int blessResistStage;
    /// <summary>
    /// Death resist has a base and current value but no stage, so no stage code touches it; only
    /// ChangeBaseStatus and RestoreAllStatus set it after construction.
    /// </summary>
    public float deathResist;
    public float baseDeathResist;
    /// <summary>
    /// Hate has no stage field; it moves only through ChangeBaseStatus, RestoreAllStatus and the
    /// BuffHate helpers.
    /// </summary>
    public float hate;
    public float baseHate;
    /// <summary>
    /// Critical is a float stat with a stage, so its stage change goes through the float
    /// StatusStageChange, which rounds the percent up.
    /// </summary>
    public float critical;
    public float baseCritical;
    public int criticalStage;
    /// <summary>
    /// Accuracy starts at 100 for every unit, set in the constructor rather than read from unit
    /// data. Darkness lowers it from baseAccuracy, and curing or ending Darkness puts it back to
    /// baseAccuracy.
    /// </summary>
    public float accuracy;
    public float baseAccuracy;
    public int accuracyStage;
    /// <summary>
    /// Avoidance has a stage that ResetStatusStage handles, but no effect kind in
    /// AffectedStatusEffects raises or lowers it.
    /// </summary>
    public float avoidance;
    public float baseAvoidance;
    public int avoidanceStage;

    /// <summary>
    /// Percent damage bonuses against each target tribe, read by GetTribeMagni as (100 + value) /
    /// 100. ChangeBaseStatus only ever raises them, and RestoreAllStatus does not touch them.
    /// </summary>
    public float tribeSpilit;
    public float tribeBeast;
    public float tribeAngel;
    public float tribeDemon;
    public float tribeMachine;
    public float tribeDragon;
    public float tribeGod;
    public float tribeHero;
    /// <summary>
    /// These three are keyed by target size, not tribe: GetUnitSizeMagni reads them for the Mini,
    /// Beast and Warlock sizes.
    /// </summary>
    public float tribeChibi;
    public float tribeMajyu;
    public float tribeMajin;

    /// <summary>
    /// Active effects in the order they were added. GetBtlStatusEffect and HasStatusEffect return
    /// on the first match, and CheckUpdateStatusEffects stops at the first entry of the same kind.
    /// </summary>
    private List<BtlStatusEffect> _statusEffects = new List<BtlStatusEffect>();

    /// <summary>
    /// Hands out the list itself, so callers that add or remove entries change this unit's effects
    /// directly; the setter swaps in a whole new list.
    /// </summary>
    public List<BtlStatusEffect> statusEffects
    {
        get
        {
            return _statusEffects;
        }
        set
        {
            _statusEffects = value;
        }
    }

    /// <summary>
    /// SetStatusStage and SetResistStage queue effects here when their stage returns to 0, while
    /// AffectedStatusEffects is still walking statusEffects and the list cannot be changed.
    /// AffectedStatusEffects removes the queued entries and clears this list at its end.
    /// </summary>
    public List<BtlStatusEffect> removeList = new List<BtlStatusEffect>();

    /// <summary>
    /// -1 means no sub-element. Any other value, 0 included, replaces element in GetElement, and
    /// ChangeBaseStatus overwrites it outright.
    /// </summary>
    public int subElement;

    /// <summary>
    /// Drain amounts. ChangeBaseStatus keeps the larger of the held and offered value, so several
    /// sources never add up.
    /// </summary>
    public float attackAbsorptionHp;
    public float skillAbsorptionHp;
    public float attackAbsorptionSp;
    public float skillAbsorptionSp;
    /// <summary>
    /// Per-element resist cut values returned by GetResistCutValue. Like the drain values,
    /// ChangeBaseStatus only raises them.
    /// </summary>
    public float fireResistCut;
    public float waterResistCut;
    public float windResistCut;
    public float earthResistCut;
    public float lightResistCut;
    public float darkResistCut;
    public float nonResistCut;
    /// <summary>
    /// Ailment chances copied from unit data; this class stores and clones them but does not read
    /// them.
    /// </summary>
    public float attackPoison;
    public float attackDarkness;
    public float attackSilence;
    public float attackSleep;
    public float attackFog;
    public float attackParalyze;

    /// <summary>
    /// Back references. unit supplies unitData and status; status provides the stage percents
    /// Stage1Magni and Stage2Magni, the inEffect summary string and ctrl.
    /// </summary>
    public BtlUnitControl unit;
    public UnitData unitData;
    public BtlUnitStatus status;
    /// <summary>
    /// Passive ability handler. HP and SP changes call HpChangePassive or SpChangePassive on it, so
    /// it must exist before any recovery or damage call.
    /// </summary>
    public BtlPassiveAbility passive;

    /// <summary>
    /// Set only by DamageHp when HP runs out and cleared only by the Resuscitation methods. While
    /// true, InvokeStatusEffects does nothing and the HP and SP threshold checks return false.
    /// </summary>
    public bool isDead;
    /// <summary>
    /// Initialised false in the constructor and carried over by Copy; nothing else in this class
    /// reads or writes it.
    /// </summary>
    public bool isScapegoat;


    /// <summary>
    /// Built from fresh SkillInfo objects made from type and id, so changes to these entries do not
    /// reach the SkillInfo objects of unitData or of a copied source.
    /// </summary>
    public List<SkillInfo> skills;

    // ガード
    public bool isGuard;


    /// <summary>
    /// Every stage write in SetStatusStage and SetResistStage is clamped to MinStage..MaxStage, and
    /// StatusStageChange and ResistStageChange only have cases for those five values.
    /// </summary>
    const int MaxStage = 2;
    const int MinStage = -2;
    /// <summary>
    /// Marks for resist stages +1 and +2; the matching -50 and -75 marks for negative stages are
    /// written as literals in ResistStageChange.
    /// </summary>
    const float StageResist1Magni = 50.0f;
    const float StageResist2Magni = 75.0f;

    /// <summary>
    /// Leaves every field at its default, with an empty effect list and no passive, unit or status.
    /// Copy is what fills such an instance, and it reads _data.unit, so the source must have one.
    /// </summary>
    public BtlUnitStatusData() { }

    /// <summary>
    /// ユニットからステータスデータを構築する
    /// </summary>
    /// <param name="_data"></param>
    public BtlUnitStatusData(BtlUnitControl _data)
    {
        // Base and current values start equal and every stage stays at its default of 0, so a new
        // unit has no buffs or debuffs.
        unit = _data;
        unitData = unit.unitData;
        // The log line reads unit.isPlayer and unitData.name, so _data and its unitData must not
        // be null.
        Debug.Log(unit.isPlayer + " " + unitData.name + " ステータスデータ構築 ");
        status = unit.status;

        userId = unitData.userId;
        element = unitData.element;
        sizeType = unitData.unitType;
        tribe = unitData.brood;
        size = unitData.size;
        hp = unitData.Hp;
        // Starting HP counts as full: hp, maxHp and baseMaxHp all begin at the unit's Hp, and SP
        // below does the same.
        maxHp = hp;
        baseMaxHp = maxHp;
        sp = unitData.Sp;
        maxSp = sp;
        baseMaxSp = maxSp;
        power = unitData.Power;
        basePower = power;
        defense = unitData.Defence;
        baseDefense = defense;
        intelligence = unitData.Intelligence;
        baseIntelligence = intelligence;
        speed = unitData.Speed;
        baseSpeed = speed;
        happiness = unitData.Happiness;
        baseHappiness = happiness;
        baseFireResist = unitData.FireResist;
        fireResist = baseFireResist;
        baseWaterResist = unitData.WaterResist;
        waterResist = baseWaterResist;
        baseWindResist = unitData.WindResist;
        windResist = baseWindResist;
        baseEarthResist = unitData.EarthResist;
        earthResist = baseEarthResist;
        baseLightResist = unitData.LightResist;
        lightResist = baseLightResist;
        baseDarkResist = unitData.DarkResist;
        darkResist = baseDarkResist;
        baseNonResist = unitData.NonResist;
        nonResist = baseNonResist;
        basePoisonResist = unitData.PoisonResist;
        poisonResist = basePoisonResist;
        baseDarknessResist = unitData.DarknessResist;
        darknessResist = baseDarknessResist;
        baseSilenceResist = unitData.SilenceResist;
        silenceResist = baseSilenceResist;
        baseSleepResist = unitData.SleepResist;
        sleepResist = baseSleepResist;
        baseFogResist = unitData.FogResist;
        fogResist = baseFogResist;
        baseParalyzeResist = unitData.ParalyzeResist;
        paralyzeResist = baseParalyzeResist;
        baseAttackResist = unitData.AttackResist;
        attackResist = baseAttackResist;
        baseSpellResist = unitData.SpellResist;
        spellResist = baseSpellResist;
        baseBlessResist = unitData.BlessResist;
        blessResist = baseBlessResist;
        baseDeathResist = unitData.DeathResist;
        deathResist = baseDeathResist;

        // Tribe bonuses, drain values and cut values get no base copy, so RestoreAllStatus cannot
        // undo a raise ChangeBaseStatus makes to them.
        tribeSpilit = unitData.TribeSpilit;
        tribeBeast = unitData.TribeBeast;
        tribeAngel = unitData.TribeAngel;
        tribeDemon = unitData.TribeDemon;
        tribeMachine = unitData.TribeMachine;
        tribeDragon = unitData.TribeDragon;
        tribeGod = unitData.TribeGod;
        tribeHero = unitData.TribeHero;
        tribeChibi = unitData.TribeChibi;
        tribeMajyu = unitData.TribeMajyu;
        tribeMajin = unitData.TribeMajin;
        subElement = unitData.subElement;
        attackAbsorptionHp = unitData.attackAbsorptionHp;
        skillAbsorptionHp = unitData.skillAbsorptionHp;
        attackAbsorptionSp = unitData.attackAbsorptionSp;
        skillAbsorptionSp = unitData.skillAbsorptionSp;
        fireResistCut = unitData.fireResistCut;
        waterResistCut = unitData.waterResistCut;
        windResistCut = unitData.windResistCut;
        earthResistCut = unitData.earthResistCut;
        lightResistCut = unitData.lightResistCut;
        darkResistCut = unitData.darkResistCut;
        nonResistCut = unitData.nonResistCut;
        attackPoison = unitData.attackPoison;
        attackDarkness = unitData.attackDarkness;
        attackSilence = unitData.attackSilence;
        attackSleep = unitData.attackSleep;
        attackFog = unitData.attackFog;
        attackParalyze = unitData.attackParalyze;
        critical = unitData.Critical;
        baseCritical = critical;
        baseHate = unitData.Hate;
        hate = baseHate;
        // Accuracy is the only stat given a fixed start rather than a unit data value: every unit
        // begins at 100.
        baseAccuracy = 100.0f;
        accuracy = baseAccuracy;
        baseAvoidance = unitData.avoidance;
        avoidance = baseAvoidance;

        // A new instance always starts alive, whatever HP unitData reports.
        isDead = false;
        isScapegoat = false;

        skills = new List<SkillInfo>();
        // Copies only the skills unitData reports as in use; each becomes a new SkillInfo holding
        // its type and id.
        List<SkillInfo> usedSkills = unitData.GetUsedSkillList();
        foreach (SkillInfo info in usedSkills)
        {
            SkillInfo skill = new SkillInfo(info.type, info.id);
            skills.Add(skill);
        }

        // Replaces the field initialiser's list with another empty one, so a freshly built unit
        // never starts with effects.
        statusEffects = new List<BtlStatusEffect>();

        // The passive handler is built last and given back references to status and this object,
        // so when SetPassiveAbility runs, every field it can reach through statusData already
        // holds its starting value.
        passive = new BtlPassiveAbility();
        passive.status = status;
        passive.statusData = this;
        passive.SetPassiveAbility(unitData.passiveAbilityIds);
    }

    /// <summary>
    /// コンストラクタでどうにかなる限界を感じた
    /// でもコンストラクタでやる必要性が見つからないのでメソッド化した
    /// </summary>
    /// <param name="_data"></param>
    public void Copy(BtlUnitStatusData _data)
    {
        // A null source leaves this instance untouched.
        if (_data == null)
        {
            return;
        }

        // unit and unitData are shared with the source, not cloned, and status is taken from the
        // shared unit rather than from _data.status.
        unit = _data.unit;
        unitData = _data.unitData;
        status = unit.status;

        userId = _data.userId;
        element = _data.element;
        sizeType = _data.sizeType;
        tribe = _data.tribe;
        size = _data.size;
        hp = _data.hp;
        maxHp = _data.maxHp;
        baseMaxHp = _data.baseMaxHp;
        sp = _data.sp;
        maxSp = _data.maxSp;
        baseMaxSp = _data.baseMaxSp;
        power = _data.power;
        basePower = _data.basePower;
        defense = _data.defense;
        baseDefense = _data.baseDefense;
        intelligence = _data.intelligence;
        baseIntelligence = _data.baseIntelligence;
        speed = _data.speed;
        baseSpeed = _data.baseSpeed;
        happiness = _data.happiness;
        baseHappiness = _data.baseHappiness;
        fireResist = _data.fireResist;
        baseFireResist = _data.baseFireResist;
        waterResist = _data.waterResist;
        baseWaterResist = _data.baseWaterResist;
        windResist = _data.windResist;
        baseWindResist = _data.baseWindResist;
        earthResist = _data.earthResist;
        baseEarthResist = _data.baseEarthResist;
        lightResist = _data.lightResist;
        baseLightResist = _data.baseLightResist;
        darkResist = _data.darkResist;
        baseDarkResist = _data.baseDarkResist;
        nonResist = _data.nonResist;
        baseNonResist = _data.baseNonResist;
        poisonResist = _data.poisonResist;
        basePoisonResist = _data.basePoisonResist;
        darknessResist = _data.darknessResist;
        baseDarknessResist = _data.baseDarknessResist;
        silenceResist = _data.silenceResist;
        baseSilenceResist = _data.baseSilenceResist;
        sleepResist = _data.sleepResist;
        baseSleepResist = _data.baseSleepResist;
        fogResist = _data.fogResist;
        baseFogResist = _data.baseFogResist;
        paralyzeResist = _data.paralyzeResist;
        baseParalyzeResist = _data.baseParalyzeResist;
        attackResist = _data.attackResist;
        baseAttackResist = _data.baseAttackResist;
        spellResist = _data.spellResist;
        baseSpellResist = _data.baseSpellResist;
        blessResist = _data.blessResist;
        baseBlessResist = _data.baseBlessResist;
        deathResist = _data.deathResist;
        baseDeathResist = _data.baseDeathResist;

        tribeSpilit = _data.tribeSpilit;
        tribeBeast = _data.tribeBeast;
        tribeAngel = _data.tribeAngel;
        tribeDemon = _data.tribeDemon;
        tribeMachine = _data.tribeMachine;
        tribeDragon = _data.tribeDragon;
        tribeGod = _data.tribeGod;
        tribeHero = _data.tribeHero;
        tribeChibi = _data.tribeChibi;
        tribeMajyu = _data.tribeMajyu;
        tribeMajin = _data.tribeMajin;
        subElement = _data.subElement;
        // Unlike the constructor, Copy carries the stage values across, so a copy keeps the
        // source's buffs and debuffs; the current values copied above already include their
        // effect.
        powerStage = _data.powerStage;
        defenseStage = _data.defenseStage;
        speedStage = _data.speedStage;
        intelligenceStage = _data.intelligenceStage;
        fireResistStage = _data.fireResistStage;
        waterResistStage = _data.waterResistStage;
        windResistStage = _data.windResistStage;
        earthResistStage = _data.earthResistStage;
        lightResistStage = _data.lightResistStage;
        darkResistStage = _data.darkResistStage;
        nonResistStage = _data.nonResistStage;
        poisonResistStage = _data.poisonResistStage;
        darknessResistStage = _data.darknessResistStage;
        silenceResistStage = _data.silenceResistStage;
        sleepResistStage = _data.sleepResistStage;
        fogResistStage = _data.fogResistStage;
        paralyzeResistStage = _data.paralyzeResistStage;
        attackResistStage = _data.attackResistStage;
        spellResistStage = _data.spellResistStage;
        blessResistStage = _data.blessResistStage;
        criticalStage = _data.criticalStage;
        accuracyStage = _data.accuracyStage;
        avoidanceStage = _data.avoidanceStage;
        attackAbsorptionHp = _data.attackAbsorptionHp;
        skillAbsorptionHp = _data.skillAbsorptionHp;
        attackAbsorptionSp = _data.attackAbsorptionSp;
        skillAbsorptionSp = _data.skillAbsorptionSp;
        fireResistCut = _data.fireResistCut;
        waterResistCut = _data.waterResistCut;
        windResistCut = _data.windResistCut;
        earthResistCut = _data.earthResistCut;
        lightResistCut = _data.lightResistCut;
        darkResistCut = _data.darkResistCut;
        nonResistCut = _data.nonResistCut;
        attackPoison = _data.attackPoison;
        attackDarkness = _data.attackDarkness;
        attackSilence = _data.attackSilence;
        attackSleep = _data.attackSleep;
        attackFog = _data.attackFog;
        attackParalyze = _data.attackParalyze;
        critical = _data.critical;
        baseCritical = _data.baseCritical;
        hate = _data.hate;
        baseHate = _data.baseHate;
        accuracy = _data.accuracy;
        baseAccuracy = _data.baseAccuracy;
        avoidance = _data.avoidance;
        baseAvoidance = _data.baseAvoidance;


        // Death state is copied as is, so a copy of a fallen unit stays dead until revived.
        isDead = _data.isDead;
        isScapegoat = _data.isScapegoat;


        // Skills are rebuilt as new SkillInfo objects from type and id, so entries on the copy can
        // be changed without touching the source's.
        skills = new List<SkillInfo>();
        foreach (SkillInfo info in _data.skills)
        {
            SkillInfo skill = new SkillInfo(info.type, info.id);
            skills.Add(skill);
        }

        // Each effect is cloned field by field, so turn counts and flags can change on the copy
        // without touching the source. Only the listed fields are copied; other BtlStatusEffect
        // fields, such as stage, isOverlap or nowStage, keep whatever the parameterless
        // constructor gives them.
        statusEffects = new List<BtlStatusEffect>();
        foreach (BtlStatusEffect statuseffect in _data.statusEffects)
        {
            BtlStatusEffect copyEffect = new BtlStatusEffect();
            copyEffect.id = statuseffect.id;
            copyEffect.name = statuseffect.name;
            copyEffect.addValue = statuseffect.addValue;
            copyEffect.kind = statuseffect.kind;
            copyEffect.range = statuseffect.range;
            copyEffect.rate = statuseffect.rate;
            copyEffect.effectName = statuseffect.effectName;
            copyEffect.detail = statuseffect.detail;
            copyEffect.isAffected = statuseffect.isAffected;
            copyEffect.isAffectedSuccess = statuseffect.isAffectedSuccess;
            copyEffect.minTurn = statuseffect.minTurn;
            copyEffect.turn = statuseffect.turn;
            copyEffect.minValue = statuseffect.minValue;
            copyEffect.value = statuseffect.value;
            copyEffect.valueType = statuseffect.valueType;
            statusEffects.Add(copyEffect);
        }

        // The passive handler is not copied but rebuilt from unitData's ids and pointed at this
        // instance, as the constructor does; removeList is not carried over.
        passive = new BtlPassiveAbility();
        passive.status = status;
        passive.statusData = this;
        passive.SetPassiveAbility(unitData.passiveAbilityIds);
    }

    public void SetAlwaysPartyPassive()
    {
        // Relies on passive having been built by the constructor or by Copy; a bare instance from
        // the parameterless constructor has none.
        passive.SetAlwaysPartyPassive(unitData.passiveAbilityIds);
    }

    public void RestoreAllStatus()
    {
        // Puts every staged stat and resist back to its base and zeroes all stages at once. HP,
        // SP, luck, isDead and the effect list are left as they are, so effects still listed stay
        // in statusEffects while their stages now read 0.
        power = basePower;
        defense = baseDefense;
        speed = baseSpeed;
        intelligence = baseIntelligence;
        fireResist = baseFireResist;
        waterResist = baseWaterResist;
        windResist = baseWindResist;
        earthResist = baseEarthResist;
        lightResist = baseLightResist;
        darkResist = baseDarkResist;
        nonResist = baseNonResist;
        poisonResist = basePoisonResist;
        darknessResist = baseDarknessResist;
        silenceResist = baseSilenceResist;
        sleepResist = baseSleepResist;
        fogResist = baseFogResist;
        paralyzeResist = baseParalyzeResist;
        attackResist = baseAttackResist;
        spellResist = baseSpellResist;
        blessResist = baseBlessResist;
        deathResist = baseDeathResist;
        critical = baseCritical;
        hate = baseHate;
        accuracy = baseAccuracy;
        avoidance = baseAvoidance;

        powerStage = 0;
        defenseStage = 0;
        speedStage = 0;
        intelligenceStage = 0;
        fireResistStage = 0;
        waterResistStage = 0;
        windResistStage = 0;
        earthResistStage = 0;
        lightResistStage = 0;
        darkResistStage = 0;
        nonResistStage = 0;
        poisonResistStage = 0;
        darknessResistStage = 0;
        silenceResistStage = 0;
        sleepResistStage = 0;
        fogResistStage = 0;
        paralyzeResistStage = 0;
        attackResistStage = 0;
        spellResistStage = 0;
        blessResistStage = 0;
        criticalStage = 0;
        accuracyStage = 0;
        avoidanceStage = 0;
    }

    public void ChangeBaseStatus(int _type, int _valueType, int _value)
    {
        // Permanently changes a base stat and copies it into the current value, so the current
        // value ignores any stage until the stage is applied again. Each case uses one of four
        // rules: Rate-or-flat addition, ailment resist addition capped at 100, overwrite at 100 or
        // more, or keep-the-larger. Types without a case, such as luck, do nothing.
        switch ((UnitTypes.Status)_type)
        {
            case UnitTypes.Status.Hp:       // HP
                // With Rate the change is a floored percent of the base, otherwise _value is added
                // as is. Example: baseMaxHp 1000 with Rate 15 adds 150, and maxHp and hp both
                // become 1150, so the unit is also fully healed.
                baseMaxHp += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseMaxHp * (((float)_value) / 100f)) : _value;
                maxHp = baseMaxHp;
                hp = maxHp;
                break;
            case UnitTypes.Status.Sp:       // SP
                // Same as HP: SP is refilled to the new maximum whenever its base changes.
                baseMaxSp += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseMaxSp * (((float)_value) / 100f)) : _value;
                maxSp = baseMaxSp;
                sp = maxSp;
                break;
            case UnitTypes.Status.Pow:       // Attack
                // Example: basePower 123 with Rate 10 adds FloorToInt(12.3) = 12, giving 135; a
                // negative _value lowers it by the same rule.
                basePower += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(basePower * (((float)_value) / 100f)) : _value;
                power = basePower;
                break;
            case UnitTypes.Status.Def:       // Defense
                baseDefense += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseDefense * (((float)_value) / 100f)) : _value;
                defense = baseDefense;
                break;
            case UnitTypes.Status.Int:       // Intelligence
                baseIntelligence += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseIntelligence * (((float)_value) / 100f)) : _value;
                intelligence = baseIntelligence;
                break;
            case UnitTypes.Status.Spd:       // Agility
                baseSpeed += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseSpeed * (((float)_value) / 100f)) : _value;
                speed = baseSpeed;
                break;
            case UnitTypes.Status.Fire:      // FireResist  2:FIRE 火
                // Float resists use the same rule, so a Rate change is still floored to a whole
                // number: baseFireResist 25 with Rate 10 adds FloorToInt(2.5) = 2.
                baseFireResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseFireResist * (((float)_value) / 100f)) : _value;
                fireResist = baseFireResist;
                break;
            case UnitTypes.Status.Water:     // WaterResist 3:WATER 水
                baseWaterResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseWaterResist * (((float)_value) / 100f)) : _value;
                waterResist = baseWaterResist;
                break;
            case UnitTypes.Status.Wind:      // WindResist  4:WIND 風
                baseWindResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseWindResist * (((float)_value) / 100f)) : _value;
                windResist = baseWindResist;
                break;
            case UnitTypes.Status.Earth:     // EarthResist 5:Earth 土
                baseEarthResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseEarthResist * (((float)_value) / 100f)) : _value;
                earthResist = baseEarthResist;
                break;
            case UnitTypes.Status.Light:     // LightResist 6:Light 光
                baseLightResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseLightResist * (((float)_value) / 100f)) : _value;
                lightResist = baseLightResist;
                break;
            case UnitTypes.Status.Dark:      // DarkResist  7:Darkness 闇
                baseDarkResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseDarkResist * (((float)_value) / 100f)) : _value;
                darkResist = baseDarkResist;
                break;
            case UnitTypes.Status.NonElement:  // NonResist 
                baseNonResist += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseNonResist * (((float)_value) / 100f)) : _value;
                nonResist = baseNonResist;
                break;
            case UnitTypes.Status.Poison:    // PoisonResist
                // Ailment resists ignore _valueType. A negative base is replaced by _value,
                // otherwise _value is added, and the result is capped at 100. Example: base -20
                // with 30 gives 30; base 80 with 30 gives 110, capped to 100.
                if (basePoisonResist < 0)
                {
                    basePoisonResist = _value;
                }
                else
                {
                    basePoisonResist += _value;
                }
                if (basePoisonResist > 100)
                {
                    basePoisonResist = 100;
                }
                poisonResist = basePoisonResist;
                break;
            case UnitTypes.Status.Darkness:  // DarknessResist
                // Darkness resist follows the same replace-if-negative, add, cap-at-100 rule as
                // poison, as do the silence, sleep, fog and paralysis cases below.
                if (baseDarknessResist < 0)
                {
                    baseDarknessResist = _value;
                }
                else
                {
                    baseDarknessResist += _value;
                }
                if (baseDarknessResist > 100)
                {
                    baseDarknessResist = 100;
                }
                darknessResist = baseDarknessResist;
                break;
            case UnitTypes.Status.Silence:   // SilenceResist
                if (baseSilenceResist < 0)
                {
                    baseSilenceResist = _value;
                }
                else
                {
                    baseSilenceResist += _value;
                }
                if (baseSilenceResist > 100)
                {
                    baseSilenceResist = 100;
                }
                silenceResist = baseSilenceResist;
                break;
            case UnitTypes.Status.Sleep:     // SleepResist
                if (baseSleepResist < 0)
                {
                    baseSleepResist = _value;
                }
                else
                {
                    baseSleepResist += _value;
                }
                if (baseSleepResist > 100)
                {
                    baseSleepResist = 100;
                }
                sleepResist = baseSleepResist;
                break;
            case UnitTypes.Status.Fog:       // FogResist
                if (baseFogResist < 0)
                {
                    baseFogResist = _value;
                }
                else
                {
                    baseFogResist += _value;
                }
                if (baseFogResist > 100)
                {
                    baseFogResist = 100;
                }
                fogResist = baseFogResist;
                break;
            case UnitTypes.Status.Paralyze:  // ParalyzeResist
                if (baseParalyzeResist < 0)
                {
                    baseParalyzeResist = _value;
                }
                else
                {
                    baseParalyzeResist += _value;
                }
                if (baseParalyzeResist > 100)
                {
                    baseParalyzeResist = 100;
                }
                paralyzeResist = baseParalyzeResist;
                break;
            case UnitTypes.Status.Attack:     // Bad-Atack  
                // Here a _value of 100 or more overwrites the base, smaller values add to it, and
                // there is no cap; _valueType is ignored. Example: base 20 with 30 gives 50, and
                // with 100 gives exactly 100.
                if (_value >= 100)
                {
                    baseAttackResist = _value;
                }
                else
                {
                    baseAttackResist += _value;
                }
                attackResist = baseAttackResist;
                break;
            case UnitTypes.Status.Spell:     // Bad-Spell
                if (_value >= 100)
                {
                    baseSpellResist = _value;
                }
                else
                {
                    baseSpellResist += _value;
                }
                spellResist = baseSpellResist;
                break;
            case UnitTypes.Status.Bless:     // Bad-Bless 
                if (_value >= 100)
                {
                    baseBlessResist = _value;
                }
                else
                {
                    baseBlessResist += _value;
                }
                blessResist = baseBlessResist;
                break;
            case UnitTypes.Status.Death:     // Bad-Death 
                // Death resist follows the same overwrite-or-add rule as the attack, spell and
                // bless resists.
                if (_value >= 100)
                {
                    baseDeathResist = _value;
                }
                else
                {
                    baseDeathResist += _value;
                }
                deathResist = baseDeathResist;
                break;
            case UnitTypes.Status.Critical:  // 会心率 
                // Critical, accuracy and avoidance are floats, but a Rate change is still floored:
                // baseAccuracy 100 with Rate 15 adds 15, and baseCritical 5 with Rate 50 adds
                // FloorToInt(2.5) = 2.
                baseCritical += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseCritical * ((float)_value / 100f)) : _value;
                critical = baseCritical;
                break;
            case UnitTypes.Status.Accuracy:  // 命中率 
                baseAccuracy += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseAccuracy * ((float)_value / 100f)) : _value;
                accuracy = baseAccuracy;
                break;
            case UnitTypes.Status.Avoidance: // 回避率
                baseAvoidance += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseAvoidance * ((float)_value / 100f)) : _value;
                avoidance = baseAvoidance;
                break;
            case UnitTypes.Status.Hate:       // Hate
                // Hate follows the same Rate-or-flat rule.
                baseHate += _valueType == (int)SkillTypes.ValueType.Rate ? Mathf.FloorToInt(baseHate * (((float)_value) / 100f)) : _value;
                hate = baseHate;
                break;
            case UnitTypes.Status.TribeSpirit:
                // Tribe bonuses keep the larger of the held and new value, so two +30 sources give
                // 30, not 60, and a lower value never reduces an existing one.
                if (tribeSpilit < _value) { tribeSpilit = _value; }
                break;
            case UnitTypes.Status.TribeBeast:
                if (tribeBeast < _value) { tribeBeast = _value; }
                break;
            case UnitTypes.Status.TribeAngel:
                if (tribeAngel < _value) { tribeAngel = _value; }
                break;
            case UnitTypes.Status.TribeDemon:
                if (tribeDemon < _value) { tribeDemon = _value; }
                break;
            case UnitTypes.Status.TribeMachine:
                if (tribeMachine < _value) { tribeMachine = _value; }
                break;
            case UnitTypes.Status.TribeDragon:
                if (tribeDragon < _value) { tribeDragon = _value; }
                break;
            case UnitTypes.Status.TribeGod:
                if (tribeGod < _value) { tribeGod = _value; }
                break;
            case UnitTypes.Status.TribeHero:
                if (tribeHero < _value) { tribeHero = _value; }
                break;
            case UnitTypes.Status.TribeChibi:
                if (tribeChibi < _value) { tribeChibi = _value; }
                break;
            case UnitTypes.Status.TribeMajyu:
                if (tribeMajyu < _value) { tribeMajyu = _value; }
                break;
            case UnitTypes.Status.TribeMajin:
                if (tribeMajin < _value) { tribeMajin = _value; }
                break;
            case UnitTypes.Status.SubElement:
                // The sub-element is overwritten, so the last call wins.
                subElement = _value;
                break;
            case UnitTypes.Status.AttackAbsorptionHp:
                // Drain and resist-cut values keep the larger value, like the tribe bonuses.
                if (attackAbsorptionHp < _value)
                {
                    attackAbsorptionHp = _value;
                }
                break;
            case UnitTypes.Status.AttackAbsorptionSp:
                if (attackAbsorptionSp < _value)
                {
                    attackAbsorptionSp = _value;
                }
                break;
            case UnitTypes.Status.SkillAbsorptionHp:
                if (skillAbsorptionHp < _value)
                {
                    skillAbsorptionHp = _value;
                }
                break;
            case UnitTypes.Status.SkillAbsorptionSp:
                if (skillAbsorptionSp < _value)
                {
                    skillAbsorptionSp = _value;
                }
                break;
            case UnitTypes.Status.FireResistCut:
                if (fireResistCut < _value)
                {
                    fireResistCut = _value;
                }
                break;
            case UnitTypes.Status.WaterResistCut:
                if (waterResistCut < _value)
                {
                    waterResistCut = _value;
                }
                break;
            case UnitTypes.Status.WindResistCut:
                if (windResistCut < _value)
                {
                    windResistCut = _value;
                }
                break;
            case UnitTypes.Status.EarthResistCut:
                if (earthResistCut < _value)
                {
                    earthResistCut = _value;
                }
                break;
            case UnitTypes.Status.LightResistCut:
                if (lightResistCut < _value)
                {
                    lightResistCut = _value;
                }
                break;
            case UnitTypes.Status.DarkResistCut:
                if (darkResistCut < _value)
                {
                    darkResistCut = _value;
                }
                break;
            case UnitTypes.Status.NonResistCut:
                if (nonResistCut < _value)
                {
                    nonResistCut = _value;
                }
                break;
        }
    }

    /// <summary>
    /// HPの割合を取得
    /// </summary>
    public float GetHpPer()
    {
        // Percent of current to maximum HP: hp 45 of maxHp 180 gives 25. A maxHp of 0 makes the
        // float division give infinity or NaN.
        float _value = (((float)(hp) / (float)(maxHp)) * 100.0f);
        Debug.Log("GetHpPer() HP " + _value + "%");
        return _value;
    }
    public float GetSpPer()
    {
        // Same for SP: sp 30 of maxSp 120 gives 25.
        float _value = (((float)(sp) / (float)(maxSp) * 100.0f));
        return _value;
    }
    public int GetElement()
    {
        // A subElement of -1 means none; any other value wins over the base element.
        if (subElement != -1)
        {
            return subElement;
        }
        return element;
    }
    /// <summary>
    /// 状態異常のレジスト
    /// </summary>
    public float GetAbnormalResist(BtlStatusEffect.Kind _kind)
    {
        // Only the six ailments have resist fields here; any other kind returns 0.
        float _resist = 0.0f;
        switch (_kind)
        {
            case BtlStatusEffect.Kind.Poison:
                _resist = poisonResist;
                break;
            case BtlStatusEffect.Kind.Darkness:
                _resist = darknessResist;
                break;
            case BtlStatusEffect.Kind.Silence:
                _resist = silenceResist;
                break;
            case BtlStatusEffect.Kind.Sleep:
                _resist = sleepResist;
                break;
            case BtlStatusEffect.Kind.Paralysis:
                _resist = paralyzeResist;
                break;
            case BtlStatusEffect.Kind.Fog:
                _resist = fogResist;
                break;
        }
        return _resist;
    }
    public float GetResistCorrectionValue(int _element)
    {
        float _value = 0.0f;
        // The int is cast to SkillTypes.Attribute; attributes without a case, and numbers outside
        // the enum, give 0.
        var _attObj = (SkillTypes.Attribute)_element;
        Debug.Log("攻撃属性 : " + _attObj);
        switch (_attObj)
        {
            case SkillTypes.Attribute.Fire:
                _value = fireResist;
                break;
            case SkillTypes.Attribute.Water:
                _value = waterResist;
                break;
            case SkillTypes.Attribute.Wind:
                _value = windResist;
                break;
            case SkillTypes.Attribute.Earth:
                _value = earthResist;
                break;
            case SkillTypes.Attribute.Light:
                _value = lightResist;
                break;
            case SkillTypes.Attribute.Darkness:
                _value = darkResist;
                break;
            case SkillTypes.Attribute.Non:
                _value = nonResist;
                break;
        }
        Debug.Log("属性補正 : " + _value);
        return _value;
    }

    public float GetResistCutValue(int _element)
    {
        Debug.Log("属性耐性カット値の取得");
        // Same element mapping as GetResistCorrectionValue but returning the cut values; unmatched
        // attributes give 0.
        var cutValue = 0.0f;
        var _attObj = (SkillTypes.Attribute)_element;
        Debug.Log("属性 : " + _attObj);
        switch (_attObj)
        {
            case SkillTypes.Attribute.Fire:
                cutValue = fireResistCut;
                break;
            case SkillTypes.Attribute.Water:
                cutValue = waterResistCut;
                break;
            case SkillTypes.Attribute.Wind:
                cutValue = windResistCut;
                break;
            case SkillTypes.Attribute.Earth:
                cutValue = earthResistCut;
                break;
            case SkillTypes.Attribute.Light:
                cutValue = lightResistCut;
                break;
            case SkillTypes.Attribute.Darkness:
                cutValue = darkResistCut;
                break;
            case SkillTypes.Attribute.Non:
                cutValue = nonResistCut;
                break;
        }
        Debug.Log("カット値 : " + cutValue);
        return cutValue;
    }




    /// <summary>
    /// 種族の倍率を取得する
    /// </summary>
    /// <param name="_tribe">受け手の種族</param>
    /// <returns></returns>
    public float GetTribeMagni(int _tribe)
    {
        // Tribes without a case leave the bonus at 0 and the multiplier at 1. Example: tribeDragon
        // 30 gives 1.3 against a Dragon target and -50 gives 0.5; a bonus of -100 or lower would
        // give 0 or less and is reset to 1.
        float _magni = 1.0f;
        var _resist = 0.0f;
        switch ((UnitTypes.Tribe)_tribe)
        {
            case UnitTypes.Tribe.Spirit:
                _resist = tribeSpilit;
                break;
            case UnitTypes.Tribe.Beast:
                _resist = tribeBeast;
                break;
            case UnitTypes.Tribe.Angel:
                _resist = tribeAngel;
                break;
            case UnitTypes.Tribe.Demon:
                _resist = tribeDemon;
                break;
            case UnitTypes.Tribe.Machine:
                _resist = tribeMachine;
                break;
            case UnitTypes.Tribe.Dragon:
                _resist = tribeDragon;
                break;
            case UnitTypes.Tribe.God:
                _resist = tribeGod;
                break;
            case UnitTypes.Tribe.Hero:
                _resist = tribeHero;
                break;
        }
        _magni = (100.0f + _resist) / 100.0f;
        if (_magni <= 0)
        {
            _magni = 1.0f;
        }
        return _magni;
    }


    /// <summary>
    /// サイズの倍率を取得する
    /// </summary>
    /// <param name="_type">受け手のサイズ</param>
    /// <returns></returns>
    public float GetUnitSizeMagni(int _type)
    {
        // Sizes map to the tribeChibi, tribeMajyu and tribeMajin bonuses; other sizes give 1. The
        // multiplier follows GetTribeMagni's rule: a bonus of 20 gives 1.2, and a result of 0 or
        // less is reset to 1.
        float _magni = 1.0f;
        float _resist = 0.0f;
        switch ((UnitTypes.UnitSize)_type)
        {
            case UnitTypes.UnitSize.Mini:
                _resist = tribeChibi;
                break;
            case UnitTypes.UnitSize.Beast:
                _resist = tribeMajyu;
                break;
            case UnitTypes.UnitSize.Warlock:
                _resist = tribeMajin;
                break;
        }
        _magni = (100.0f + _resist) / 100.0f;
        if (_magni <= 0)
        {
            _magni = 1.0f;
        }
        return _magni;
    }

    /// <summary>
    /// 回復数値を取得
    /// </summary>
    public int GetValue(int _type, int _value, int _max, int _range = 0)
    {
        // With Rate, _value is a percent of _max truncated toward zero by the int cast; otherwise
        // it is used as is. Example: _max 250 and _value 30 with Rate give 75.
        int _resultValue = _value;
        // 割合回復の場合は供給された最大値から計算
        if (_type == (int)SkillTypes.ValueType.Rate)
        {
            _resultValue = (int)(_max * (_value / 100f));
        }

        // 乱数の範囲を適用
        int _dispersion = _range;
        if (_dispersion != 0)
        {
            // UnityEngine.Random.Range with ints excludes the upper bound, so _range 5 adds -5..4
            // and the example above becomes 70..79. Every caller in this class passes 0, so no
            // spread is added there.
            _dispersion = UnityEngine.Random.Range(-_range, _range);
        }

        _resultValue += _dispersion;
        // Negative results become 0, so callers never get a negative heal or damage amount back.
        if (_resultValue <= 0)
        {
            _resultValue = 0;
        }
        return _resultValue;
    }

    /// <summary>
    /// HP回復
    /// </summary>
    public void HpRecovery(int _value)
    {
        // HP is capped at maxHp but has no lower bound here, and the passive handler is told every
        // time, even when HP was already full.
        hp += _value;
        if (hp > maxHp)
        {
            hp = maxHp;
        }
        passive.HpChangePassive();
    }

    /// <summary>
    /// HP回復
    /// </summary>
    public int HpRecovery(int _type, int _value)
    {
        // Returns the computed amount, not the HP actually gained after the cap: hp 90 of 100
        // healed by a flat 30 ends at 100 but returns 30.
        int _resultValue = GetValue(_type, _value, maxHp, 0);
        HpRecovery(_resultValue);
        return _resultValue;
    }

    /// <summary>
    /// SP回復
    /// </summary>
    public void SpRecovery(int _value)
    {
        // SP is capped at maxSp the same way, and the passive handler is told every time.
        sp += _value;
        if (sp > maxSp)
        {
            sp = maxSp;
        }
        passive.SpChangePassive();
    }

    /// <summary>
    /// SP回復
    /// </summary>
    public int SpRecovery(int _type, int _value)
    {
        // Like the HP version, returns the computed amount rather than the SP actually gained.
        int _resultValue = GetValue(_type, _value, maxSp, 0);
        SpRecovery(_resultValue);
        return _resultValue;
    }

    /// <summary>
    /// 死亡、蘇生回復
    /// </summary>
    public void Resuscitation(int _value)
    {
        // Revives without a chance roll and heals by a flat amount; there is no isDead check, so
        // it also heals a living unit.
        isDead = false;
        HpRecovery(_value);
    }
    public int Resuscitation(int _type, int _value, float _rate)
    {
        int recoverHp = 0;
        // A living unit is not revived and 0 is returned.
        if (!isDead)
        {
            return recoverHp;
        }
        Debug.Log("復活");
        // The float roll covers 0..100 inclusive and passes at or below _rate, so _rate 100 always
        // succeeds; on failure the unit stays dead and 0 is returned.
        float random = UnityEngine.Random.Range(0f, 100f);
        if (random <= _rate)
        {
            // isDead is cleared before healing. HP starts from 0 here because DamageHp set it
            // there when the unit died, so a Rate of 50 on maxHp 200 leaves the unit at 100 HP.
            isDead = false;
            // 回復数の計算
            recoverHp = GetValue(_type, _value, maxHp, 0);
            // HP回復
            HpRecovery(recoverHp);
        }
        return recoverHp;
    }

    /// <summary>
    /// HPダメージ
    /// </summary>
    public bool DamageHp(int damage, bool _isNotDead = false)
    {
        var _isNotDeadFlg = _isNotDead;
        // Enemy units in a scenario battle cannot die: the flag is forced on, whatever the caller
        // passed. GameDataManager.Instance and status.ctrl are read on every call, so both must be
        // available whenever damage is dealt.
        if (GameDataManager.Instance.isScenarioBattle && !status.ctrl.isPlayer)
        {
            _isNotDeadFlg = true;
        }
        // Damage is subtracted with no clamp first; the branch below settles the result.
        hp -= damage;
        if (hp <= 0)
        {
            // On lethal damage a killable unit drops to exactly 0, is marked dead and true is
            // returned; otherwise HP is held at 1. Example: hp 30 taking 50 ends dead at 0, or at
            // 1 when it cannot die.
            if (!_isNotDeadFlg)
            {
                hp = 0;
                isDead = true;
                Debug.Log("死亡");
                return true;
            }
            else
            {
                hp = 1;
            }
        }
        else
        {
            // The passive handler is notified only when HP stays above 0; neither the death case
            // nor the hold-at-1 case calls it.
            passive.HpChangePassive();
        }
        return false;
    }

    /// <summary>
    /// HPダメージ
    /// </summary>
    /// <returns>ダメージ量</returns>
    public int DamageHp(int valueType, int value, bool _isNoDead = false)
    {
        // Returns the computed damage, not whether the unit died, and not capped to the HP it had:
        // 50 damage on 30 HP returns 50.
        int damage = GetValue(valueType, value, maxHp, 0);
        DamageHp(damage, _isNoDead);
        return damage;
    }

    public void DamageSp(int damage)
    {
        // SP floors at 0, and unlike DamageHp the passive handler is told every time.
        sp -= damage;
        if (sp <= 0)
        {
            sp = 0;
        }
        passive.SpChangePassive();
    }

    public int DamageSp(int valueType, int value)
    {
        // Returns the computed amount even when less SP was left.
        int damage = GetValue(valueType, value, maxSp, 0);
        DamageSp(damage);
        return damage;
    }

    /// <summary>
    /// HPが一定の割合に対して条件を満たすか判定する
    /// </summary>
    /// <param name="_value"></param>
    public bool CheckHpDownToPer(float _value, int _point)
    {
        // Dead units never meet any HP condition.
        if (isDead)
        {
            return false;
        }
        // The threshold is truncated: maxHp 333 at 50 percent gives 166. Above means hp of at
        // least the threshold and Before means at most; Equal ignores _value and holds only at
        // full HP. Any other _point returns false.
        int _checkValue = (int)(maxHp * (_value / 100f));
        //以上
        if (_point == (int)SkillTypes.Judgement.Above && hp >= _checkValue)
        {
            return true;
        }
        //以下
        if (_point == (int)SkillTypes.Judgement.Before && hp <= _checkValue)
        {
            return true;
        }
        //Equal　等しい
        if (_point == (int)SkillTypes.Judgement.Equal && hp == maxHp)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// SPが一定の割合に対して条件を満たすか判定する
    /// </summary>
    /// <param name="_value"></param>
    public bool CheckSpDownToPer(float _value, int _point)
    {
        if (isDead)
        {
            return false;
        }
        // Same rules for SP: maxSp 75 at 30 percent gives a threshold of 22.
        int _checkValue = (int)(maxSp * (_value / 100f));
        //以上
        if (_point == (int)SkillTypes.Judgement.Above && sp >= _checkValue)
        {
            return true;
        }
        //以下
        if (_point == (int)SkillTypes.Judgement.Before && sp <= _checkValue)
        {
            return true;
        }
        //Equal　等しい
        if (_point == (int)SkillTypes.Judgement.Equal && sp == maxSp)
        {
            return true;
        }
        return false;
    }

    private int BuffStatusDown(UnitTypes.Status _type, int value, bool isRate = false)
    {
        // Lowers one current stat by a Rate or flat amount, routing accuracy through AccuracyDown,
        // and returns the change as a negative number that BuffStatusRestore later subtracts to
        // undo it. Types without a case return 0 and change nothing.
        int changeValue = 0;
        switch (_type)
        {
            case UnitTypes.Status.Pow:   // 攻撃力
                changeValue = SubBuffStatusDown(ref power, basePower, value, isRate);
                break;
            case UnitTypes.Status.Def:   // 防御力
                changeValue = SubBuffStatusDown(ref defense, baseDefense, value, isRate);
                break;
            case UnitTypes.Status.Spd: // すばやさ
                changeValue = SubBuffStatusDown(ref speed, baseSpeed, value, isRate);
                break;
            case UnitTypes.Status.Int: // 知力
                changeValue = SubBuffStatusDown(ref intelligence, baseIntelligence, value, isRate);
                break;
            case UnitTypes.Status.Luck: // 運
                changeValue = SubBuffStatusDown(ref happiness, baseHappiness, value, isRate);
                break;
            case UnitTypes.Status.Critical: // 会心
                changeValue = SubBuffStatusDown(ref critical, baseCritical, value, isRate);
                break;
            case UnitTypes.Status.Accuracy: // 命中
                changeValue = AccuracyDown(ref accuracy, baseAccuracy, value, isRate);
                break;
        }
        Debug.Log("addValue = " + changeValue);
        return changeValue;
    }

    private int AccuracyDown(ref float status, float baseStatus, int value, bool isRate)
    {
        // Unlike SubBuffStatusDown, this sets accuracy from baseAccuracy rather than from its
        // current value, so a second Darkness replaces the first drop instead of adding to it.
        // Example: baseAccuracy 100 with Rate 30 gives 70 and returns -30.
        int hitDownCorrect = 0;
        // 暗闇による命中率の効果
        if (isRate)// 割合
        {
            // 割合の計算
            hitDownCorrect = Mathf.FloorToInt(baseStatus * (value / 100f));
            // 状態変更後代入
            status = baseStatus - hitDownCorrect;
        }

        else// 固定値
        {
            hitDownCorrect = value;
            // 状態変更後代入
            status = baseStatus - hitDownCorrect;
        }
        return -hitDownCorrect;
    }


    /// <summary>
    /// バフ・デバフのターンを0にしたときに戻す
    /// ステータス変化を元に戻す
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="changeValue"></param>
    private void BuffStatusRestore(UnitTypes.Status _type, int changeValue)
    {
        // Undoes a stored change by subtracting it, which works for both signs: power 80 after a
        // -20 change becomes 80 - (-20) = 100. Types without a case are ignored.
        switch (_type)
        {
            case UnitTypes.Status.Pow:   // 攻撃力
                SubBuffStatusRestore(ref power, changeValue);
                break;
            case UnitTypes.Status.Def:   // 防御力
                SubBuffStatusRestore(ref defense, changeValue);
                break;
            case UnitTypes.Status.Spd: // すばやさ
                SubBuffStatusRestore(ref speed, changeValue);
                break;
            case UnitTypes.Status.Int: // 知力
                SubBuffStatusRestore(ref intelligence, changeValue);
                break;
            case UnitTypes.Status.Luck: // 運
                SubBuffStatusRestore(ref happiness, changeValue);
                break;
            case UnitTypes.Status.Critical: // 会心
                SubBuffStatusRestore(ref critical, changeValue);
                break;
            case UnitTypes.Status.Accuracy: // 命中
                SubBuffStatusRestore(ref accuracy, changeValue);
                break;
        }
    }

    private int BuffStatusResistUp(UnitTypes.Status _type, int value, bool isRate = false)
    {
        // Raises one resist by a Rate or flat amount of its base through SubBuffStatusUp and
        // returns the positive change; types without a case return 0.
        int changeValue = 0;
        switch (_type)
        {
            case UnitTypes.Status.Fire:      // FireResist  2:FIRE 火
                changeValue = SubBuffStatusUp(ref fireResist, baseFireResist, value, isRate);
                break;
            case UnitTypes.Status.Water:     // WaterResist 3:WATER 水
                changeValue = SubBuffStatusUp(ref waterResist, baseWaterResist, value, isRate);
                break;
            case UnitTypes.Status.Wind:      // WindResist  4:WIND 風
                changeValue = SubBuffStatusUp(ref windResist, baseWindResist, value, isRate);
                break;
            case UnitTypes.Status.Earth:     // EarthResist 5:Earth 土
                changeValue = SubBuffStatusUp(ref earthResist, baseEarthResist, value, isRate);
                break;
            case UnitTypes.Status.Light:     // LightResist 6:Light 光
                changeValue = SubBuffStatusUp(ref lightResist, baseLightResist, value, isRate);
                break;
            case UnitTypes.Status.Dark:      // DarkResist  7:Darkness 闇
                changeValue = SubBuffStatusUp(ref darkResist, baseDarkResist, value, isRate);
                break;
            case UnitTypes.Status.NonElement:  // NonResist 
                changeValue = SubBuffStatusUp(ref nonResist, baseNonResist, value, isRate);
                break;
            case UnitTypes.Status.Poison:    // PoisonResist
                changeValue = SubBuffStatusUp(ref poisonResist, basePoisonResist, value, isRate);
                break;
            case UnitTypes.Status.Darkness:  // DarknessResist
                changeValue = SubBuffStatusUp(ref darknessResist, baseDarknessResist, value, isRate);
                break;
            case UnitTypes.Status.Silence:   // SilenceResist
                changeValue = SubBuffStatusUp(ref silenceResist, baseSilenceResist, value, isRate);
                break;
            case UnitTypes.Status.Sleep:     // SleepResist
                changeValue = SubBuffStatusUp(ref sleepResist, baseSleepResist, value, isRate);
                break;
            case UnitTypes.Status.Fog:       // FogResist
                changeValue = SubBuffStatusUp(ref fogResist, baseFogResist, value, isRate);
                break;
            case UnitTypes.Status.Paralyze:  // ParalyzeResist
                changeValue = SubBuffStatusUp(ref paralyzeResist, baseParalyzeResist, value, isRate);
                break;
            case UnitTypes.Status.Attack:     // Bad-Atack  
                changeValue = SubBuffStatusUp(ref attackResist, baseAttackResist, value, isRate);
                break;
            case UnitTypes.Status.Spell:     // Bad-Spell
                changeValue = SubBuffStatusUp(ref spellResist, baseSpellResist, value, isRate);
                break;
            case UnitTypes.Status.Bless:     // Bad-Bless 
                changeValue = SubBuffStatusUp(ref blessResist, baseBlessResist, value, isRate);
                break;
        }
        return changeValue;
    }

    private int BuffStatusResistDown(UnitTypes.Status _type, int value, bool isRate = false)
    {
        // Mirror of BuffStatusResistUp: lowers the resist and returns the change as a negative
        // number.
        int changeValue = 0;
        switch (_type)
        {
            case UnitTypes.Status.Fire:      // FireResist  2:FIRE 火
                changeValue = SubBuffStatusDown(ref fireResist, baseFireResist, value, isRate);
                break;
            case UnitTypes.Status.Water:     // WaterResist 3:WATER 水
                changeValue = SubBuffStatusDown(ref waterResist, baseWaterResist, value, isRate);
                break;
            case UnitTypes.Status.Wind:      // WindResist  4:WIND 風
                changeValue = SubBuffStatusDown(ref windResist, baseWindResist, value, isRate);
                break;
            case UnitTypes.Status.Earth:     // EarthResist 5:Earth 土
                changeValue = SubBuffStatusDown(ref earthResist, baseEarthResist, value, isRate);
                break;
            case UnitTypes.Status.Light:     // LightResist 6:Light 光
                changeValue = SubBuffStatusDown(ref lightResist, baseLightResist, value, isRate);
                break;
            case UnitTypes.Status.Dark:      // DarkResist  7:Darkness 闇
                changeValue = SubBuffStatusDown(ref darkResist, baseDarkResist, value, isRate);
                break;
            case UnitTypes.Status.NonElement:  // NonResist 
                changeValue = SubBuffStatusDown(ref nonResist, baseNonResist, value, isRate);
                break;
            case UnitTypes.Status.Poison:    // PoisonResist
                changeValue = SubBuffStatusDown(ref poisonResist, basePoisonResist, value, isRate);
                break;
            case UnitTypes.Status.Darkness:  // DarknessResist
                changeValue = SubBuffStatusDown(ref darknessResist, baseDarknessResist, value, isRate);
                break;
            case UnitTypes.Status.Silence:   // SilenceResist
                changeValue = SubBuffStatusDown(ref silenceResist, baseSilenceResist, value, isRate);
                break;
            case UnitTypes.Status.Sleep:     // SleepResist
                changeValue = SubBuffStatusDown(ref sleepResist, baseSleepResist, value, isRate);
                break;
            case UnitTypes.Status.Fog:       // FogResist
                changeValue = SubBuffStatusDown(ref fogResist, baseFogResist, value, isRate);
                break;
            case UnitTypes.Status.Paralyze:  // ParalyzeResist
                changeValue = SubBuffStatusDown(ref paralyzeResist, baseParalyzeResist, value, isRate);
                break;
            case UnitTypes.Status.Attack:     // Bad-Atack  
                changeValue = SubBuffStatusDown(ref attackResist, baseAttackResist, value, isRate);
                break;
            case UnitTypes.Status.Spell:     // Bad-Spell
                changeValue = SubBuffStatusDown(ref spellResist, baseSpellResist, value, isRate);
                break;
            case UnitTypes.Status.Bless:     // Bad-Bless 
                changeValue = SubBuffStatusDown(ref blessResist, baseBlessResist, value, isRate);
                break;
        }
        return changeValue;
    }
    private void BuffStatusResistRestore(UnitTypes.Status _type, int changeValue)
    {
        // Undoes a change from the two resist methods above by subtracting it: a +10 change is
        // removed by subtracting 10, a -10 change by subtracting -10.
        switch (_type)
        {
            case UnitTypes.Status.Fire:      // FireResist  2:FIRE 火
                SubBuffStatusRestore(ref fireResist, changeValue);
                break;
            case UnitTypes.Status.Water:     // WaterResist 3:WATER 水
                SubBuffStatusRestore(ref waterResist, changeValue);
                break;
            case UnitTypes.Status.Wind:      // WindResist  4:WIND 風
                SubBuffStatusRestore(ref windResist, changeValue);
                break;
            case UnitTypes.Status.Earth:     // EarthResist 5:Earth 土
                SubBuffStatusRestore(ref earthResist, changeValue);
                break;
            case UnitTypes.Status.Light:     // LightResist 6:Light 光
                SubBuffStatusRestore(ref lightResist, changeValue);
                break;
            case UnitTypes.Status.Dark:      // DarkResist  7:Darkness 闇
                SubBuffStatusRestore(ref darkResist, changeValue);
                break;
            case UnitTypes.Status.NonElement:  // NonResist 
                SubBuffStatusRestore(ref nonResist, changeValue);
                break;
            case UnitTypes.Status.Poison:    // PoisonResist
                SubBuffStatusRestore(ref poisonResist, changeValue);
                break;
            case UnitTypes.Status.Darkness:  // DarknessResist
                SubBuffStatusRestore(ref darknessResist, changeValue);
                break;
            case UnitTypes.Status.Silence:   // SilenceResist
                SubBuffStatusRestore(ref silenceResist, changeValue);
                break;
            case UnitTypes.Status.Sleep:     // SleepResist
                SubBuffStatusRestore(ref sleepResist, changeValue);
                break;
            case UnitTypes.Status.Fog:       // FogResist
                SubBuffStatusRestore(ref fogResist, changeValue);
                break;
            case UnitTypes.Status.Paralyze:  // ParalyzeResist
                SubBuffStatusRestore(ref paralyzeResist, changeValue);
                break;
            case UnitTypes.Status.Attack:     // Bad-Atack  
                SubBuffStatusRestore(ref attackResist, changeValue);
                break;
            case UnitTypes.Status.Spell:     // Bad-Spell
                SubBuffStatusRestore(ref spellResist, changeValue);
                break;
            case UnitTypes.Status.Bless:     // Bad-Bless 
                SubBuffStatusRestore(ref blessResist, changeValue);
                break;
        }
    }

    /// <summary>
    /// バフ効果付与で上昇したステータス値を返す
    /// </summary>
    /// <param name="status">変更後ステータス</param>
    /// <param name="baseStatus">変更前ステータス</param>
    /// <param name="value">変更値</param>
    /// <param name="isRate">百分率か固定値か</param>
    /// <returns>変化した値 上がったら正数</returns>
    private int SubBuffStatusUp(ref float status, float baseStatus, int value, bool isRate)
    {
        int changeValue = 0;
        // A Rate change is a floored percent of the base but is added to the current value, so
        // repeated calls stack: base 40 at Rate 25 adds 10 each time, going 40, 50, 60.
        if (isRate) // 割合
        {
            // 割合の計算
            changeValue = Mathf.FloorToInt(baseStatus * (value / 100f));
            // 状態変更後代入
            status = status + changeValue;
        }

        else // 固定値
        {
            changeValue = value;
            // 状態変更後代入
            status = status + changeValue;
        }
        return changeValue;
    }
    private int SubBuffStatusUp(ref int status, int baseStatus, int value, bool isRate)
    {
        // Int version with the same rules; the returned change is what a later
        // SubBuffStatusRestore subtracts.
        int changeValue = 0;
        if (isRate) // 割合
        {
            // 割合の計算
            changeValue = Mathf.FloorToInt(baseStatus * (value / 100f));
            // 状態変更後代入
            status = status + changeValue;
        }
        else // 固定値
        {
            changeValue = value;
            // 状態変更後代入
            status = status + changeValue;
        }
        return changeValue;
    }

    /// <summary>
    /// ステージ段階の計算
    /// </summary>
    /// <param name="_stage">ステージ 段階</param>
    /// <param name="_status">ステータス</param>
    /// <param name="_max">ステータスの初期値</param>
    /// <param name="_bse">付与する効果</param>
    private void SetStatusStage(ref int _stage, ref int _status, int _max, BtlStatusEffect _bse)
    {
        // Changes a stat's stage by the effect's stage and then recomputes the stat from base;
        // nothing in this method reads the current stat value.
        Debug.Log("----- SetStatusStage -----");
        Debug.Log(_bse.name + " : " + _bse.kind);
        Debug.Log("今の段階 " + _stage + " 効果で増える段階 " + _bse.stage);
        Debug.Log("重複可能か " + _bse.isOverlap);
        // An overlapping effect always adds its stage. A non-overlapping one adds only while the
        // current stage has not yet reached its own stage, so repeated copies cannot stack. The result
        // is then clamped to -2..2.
        if (_bse.isOverlap)
        {
            _stage += _bse.stage;
        }
        else
        {
            if ((_bse.stage >= 0 && _stage < _bse.stage) || (_bse.stage < 0 && _stage > _bse.stage))
            {
                _stage += _bse.stage;
            }
        }
        if (_stage < MinStage) { _stage = MinStage; }
        if (_stage > MaxStage) { _stage = MaxStage; }
        // A stage back at 0 means the effect no longer changes anything, so it is queued in
        // removeList for AffectedStatusEffects to drop after its loop. Example: powerStage 1 and
        // an overlapping -1 effect give 0, power returns to basePower and the effect is removed.
        if (_stage == 0)
        {
            removeList.Add(_bse);
        }
        Debug.Log("更新後の段階 " + _stage);
        // Records the resulting stage on the effect; StatusEffectsAdd writes each effect's
        // nowStage into the status.inEffect summary.
        _bse.nowStage = _stage;
        // The value is recomputed from base and the new stage rather than adjusted in place, so
        // repeated applications cannot drift.
        StatusStageChange(_stage, ref _status, _max);
    }
    private void SetStatusStage(ref int _stage, ref float _status, float _max, BtlStatusEffect _bse)
    {
        Debug.Log("----- SetStatusStage -----");
        Debug.Log(_bse.name + " : " + _bse.kind);
        Debug.Log("今の段階 " + _stage);
        Debug.Log("効果で増える段階 " + _bse.stage);
        Debug.Log("重複可能か " + _bse.isOverlap);
        // Same stage rules for float stats; the results differ only in StatusStageChange, which
        // rounds the percent up for floats.
        if (_bse.isOverlap)
        {
            _stage += _bse.stage;
        }
        else
        {
            if ((_bse.stage >= 0 && _stage < _bse.stage) || (_bse.stage < 0 && _stage > _bse.stage))
            {
                _stage += _bse.stage;
            }
        }
        if (_stage < MinStage) { _stage = MinStage; }
        if (_stage > MaxStage) { _stage = MaxStage; }
        if (_stage == 0)
        {
            removeList.Add(_bse);
        }
        Debug.Log("更新後の段階 " + _stage);
        _bse.nowStage = _stage;
        StatusStageChange(_stage, ref _status, _max);
    }

    private void SetResistStage(ref int _stage, ref float _status, float _max, BtlStatusEffect _bse)
    {
        // Resist stages always add, with no isOverlap check: a +1 resist effect applied twice
        // reaches stage 2. The sum is clamped to -2..2, and a stage back at 0 queues the effect
        // for removal.
        _stage += _bse.stage;
        if (_stage < MinStage)
        {
            _stage = MinStage;
        }
        if (_stage > MaxStage)
        {
            _stage = MaxStage;
        }
        if (_stage == 0)
        {
            removeList.Add(_bse);
        }
        _bse.nowStage = _stage;
        // ResistStageChange then moves the current resist toward the mark for the new stage.
        ResistStageChange(_stage, ref _status, _max);
    }

    private void ResetStatusStage(UnitTypes.Status _type, bool _isStage = false)
    {
        // Maps a status type to its stage, current and base fields. Stats go through ResetStage
        // and resists through ResetResistStage; types without a case, such as luck or hate, are
        // ignored.
        switch (_type)
        {
            case UnitTypes.Status.Pow:
                ResetStage(ref powerStage, ref power, basePower, _isStage);
                break;
            case UnitTypes.Status.Def:
                ResetStage(ref defenseStage, ref defense, baseDefense, _isStage);
                break;
            case UnitTypes.Status.Int:
                ResetStage(ref intelligenceStage, ref intelligence, baseIntelligence, _isStage);
                break;
            case UnitTypes.Status.Spd:
                ResetStage(ref speedStage, ref speed, baseSpeed, _isStage);
                break;
            case UnitTypes.Status.Critical:
                ResetStage(ref criticalStage, ref critical, baseCritical, _isStage);
                break;
            case UnitTypes.Status.Avoidance:
                ResetStage(ref avoidanceStage, ref avoidance, baseAvoidance, _isStage);
                break;
            case UnitTypes.Status.Accuracy:
                ResetStage(ref accuracyStage, ref accuracy, baseAccuracy, _isStage);
                break;
            case UnitTypes.Status.Fire:
                ResetResistStage(ref fireResistStage, ref fireResist, baseFireResist, _isStage);
                break;
            case UnitTypes.Status.Water:
                ResetResistStage(ref waterResistStage, ref waterResist, baseWaterResist, _isStage);
                break;
            case UnitTypes.Status.Wind:
                ResetResistStage(ref windResistStage, ref windResist, baseWindResist, _isStage);
                break;
            case UnitTypes.Status.Earth:
                ResetResistStage(ref earthResistStage, ref earthResist, baseEarthResist, _isStage);
                break;
            case UnitTypes.Status.Light:
                ResetResistStage(ref lightResistStage, ref lightResist, baseLightResist, _isStage);
                break;
            case UnitTypes.Status.Dark:
                ResetResistStage(ref darkResistStage, ref darkResist, baseDarkResist, _isStage);
                break;
            case UnitTypes.Status.NonElement:
                ResetResistStage(ref nonResistStage, ref nonResist, baseNonResist, _isStage);
                break;
            case UnitTypes.Status.Poison:
                ResetResistStage(ref poisonResistStage, ref poisonResist, basePoisonResist, _isStage);
                break;
            case UnitTypes.Status.Fog:
                ResetResistStage(ref fogResistStage, ref fogResist, baseFogResist, _isStage);
                break;
            case UnitTypes.Status.Silence:
                ResetResistStage(ref silenceResistStage, ref silenceResist, baseSilenceResist, _isStage);
                break;
            case UnitTypes.Status.Darkness:
                ResetResistStage(ref darknessResistStage, ref darknessResist, baseDarknessResist, _isStage);
                break;
            case UnitTypes.Status.Paralyze:
                ResetResistStage(ref paralyzeResistStage, ref paralyzeResist, baseParalyzeResist, _isStage);
                break;
            case UnitTypes.Status.Sleep:
                ResetResistStage(ref sleepResistStage, ref sleepResist, baseSleepResist, _isStage);
                break;
            case UnitTypes.Status.Attack:
                ResetResistStage(ref attackResistStage, ref attackResist, baseAttackResist, _isStage);
                break;
            case UnitTypes.Status.Spell:
                ResetResistStage(ref spellResistStage, ref spellResist, baseSpellResist, _isStage);
                break;
            case UnitTypes.Status.Bless:
                ResetResistStage(ref blessResistStage, ref blessResist, baseBlessResist, _isStage);
                break;
        }
    }

    private void ResetStage(ref int _stage, ref int _status, int _max, bool _isStage = false)
    {
        // With _isStage the stage is zeroed so the value returns to base; without it the stage is
        // kept and the value is recomputed from base, replacing any change a Buff helper made on
        // top.
        if (_isStage)
        {
            _stage = 0;
        }
        StatusStageChange(_stage, ref _status, _max);
    }
    private void ResetStage(ref int _stage, ref float _status, float _max, bool _isStage = false)
    {
        if (_isStage)
        {
            _stage = 0;
        }
        StatusStageChange(_stage, ref _status, _max);
    }
    private void ResetResistStage(ref int _stage, ref float _status, float _max, bool _isStage = false)
    {
        // For resists a kept stage other than 0 only pushes the value toward that stage's mark, so
        // a value already past the mark is left as it is.
        if (_isStage)
        {
            _stage = 0;
        }
        ResistStageChange(_stage, ref _status, _max);
    }

    /// <summary>
    /// ステージ段階でのステータスの計算
    /// </summary>
    /// <param name="_stage">ステージ 段階</param>
    /// <param name="_status">ステータス</param>
    /// <param name="_max">ステータスの初期値</param>
    private void StatusStageChange(int _stage, ref int _status, int _max)
    {
        // The value is base plus or minus a floored percent of base, with the percent taken from
        // status.Stage1Magni or Stage2Magni. Example, if Stage1Magni were 25: basePower 103 at
        // stage 1 gives 103 + FloorToInt(25.75) = 128, and at stage -1 gives 78. A stage outside
        // -2..2 leaves the value untouched.
        switch (_stage)
        {
            case -2: // 下がる2段階
                _status = _max - Mathf.FloorToInt(_max * (status.Stage2Magni / 100f));
                break;
            case -1: // 下がる1段階
                _status = _max - Mathf.FloorToInt(_max * (status.Stage1Magni / 100f));
                break;
            case 0: // ステージ効果なし
                _status = _max;
                break;
            case 1: // 上がる1段階
                _status = _max + Mathf.FloorToInt(_max * (status.Stage1Magni / 100f));
                break;
            case 2: // 上がる2段階
                _status = _max + Mathf.FloorToInt(_max * (status.Stage2Magni / 100f));
                break;
        }
    }
    private void StatusStageChange(int _stage, ref float _status, float _max)
    {
        // The float version rounds the percent up with Mathf.Ceil instead of flooring. Example, if
        // Stage1Magni were 25: base critical 10 at stage 1 gives 10 + Ceil(2.5) = 13, and at stage
        // -1 gives 7.
        switch (_stage)
        {
            case -2: // 下がる2段階
                _status = _max - Mathf.Ceil(_max * (status.Stage2Magni / 100f));
                break;
            case -1: // 下がる1段階
                _status = _max - Mathf.Ceil(_max * (status.Stage1Magni / 100f));
                break;
            case 0: // ステージ効果なし
                _status = _max;
                break;
            case 1: // 上がる1段階
                _status = _max + Mathf.Ceil(_max * (status.Stage1Magni / 100f));
                break;
            case 2: // 上がる2段階
                _status = _max + Mathf.Ceil(_max * (status.Stage2Magni / 100f));
                break;
        }
    }
    private void ResistStageChange(int _stage, ref float _status, float _max)
    {
        // Stage -1 lowers the value to at most -50, stage -2 to at most -75, stage 1 raises it to
        // at least 50 and stage 2 to at least 75, and stage 0 restores the base. Example:
        // fireResist 20 becomes 50 at stage 1 and -50 at stage -1, while 80 stays 80 at stage 2.
        switch (_stage)
        {
            case -2: // 下がる2段階
                if (_status > -75)
                {
                    _status = -75;
                }
                break;
            case -1: // 下がる1段階
                if (_status > -50)
                {
                    _status = -50;
                }
                break;
            case 0: // ステージ効果なし
                _status = _max;
                break;
            case 1: // 上がる1段階
                if (_status < StageResist1Magni)
                {
                    _status = StageResist1Magni;
                }
                break;
            case 2: // 上がる2段階
                if (_status < StageResist2Magni)
                {
                    _status = StageResist2Magni;
                }
                break;
        }
    }


    private int SubBuffStatusDown(ref float status, float baseStatus, int value, bool isRate)
    {
        // Mirror of SubBuffStatusUp: the floored percent of the base is subtracted from the
        // current value and returned negated, so SubBuffStatusRestore can undo it by subtraction.
        // Example: base 40, current 40, Rate 25 leaves 30 and returns -10.
        int changeValue = 0;
        if (isRate) // 割合
        {
            // 割合の計算
            changeValue = Mathf.FloorToInt(baseStatus * (value / 100f));
            // 状態変更後代入
            status = status - changeValue;
        }

        else // 固定値
        {
            changeValue = value;
            // 状態変更後代入
            status = status - changeValue;
        }
        return -changeValue;
    }
    private int SubBuffStatusDown(ref int status, int baseStatus, int value, bool isRate)
    {
        // Int version with the same rules and the same negated return.
        int changeValue = 0;
        if (isRate) // 割合
        {
            // 割合の計算
            changeValue = Mathf.FloorToInt(baseStatus * (value / 100f));
            // 状態変更後代入
            status = status - changeValue;
        }

        else // 固定値
        {
            changeValue = value;
            // 状態変更後代入
            status = status - changeValue;
        }
        return -changeValue;
    }

    private void SubBuffStatusRestore(ref float status, int changeValue)
    {
        // Subtracting the stored change undoes a raise (positive change) or a cut (negative
        // change) alike.
        status = status - changeValue;
    }
    private void SubBuffStatusRestore(ref int status, int changeValue)
    {
        status = status - changeValue;
    }

    /// <summary>
    /// ひとつのバフやデバフ効果を付与する
    /// </summary>
    /// <param name="se"></param>
    public bool AddStatusEffect(BtlStatusEffect se, bool _isInvoke = true)
    {
        // 即時効果
        if (se.turn == 0)
        {
            // An effect with 0 turns is an instant action such as a cure or a clear: it runs at
            // once without a chance roll, is never stored, and this method reports false.
            InvokeStatusEffects(se);
            return false;
        }
        // Chance and ailment-resist roll; on failure nothing changes.
        if (!CheckAddStatusEffect(se))
        {
            return false;
        }
        // CheckUpdateStatusEffects returns true on every path, so isAffected is always set here.
        // On the way it undoes and removes an applied effect of the same kind and may hand its
        // remaining turns to this one.
        if (CheckUpdateStatusEffects(se))
        {
            // ターン減少対象になったらtrue
            se.isAffected = true;
        }
        // The effect is appended first and applied second. AffectedStatusEffects applies only
        // entries not yet applied, so with _isInvoke false the effect waits, marked isAffected,
        // for a later AffectedStatusEffects call.
        StatusEffectsAdd(se);
        if (_isInvoke)
        {
            AffectedStatusEffects();
        }
        return true;
    }
    /// <summary>
    /// ひとつのバフやデバフを計算する
    /// effect phaseでも利用
    /// </summary>
    /// <param name="se"></param>
    public bool CalcAddStatusEffect(BtlStatusEffect se, bool _isInvoke = true)
    {
        // 即時効果
        if (se.turn == 0)
        {
            // Same flow as AddStatusEffect, except that an instant effect reports true here.
            InvokeStatusEffects(se);
            return true;
        }
        // バフ・デバフ付与判定
        if (!CheckAddStatusEffect(se))
        {
            return false;
        }
        if (CheckUpdateStatusEffects(se))
        {
            // ターン減少対象になったらtrue
            se.isAffected = true;
        }
        StatusEffectsAdd(se);
        if (_isInvoke)
        {
            AffectedStatusEffects();
        }
        return true;
    }

    public bool CalcAddStatusEffectNoCheck(BtlStatusEffect se, bool _isInvoke = true)
    {
        // 即時効果
        if (se.turn == 0)
        {
            InvokeStatusEffects(se);
            return true;
        }
        // Same as CalcAddStatusEffect without the chance and resist roll, so the effect is always
        // added.
        if (CheckUpdateStatusEffects(se))
        {
            // ターン減少対象になったらtrue
            se.isAffected = true;
        }
        StatusEffectsAdd(se);
        if (_isInvoke)
        {
            AffectedStatusEffects();
        }
        return true;
    }

    // 複数のバフやデバフ効果を付与する
    public void AddStatusEffects(List<BtlStatusEffect> ses)
    {
        // Each effect is added without being applied, and one AffectedStatusEffects call at the
        // end applies every pending entry together. Effects that fail their own roll are skipped
        // one by one.
        foreach (BtlStatusEffect se in ses)
        {
            this.AddStatusEffect(se, false);
        }
        AffectedStatusEffects();
    }

    // ひとつのバフやデバフ効果を判定なしで付与する
    public bool AddStatusEffectNoCheck(BtlStatusEffect se, bool _isInvoke = true)
    {
        // 即時効果
        if (se.turn == 0)
        {
            // Skips the chance and resist roll; like AddStatusEffect, an instant effect is run and
            // false is returned.
            InvokeStatusEffects(se);
            return false;
        }
        if (CheckUpdateStatusEffects(se))
        {
            // ターン減少対象になったらtrue
            se.isAffected = true;
        }
        StatusEffectsAdd(se);
        if (_isInvoke)
        {
            AffectedStatusEffects();
        }
        return true;
    }
    // 複数のバフやデバフ効果を付与する
    public void AddStatusEffectsNoCheck(List<BtlStatusEffect> ses)
    {
        Debug.Log("ses リスト数 = " + ses.Count);
        foreach (BtlStatusEffect se in ses)
        {
            // Every effect is added without being applied, then all pending entries are applied in
            // one pass.
            this.AddStatusEffectNoCheck(se, false);
        }
        AffectedStatusEffects();
    }

    // Effect付与
    private void StatusEffectsAdd(BtlStatusEffect se)
    {
        Debug.Log("<color=lime>StatusEffectsAdd !!!! 追加</color>" + se.kind);
        // After each addition status.inEffect is rebuilt from scratch as id,turn,nowStage entries
        // ending in colons. Example: effect 12 with 3 turns at stage 1 and effect 40 with 2 turns
        // at stage 0 give "12,3,1:40,2,0:". The new entry's nowStage is written before
        // AffectedStatusEffects sets it.
        statusEffects.Add(se);
        status.inEffect = string.Empty;
        foreach (BtlStatusEffect statuseffect in statusEffects)
        {
            status.inEffect += statuseffect.id.ToString() + "," + statuseffect.turn + "," + statuseffect.nowStage + ":";
        }
    }


    // ターン減算
    public void UpdateTurnStatusEffects()
    {
        // Expired effects are collected and removed after the loop, because statusEffects cannot
        // be changed while it is being enumerated.
        List<BtlStatusEffect> statusEffectRemove = new List<BtlStatusEffect>();
        foreach (BtlStatusEffect se in statusEffects)
        {
            // A turn count of 99 marks an effect that never counts down.
            if (se.turn == 99)
            {
                continue;
            }
            // Example: turn 1 drops to 0, so the effect is undone with its stage zeroed and queued
            // for removal; turn 3 drops to 2 and stays.
            se.turn = se.turn - 1;
            if (se.turn <= 0)
            {
                RestoreStatusEffects(se, true);
                statusEffectRemove.Add(se);
            }
        }
        foreach (BtlStatusEffect removeData in statusEffectRemove)
        {
            StatusEffectsRemoveAt(removeData);
        }
        // After expiry, entries not yet marked are checked again and every pending entry is
        // applied, so an effect still waiting to be applied takes hold here.
        UpdateStatusEffects();
        AffectedStatusEffects();
    }

    /// <summary>
    /// [UpdateTurnStatusEffects]呼び出されたときに
    /// ターン更新対象になるつけたばかりの状態異常
    /// バフ・デバフは除く
    /// を治す
    /// </summary>
    private void UpdateStatusEffects()
    {
        // CheckUpdateStatusEffects returns true on every path, so each entry not yet marked
        // isAffected is marked here.
        foreach (BtlStatusEffect se in statusEffects)
        {
            if (!se.isAffected)
            {// ターン更新対象でない場合
                if (CheckUpdateStatusEffects(se))
                {
                    // ターン減少対象になったらtrue
                    se.isAffected = true;
                }
            }
        }
    }

    /// <summary>
    /// スキル効果の発動
    /// </summary>
    private void InvokeStatusEffects(BtlStatusEffect se)
    {
        Debug.Log("<color=lime>InvokeStatusEffects</color>");
        // Dead units ignore instant effects.
        if (isDead)
        {
            return;
        }
        int value = (int)se.value;
        int valueType = (int)se.valueType;

        switch (se.kind)
        {
            case BtlStatusEffect.Kind.AntiPoison:   // 毒解除
                // Each single cure hands the ailment kind to CheckRemoveStatusAbnormal.
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Poison);
                break;
            case BtlStatusEffect.Kind.AntiFog:      // 霧解除
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Fog);
                break;
            case BtlStatusEffect.Kind.AntiSilence:  // 沈黙解除
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Silence);
                break;
            case BtlStatusEffect.Kind.AntiSleep:    // 睡眠解除
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Sleep);
                break;
            case BtlStatusEffect.Kind.AntiParalysis:// 麻痺解除
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Paralysis);
                break;
            case BtlStatusEffect.Kind.AntiDarkness: // 暗闇解除
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Darkness);
                break;
            case BtlStatusEffect.Kind.AntiAbnormalAll:     // 状態異常解除 毒・霧・沈黙・睡眠・麻痺・暗闇
                // Clears the six ailments one after another.
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Poison);
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Fog);
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Silence);
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Sleep);
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Paralysis);
                CheckRemoveStatusAbnormal(BtlStatusEffect.Kind.Darkness);
                break;
            case BtlStatusEffect.Kind.ClearAllStatusEffects:
                // Zeroes each listed stat and resist stage, putting its value back to base, and
                // removes one effect of each matching kind, whether the stage was up or down. The
                // non-element resist, accuracy and avoidance are not in the list. HP and SP
                // regeneration effects are removed last.
                RestoreStatusEffects(BtlStatusEffect.Kind.PowerUp, UnitTypes.Status.Pow);// 攻撃力UP解除
                RestoreStatusEffects(BtlStatusEffect.Kind.DefenseUp, UnitTypes.Status.Def);// 防御力UP解除
                RestoreStatusEffects(BtlStatusEffect.Kind.IntUp, UnitTypes.Status.Int); // 知力UP 解除
                RestoreStatusEffects(BtlStatusEffect.Kind.SpeedUp, UnitTypes.Status.Spd); // 素早さUP解除
                RestoreStatusEffects(BtlStatusEffect.Kind.CriticalUp, UnitTypes.Status.Critical);// 会心UP
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistFireUp, UnitTypes.Status.Fire);// 炎属性
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistWaterUp, UnitTypes.Status.Water);// 水属性
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistWindUp, UnitTypes.Status.Wind);// 風属性
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistEarthUp, UnitTypes.Status.Earth);// 地属性
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistDarkUp, UnitTypes.Status.Dark);// 闇属性
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistLightUp, UnitTypes.Status.Light);// 光属性
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistPoisonUp, UnitTypes.Status.Poison);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistSilenceUp, UnitTypes.Status.Silence);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistSleepUp, UnitTypes.Status.Sleep);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistFogUp, UnitTypes.Status.Fog);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistParalysisUp, UnitTypes.Status.Paralyze);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistDarknessUp, UnitTypes.Status.Darkness);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistAttackUp, UnitTypes.Status.Attack);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistSpellUp, UnitTypes.Status.Spell);
                RestoreStatusEffects(BtlStatusEffect.Kind.ResistBlessUp, UnitTypes.Status.Bless);    // 状態異常耐性の解除
                RemoveStatusEffectKindAll(BtlStatusEffect.Kind.HealHp);
                RemoveStatusEffectKindAll(BtlStatusEffect.Kind.HealSp);
                break;
            case BtlStatusEffect.Kind.ClearAllDebuff:
                // Only stages below 0 are cleared, so buffs survive: a powerStage of -1 is reset
                // and one PowerUp effect removed, while a powerStage of 2 is left alone.
                if (powerStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.PowerUp, UnitTypes.Status.Pow);// 攻撃力UP解除
                }
                if (defenseStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.DefenseUp, UnitTypes.Status.Def);// 防御力UP解除
                }
                if (intelligenceStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.IntUp, UnitTypes.Status.Int); // 知力UP 解除
                }
                if (speedStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.SpeedUp, UnitTypes.Status.Spd); // 素早さUP解除
                }
                if (criticalStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.CriticalUp, UnitTypes.Status.Critical);// 会心UP
                }
                if (fireResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistFireUp, UnitTypes.Status.Fire);// 炎属性
                }
                if (waterResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistWaterUp, UnitTypes.Status.Water);// 水属性
                }
                if (windResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistWindUp, UnitTypes.Status.Wind);// 風属性
                }
                if (earthResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistEarthUp, UnitTypes.Status.Earth);// 地属性
                }
                if (darkResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistDarkUp, UnitTypes.Status.Dark);// 闇属性
                }
                if (lightResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistLightUp, UnitTypes.Status.Light);// 光属性
                }
                if (poisonResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistPoisonUp, UnitTypes.Status.Poison);
                }
                if (silenceResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistSilenceUp, UnitTypes.Status.Silence);
                }
                if (sleepResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistSleepUp, UnitTypes.Status.Sleep);
                }
                if (fogResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistFogUp, UnitTypes.Status.Fog);
                }
                if (paralyzeResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistParalysisUp, UnitTypes.Status.Paralyze);
                }
                if (darknessResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistDarknessUp, UnitTypes.Status.Darkness);
                }
                if (attackResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistAttackUp, UnitTypes.Status.Attack);
                }
                if (spellResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistSpellUp, UnitTypes.Status.Spell);
                }
                if (blessResistStage < 0)
                {
                    RestoreStatusEffects(BtlStatusEffect.Kind.ResistBlessUp, UnitTypes.Status.Bless);    // 状態異常耐性の解除
                }
                break;
        }
    }

    // ターンを減算不要の場合
    // バフ・デバフ時でターン経過でいらないエフェクト停止を入れるなら、
    // ターン数を参照せず段階で参照する
    private bool IsAffectedTurn(BtlStatusEffect _se)
    {
        // Reads the current stage of the stat or resist the new effect targets; kinds without a
        // case count as stage 0 and always return true.
        int _stage = 0;
        switch (_se.kind)
        {
            case BtlStatusEffect.Kind.PowerUp:    // 攻撃力段階
                _stage = powerStage;
                break;
            case BtlStatusEffect.Kind.DefenseUp:   // 防御力段階
                _stage = defenseStage;
                break;
            case BtlStatusEffect.Kind.SpeedUp: // すばやさ段階
                _stage = speedStage;
                break;
            case BtlStatusEffect.Kind.IntUp: // 知力段階
                _stage = intelligenceStage;
                break;
            case BtlStatusEffect.Kind.ResistFireUp:      // ResistFire  2:FIRE 火
                _stage = fireResistStage;
                break;
            case BtlStatusEffect.Kind.ResistWaterUp:     // ResistWater 3:WATER 水
                _stage = waterResistStage;
                break;
            case BtlStatusEffect.Kind.ResistWindUp:      // ResistWind  4:WIND 風
                _stage = windResistStage;
                break;
            case BtlStatusEffect.Kind.ResistEarthUp:     // ResistEarth 5:Earth 土
                _stage = earthResistStage;
                break;
            case BtlStatusEffect.Kind.ResistLightUp:     // ResistLight 6:Light 光
                _stage = lightResistStage;
                break;
            case BtlStatusEffect.Kind.ResistDarkUp:      // ResistDark  7:Darkness 闇
                _stage = darkResistStage;
                break;
            case BtlStatusEffect.Kind.ResistNonUp:        //無属性
                _stage = nonResistStage;
                break;
            case BtlStatusEffect.Kind.ResistPoisonUp:    // 毒耐性
                _stage = poisonResistStage;
                break;
            case BtlStatusEffect.Kind.ResistFogUp:       // 霧耐性
                _stage = fogResistStage;
                break;
            case BtlStatusEffect.Kind.ResistSilenceUp:   // 沈黙耐性
                _stage = silenceResistStage;
                break;
            case BtlStatusEffect.Kind.ResistSleepUp:     // 睡眠耐性
                _stage = sleepResistStage;
                break;
            case BtlStatusEffect.Kind.ResistParalysisUp:  // 麻痺耐性
                _stage = paralyzeResistStage;
                break;
            case BtlStatusEffect.Kind.ResistDarknessUp:  // 暗闇耐性
                _stage = darknessResistStage;
                break;
            case BtlStatusEffect.Kind.ResistAttackUp:      // 絶命のステージ
                _stage = attackResistStage;
                break;
            case BtlStatusEffect.Kind.ResistSpellUp:      // 神罰のステージ
                _stage = spellResistStage;
                break;
            case BtlStatusEffect.Kind.ResistBlessUp:      // みがわり封じのステージ
                _stage = blessResistStage;
                break;
        }

        // When the new stage opposes the current one, the result tells whether the sum crosses to
        // the new effect's side. Example: powerStage 2 and a -1 effect sum to 1, so false is
        // returned and the new effect takes the old one's remaining turns; powerStage 1 and a -2
        // effect sum to -1, so it keeps its own. Same-sign or zero stages return true.
        int _stageInfo = _stage + _se.stage;
        if (_stage > 0 && _se.stage < 0)
        {
            return _stageInfo < 0;
        }
        if (_stage < 0 && _se.stage > 0)
        {
            return _stageInfo > 0;
        }
        Debug.Log("ターン更新");
        return true;
    }

    /// <summary>
    /// バフ・デバフ
    /// </summary>
    private void AffectedStatusEffects()
    {
        Debug.Log("AffectedStatusEffects() バフ・デバフの反映 ");
        foreach (BtlStatusEffect se in statusEffects)
        {
            // Each effect is applied once: only entries marked isAffected and not yet
            // isAffectedSuccess are handled, and the success flag is set before the switch, so
            // kinds without a case are also marked done.
            if (se.isAffected && !se.isAffectedSuccess)
            {
                int value = (int)se.value;
                int valueType = (int)se.valueType;
                // Ratio and RatioOverlap both count as percent; isRate and value are used only by
                // the Darkness case.
                bool isRate = se.valueType == BtlStatusEffect.vType.Ratio || se.valueType == BtlStatusEffect.vType.RatioOverlap;
                int addValue = 0;

                se.isAffectedSuccess = true;
                switch (se.kind)
                {
                    case BtlStatusEffect.Kind.PowerUp: // power 攻撃力
                        // Stat buffs and debuffs both arrive as the Up kinds; the sign of the
                        // effect's stage decides the direction.
                        SetStatusStage(ref powerStage, ref power, basePower, se);
                        break;
                    case BtlStatusEffect.Kind.DefenseUp: // defense 防御力
                        SetStatusStage(ref defenseStage, ref defense, baseDefense, se);
                        break;
                    case BtlStatusEffect.Kind.SpeedUp: // speed すばやさ
                        SetStatusStage(ref speedStage, ref speed, baseSpeed, se);
                        break;
                    case BtlStatusEffect.Kind.IntUp: // intelligence 知力
                        SetStatusStage(ref intelligenceStage, ref intelligence, baseIntelligence, se);
                        break;
                    case BtlStatusEffect.Kind.ResistFireUp:     // 炎属性
                        SetResistStage(ref fireResistStage, ref fireResist, baseFireResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistWaterUp:     // 水属性
                        SetResistStage(ref waterResistStage, ref waterResist, baseWaterResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistWindUp:     // 風属性
                        SetResistStage(ref windResistStage, ref windResist, baseWindResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistEarthUp:     // 地属性
                        SetResistStage(ref earthResistStage, ref earthResist, baseEarthResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistLightUp:     // 光属性
                        SetResistStage(ref lightResistStage, ref lightResist, baseLightResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistDarkUp:     // 闇属性
                        SetResistStage(ref darkResistStage, ref darkResist, baseDarkResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistNonUp:       // 無属性
                        SetResistStage(ref nonResistStage, ref nonResist, baseNonResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistPoisonUp:     // 毒耐性
                        SetResistStage(ref poisonResistStage, ref poisonResist, basePoisonResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistFogUp:   // 霧耐性
                        SetResistStage(ref fogResistStage, ref fogResist, baseFogResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistSilenceUp:   // 沈黙耐性
                        SetResistStage(ref silenceResistStage, ref silenceResist, baseSilenceResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistSleepUp:     // 睡眠耐性
                        SetResistStage(ref sleepResistStage, ref sleepResist, baseSleepResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistParalysisUp:  // 麻痺耐性
                        SetResistStage(ref paralyzeResistStage, ref paralyzeResist, baseParalyzeResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistDarknessUp:   // 暗闇耐性
                        SetResistStage(ref darknessResistStage, ref darknessResist, baseDarknessResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistAttackUp:      // 絶命のステージ
                        SetResistStage(ref attackResistStage, ref attackResist, baseAttackResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistSpellUp:      // 神罰のステージ
                        SetResistStage(ref spellResistStage, ref spellResist, baseSpellResist, se);
                        break;
                    case BtlStatusEffect.Kind.ResistBlessUp:      // みがわり封じのステージ
                        SetResistStage(ref blessResistStage, ref blessResist, baseBlessResist, se);
                        break;
                    case BtlStatusEffect.Kind.Darkness:   // 闇

                        // Darkness cuts accuracy from baseAccuracy by its value, and the negative
                        // change is kept in addValue.
                        addValue = BuffStatusDown(UnitTypes.Status.Accuracy, value, isRate);
                        break;
                    case BtlStatusEffect.Kind.DamageDouble:   // ダメージ2倍

                        // DamageDouble changes no stat here; it is only marked as applied.
                        break;
                }
                se.addValue = addValue;
            }
        }
        // 無効になったステータスを削除
        foreach (var remove in removeList)
        {
            statusEffects.Remove(remove);
        }
        removeList.Clear();
    }

    /// <summary>
    /// 状態回復を行う 
    /// </summary>
    private void RestoreStatusEffects(BtlStatusEffect.Kind _kind, UnitTypes.Status _status)
    {
        // Zeroes the stage so the value returns to base, then removes one effect of the kind.
        ResetStatusStage(_status, true);
        RemoveStatusEffectKindAll(_kind);
    }
    /// <summary>
    /// バフ効果の時間が0になったら状態回復を行う 
    /// </summary>
    private void RestoreStatusEffects(BtlStatusEffect _statusEffect, bool _isStage = false)
    {
        Debug.Log("_statusEffect.isAffectedSuccess " + _statusEffect.isAffectedSuccess);
        // Only an applied effect is undone; one still waiting in the list changed nothing, so
        // there is nothing to restore.
        if (_statusEffect.isAffectedSuccess)
        {
            int addValue = _statusEffect.addValue;
            Debug.Log("_statusEffect.kind " + _statusEffect.kind);
            switch (_statusEffect.kind)
            {
                case BtlStatusEffect.Kind.PowerUp:    // 攻撃力UP解除
                    // With _isStage the stage is zeroed and the value goes back to base, as on
                    // expiry. Without it the stage stays and only the value is recomputed, as when
                    // CheckUpdateStatusEffects replaces an effect and the new one then adds its
                    // stage on top.
                    ResetStatusStage(UnitTypes.Status.Pow, _isStage);
                    break;
                case BtlStatusEffect.Kind.DefenseUp:  // 防御力UP解除
                    ResetStatusStage(UnitTypes.Status.Def, _isStage);
                    break;
                case BtlStatusEffect.Kind.SpeedUp:   // すばやさ解除
                    ResetStatusStage(UnitTypes.Status.Spd, _isStage);
                    break;
                case BtlStatusEffect.Kind.IntUp:    // 知力解除
                    ResetStatusStage(UnitTypes.Status.Int, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistFireUp:     // 炎属性解除
                    ResetStatusStage(UnitTypes.Status.Fire, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistWaterUp:     // 水属性解除
                    ResetStatusStage(UnitTypes.Status.Water, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistWindUp:     // 風属性解除
                    ResetStatusStage(UnitTypes.Status.Wind, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistEarthUp:     // 地属性解除
                    ResetStatusStage(UnitTypes.Status.Earth, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistLightUp:     // 光属性解除
                    ResetStatusStage(UnitTypes.Status.Light, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistDarkUp:     // 闇属性解除
                    ResetStatusStage(UnitTypes.Status.Dark, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistNonUp:       // 無属性解除
                    ResetStatusStage(UnitTypes.Status.NonElement, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistPoisonUp:     // 毒解除
                    ResetStatusStage(UnitTypes.Status.Poison, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistFogUp:   // 霧解除
                    ResetStatusStage(UnitTypes.Status.Fog, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistSilenceUp:   // 沈黙解除
                    ResetStatusStage(UnitTypes.Status.Silence, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistSleepUp:     // 睡眠解除
                    ResetStatusStage(UnitTypes.Status.Sleep, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistParalysisUp:  // 麻痺解除
                    ResetStatusStage(UnitTypes.Status.Paralyze, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistDarknessUp:   // 暗闇解除
                    ResetStatusStage(UnitTypes.Status.Darkness, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistAttackUp:   // 絶命のステージ解除
                    ResetStatusStage(UnitTypes.Status.Attack, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistSpellUp:   // 神罰のステージ解除
                    ResetStatusStage(UnitTypes.Status.Spell, _isStage);
                    break;
                case BtlStatusEffect.Kind.ResistBlessUp:   // みがわり封じのステージ解除
                    ResetStatusStage(UnitTypes.Status.Bless, _isStage);
                    break;

                case BtlStatusEffect.Kind.Darkness:
                case BtlStatusEffect.Kind.AntiDarkness:     // 暗闇解除
                    Debug.Log("<color=cyan>暗闇解除!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
                    Debug.Log("baseAccuracy " + baseAccuracy);
                    // Ending or curing darkness puts accuracy back to base, undoing the drop
                    // AccuracyDown made.
                    accuracy = baseAccuracy;
                    break;
                case BtlStatusEffect.Kind.IronMass:     // 根性
                    break;
            }
        }
    }
    /// <summary>
    /// バフ・デバフの配列に反映
    /// </summary>
    /// <param name="_removeData"></param>
    private void StatusEffectsRemoveAt(BtlStatusEffect _removeData)
    {
        Debug.Log("<color=red>バフ・デバフを解除</color>");
        // Removes the effect and rebuilds status.inEffect, here as ids alone each followed by a
        // comma, for example "12,40,". Callers must not be enumerating statusEffects when this
        // runs, since it changes the list.
        statusEffects.Remove(_removeData);
        status.inEffect = string.Empty;
        foreach (BtlStatusEffect statuseffect in statusEffects)
        {
            status.inEffect += statuseffect.id.ToString() + ",";
        }
    }




    /// <summary>
    /// 状態異常解除
    /// </summary>
    public void CheckRemoveStatusAbnormal(BtlStatusEffect.Kind effect)
    {
        Debug.Log("状態異常の解除 kind = " + effect);
        int _effect = (int)effect;
        var _attAlert = (int)BtlStatusEffect.Kind.AntiPoison;
        var _attAct = (int)BtlStatusEffect.Kind.AntiAttackUp;
        // Acts only on kinds whose enum number lies between AntiPoison and AntiAttackUp inclusive;
        // any other kind returns without change. Which kinds that covers depends on the order of
        // BtlStatusEffect.Kind.
        if (_effect >= _attAlert && _effect <= _attAct)
        {
            if (_effect == (int)BtlStatusEffect.Kind.AntiFog && HasStatusEffect(BtlStatusEffect.Kind.Fog))
            {
                // Clearing fog from a fogged unit sets isResultSkip on the unit's control object.
                status.ctrl.isResultSkip = true;
            }
            if (_effect == (int)BtlStatusEffect.Kind.AntiDarkness)
            {
                accuracy = baseAccuracy;
            }
            // Removes one effect whose kind equals the kind passed in.
            RemoveStatusEffectKindAll(effect);
        }
    }

    public void RemoveStatusEffectKindAll(BtlStatusEffect.Kind _kind)
    {
        // This local list shadows the removeList field. The break stops at the first match, so at
        // most one effect is removed per call, and removal happens after the loop so the list is
        // not changed while being enumerated.
        List<BtlStatusEffect> removeList = new List<BtlStatusEffect>();
        foreach (BtlStatusEffect se in statusEffects)
        {
            if (se.kind == _kind)
            {
                removeList.Add(se);
                break;
            }
        }
        foreach (BtlStatusEffect removeData in removeList)
        {
            // Curing blindness puts accuracy back, as its expiry does.
            if (removeData.kind == BtlStatusEffect.Kind.Darkness)
            {
                RestoreStatusEffects(removeData);
            }
            // Removal also rebuilds the status.inEffect summary.
            StatusEffectsRemoveAt(removeData);
        }
    }

    /// <summary>
    /// バフ・デバフの付与の確率より成功失敗を返す
    /// 状態異常のときはレジストによっても失敗を返す
    /// </summary>
    /// <param name="se"></param>
    public bool CheckAddStatusEffect(BtlStatusEffect se)
    {
        float rate = se.rate;
        // The roll covers 0..100 inclusive and passes at or below rate: rate 100 always passes,
        // rate 30 about 30 percent of the time, and rate 0 only on an exact 0.
        float random = UnityEngine.Random.Range(0f, 100f);
        bool checkResult = random <= rate;
        if (!checkResult)
        {
            Debug.Log("random : " + random + " 付与できない");
            return false;
        }
        //状態異常時レジストの判定
        if (se.kind == BtlStatusEffect.Kind.Poison || se.kind == BtlStatusEffect.Kind.Silence || se.kind == BtlStatusEffect.Kind.Sleep
            || se.kind == BtlStatusEffect.Kind.Fog || se.kind == BtlStatusEffect.Kind.Paralysis
            || se.kind == BtlStatusEffect.Kind.Sick || se.kind == BtlStatusEffect.Kind.Darkness
            || se.kind == BtlStatusEffect.Kind.Slow)
        {
            // Sick and Slow take this branch but have no resist case, so their resist stays 0 and
            // they are never resisted.
            float resist = 0.0f;

            switch (se.kind)
            {
                case BtlStatusEffect.Kind.Poison:
                    resist = poisonResist;
                    break;
                case BtlStatusEffect.Kind.Darkness:
                    resist = darknessResist;
                    break;
                case BtlStatusEffect.Kind.Silence:
                    resist = silenceResist;
                    break;
                case BtlStatusEffect.Kind.Sleep:
                    resist = sleepResist;
                    break;
                case BtlStatusEffect.Kind.Fog:
                    resist = fogResist;
                    break;
                case BtlStatusEffect.Kind.Paralysis:
                    resist = paralyzeResist;
                    break;
            }

            Debug.Log("resist : " + resist);

            // A resist of 100 or more blocks without a roll; above 0, a second roll below the
            // resist blocks. Example: poisonResist 40 with a roll of 25 resists, and with 60 the
            // poison lands. A resist of 0 or below never blocks.
            if (resist >= 100)
            {
                return false;
            }
            if (resist > 0)
            {
                random = UnityEngine.Random.Range(0f, 100f);
                Debug.Log("random : " + random);
                if (random < resist)
                {
                    Debug.Log("random : " + random + " レジスト");
                    return false;
                }
            }
        }
        return true;
    }



    /// <summary>
    /// 効果付与時に戦闘計算に関わるデータを更新する
    /// ターン数の更新の必要性を判断する
    /// デフォルトエフェクトは上書き不可
    /// </summary>
    /// <param name="statusEffect">変更後の状態異常・バフ・デバフ効果</param>
    public bool CheckUpdateStatusEffects(BtlStatusEffect statusEffect)
    {
        // Finds the first listed effect of the same kind. If it was applied, its effect is undone
        // with its stage kept, its flags and addValue are cleared, and it is removed so the new
        // effect replaces it; IsAffectedTurn decides whether the new effect inherits its turns.
        List<BtlStatusEffect> removeLists = new List<BtlStatusEffect>();

        Debug.Log("追加する効果 kind " + statusEffect.kind);
        Debug.Log("現在効果中の効果リスト数 " + statusEffects.Count);
        foreach (BtlStatusEffect se in statusEffects)
        {
            Debug.Log("現在効果中の kind " + se.kind);
            if (se.kind == statusEffect.kind)
            {
                Debug.Log("同じkindの効果がある ");
                // An entry of the same kind that was never applied is left in the list, and the
                // method still returns true.
                if (se.isAffectedSuccess)
                {
                    Debug.Log("すでに反映している同じkindの効果を解除");
                    RestoreStatusEffects(se);
                    se.isAffectedSuccess = false;
                    se.isAffected = false;
                    se.addValue = 0;
                    // Example: PowerUp at stage 2 with 1 turn left and a new -1 effect:
                    // IsAffectedTurn is false, so the new effect runs for 1 turn, while a new +1
                    // effect keeps its own turns.
                    if (!IsAffectedTurn(statusEffect))
                    {
                        // すでにかかっているバフ・デバフの残りターンをもらう
                        statusEffect.turn = se.turn;
                    }
                    Debug.Log("statusEffect.isOverlap " + statusEffect.isOverlap);

                    removeLists.Add(se);
                }
                foreach (BtlStatusEffect removeData in removeLists)
                {
                    this.StatusEffectsRemoveAt(removeData);
                }
                // Returns true once the first same-kind entry is handled, and also when there is
                // none, so callers always mark the new effect.
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// 成功失敗
    /// </summary>
    public bool Probability(float _rate)
    {
        // Same inclusive 0..100 roll as CheckAddStatusEffect: 100 always succeeds and 0 succeeds
        // only on an exact 0.
        float _random = UnityEngine.Random.Range(0f, 100f);
        return _random <= _rate;
    }

    public BtlStatusEffect GetBtlStatusEffect(int _id)
    {
        // Returns the first effect with the id, or null when none matches.
        foreach (BtlStatusEffect effect in statusEffects)
        {
            if (effect.id == _id)
            {
                return effect;
            }
        }
        return null;
    }

    public BtlStatusEffect GetBtlStatusEffect(BtlStatusEffect.Kind _kind)
    {
        Debug.Log("statusEffects.Count " + statusEffects.Count);
        // Returns the first effect of the kind, or null when none matches.
        foreach (BtlStatusEffect effect in statusEffects)
        {
            Debug.Log(effect.kind + "effectName " + effect.effectName);
            if (effect.kind == _kind)
            {
                return effect;
            }
        }
        return null;
    }

    public bool HasStatusEffect(BtlStatusEffect.Kind kind)
    {
        // True if any listed effect has the kind, whatever its turn count.
        foreach (BtlStatusEffect se in statusEffects)
        {
            if (se.kind == kind)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// チェック状態異常
    /// </summary>
    /// <param name="_kind"></param>
    /// <returns></returns>
    public bool IsAbnormal(BtlStatusEffect.Kind _kind)
    {
        // Classifies the kind only and does not look at the list: the six ailments count, while
        // Sick and Slow do not.
        if (_kind == BtlStatusEffect.Kind.Poison
        || _kind == BtlStatusEffect.Kind.Fog
        || _kind == BtlStatusEffect.Kind.Silence
        || _kind == BtlStatusEffect.Kind.Sleep
        || _kind == BtlStatusEffect.Kind.Paralysis
        || _kind == BtlStatusEffect.Kind.Darkness)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// チェック バフ
    /// </summary>
    /// <returns></returns>
    public bool CheckBuff()
    {
        bool result = false;
        foreach (BtlStatusEffect se in this.statusEffects)
        {
            // Buff kinds are the stat and resist Up kinds, whatever the sign of their stage, plus
            // HP and SP regeneration.
            if (se.kind == BtlStatusEffect.Kind.PowerUp
                || se.kind == BtlStatusEffect.Kind.DefenseUp
                || se.kind == BtlStatusEffect.Kind.IntUp
                || se.kind == BtlStatusEffect.Kind.SpeedUp
                || se.kind == BtlStatusEffect.Kind.CriticalUp
                || se.kind == BtlStatusEffect.Kind.ResistFireUp
                || se.kind == BtlStatusEffect.Kind.ResistWaterUp
                || se.kind == BtlStatusEffect.Kind.ResistWindUp
                || se.kind == BtlStatusEffect.Kind.ResistEarthUp
                || se.kind == BtlStatusEffect.Kind.ResistDarkUp
                || se.kind == BtlStatusEffect.Kind.ResistLightUp
                || se.kind == BtlStatusEffect.Kind.ResistNonUp
                || se.kind == BtlStatusEffect.Kind.ResistPoisonUp
                || se.kind == BtlStatusEffect.Kind.ResistFogUp
                || se.kind == BtlStatusEffect.Kind.ResistSilenceUp
                || se.kind == BtlStatusEffect.Kind.ResistDarknessUp
                || se.kind == BtlStatusEffect.Kind.ResistParalysisUp
                || se.kind == BtlStatusEffect.Kind.ResistSleepUp
                || se.kind == BtlStatusEffect.Kind.ResistAttackUp
                || se.kind == BtlStatusEffect.Kind.ResistSpellUp
                || se.kind == BtlStatusEffect.Kind.ResistBlessUp

                || se.kind == BtlStatusEffect.Kind.HealHp   // HP回復
                || se.kind == BtlStatusEffect.Kind.HealSp)
            {
                // An entry counts only with turns left, so a 99-turn effect counts and one at 0
                // does not.
                if (se.turn > 0)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }


    /// <summary>
    /// チェックデバフ
    /// </summary>
    /// <returns></returns>
    public bool CheckAbnormal()
    {
        bool result = false;
        foreach (BtlStatusEffect se in statusEffects)
        {
            // The same test for the six ailments: an ailment with 0 turns or fewer does not count.
            if (se.kind == BtlStatusEffect.Kind.Poison
                || se.kind == BtlStatusEffect.Kind.Fog
                || se.kind == BtlStatusEffect.Kind.Silence
                || se.kind == BtlStatusEffect.Kind.Sleep
                || se.kind == BtlStatusEffect.Kind.Paralysis
                || se.kind == BtlStatusEffect.Kind.Darkness)
            {
                if (se.turn > 0)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    private int BuffHateUp(int value, bool isRate = false)
    {
        int changeValue = 0;
        // Raises current hate by a Rate or flat amount of baseHate and returns the positive
        // change, which BuffHateRestore subtracts to undo it.
        changeValue = SubBuffStatusUp(ref hate, baseHate, value, isRate);
        return changeValue;
    }
    private int BuffHateDown(int value, bool isRate = false)
    {
        int changeValue = 0;
        // Lowers hate and returns the change negated, so BuffHateRestore undoes it by subtraction.
        changeValue = SubBuffStatusDown(ref hate, baseHate, value, isRate);
        return changeValue;
    }
    private void BuffHateRestore(int changeValue)
    {
        SubBuffStatusRestore(ref hate, changeValue);
    }
}

/*
 * Describes one status effect in battle: its kind, value type, values, turn range, rate and
 * display data. GetStatusEffect builds an instance from a master status effect row and rolls a
 * turn count when none is given. The list helpers look rows up by id in MasterDataManager and
 * either convert all of them or keep only recovery or revival kinds.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlStatusEffect
{
  ///<summary> スキルマスタの State に入る STATE </summary>
  public enum Kind
  {
    /// <summary>
    /// Values are grouped in bands of hundreds and are cast straight from the master kind integer;
    /// a C# enum cast does not check the value, so an unlisted number becomes an unnamed Kind
    /// rather than an error.
    /// </summary>
    None = 0,

    RecoveryHp = 1001,        /// <summary>HP値回復</summary>
    RecoverySp = 1002,           /// <summary>SP値回復</summary>
    HealHp = 1003,             /// <summary>HP%回復</summary>
    HealSp = 1004,             /// <summary>SP%回復</summary>
    Resuscitation = 1005,        /// <summary>死亡時蘇生</summary>
    Reraise = 1006,              /// <summary>死亡時蘇生（自動解除無し）</summary>

    AntiPoison = 1021,         /// <summary>毒耐性</summary>
    AntiFog = 1022,              /// <summary>暗闇耐性</summary>
    AntiSilence = 1023,          /// <summary>沈黙耐性</summary>
    AntiSleep = 1024,            /// <summary>睡眠耐性</summary>
    AntiParalysis = 1025,        /// <summary>麻痺耐性</summary>
    AntiSick = 1026,          /// <summary>病人耐性</summary>
    AntiDarkness = 1027,         /// <summary>呪い耐性</summary>
    AntiSlow = 1028,           /// <summary>鈍足耐性</summary>
    AntiAbnormalAll = 1029,    /// <summary>状態異常全て耐性</summary>
    AntiAttackUp = 1030,       /// <summary>last of the Anti range</summary>

    PowerUp = 1101,            /// <summary>攻撃力上昇</summary>
    DefenseUp = 1102,           /// <summary>防御力上昇</summary>
    IntUp = 1103,         /// <summary>魔力上昇</summary>
    SpeedUp = 1104,            /// <summary>素早さ上昇</summary>
    CriticalUp = 1105,           /// <summary>クリティカル率上昇</summary>
    DamageDouble = 1150,        /// <summary>ダメージ2倍</summary>

    Poison = 1301,             /// <summary>毒</summary>
    Fog = 1302,                /// <summary>暗ぶん</summary>
    Silence = 1303,            /// <summary>沈黙</summary>
    Sleep = 1304,              /// <summary>睡眠</summary>
    Paralysis = 1305,          /// <summary>麻痺</summary>
    Sick = 1306,              /// <summary>心肺</summary>
    Darkness = 1307,             /// <summary>呪い</summary>
    Slow = 1308,               /// <summary>鈍足</summary>
    AllAbnormalState = 1309,         /// <summary>状態異常全て付与</summary>

    ResistFireUp = 1401,     /// <summary>火属性攻撃耐性上昇</summary>
    ResistWaterUp = 1402,    /// <summary>水属性攻撃耐性上昇</summary>
    ResistEarthUp = 1403,               /// <summary>土属性攻撃耐性上昇</summary>
    ResistWindUp = 1404,     /// <summary>風属性攻撃耐性上昇</summary>
    ResistLightUp = 1405,    /// <summary>光属性攻撃耐性上昇</summary>
    ResistDarkUp = 1406,     /// <summary>闇属性攻撃耐性上昇</summary>
    ResistAllAttribute = 1407,       /// <summary>全属性攻撃耐性上昇</summary>
    ResistAttackUp = 1408,   /// <summary>物理攻撃耐性上昇</summary>
    ResistSpellUp = 1409,     /// <summary>呪術攻撃耐性上昇</summary>
    ResistBlessUp = 1410,      /// <summary>魔法攻撃耐性上昇</summary>
    ResistNonUp = 1411,       /// <summary>無属性攻撃耐性上昇</summary>

    Protect = 1601,             /// <summary>かばう</summary>
    SpDamage = 1602,          /// <summary>SPダメージ</summary>
    Stan = 1603,               /// <summary>スタン</summary>
    Deth = 1604,              /// <summary>即死</summary>
    IronMass = 1605,            /// <summary>いてつく波動状態</summary>

    ResistPoisonUp = 1701,     /// <summary>毒状態耐性上昇</summary>
    ResistFogUp = 1702,        /// <summary>暗闇状態耐性上昇</summary>
    ResistSilenceUp = 1703,    /// <summary>封印状態耐性上昇</summary>
    ResistSleepUp = 1704,      /// <summary>睡眠状態耐性上昇</summary>
    ResistParalysisUp = 1705,  /// <summary>麻痺状態耐性上昇</summary>
    ResistSickUp = 1706,     /// <summary>病気状態耐性上昇</summary>
    ResistDarknessUp = 1707,     /// <summary>呪い状態耐性上昇</summary>
    ResistSlowUp = 1708,      /// <summary>鈍足状態耐性上昇</summary>
    ResistAllAbnormal = 1709, /// <summary>全状態異常状態抵抗</summary>

    ClearAllStatusEffects = 2000,      /// <summary>全状態異常・全強化効果解除</summary>
    ClearAllDebuff = 2100            /// <summary>長くなる効果解除</summary>
  }

  /// <summary>
  /// Cast from the master value_type by position: 0 is None, 1 Value, 2 Ratio, 3 ValueOverlap, 4
  /// RatioOverlap.
  /// </summary>
  public enum vType
  {
    None,   // None
    Value,    // Common
    Ratio,    // Common
    ValueOverlap,// Common
    RatioOverlap,// Common
  }
  public int id;              // ステータス効果ID
  public string name;               // ステータス効果名
  public string detail;             // ステータス効果説明文
  public Kind kind;                 // ステータス効果種類
  public vType valueType;           // 効果値の基本的型
  public float minValue;
  public float value;
  /// <summary>
  /// When above 0 and no turn is passed, the turn count is rolled between minTurn and turn.
  /// </summary>
  public int minTurn;
  /// <summary>
  /// After GetStatusEffect this holds the final turn count, which may be rolled or passed in rather
  /// than the master value.
  /// </summary>
  public int turn;
  public float rate;                // 発動確立
  public int stage;               // ステージ数 同じ効果毎でランダム抽選の影響
  public float range;
  public bool isAffectedSuccess;
  public bool isAffected;
  public int addValue;
  public string effectName;
  /// <summary>付与時に使用されるエフェクトfxp名</summary>            
  public string windowEffectName;
  /// <summary>状態異常アイコンとして表示するアイコンタイプ</summary>
  public int iconId;
  /// <summary>バフデバフ表示するアイコンタイプ</summary>
  /// <seealso cref="BattleUnitData.StatusIcon.IconArrowType"/>
  public int iconArrowType;
  /// <summary>
  /// Starts at 0 in GetStatusEffect.
  /// </summary>
  public int nowStage;
  ///<summary> 付与ターンと効果ターン経過ターンが存在する為、追加処理に判断項目追加 </summary>
  public bool isOverlap;


  public BtlStatusEffect()
  {
  }

  /// <summary>
  /// Copies the master row into a new instance; name is always empty here, and nowStage,
  /// isAffected, isAffectedSuccess and addValue start at zero or false.
  /// </summary>
  public static BtlStatusEffect GetStatusEffect(MasterStatusEffect.Param ef, int _turn = 0)
  {
    BtlStatusEffect st_ef = new BtlStatusEffect();
    st_ef.id = ef.status_effect_id;
    st_ef.name = string.Empty;
    st_ef.detail = ef.short_desc;
    st_ef.kind = (Kind)ef.kind;
    st_ef.valueType = (vType)ef.value_type;
    st_ef.minValue = ef.min_value;
    st_ef.value = ef.value;
    st_ef.minTurn = ef.min_turn;
    st_ef.turn = ef.turn;
    st_ef.rate = ef.rate;
    st_ef.stage = ef.stage;
    st_ef.range = ef.range;
    st_ef.nowStage = 0;
    st_ef.isAffected = false;
    st_ef.isAffectedSuccess = false;
    st_ef.addValue = 0;
    st_ef.effectName = ef.effect_names;
    st_ef.windowEffectName = ef.window_effect_name;

    Debug.Log("ef.icon_id " + ef.icon_id);
    // icon_id must hold two comma-separated integers, e.g. "12,3" gives iconId 12 and
    // iconArrowType 3; with no icon_id both stay 0.
    if (!string.IsNullOrEmpty(ef.icon_id))
    {
      string[] icons = ef.icon_id.Split(',');
      st_ef.iconId = int.Parse(icons[0]);
      st_ef.iconArrowType = int.Parse(icons[1]);
    }
    // Every instance built here has isOverlap set to true.
    st_ef.isOverlap = true;

    // _turn 0 means roll: with minTurn 2 and turn 4 the result is 2, 3 or 4, since the int
    // overload of Random.Range excludes its upper bound and turn + 1 is passed. With minTurn 0 the
    // master turn is kept; a non-zero _turn replaces it.
    if (_turn == 0)
    {
      if (st_ef.minTurn > 0)
      {
        st_ef.turn = Random.Range(st_ef.minTurn, st_ef.turn + 1);
      }
    }
    else
    {
      // pf013 進行を防ぐに発動ターン数が増えるため
      st_ef.turn = _turn;
    }

    return st_ef;
  }

  /// <summary>
  /// Uses the default _turn of 0, so the turn count may be rolled.
  /// </summary>
  public static BtlStatusEffect GetStatusEffect(int _id)
  {
    MasterStatusEffect.Param ef = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusEffect(_id);
    BtlStatusEffect st_ef = GetStatusEffect(ef);
    return st_ef;
  }

  /// <summary>全て取得</summary>
  public static List<BtlStatusEffect> GetStatusEffectList(List<AddStatusEffect> _effects)
  {
    List<BtlStatusEffect> stList = new List<BtlStatusEffect>();

    // Each entry's own turn is passed on, so entries with turn 0 are rolled and the others keep
    // their given turn.
    foreach (AddStatusEffect ef in _effects)
    {
      MasterStatusEffect.Param efts = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusEffect(ef.id);
      BtlStatusEffect btlEf = GetStatusEffect(efts, ef.turn);
      stList.Add(btlEf);
    }
    return stList;
  }

  public static List<BtlStatusEffect> GetStatusEffectList(List<int> _ids)
  {
    List<BtlStatusEffect> stList = new List<BtlStatusEffect>();

    // Passes 0, so the turn count is rolled for every id.
    foreach (int id in _ids)
    {
      MasterStatusEffect.Param ef = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusEffect(id);
      BtlStatusEffect btlEf = GetStatusEffect(ef, 0);
      stList.Add(btlEf);
    }
    return stList;
  }

  /// <summary>HP回復</summary>
  public static List<BtlStatusEffect> GetHealStatusEffectList(List<AddStatusEffect> _effects)
  {
    List<BtlStatusEffect> stList = new List<BtlStatusEffect>();

    foreach (AddStatusEffect se in _effects)
    {
      MasterStatusEffect.Param ef = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusEffect(se.id);
      // Only RecoveryHp (1001) rows are kept; HealHp (1003) is not matched.
      if (ef.kind == (int)BtlStatusEffect.Kind.RecoveryHp)
      {
        BtlStatusEffect btlEf = GetStatusEffect(ef, 0);
        stList.Add(btlEf);
      }
    }
    return stList;
  }

  /// <summary>SP回復</summary>
  public static List<BtlStatusEffect> GetHealSpStatusEffectList(List<AddStatusEffect> _effects)
  {
    List<BtlStatusEffect> stList = new List<BtlStatusEffect>();

    foreach (AddStatusEffect se in _effects)
    {
      MasterStatusEffect.Param ef = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusEffect(se.id);

      // Only RecoverySp (1002) rows are kept.
      if (ef.kind == (int)BtlStatusEffect.Kind.RecoverySp)
      {
        BtlStatusEffect btlEf = GetStatusEffect(ef, 0);
        stList.Add(btlEf);
      }
    }
    return stList;
  }

  /// <summary>
  /// Returns the first Resuscitation entry in list order, or null when there is none; Reraise is
  /// not matched.
  /// </summary>
  public static BtlStatusEffect GetResuscitation(List<AddStatusEffect> _effects)
  {
    BtlStatusEffect st = null;
    foreach (AddStatusEffect se in _effects)
    {
      MasterStatusEffect.Param ef = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusEffect(se.id);
      if (ef.kind == (int)BtlStatusEffect.Kind.Resuscitation)
      {
        st = GetStatusEffect(ef, 0);
        break;
      }
    }
    return st;
  }

}

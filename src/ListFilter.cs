/// <summary>
/// 絞り込み条件列挙体
/// </summary>
public enum ListFilter {

    /// <summary>
    /// レアリティ1
    /// </summary>
    Rare1,

    /// <summary>
    /// レアリティ2
    /// </summary>
    Rare2,

    /// <summary>
    /// レアリティ3
    /// </summary>
    Rare3,

    /// <summary>
    /// レアリティ4
    /// </summary>
    Rare4,

    /// <summary>
    /// レアリティ5
    /// </summary>
    Rare5,

    /// <summary>
    /// レアリティ6
    /// </summary>
    Rare6,

    /// <summary>
    /// ユニットタイプ1
    /// </summary>
    Type1,

    /// <summary>
    /// ユニットタイプ2
    /// </summary>
    Type2,

    /// <summary>
    /// ユニットタイプ3
    /// </summary>
    Type3,

    /// <summary>
    /// 属性1
    /// </summary>
    Element1,

    /// <summary>
    /// 属性2
    /// </summary>
    Element2,

    /// <summary>
    /// 属性3
    /// </summary>
    Element3,

    /// <summary>
    /// 属性4
    /// </summary>
    Element4,

    /// <summary>
    /// 属性5
    /// </summary>
    Element5,

    /// <summary>
    /// 属性6
    /// </summary>
    Element6,

    /// <summary>
    /// 種族1
    /// </summary>
    Brood1,

    /// <summary>
    /// 種族2
    /// </summary>
    Brood2,

    /// <summary>
    /// 種族3
    /// </summary>
    Brood3,

    /// <summary>
    /// 種族4
    /// </summary>
    Brood4,

    /// <summary>
    /// 種族5
    /// </summary>
    Brood5,

    /// <summary>
    /// 種族6
    /// </summary>
    Brood6,

    /// <summary>
    /// 種族7
    /// </summary>
    Brood7,

    /// <summary>
    /// 種族8
    /// </summary>
    Brood8,

    /// <summary>
    /// 効果属性1
    /// </summary>
    ResistEle1,

    /// <summary>
    /// 効果属性2
    /// </summary>
    ResistEle2,

    /// <summary>
    /// 効果属性3
    /// </summary>
    ResistEle3,

    /// <summary>
    /// 効果属性4
    /// </summary>
    ResistEle4,

    /// <summary>
    /// 効果属性5
    /// </summary>
    ResistEle5,

    /// <summary>
    /// 効果属性6
    /// </summary>
    ResistEle6,

    /// <summary>
    /// 効果アビリティ1
    /// </summary>
    Resist1,

    /// <summary>
    /// 効果アビリティ2
    /// </summary>
    Resist2,

    /// <summary>
    /// 効果アビリティ3
    /// </summary>
    Resist3,

    /// <summary>
    /// 効果アビリティ4
    /// </summary>
    Resist4,

    /// <summary>
    /// 効果アビリティ5
    /// </summary>
    Resist5,

    /// <summary>
    /// 効果アビリティ6
    /// </summary>
    Resist6,

    /// <summary>
    /// 効果アビリティ7
    /// </summary>
    Resist7,

    /// <summary>
    /// 効果アビリティ8
    /// </summary>
    Resist8,

    /// <summary>
    /// 効果アビリティ9
    /// </summary>
    Resist9,

    /// <summary>
    /// 効果アビリティ10
    /// </summary>
    Resist10,

    /// <summary>
    /// 種族特性1
    /// </summary>
    Trust1,

    /// <summary>
    /// 種族特性2
    /// </summary>
    Trust2,

    /// <summary>
    /// 装備ギア1
    /// </summary>
    Equip1,

    /// <summary>
    /// 装備ギア2
    /// </summary>
    Equip2,

    /// <summary>
    /// FSメイン効果ギア1
    /// </summary>
    SEquip1,

    /// <summary>
    /// FSメイン効果ギア2
    /// </summary>
    SEquip2,

    /// <summary>
    /// FSメイン効果ギア3
    /// </summary>
    SEquip3,

    /// <summary>
    /// FSメイン効果ギア4
    /// </summary>
    SEquip4,

    /// <summary>
    /// ギアアイテム種別1
    /// </summary>
    ItemType1,

    /// <summary>
    /// ギアアイテム種別2
    /// </summary>
    ItemType2,

    /// <summary>
    /// ギアアイテム種別3
    /// </summary>
    ItemType3,

    /// <summary>
    /// ギアアイテム種別4
    /// </summary>
    ItemType4,

    /// <summary>
    /// ギアアイテム部位種別1
    /// </summary>
    MaterialType1,

    /// <summary>
    /// ギアアイテム部位種別2
    /// </summary>
    MaterialType2,

    /// <summary>
    /// ギアアイテム部位種別3
    /// </summary>
    MaterialType3,

    /// <summary>
    /// ギアアイテム部位種別4
    /// </summary>
    MaterialType4,

    /// <summary>
    /// ギアアイテム部位種別5
    /// </summary>
    MaterialType5,

    /// <summary>
    /// アビリティスキル種別1
    /// </summary>
    SkillType1,

    /// <summary>
    /// アビリティスキル種別2
    /// </summary>
    SkillType2,

    /// <summary>
    /// アビリティスキル種別3
    /// </summary>
    SkillType3,

    /// <summary>
    /// アビリティスキル種別4
    /// </summary>
    SkillType4,

    /// <summary>
    /// アビリティスキル種別5
    /// </summary>
    SkillType5,

    /// <summary>
    /// アビリティスキル種別6
    /// </summary>
    SkillType6,

    /// <summary>
    /// 最大
    /// </summary>
    Max,

    // Other names of the flags above, used as the first or last flag of a range.
    Rare_N = Rare1, M_Type1 = Type1, M_Type3 = Type3, Type_Attacker = Type1, Element0 = Element1, Attr1 = Element1, Elemental_Fire = Element1,
    Brood0 = Brood1, Sin1 = Brood1, Brood_God = Brood1, Resist0 = ResistEle1, Fire = ResistEle1, ResiFire = ResistEle1, Resist_Fire = ResistEle1,
    Resist_STATUSAIL_NORMALATK = Resist1, Resist_STATUSAIL_TOWHIP = Resist10, Posion = Resist1, ResiPoison = Resist1, Resist_Poison = Resist1,
    Brood_Y = Trust1, Brood_N = Trust2, Equip_Y = Equip1, Equip_N = Equip2, SkillEquip_Attack = SEquip1, SkillEquip_Support = SEquip4, Skill1 = SEquip1,
    BattleItem = ItemType1, SkillItem = ItemType4, FILTER_MATERIAL_TYPE_BATTLE_ITEM = ItemType1,
    MaterialAll = MaterialType1, MaterialBorder = MaterialType5, FILTER_MATERIAL_TYPE_EVO_MATERIAL = MaterialType1, SkillLv1 = SkillType1, SkillLv6 = SkillType6,
}

/*
 * Stores one float resistance for each element and each status ailment, and reads or overwrites
 * them by key. GetResistValue and UpdateResistValue map a SkillTypes.Attribute value to the six
 * element fields. GetResistAbnormalValue and UpdateResistAbnormalValue map a BtlStatusEffect.Kind
 * to the six ailment fields. Keys outside those maps read as 0, and writes to them are ignored.
 */
using UnityEngine;

/// <summary>
/// 耐性の記憶
/// </summary>
public class BtlResistMemory {
    // 属性耐性
    public float fire;
    public float water;
    public float wind;
    public float earth;
    public float light;
    /// <summary>
    /// Attribute.Darkness maps to this field. The ailment Kind.Darkness uses the separate darkness
    /// field.
    /// </summary>
    public float dark;

    // 状態異常耐性
    public float poison;
    public float darkness;
    public float silence;
    public float sleep;
    public float fog;
    public float paralyze;

    /// <summary>
    /// attack, spell and bless, and death below, have no case in any of the four methods, so they
    /// are read and set only through the fields themselves.
    /// </summary>
    public float attack;
    public float spell;
    public float bless;

    public float death;

    /// <summary>
    /// 属性耐性
    /// </summary>
    /// <param name="_element"></param>
    /// <returns></returns>
    public float GetResistValue(int _element)
    {
        // Starts at 0, so an attribute value with no case here returns 0 instead of throwing.
        float ratio = 0;
        // _element is cast from int with no range check. An int outside the enum simply matches no
        // case.
        switch ((SkillTypes.Attribute)_element) {
            case SkillTypes.Attribute.Fire:
                ratio = fire;
                break;
            case SkillTypes.Attribute.Water:
                ratio = water;
                break;
            case SkillTypes.Attribute.Wind:
                ratio = wind;
                break;
            case SkillTypes.Attribute.Earth:
                ratio = earth;
                break;
            case SkillTypes.Attribute.Light:
                ratio = light;
                break;
            case SkillTypes.Attribute.Darkness:
                ratio = dark;
                break;
        }
        Debug.Log("属性耐性値 : " + ratio);

        return ratio;
    }

    /// <summary>
    /// 状態異常耐性
    /// </summary>
    /// <returns></returns>
    public float GetResistAbnormalValue(BtlStatusEffect.Kind _kind) {
        // Kinds other than the six listed ailments return 0.
        float ret = 0f;
        switch (_kind) {
            case BtlStatusEffect.Kind.Poison:
                ret = poison;
                break;
            case BtlStatusEffect.Kind.Darkness:
                ret = darkness;
                break;
            case BtlStatusEffect.Kind.Silence:
                ret = silence;
                break;
            case BtlStatusEffect.Kind.Sleep:
                ret = sleep;
                break;
            case BtlStatusEffect.Kind.Fog:
                ret = fog;
                break;
            // Kind.Paralysis is stored in the field named paralyze.
            case BtlStatusEffect.Kind.Paralysis:
                ret = paralyze;
                break;
        }
        Debug.Log("状態異常耐性値 : " + ret);

        return ret;
    }

    /// <summary>
    /// 属性耐性を更新
    /// </summary>
    /// <param name="_element"></param>
    /// <param name="_value"></param>
    public void UpdateResistValue(int _element, float _value)
    {
        // Overwrites rather than adds: updating Fire to 0.5 after 0.2 leaves 0.5. Values with no
        // case change nothing.
        switch ((SkillTypes.Attribute)_element)
        {
            case SkillTypes.Attribute.Fire:
                fire = _value;
                break;
            case SkillTypes.Attribute.Water:
                water = _value;
                break;
            case SkillTypes.Attribute.Wind:
                wind = _value;
                break;
            case SkillTypes.Attribute.Earth:
                earth = _value;
                break;
            case SkillTypes.Attribute.Light:
                light = _value;
                break;
            case SkillTypes.Attribute.Darkness:
                dark = _value;
                break;
        }
    }

    /// <summary>
    /// 状態異常耐性を更新
    /// </summary>
    /// <param name="_kind"></param>
    /// <param name="_value"></param>
    public void UpdateResistAbnormalValue(BtlStatusEffect.Kind _kind, float _value) {
        // Same overwrite rule for ailments; a kind with no case is ignored.
        switch (_kind) {
            case BtlStatusEffect.Kind.Poison:
                poison = _value;
                break;
            case BtlStatusEffect.Kind.Darkness:
                darkness = _value;
                break;
            case BtlStatusEffect.Kind.Silence:
                silence = _value;
                break;
            case BtlStatusEffect.Kind.Sleep:
                sleep = _value;
                break;
            case BtlStatusEffect.Kind.Fog:
                fog = _value;
                break;
            case BtlStatusEffect.Kind.Paralysis:
                paralyze = _value;
                break;
        }
    }
}

/*
 * Holds a skill's effect settings parsed from a settings row: effect name lists for the start,
 * move and end phases, integer type lists and frame lists grouped by the same phases, and single
 * values such as hit type and angle types. SettingImport fills it from comma-separated strings,
 * and the copy constructor clones another instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlSkillBehaviorData {

  public string spellName = null;
  public List<string> startNames = new List<string>();
  public List<string> moveNames = new List<string>();
  public List<string> endNames = new List<string>();

  public List<int> startCreateTypes = new List<int>();
  public List<int> moveCreateTypes = new List<int>();
  public List<int> moveTargetTypes = new List<int>();
  public List<int> endCreateTypes = new List<int>();

  public List<float> startFrames = new List<float>();
  public List<float> moveViewFrames = new List<float>();
  public List<float> moveStartFrames = new List<float>();
  public List<float> moveFrames = new List<float>();
  public List<float> endFrames = new List<float>();
  public int multipleType;
  public List<int> moveTypes = new List<int>();
  public List<int> endTypes = new List<int>();
  public float endShiftFrame = 0;
  public string hitEffectName = null;
  public int hitType;
  public bool isHead;
  public bool isDarkness;
  public int startAngleType;
  public int moveAngleType;
  public int endAngleType;

  public BtlSkillBehaviorData()
  {

  }
  /// <summary>
  /// Every list is rebuilt as a new list, so changing the copy's lists leaves the source's lists as
  /// they were; strings and value fields are assigned.
  /// </summary>
  public BtlSkillBehaviorData(BtlSkillBehaviorData _data)
  {
    this.spellName = _data.spellName;
    startNames = new List<string>(_data.startNames);
    moveNames = new List<string>(_data.moveNames);
    endNames = new List<string>(_data.endNames);
    startCreateTypes = new List<int>(_data.startCreateTypes);
    moveCreateTypes = new List<int>(_data.moveCreateTypes);
    moveTargetTypes = new List<int>(_data.moveTargetTypes);
    endCreateTypes = new List<int>(_data.endCreateTypes);
    multipleType = _data.multipleType;
    moveTypes = new List<int>(_data.moveTypes);
    endTypes = new List<int>(_data.endTypes);
    startFrames = new List<float>(_data.startFrames);
    moveViewFrames = new List<float>(_data.moveViewFrames);
    moveStartFrames = new List<float>(_data.moveStartFrames);
    moveFrames = new List<float>(_data.moveFrames);
    endFrames = new List<float>(_data.endFrames);
    endShiftFrame = _data.endShiftFrame;
    hitEffectName = _data.hitEffectName;
    hitType = _data.hitType;
    isHead = _data.isHead;
    isDarkness = _data.isDarkness;
    startAngleType = _data.startAngleType;
    moveAngleType = _data.moveAngleType;
    endAngleType = _data.endAngleType;

  }

  /// <summary>
  /// Appends to the existing lists without clearing them, so importing into an instance that
  /// already holds data adds to it.
  /// </summary>
  public void SettingImport(MasterSkillSettings.Param _setting)
  {
    this.spellName = _setting.spell_effect_name;

    // Empty entries from leading, trailing or doubled commas are skipped here and in every list
    // below.
    string[] datas = _setting.start_effect_names.Split(',');
    foreach (string data in datas)
    {
      if (data == string.Empty)
      {
        continue;
      }
      startNames.Add(data);
    }

    datas = _setting.move_effect_names.Split(',');
    foreach (string data in datas)
    {
      if (data == string.Empty)
      {
        continue;
      }
      moveNames.Add(data);
    }

    datas = _setting.end_effect_names.Split(',');
    foreach (string data in datas)
    {
      if (data == string.Empty)
      {
        continue;
      }
      endNames.Add(data);
    }

    // Each non-empty entry must be an integer, or int.Parse throws.
    datas = _setting.start_create_types.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        startCreateTypes.Add(int.Parse(data));
      }
    }

    datas = _setting.move_create_types.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        moveCreateTypes.Add(int.Parse(data));
      }
    }

    datas = _setting.move_target_types.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        moveTargetTypes.Add(int.Parse(data));
      }
    }

    datas = _setting.end_create_types.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        endCreateTypes.Add(int.Parse(data));
      }
    }

    datas = _setting.move_types.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        moveTypes.Add(int.Parse(data));
      }
    }

    datas = _setting.end_types.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        endTypes.Add(int.Parse(data));
      }
    }

    // Start view frames go into startFrames.
    datas = _setting.start_view_frames.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        startFrames.Add(float.Parse(data));
      }
    }

    datas = _setting.move_view_frames.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        moveViewFrames.Add(float.Parse(data));
      }
    }

    datas = _setting.move_start_frames.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        moveStartFrames.Add(float.Parse(data));
      }
    }

    datas = _setting.move_frames.Split(',');
    foreach (string data in datas)
    {
      if (data == string.Empty)
      {
        continue;
      }
      // Move frames alone are divided by 60, so "30" is stored as 0.5 while the other frame lists
      // keep 30.
      float frame = float.Parse(data) / 60f;
      if (data != string.Empty)
      {
        moveFrames.Add(frame);
      }
    }

    datas = _setting.end_view_frames.Split(',');
    foreach (string data in datas)
    {
      if (data != string.Empty)
      {
        endFrames.Add(float.Parse(data));
      }
    }
    // Scalar settings are copied as they are.
    multipleType = _setting.multiple_type;
    endShiftFrame = _setting.end_shift_frame;
    hitEffectName = _setting.hit_effect_name;
    hitType = _setting.hit_type;
    isHead = _setting.head_following;
    isDarkness = _setting.field_darkness;
    startAngleType = _setting.start_angle_type;
    moveAngleType = _setting.move_angle_type;
    endAngleType = _setting.end_angle_type;
  }

}

/*
 * Turns a burst skill settings row into the lists and joint map that BtlBurstSkillBehavior reads:
 * effect names, per-effect joint specs, finish effects and hit frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlBurstSkillBehaviorData {
  public int skillId;
  public string cameraName = null;
  public List<string> effectNames;
  /// <summary>
  /// Keyed by effect name; stays null when the setting has no joint pairs.
  /// </summary>
  public Dictionary<string, string> joints;
  public List<string> finishEffects;
  public List<float> hitFrames;

  /// <summary> 0=左向き のたりデータを右向きで使うフラグ </summary>
  public int isInverted = 0;

  public BtlBurstSkillBehaviorData() {

  }

  public void SettingImport(MasterBurstSkillSettings.Param _setting)
  {
    this.skillId = _setting.skill_id;
    cameraName = _setting.camera_name;

    effectNames = new List<string>();
    
    // Empty entries are skipped, so "a,,b" gives two names.
    string[] datas = _setting.effect_names.Split(',');
    foreach (string data in datas) {
      if (data == string.Empty) {
        continue;
      }
      effectNames.Add(data);
    }

    if (_setting.joint_pairs != string.Empty) {
      joints = new Dictionary<string, string>();
      List<string[]> joint_m_list = new List<string[]>();
      // Pairs are split by '@' and each needs a '/', e.g. "fx1/jointA:1,jointB@fx2/jointC"; a
      // repeated effect name makes Dictionary.Add throw.
      string[] joint_ms = _setting.joint_pairs.Split('@');
      foreach (string jm in joint_ms) {
        string[] m_pair = jm.Split('/');
        joint_m_list.Add(m_pair);
      }

      foreach (string[] jm in joint_m_list) {
        joints.Add(jm[0], jm[1]);
      }
    }

    finishEffects = new List<string>();
    // Unlike effectNames, empty entries are kept here.
    string[] fEffect = _setting.finish_effect_name.Split(',');
    foreach(string data in fEffect)
    {
      finishEffects.Add(data);
    }

    hitFrames = new List<float>();
    // Every entry must parse as a float.
    string[] frames = _setting.hit_frames.Split(',');
    foreach (string frame in frames) {
      hitFrames.Add (float.Parse (frame));
    }

    Debug.Log("_setting.is_Inverted "+_setting.is_Inverted);

    isInverted = _setting.is_Inverted;

  }

}

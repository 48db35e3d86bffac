/*
 * Runs a burst skill as a timed sequence. Initialize spends the skill's SP, spawns the burst
 * effects, switches the camera, field colour and UI, and registers a callback on the invoker's
 * animation. When that callback fires it cleans up and sets isFinishPlay, which lets Update
 * advance a frame counter at 60 per second. Each configured hit frame the counter passes runs,
 * once, the hit callback chosen from the skill type. After invokeHitCnt hits, EndBurst waits two
 * seconds and then ends the invoker's action. Initialize must run first, because the callbacks,
 * bData and invoker are set there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BtlBurstSkillBehavior : MonoBehaviour
{
  [Header("-- Finish再生中 --")]
  public bool isFinishPlay = false;

  public BtlUnitControl invoker;
  public BtlUnitControl target;
  private BtlBurstSkillBehaviorData bData;

  private MasterSkill.Param skill = null;

  /// <summary>
  /// Frame counter in 60-per-second units, advanced only while isFinishPlay is true and compared
  /// against hitFrames.
  /// </summary>
  public float frame = 0;
  /// <summary>
  /// Seconds accumulated by EndBurst after the last hit; the burst ends when this reaches 2.
  /// </summary>
  public float endTime = 0;
  /// <summary>
  /// Hits fired so far; the hit methods also use it as the index into each target's value list, so
  /// the first hit uses entry 0.
  /// </summary>
  private int hitCnt = 0;
  /// <summary>
  /// Copied from the invoker in Initialize; EndBurst only starts being called once hitCnt reaches
  /// it.
  /// </summary>
  private int invokeHitCnt = 0;
  /// <summary>
  /// Working copy of bData.hitFrames; Hit overwrites fired entries with -1, and copying keeps the
  /// setting data unchanged for the next burst.
  /// </summary>
  private List<float> hitFrames = new List<float>();
  private List<BtlEffectObject> effectList;

  private System.Action hitCallback;
  private System.Action camCallback;

  /// <summary>
  /// Indexed by skill.element_attribute in the attack hit methods, with 7 mapped to entry 0; any
  /// other value must lie in 0..6 or the lookup throws.
  /// </summary>
  private string[] weNames = new string[] {
    "eui09",
    "eui03",
    "eui04",
    "eui05",
    "eui06",
    "eui07",
    "eui08"
  };

  void Start()
  {

  }
  void Update()
  {
    if (!isFinishPlay)
    {
      return;
    }

    if (isFinishPlay)
    {
      // Counts at 60 per second whatever the frame rate: at 30 fps deltaTime is about 0.033, so
      // frame grows by about 2 per call and a hit frame of 10 is reached after roughly 5 updates.
      frame += 60f * Time.deltaTime;
      Hit();
      // EndBurst is called on every update after the last hit, since it accumulates time across
      // calls.
      if (hitCnt >= invokeHitCnt)
      {
        EndBurst();
      }
    }
  }

  private void SetPlayerCam()
  {
    Debug.Log("SetPlayerCam");
    BattleCameraManager.Instance.SetMemberViewPosition(BattleTypes.GroupType.Player);
  }

  private void SetEnemyCam()
  {
    Debug.Log("SetEnemyCam");
    BattleCameraManager.Instance.SetMemberViewPosition(BattleTypes.GroupType.Enemy);
  }

  /// <summary>
  /// Resets the counters and flag first, so a reused component starts again from frame 0.
  /// </summary>
  public void Initialize(BtlBurstSkillBehaviorData _data)
  {
    hitCnt = 0;
    endTime = 0f;
    frame = 0f;
    isFinishPlay = false;

    effectList = new List<BtlEffectObject>();
    bData = _data;

    // Clear then refill, so entries marked -1 by a previous burst are replaced.
    hitFrames.Clear();
    foreach (float hf in bData.hitFrames)
    {
      Debug.Log("h " + hf);
      hitFrames.Add(hf);
    }
    Debug.Log("hitFrames " + hitFrames.Count);

    skill = BattleSkillManager.Instance.skills[bData.skillId];

    // The invoker is whichever unit BattleUnitManager currently reports as acting, not a
    // parameter.
    invoker = BattleUnitManager.Instance.actionUnit;
    invokeHitCnt = invoker.invokeHitCnt;
    Debug.Log("invokeHitCnt " + invokeHitCnt);
    
    // Layer 9 while the burst plays; the end callback moves the unit to 29 for a player or 30
    // otherwise.
    invoker.ChangeLayer(9);
    // Must come after skill is set, since it switches on skill.type.
    SetHitCallback();

    // Runs when the burst animation finishes: restores the layer, destroys the spawned effects,
    // applies the camera chosen by SetHitCallback, restores field colour and UI, and only then
    // enables frame counting in Update.
    invoker.anim.mac.burstEnd = () =>
    {
      Debug.Log("バーストアニメーション終了");
      int get_Layer = 0;
      if(invoker.isPlayer == true)
      {
        get_Layer = 29;
      }
      else
      {
        get_Layer = 30;
      }
      invoker.ChangeLayer(get_Layer);
      foreach (BtlEffectObject effect in effectList)
      {
        if (effect != null)
        {
          Destroy(effect.gameObject);
        }


      }

      camCallback.Invoke();
      BattleFieldManager.Instance.Change(Color.white, null);
      BattleUIManager.Instance.ViewUi(true);
      isFinishPlay = true;
      BattleSkillManager.Instance.FrameCounter(true);
      return;

    };

    CreateBurst();
    BattleCameraManager.Instance.SetBurstSkillCam(invoker, bData.cameraName);
    BattleFieldManager.Instance.Change(Color.gray, null);
    BattleUIManager.Instance.ViewUi(false);

    // SP is taken at the start of the burst, before any hit lands.
    invoker.status.now.DamageSp(skill.need_sp);

    if (invoker.isPlayer)
    {
      BattleUIManager.Instance.UpdatePlayerStatus(invoker);
    }

  }

  private void CreateBurst()
  {
    // Effects with an entry in bData.joints get one instance per listed joint; others get a single
    // instance on the model root.
    foreach (string effectName in bData.effectNames)
    {
      Transform joint = invoker.model.transform;
      bool isNeg = false;
      Debug.Log("bData.isInverted " + bData.isInverted);

      if (invoker != null)
      {
        // isNeg can be true only for a non-player invoker whose setting has isInverted equal to 1.
        if (invoker.isPlayer == false)
          isNeg = (bData.isInverted == 1);
      }

      if (bData.joints != null && bData.joints.ContainsKey(effectName))
      {
        // A joint spec such as "jointA:1,jointB" gives two instances: one on jointA with follow
        // flag true, one on jointB with the flag false.
        string[] joint_values = bData.joints[effectName].Split(',');
        foreach (string jv in joint_values)
        {
          string[] v = jv.Split(':');
          joint = invoker.GetChildTransform(v[0]);
          bool isFollow = false;
          if (v.Length > 1)
          {
            isFollow = v[1] == "1";
          }
          BtlEffectObject obj = BattleEffectManager.Instance.CreateEffect(
            effectName,
            Vector3.zero,
            joint,
            () =>
            {

            },
            isFollow);
          effectList.Add(obj);
        }
      }
      else
      {
        BtlEffectObject obj = BattleEffectManager.Instance.CreateEffect(
          effectName,
          Vector3.zero,
          joint,
          () =>
          {

          },
          isNeg);
        effectList.Add(obj);
      }
    }
    // Starts the burst animation, whose end triggers the burstEnd callback set in Initialize.
    invoker.anim.Burst(null);
  }

  /// <summary>最後の一発を打つタイミングでエフェクト作る）</summary>
  private void CreateFinishSingleEffect(BtlUnitControl _target = null)
  {
    Debug.Log("フィニッシュエフェクト生成");

    // One skill effect per finish effect name, starting at and aimed at the target's center
    // position.
    foreach (string effectName in bData.finishEffects)
    {
      BtlSkillEffectData data = new BtlSkillEffectData();

      data.prefabName = effectName;
      data.viewFrame = 0;
      data.viewType = 1;//i switch start position
      data.moveStartFrame = -1;
      data.startPos = _target.GetCenterPos(true);
      data.targetPos = _target.GetCenterPos(true);
      data.skill = skill;
      data.invoker = invoker;
      data.target = _target;
      data.hitType = 0;

      BtlEffectObject objEffect = BattleEffectManager.Instance.CreateSkillEffect(data, this.transform);
      objEffect.isView = true;
    }
  }

  /// <summary>最後の一発を打つタイミングでエフェクト作る）</summary>
  public void CreateFinishMultipleEffect()
  {
    Debug.Log("フィニッシュエフェクト生成 複数対象");

    List<BtlUnitControl> targets = BattleUnitManager.Instance.targetGroup;

    foreach (BtlUnitControl target in targets)
    {
      CreateFinishSingleEffect(target);
    }
  }

  /// <summary>
  /// After 2 seconds of accumulated deltaTime it resets the counters, stops the skill manager's
  /// frame counter and ends the invoker's action.
  /// </summary>
  private void EndBurst()
  {
    endTime += Time.deltaTime;
    if (endTime >= 2f)
    {
      Debug.Log("EndBurst バースト終了");
      hitCnt = 0;
      frame = 0;
      endTime = 0;
      isFinishPlay = false;
      BattleSkillManager.Instance.FrameCounter(false);
      invoker.action.ActionEnd();
    }

  }

  /// <summary>
  /// Every unfired hit frame at or below the current frame fires in the same call, so a large frame
  /// step can fire several hits at once; hitCnt rises after each callback, so each callback sees
  /// its own hit's index.
  /// </summary>
  private void Hit()
  {
    for (int i = 0; i < hitFrames.Count; i++)
    {
      // -1 marks a frame that has already fired.
      if (hitFrames[i] == -1)
      {
        continue;
      }
      if (frame >= hitFrames[i])
      {
        if (hitCallback != null)
        {
          hitCallback.Invoke();
        }
        Debug.Log("frame " + frame + " HIT");
        hitFrames[i] = -1;
        hitCnt++;
      }
    }
  }

  private void SetHitCallback()
  {
    // Heal, Buff and DeBuff use HitHeal and point the camera at the invoker's own side; every
    // other type uses an attack method and points the camera at the opposing side.
    switch (skill.type)
    {
      case ((int)SkillTypes.Type.Heal):
      case ((int)SkillTypes.Type.Buff):
      case ((int)SkillTypes.Type.DeBuff):
        Debug.Log("Heal Buff DeBuff");
        hitCallback = HitHeal;
        if (invoker.isPlayer)
        {
          camCallback = SetPlayerCam;
        }
        else
        {
          camCallback = SetEnemyCam;
        }
        break;
      default:
        Debug.Log("攻撃系");
        // bounds 6 selects HitAllRandomAtk; any other value selects HitAtk.
        if (skill.bounds == 6)
        {
          hitCallback = HitAllRandomAtk;
        }
        else
        {
          hitCallback = HitAtk;
        }
        if (invoker.isPlayer)
        {
          camCallback = SetEnemyCam;
        }
        else
        {
          camCallback = SetPlayerCam;
        }
        break;
    }
  }

  private void HitAtk()
  {
    BtlActionResult actionResult = invoker.actionResult;
    BtlActionData actionData = invoker.actionData;

    // Keys have the form "group_entry", e.g. "1_3" names entry 3 of group (GroupType)1; a
    // non-numeric part makes int.Parse throw.
    foreach (string key in actionData.dicValueData.Keys)
    {
      string[] keys = key.Split('_');
      BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(keys[0]);
      int entryNumber = int.Parse(keys[1]);
      BtlUnitControl targetUnitControl = BattleUnitManager.Instance.GetBtlUnitControl(groupType, entryNumber);

      if (targetUnitControl != null)
      {
        if (skill.element_attribute != 7)
        {
          targetUnitControl.statusWindowEffectName = weNames[skill.element_attribute];
        }
        else
        {
          targetUnitControl.statusWindowEffectName = weNames[0];
        }

        List<BtlActionValueData> damageDataList = actionData.dicValueData[key];
        // A target with no value left for this hit index is skipped for this hit and every later
        // one.
        if (hitCnt < damageDataList.Count)
        {
          Debug.Log(targetUnitControl.unitData.name + " ダメージ　" + damageDataList[hitCnt].valueHp);
          CreateFinishSingleEffect(targetUnitControl);
          targetUnitControl.Damage(actionResult, actionData, damageDataList[hitCnt]);
        }

      }
      else
      {
        Debug.Log("ターゲットなし");
      }
    }
  }

  /// <summary>全体対象 エフェクトもダメージ数も現状ランダムなので統合（barthen用）</summary>
  private void HitAllRandomAtk()
  {

    BtlActionResult actionResult = invoker.actionResult;
    BtlActionData actionData = invoker.actionData;

    // Same key parsing, window effect choice and per-hit indexing as HitAtk.
    foreach (string key in actionData.dicValueData.Keys)
    {
      string[] keys = key.Split('_');
      BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(keys[0]);
      int entryNumber = int.Parse(keys[1]);
      BtlUnitControl targetUnitControl = BattleUnitManager.Instance.GetBtlUnitControl(groupType, entryNumber);

      if (targetUnitControl != null)
      {
        if (skill.element_attribute != 7)
        {
          targetUnitControl.statusWindowEffectName = weNames[skill.element_attribute];
        }
        else
        {
          targetUnitControl.statusWindowEffectName = weNames[0];
        }

        List<BtlActionValueData> damageDataList = actionData.dicValueData[key];
        if (hitCnt < damageDataList.Count)
        {
          Debug.Log(targetUnitControl.unitData.name + " ダメージ　" + damageDataList[hitCnt].valueHp);
          CreateFinishSingleEffect(targetUnitControl);
          targetUnitControl.Damage(actionResult, actionData, damageDataList[hitCnt]);
        }
      }
      else
      {
        Debug.Log("ターゲットなし");
      }

    }
  }

  /// <summary>
  /// Finds targets the same way as the attack methods, but applies Heal with the hitCnt-th value
  /// and leaves the window effect name unchanged.
  /// </summary>
  private void HitHeal()
  {
    Debug.Log("回復、バフ");
    BtlActionResult actionResult = invoker.actionResult;
    BtlActionData actionData = invoker.actionData;

    foreach (string key in actionData.dicValueData.Keys)
    {
      string[] keys = key.Split('_');
      BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(keys[0]);
      int entryNumber = int.Parse(keys[1]);
      BtlUnitControl targetUnitControl = BattleUnitManager.Instance.GetBtlUnitControl(groupType, entryNumber);

      if (targetUnitControl != null)
      {

        List<BtlActionValueData> damageDataList = actionData.dicValueData[key];
        if (hitCnt < damageDataList.Count)
        {
          Debug.Log(targetUnitControl.unitData.name + " 回復、バフ" + damageDataList[hitCnt].healHpValue);
          CreateFinishSingleEffect(targetUnitControl);
          targetUnitControl.Heal(actionResult, actionData, damageDataList[hitCnt], true);
        }

      }
      else
      {
        Debug.Log("ターゲットなし");
      }
    }
  }

  private IEnumerator WaitMethod(System.Action _callback, float _wait)
  {
    yield return new WaitForSeconds(_wait);
    _callback();
  }
}

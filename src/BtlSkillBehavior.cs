/*
 * Runs the on-screen part of one skill or special action, and defines the record used to request
 * each skill effect. Initialize reads the acting unit, its target and both groups from the unit
 * manager, and the skill and its settings from the skill manager. It snapshots the computed damage
 * values, starts the spell effect, builds start, move and end effects, then spends the skill's SP.
 * The spell effect's completion callback picks a camera and sets isPlay. Hit callbacks apply and
 * consume values queued per target in the invoker's action data, and Update ends the run once
 * isPlay is set and no child transforms remain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// スキル実行待ちコンポーネント
/// </summary>
public class BtlSkillBehavior : MonoBehaviour
{
    /// <summary>
    /// アクティブ状態時に、trueのままだと再生していることにする
    /// </summary>
    [Header("-- 再生中 --")]
    public bool isPlay = false;

	/// <summary>
	/// 情報データ
	/// </summary>
	private MasterSkill.Param skill = null;
    /// <summary>
    /// Settings row taken from the skill manager at Initialize. It supplies the spell effect name,
    /// camera name, darkness flag, hit effect name and the multiple type that picks how effects are
    /// built.
    /// </summary>
    private MasterSkillSettings.Param setting = null;
	/// <summary>
	/// Per-run behaviour data. Its start, move and end lists are read in parallel by index, so the
	/// name, frame and create type at one index describe one effect. Clear sets it to null and
	/// Initialize rebuilds it.
	/// </summary>
	private BtlSkillBehaviorData sbData = null;

    /// <summary>
    /// エフェクト生成した時のキャラクターの情報
    /// </summary>
    public BtlUnitControl invoker;

    /// <summary>
    /// 攻撃される側
    /// </summary>
    public BtlUnitControl target;

	/// <summary>
	/// 攻撃する側のキャラクター達
	/// </summary>
	private List<BtlUnitControl> invokerGroup;

	/// <summary>
	/// 攻撃される側のキャラクター達
	/// </summary>
	private List<BtlUnitControl> targetGroup;

	/// <summary>
	/// 攻撃する側の位置
	/// </summary>
	private Vector3 invokerGroupPos;

	/// <summary>
	/// 攻撃される側の位置
	/// </summary>
	private Vector3 targetGroupPos;

    /// <summary>
    /// 攻撃対象
    /// </summary>
    private List<Vector3> targets;

    /// <summary>
    /// 祝福の後に表示するかどうか
    /// </summary>
    public bool isBlessView;

    /// <summary>
    /// 生成したスタートエフェクトのリスト
    /// </summary>
    public List<BtlEffectObject> startEffects;

    /// <summary>
    /// 生成したムーブエフェクトのリスト
    /// </summary>
    public List<BtlEffectObject> moveEffects;

    /// <summary>
    /// 生成したエンドエフェクトのリスト
    /// </summary>
    public List<BtlEffectObject> endEffects;

    public bool isAp;

    /// <summary>
    /// スキルか特別な行動か
    /// </summary>
    public bool isSkill = true;

    /// <summary>
    /// 対象を分ける必要がある場合があるので、フィールドで持っておく。
    /// </summary>
    private Dictionary<string, List<BtlActionValueData>> dicSub;

    /// <summary>
    /// ランダムヒットの回数
    /// </summary>
    int rndHitCnt;

    void Start()
    {
    }

    /// <summary>
    /// 再生中に子供が無くなったらスキルを終了する
    /// </summary>
    void Update()
    {
        // 自分が再生中であり、そしてコンポーネントの子供が０件ならスキル終了の処理を実行する
        if (isPlay && transform.childCount == 0)
        {
            // Runs only once per play because EndSkill clears isPlay first.
            EndSkill();
        }
    }

    /// <summary>
    /// スキルの終了処理
    /// </summary>
    void EndSkill ()
    {
        // Cleared first so the next Update does not call EndSkill again.
        isPlay = false;
        // Restores the field colour that the spell callback may have turned black.
        BattleFieldManager.Instance.Change(Color.white, null);
        // Special actions (isSkill false) skip ActionEnd.
        if (isSkill) invoker.action.ActionEnd();
        // Stops the counter that was started when isPlay was set in the spell callback.
        BattleSkillManager.Instance.FrameCounter(false);
        // Shows the UI again; the darkened skill camera branch hides it.
        BattleUIManager.Instance.ViewUi(true);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="_data">情報データ</param>
    /// <param name="_isSkill">スキルか通常攻撃か</param>
    public void Initialize(BtlSkillBehaviorData _data , bool _isSkill = true)
    {
        // 前回の情報を削除
        Clear();

        // バトルユニット管理取得
        BattleUnitManager bum = BattleUnitManager.Instance;

        //生成したエフェクトリストを念のため初期化しておく
        startEffects = new List<BtlEffectObject>();
        moveEffects = new List<BtlEffectObject>();
        // Fresh lists matter because move effects' end callbacks index endEffects by position, and
        // entries left from an earlier run would shift those indices.
        endEffects = new List<BtlEffectObject>();

        //エフェクトを生成したキャラクター
        invoker = bum.actionUnit;
        // 攻撃対象のキャラクターを取得
        target = invoker.targetCtrl;
        // 攻撃する側のグループを取得
        invokerGroup = bum.actionGroup;
		// 攻撃される側のグループを取得
		targetGroup = bum.targetGroup;
		//  攻撃する側のグループ座標
		invokerGroupPos = bum.actionGroupPos;
		//  攻撃される側のグループ座標
		targetGroupPos = bum.targetGroupPos;

        // ダメージ計算結果一時CopyData
        DicValueDataCopy(invoker.actionData.dicValueData);

        // スキルか通常攻撃をセット
        isSkill = _isSkill;

        // カットインするかどうかの判定フラグ
        isBlessView = false;

		// 情報データを書き込む
		skill = BattleSkillManager.Instance.invokeSkill;
        // Both values must already be set on the skill manager: skill.name is read just below, and
        // setting drives every effect creation step.
        setting = BattleSkillManager.Instance.invokeSetting;
		// Built after Clear has dropped the previous data; every Create*Effect method reads from
		// this instance.
		sbData = new BtlSkillBehaviorData(_data);

        // スキル名
        BattleUIManager.Instance.ShowSkillName(skill.name);

        // スペルエフェクト生成
        CreateSpellEffect();

        // スキルに設定されているエフェクトを生成
        CreateSkillEffects();



        // MPを削除
        invoker.status.now.DamageSp(skill.need_sp);

        // プレイヤーのMPのUIを変更する
        if (invoker.isPlayer) BattleUIManager.Instance.UpdatePlayerStatus(invoker);
    }

    /// <summary>
    /// ダメージ計算結果一時CopyData
    /// </summary>
    /// <param name="_dic"></param>
    private void DicValueDataCopy(Dictionary<string, List<BtlActionValueData>> _dic)
    {
        // Rebuilt on each Initialize. Hit callbacks remove entries from
        // invoker.actionData.dicValueData as they land, so HitAbsorptionHeal reads its absorption
        // totals from this snapshot instead.
        dicSub = new Dictionary<string, List<BtlActionValueData>>();

        // Keys are kept unchanged, in the groupType_index form that the hit methods parse.
        foreach (string key in _dic.Keys)
        {
            List<BtlActionValueData> bavdList = new List<BtlActionValueData>();
            // Each value is rebuilt as a new object in a new list, so removals from the live lists
            // during hits leave the snapshot intact.
            foreach (BtlActionValueData value in _dic[key])
            {
                BtlActionValueData bavd = new BtlActionValueData();
                bavd.valueHp = value.valueHp;
                bavd.valueSp = value.valueSp;
                bavd.healHpValue = value.healHpValue;
                bavd.healSpValue = value.healSpValue;
                bavd.absorptionHpValue = value.absorptionHpValue;
                bavd.absorptionSpValue = value.absorptionSpValue;
                bavd.isCritical = value.isCritical;
                bavd.isDeath = value.isDeath;
                bavd.isMiss = value.isMiss;
                bavd.isResist = value.isResist;
                bavd.isWeak = value.isWeak;

                bavdList.Add(bavd);
            }
            dicSub.Add(key, bavdList);
        }
    }

	/// <summary>
	/// スペルエフェクトを生成する
	/// </summary>
	private void CreateSpellEffect()
	{
		// エフェクト名をセット
        string spellEffectName = setting.spell_effect_name;

		// エフェクトの生成位置を変える
		Vector3 createPos = invoker.GetFootPos();

		// エフェクト生成
		BattleEffectManager.Instance.CreateEffect(spellEffectName, createPos, null, () =>
        {
            // スペルエフェクト終了時の処理

            // スキルタイプが祝福
            if (skill.base_skill_type == 2)
            {
                // 暗くするかどうか
                if (setting.field_darkness)
                {
                    // The field turns black immediately here, with no completion callback, unlike
                    // the camera branch below.
                    BattleFieldManager.Instance.Change(Color.black);
                }

                // 祝福
                invoker.anim.Bless(null);
                // Assigned right after Bless starts. When the bless animation reports its end,
                // this raises isBlessView and switches to the wide all-units camera.
                invoker.anim.mac.blessEnd = () =>
                {
                    // 祝福の後はカットインを表示させる
                    isBlessView = true;

                    // もう少しカメラを引かないと見えにくい
                    float quake =  invoker.isPlayer ? 2 : 2;

                    BattleCameraManager.Instance.SetSkillAllCamera( quake );
                };

                // 祝福から始まるときは、カメラが少し引く位置から始まるようにしている
                BattleCameraManager.Instance.SetBlessPosition();

                // スキル開始
                isPlay = true;

				// 祝福系は生成数カウンター開始
				BattleSkillManager.Instance.FrameCounter(true);

			}
			else
            {
                // スキルの固有演出の指定カメラがある場合
                if (setting.camera_name != string.Empty)
                {
                    // 画面を暗くする場合
                    if (setting.field_darkness)
                    {
                        // The UI is hidden only in this darkened-camera branch; EndSkill shows it
                        // again.
                        BattleUIManager.Instance.ViewUi(false);
                        // 画面を暗くして生成完了した後に有効にする
                        BattleFieldManager.Instance.Change(Color.black, () =>
                        {
                            // The skill camera, the distant attack and isPlay all wait until the
                            // darkening finishes, so Update cannot end the skill before the camera
                            // is in place.
                            BattleCameraManager.Instance.SetSkillCamera(setting.camera_name);

                            // 遠距離攻撃の動作
                            invoker.action.DistantSkill();

                            isPlay = true;

        					// スキル生成数カウンター開始
        					BattleSkillManager.Instance.FrameCounter(true);
                        });
                    }
                    // 暗くしない場合はすぐにスキルカメラスタート
                    else
                    {
                        // Without darkening, the same three steps run at once.
                        BattleCameraManager.Instance.SetSkillCamera(setting.camera_name);

                        // 遠距離攻撃の動作
                        invoker.action.DistantSkill();

                        isPlay = true;

						// スキル生成数カウンター開始
						BattleSkillManager.Instance.FrameCounter(true);
                    }
                }
                else
                {
                    // 画面を暗くする場合
                    if (setting.field_darkness)
                    {
                        // 画面を暗くして生成完了した後に有効にする
                        BattleFieldManager.Instance.Change(Color.black);
                    }

                    // 範囲がすべての時だけカメラを引く
                    SkillTypes.Bouns bounds = (SkillTypes.Bouns)skill.bounds;
                    // Only these skill type values go through the range check; every other type
                    // frames the group recorded for the current action instead.
                    if (skill.type == 1 || skill.type == 5 || skill.type == 6 || skill.type == 10)
                    {
                        // Whole-party ranges get the wide camera, except for the two special
                        // effect values that keep the normal skill camera.
                        if (bounds == SkillTypes.Bouns.All || bounds == SkillTypes.Bouns.EneAll)
                        {
                            if ( skill.special_effect == 26 || skill.special_effect == 25 ) {
                                BattleCameraManager.Instance.SkillNormalCamera();
                            } else {
                                // 全体カメラ
                                float quake =  invoker.isPlayer ? 2 : 2;
                                BattleCameraManager.Instance.SetSkillAllCamera( quake );
                            }
                        }
                        else
                        {
                            BattleCameraManager.Instance.SkillNormalCamera();
                        }
                    }
                    else
                    {
                        // The group type comes from the action data entry at invoker.actionNum, so
                        // that index must be valid for actionDataList.
                        BattleCameraManager.Instance.SetMemberViewPosition(invoker.actionResult.actionDataList[invoker.actionNum].groupType);
                    }

                    // 遠距離攻撃の動作
                    invoker.action.DistantSkill();

                    // スキル開始
                    isPlay = true;

					// スキル生成数カウンター開始
					BattleSkillManager.Instance.FrameCounter(true);
                }
            }

            // スキル名削除
            BattleUIManager.Instance.CloseSkillName();
        }
        , false);

        // スペルエフェクトのスキルでのカメラへ戻る
        BattleCameraManager.Instance.SetSpellPosition();

        // Chooses the voice pattern from the skill type. Types not listed keep the plain Attack
        // pattern.
        SkillTypes.Type type = (SkillTypes.Type)skill.type;
        VoiceType.Pattern pat = VoiceType.Pattern.Attack;
        switch (type)
        {
            case SkillTypes.Type.Attack:
                pat = VoiceType.Pattern.SkillAtk;
                break;
			case SkillTypes.Type.Heal:
			case SkillTypes.Type.Buff:
			case SkillTypes.Type.Resuscitation:
				pat = VoiceType.Pattern.SkillBuff;
				break;
			case SkillTypes.Type.DeBuff:
				pat = VoiceType.Pattern.SkillDeBuff;
				break;
        }
        // The voice is requested right after the spell effect is requested, not from its
        // completion callback.
        SoundManager.Instance.PlayBattleVoice(invoker.unitData.unitId, (int)pat);
    }

    /// <summary>
    /// クリア関数 ( Case : 処理開始前の初期化 )
    /// </summary>
    private void Clear()
    {
        // Reset before anything else so Update cannot end a run that is being re-initialised.
        isPlay = false;

        // スキル終了で消えたときにスキル生成数カウント解除
        BattleSkillManager.Instance.FrameCounter(false);

		// The old data is dropped here; Initialize builds a new instance right after.
		sbData = null;
    }

    /// <summary>
    /// スキルに設定されているエフェクトを生成
    /// ムーブタイプごとに作成
    /// </summary>
    private void CreateSkillEffects()
    {
        MasterSkillSettings.Param param = setting;
        // Every case builds start effects, then move effects, then end effects. The order matters
        // because move effects' end callbacks index endEffects, which is filled only in the end
        // step. A multiple_type value without a case builds no skill effects.
        switch ((SkillTypes.MultiType)param.multiple_type)
        {
            // 複数以外は
            case SkillTypes.MultiType.Non:
                // Single builders work on the stored main target; Multiple builders create one set
                // for each unit in the target group.
                CreateStartEffectSingle();
                CreateMoveEffectSingle();
                CreateEndEffectSingle();
                break;

            //  スタートだけ複数
            case SkillTypes.MultiType.Start:
                CreateStartEffectMultiple();
                CreateMoveEffectSingle();
                CreateEndEffectSingle();
                break;

            //  ムーブだけ複数
            case SkillTypes.MultiType.Move:
                CreateStartEffectSingle();
                CreateMoveEffectMultiple();
                CreateEndEffectSingle();
                break;

            //  エンドだけ複数
            case SkillTypes.MultiType.End:
			    CreateStartEffectSingle();
                CreateMoveEffectSingle();
                CreateEndEffectMultiple();
			break;

            //  スタートとムーブだけ複数
            case SkillTypes.MultiType.StartAndMove:
                CreateStartEffectMultiple();
                CreateMoveEffectMultiple();
                CreateEndEffectSingle();
                break;

            //  スタートとエンドだけ複数
            case SkillTypes.MultiType.StartAndEnd:
                CreateStartEffectMultiple();
                CreateMoveEffectSingle();
                CreateEndEffectMultiple();
                break;

            //  ムーブとエンドだけ複数
            case SkillTypes.MultiType.MoveAndEnd:
                CreateStartEffectSingle();
                CreateMoveEffectMultiple();
                CreateEndEffectMultiple();
                break;

            //  すべて複数
            case SkillTypes.MultiType.All:
                CreateStartEffectMultiple();
                CreateMoveEffectMultiple();
                CreateEndEffectMultiple();
                break;
        }
    }

    /// <summary>
    /// スキルエフェクトスタートを単体で生成
    /// </summary>
    private void CreateStartEffectSingle ( int _index = 0 , BtlUnitControl _target = null)
    {
        // Null means the stored main target; CreateStartEffectMultiple passes each group unit
        // instead.
        BtlUnitControl createTarget = _target;
        if ( createTarget == null ) {
            createTarget = target;
        }
        for (int i = 0; i < sbData.startNames.Count; i++)
        {
            //生成位置を取得してスタートエフェクトを生成する
            BtlSkillEffectData data = new BtlSkillEffectData();
            data.prefabName = sbData.startNames[i];
            // _index delays each unit's start effects. With a start frame of 10 and endShiftFrame
            // 5, the unit at index 2 shows at 10 + 5 × 2 = 20.
            data.viewFrame = sbData.startFrames[i] + (sbData.endShiftFrame * _index);
            // This is the same -1 value that end effects and fixed-front move effects get.
            data.moveStartFrame = -1;
            // Start and target positions are the same point, so a start effect is placed but given
            // no travel.
            data.startPos = GetCreatePos( createTarget , sbData.startCreateTypes[i]);
            data.targetPos = GetCreatePos( createTarget , sbData.startCreateTypes[i]);
            data.skill = skill;
            data.invoker = invoker;
            data.target = createTarget;
            data.hitType = sbData.hitType;
            data.isHead = sbData.isHead;
            // エフェクトを向かせる方向
            data.angleType = sbData.startAngleType;

            // The created object is not stored in startEffects; it only gets its hit callback.
            BtlEffectObject bea = BattleEffectManager.Instance.CreateSkillEffect(data);

            // 各種設定
            SetHitCallback(bea);
        }
    }

    /// <summary>
    /// スキルエフェクトスタートを複数で生成
    /// </summary>
    private void CreateStartEffectMultiple()
    {
        // i becomes the delay multiplier for each unit, in target group order.
        int i = 0;
        // 攻撃対象
        foreach(BtlUnitControl unit in targetGroup){
            Debug.Log ( "target " + unit.name );
            CreateStartEffectSingle( i , unit );
            i++;
        }
    }

    /// <summary>
    /// スキルムーブエフェクトを単体で生成
    /// </summary>
    private void CreateMoveEffectSingle()
    {
        //スキルに設定されているタイプに応じエフェクトを生成する

        //相手に投げるエフェクトがある場合
        //設定されているエフェクトを取得し、ムーブタイプとエフェクトが飛んでいく角度を設定する


        int i = 0;
        // i walks moveViewFrames, moveTargetTypes, moveTypes, moveStartFrames, moveFrames and
        // moveCreateTypes in step with moveNames, so each of those lists must be at least as long
        // as moveNames.
        foreach (string name in sbData.moveNames)
        {
            BtlSkillEffectData data = new BtlSkillEffectData();
            data.prefabName = name;
            data.viewFrame = sbData.moveViewFrames[i];
            data.moveTargetType = sbData.moveTargetTypes [ i ];
            data.moveType = sbData.moveTypes[i];

            Debug.Log ( "data.prefabName " + data.prefabName );
            Debug.Log ( "data.moveType " + data.moveType );

            // 前で固定
            if(data.moveType == (int)SkillTypes.MoveType.FixationFrontOverhead){
                // Fixed-front effects get -1 as their move start and move frames and take no
                // flight timing from the data.
                data.moveStartFrame = -1;
                data.moveFrame = -1;
                Vector3 startPos = invoker.GetFrontFootPos();
                // A group index of -1 on the action data aims at the target group centre instead
                // of the single target.
                if ( invoker.actionData.groupIndex == -1 ){
                    data.targetPos = targetGroupPos;
                }
                else{
                    data.targetPos = target.GetFrontFootPos();
                }

                // 目標と攻撃する側の差
                Vector3 wariPos = Vector3.Lerp( startPos , data.targetPos , 0.35f * (i+1) );
                Debug.Log ( wariPos );

                // The start point steps along the line from the invoker's front foot to the
                // target. Effect 0 sits at 35% and effect 1 at 70%. Vector3.Lerp clamps t to 1, so
                // effect 2 onward sits on the target point.
                data.startPos = wariPos;

            }
            // それ以外
            else{
                // 移動のスタートするフレーム数
                data.moveStartFrame = sbData.moveStartFrames [ i ];

                // 弾が消えるまでのフレーム数
                data.moveFrame = sbData.moveFrames [ i ];

                // Other moves start at a create-type point resolved against the main target and
                // fly to the point named by moveTargetType.
                data.startPos = GetCreatePos( target , sbData.moveCreateTypes [ i ]);
                data.targetPos = GetCreatePos( target , data.moveTargetType );
            }

            Debug.Log ( "data.moveType " + data.moveTargetType );

            data.skill = skill;
            data.invoker = invoker;
            // The hit receiver follows the target type: invoker-side types return the invoker, and
            // target-side types return the main target.
            data.target = GetTarget( target , data.moveTargetType );
            data.hitType = sbData.hitType;
            data.isHead = sbData.isHead;
            // エフェクトを向かせる方向
            data.angleType = sbData.moveAngleType;

            //アクションから飛んでいくエフェクトであることを通知
            data.isMoveEffect = true;

            // 処理の分担をしたいのでインスタンス化をここで行いリストに格納する
            BtlEffectObject bea = BattleEffectManager.Instance.CreateSkillEffect(data,null);

            //巻き戻しエフェクトの場合移動前にビューオンコールバックにエフェクトをOFFするメソッドを入れる
            if(skill.base_skill_type == 2){
                // This applies only to base skill type 2, the value that CreateSpellEffect treats
                // as a bless.
                bea.ChangeViewCallback();
            }

            // 指定される敵にあたったフラグを返して、効果反映　ただし自動生成でスキル自己終了条件付き
            SetHitCallback(bea);

            //リストに格納
            moveEffects.Add(bea);

            // エンドタイミングで表示するエンドエフェクトがある場合
            if (sbData.endTypes [ 0 ] == (int)SkillTypes.TimingType.EndTiming)
            {
                //移動先のコールバックで該当するエンドエフェクトを表示する
                Debug.Log ( "<color=lime>sbData.endTypes[ index ] </color>" + sbData.endTypes[ 0 ]);
                // Only the first end type is checked, so endTypes needs at least one entry even
                // when there are no end effects. The callback shows the end effect at the index
                // the move object reports; endEffects is filled by the end builder, which
                // CreateSkillEffects always calls after this step.
                bea.moveEndCallback = ( int _index) =>{
                    endEffects[_index].isView = true;
                };
            }
            i++;
        }
    }

    /// <summary>
    /// スキルムーブエフェクトを複数で生成
    /// </summary>
    private void CreateMoveEffectMultiple()
    {

        // x counts units. It is stored as the play order index and also used as the delay
        // multiplier.
        int x = 0;
        //ターゲットを取得
        foreach (BtlUnitControl unit in targetGroup)
        {
            //設定されているムーブエフェクトを順に生成する
            int i = 0;
            foreach (string name in sbData.moveNames)
            {
                //生成位置を取得してムーブエフェクトを生成する
                BtlSkillEffectData data = new BtlSkillEffectData();

                // エフェクトの再生順を保存する。
                data.index = x;

                data.prefabName = name;
                // Example: a view frame of 8 and endShiftFrame 4 make the third unit (x = 2)
                // appear at frame 16.
                data.viewFrame = sbData.moveViewFrames[i] + (sbData.endShiftFrame * x);
                data.moveTargetType = sbData.moveTargetTypes [ i ];
                data.moveType = sbData.moveTypes[i];


                // 前で固定
                if(data.moveType == (int)SkillTypes.MoveType.FixationFrontOverhead){
                    data.moveStartFrame = -1;
                    data.moveFrame = -1;
                    // Unlike the single version, this uses the raw transform positions of the
                    // invoker and the unit, with the same 35% steps.
                    Vector3 startPos = invoker.transform.position;
                    Vector3 targetPos = unit.transform.position;

                    // 目標と攻撃する側の差
                    Vector3 wariPos = Vector3.Lerp( startPos , targetPos , 0.35f * (i+1) );

                    data.startPos = wariPos;
                }
                // それ以外
                else{
                    data.moveStartFrame = sbData.moveStartFrames[i];

                    data.moveFrame = sbData.moveFrames[i];
                    data.startPos = GetCreatePos( unit, sbData.moveCreateTypes [ i ] );
                }

                // The target point is set in both branches here, from the unit and moveTargetType.
                data.targetPos = GetCreatePos( unit , data.moveTargetType );
                data.skill = skill;
                data.invoker = invoker;
                // The receiver is this group unit for target-side types and the invoker otherwise.
                data.target = GetTarget( unit , data.moveTargetType );
                data.hitType = sbData.hitType;
                // エフェクトを向かせる方向
                data.angleType = sbData.moveAngleType;

                // ダメージ側で使うフラグ
                data.isMoveEffect = true;

                // 処理の分担をしたいのでインスタンス化をここで行いリストに格納する
                BtlEffectObject bea = BattleEffectManager.Instance.CreateSkillEffect( data );

                //巻き戻しエフェクトの場合移動前にビューオンコールバックにエフェクトをOFFするメソッドを入れる
                if( skill.base_skill_type == 2 ){
                    bea.ChangeViewCallback();
                }

                // 指定される敵にあたったフラグを返して、効果反映　ただし自動生成でスキル自己終了条件付き
                SetHitCallback( bea );

                //リストに格納
                moveEffects.Add( bea );

                // エンドタイミングで表示するエンドエフェクトがある場合
                if ( sbData.endTypes [ 0 ] == (int)SkillTypes.TimingType.EndTiming ) {
                    //移動先のコールバックで該当するエンドエフェクトを表示する
                    Debug.Log ( "<color=lime>sbData.endTypes[ index ] </color>" + sbData.endTypes[ 0 ] );
                    // Same rule as the single builder: endTypes[0] must exist, and the reported
                    // index must fall within endEffects.
                    bea.moveEndCallback = ( int _index) =>{
                        endEffects[_index].isView = true;
                    };
                }
                i++;
            }
            x++;
        }
    }

    /// <summary>
    /// スキルエフェクトエンドを単体で生成
    /// </summary>
    private void CreateEndEffectSingle( )
    {
        // i indexes endFrames and endCreateTypes alongside endNames.
        int i = 0;
        foreach (string name in sbData.endNames)
        {
            BtlSkillEffectData data = new BtlSkillEffectData();
            data.prefabName = name;
            data.viewFrame = sbData.endFrames[i];
            data.moveStartFrame = -1;
            // Only startPos is set; end effects get no targetPos.
            data.startPos = GetCreatePos(target, sbData.endCreateTypes[i]);
            data.skill = skill;
            data.invoker = invoker;
            // GetTarget chooses the receiver from the end create type.
            data.target = GetTarget( target, sbData.endCreateTypes[i]);
            data.hitType = sbData.hitType;
            // Every end effect takes the first end type as its view type. When that type is end
            // timing, move effects' end callbacks set isView on these objects.
            data.viewType = sbData.endTypes[0];
            // エフェクトを向かせる方向
            data.angleType = sbData.endAngleType;
            //エンドエフェクトであることを通知
            data.isEndEffect = true;

            // 処理の分担をしたいのでインスタンス化をここで行いリストに格納する
            BtlEffectObject bea = BattleEffectManager.Instance.CreateSkillEffect(data,null);

            // 指定される敵にあたったフラグを返して、効果反映　ただし自動生成でスキル自己終了条件付き
            SetHitCallback(bea);

            //リストに格納
            endEffects.Add(bea);

            i++;
        }
    }

    /// <summary>
    /// スキルエフェクトエンドを複数で生成
    /// </summary>
    private void CreateEndEffectMultiple()
	{
        //ターゲットとなるキャラクターを取得
        List<BtlUnitControl> units = BattleUnitManager.Instance.targetGroup;
        // Reads the manager's current targetGroup rather than the list stored at Initialize.
        int targetNum = 0;

        //ターゲットに対し指定されたエフェクトを生成をしてターゲット全員に生成
        foreach (BtlUnitControl unit in units)
        {
            int i = 0;
            foreach (string name in sbData.endNames)
            {
                BtlSkillEffectData data = new BtlSkillEffectData();
                data.prefabName = name;

                // Example: endShiftFrame 6 gives units 0, 1 and 2 shifts of 0, 6 and 12 frames.
                float shiftframe = sbData.endShiftFrame * targetNum;
                data.viewFrame = sbData.endFrames[i] + shiftframe;

                data.moveStartFrame = -1;
                data.startPos = GetCreatePos(unit, sbData.endCreateTypes[i]);
                data.skill = skill;
                data.invoker = invoker;
                data.target = GetTarget( unit, sbData.endCreateTypes[i]);
                data.hitType = sbData.hitType;
                data.viewType = sbData.endTypes[0];
                // エフェクトを向かせる方向
                data.angleType = sbData.endAngleType;
                //エンドエフェクトであることを通知
                data.isEndEffect = true;

                // 処理の分担をしたいのでインスタンス化をここで行いリストに格納する
                BtlEffectObject bea = BattleEffectManager.Instance.CreateSkillEffect(data,null);

                // 指定される敵にあたったフラグを返して、効果反映　ただし自動生成でスキル自己終了条件付き
                SetHitCallback(bea);

                //リストに格納
                endEffects.Add(bea);

                i++;
            }
            targetNum++;
        }
    }

    /// <summary>
    /// スキルエフェクトを生成する位置の座標を返す
    /// </summary>
    private Vector3 GetCreatePos( BtlUnitControl _target ,int _type)
    {
        // The raw int is cast; values that match no case fall through to the invoker's centre.
        SkillTypes.CreateType type = (SkillTypes.CreateType)_type;
        Debug.Log ( "生成タイプ : " + type );
        // A null target is only logged; just the Target* cases read _target.
        if ( _target == null ) {
            Debug.Log ( "<color=red>_target is null</color>" );
        }
        switch (type)
        {
        case SkillTypes.CreateType.Overhead:
            return invoker.GetOverHeadPos();

        case SkillTypes.CreateType.Head:
            return invoker.GetHeadPos();

        case SkillTypes.CreateType.Center:
            return invoker.GetCenterPos(true);

        case SkillTypes.CreateType.Foot:
            return invoker.GetFootPos();

        case SkillTypes.CreateType.Front:
            return invoker.GetFrontPos();

        case SkillTypes.CreateType.FrontFoot:
            return invoker.GetFrontFootPos();

        // Party cases pick the acting side's group position by isPlayer, and TargetParty cases
        // pick the other side's.
        case SkillTypes.CreateType.PartyCenter:
			//  攻撃する側のグループ座標
			return invoker.isPlayer ? BattleUnitManager.Instance.playerGroupPos : BattleUnitManager.Instance.enemyGroupPos;

        case SkillTypes.CreateType.PartyCenterFoot:
            //  攻撃する側のグループ座標
            Vector3 tmpInvGroupPos = invoker.isPlayer ? BattleUnitManager.Instance.playerGroupPos : BattleUnitManager.Instance.enemyGroupPos;
            // Foot variants keep x and z but set y to 0, putting the effect at ground height.
            tmpInvGroupPos.y = 0;
            return tmpInvGroupPos;

        case SkillTypes.CreateType.TargetOverhead:
            return _target.GetOverHeadPos();

        case SkillTypes.CreateType.TargetHead:
            return _target.GetHeadPos();

        case SkillTypes.CreateType.TargetCenter:
            return _target.GetCenterPos( true );

        case SkillTypes.CreateType.TargetFoot:
            return _target.GetFootPos();

        case SkillTypes.CreateType.TargetFront:
            return _target.GetFrontPos();

        case SkillTypes.CreateType.TargetFrontFoot:
            return _target.GetFrontFootPos();

        case SkillTypes.CreateType.TargetPartyCenter:
			//  攻撃される側のグループ座標
			return invoker.isPlayer ? BattleUnitManager.Instance.enemyGroupPos : BattleUnitManager.Instance.playerGroupPos;

        case SkillTypes.CreateType.TargetPartyCenterFoot:
            //  攻撃される側のグループ座標
            Vector3 tmpTargetGroupPos = invoker.isPlayer ? BattleUnitManager.Instance.enemyGroupPos : BattleUnitManager.Instance.playerGroupPos;
            tmpTargetGroupPos.y = 0;
            return tmpTargetGroupPos;

        case SkillTypes.CreateType.TargetOver:
            // TargetOver gives the same point as TargetCenter.
            Vector3 overTarget = _target.GetCenterPos( true );

            return overTarget;
        }
        return invoker.GetCenterPos(true);
    }

	/// <summary>
	/// スキルが当たったキャラクターを返す
	/// </summary>
	private BtlUnitControl GetTarget( BtlUnitControl _target, int _type)
	{
		// Same type split as GetCreatePos: invoker-side types yield the invoker, target-side types
		// yield _target, and anything else yields the invoker.
		SkillTypes.CreateType type = (SkillTypes.CreateType)_type;
        Debug.Log ( "目標タイプ : " + type );
        switch (type)
		{
		case SkillTypes.CreateType.Center:
		case SkillTypes.CreateType.Front:
        case SkillTypes.CreateType.FrontFoot:
		case SkillTypes.CreateType.Overhead:
		case SkillTypes.CreateType.Head:
		case SkillTypes.CreateType.Foot:
		case SkillTypes.CreateType.PartyCenter:
        case SkillTypes.CreateType.PartyCenterFoot:
            return invoker;

		case SkillTypes.CreateType.TargetCenter:
		case SkillTypes.CreateType.TargetFront:
        case SkillTypes.CreateType.TargetFrontFoot:
		case SkillTypes.CreateType.TargetOverhead:
		case SkillTypes.CreateType.TargetHead:
		case SkillTypes.CreateType.TargetFoot:
		case SkillTypes.CreateType.TargetPartyCenter:
        case SkillTypes.CreateType.TargetPartyCenterFoot:
        case SkillTypes.CreateType.TargetOver:
            return _target;
        }
		return invoker;
	}

    /// <summary>
    /// 誰かにあたった時のフラグを返してくれるイベントを追加する
    /// </summary>
    private void SetHitCallback( BtlEffectObject _beo )
    {
        // Only objects with action frames get a callback; other objects never apply values.
        BtlEffectObject bea = _beo;

        // ダメージフレーム間
        if ( bea.actionFrames != null ){
            // Attack and any type without its own case use the default branch.
            switch ((SkillTypes.Type)skill.type)
            {

            case SkillTypes.Type.Attack:
            default:
                Debug.Log ( "スキル攻撃" );
                    // Hit type One hits the callback's unit and All hits every queued unit. Any
                    // other value uses the handler that damages one queued unit per hit.
                    if (sbData.hitType == (int)SkillTypes.HitType.One) bea.actionCallback = HitAtk;
                    else if (sbData.hitType == (int)SkillTypes.HitType.All) bea.actionCallback = HitAllAtk;
                    else{
                        Debug.Log ( "ランダム" );
                        bea.actionCallback = HitAllRandomAtk;
                    }
                break;

			// 味方＝＞味方味方対象

			case SkillTypes.Type.Heal:
			case SkillTypes.Type.Buff:
			case SkillTypes.Type.Resuscitation:
			case SkillTypes.Type.DeBuff:

            case SkillTypes.Type.AbnormalHeal:
            case SkillTypes.Type.HpAbnormalHeal:
                    Debug.Log ( "Heal Buff DeBuff Resuscitation " + (SkillTypes.HitType)sbData.hitType );
                    // Only One and All are handled here; other hit types leave no callback.
                    if (sbData.hitType == (int)SkillTypes.HitType.One) bea.actionCallback = HitHeal;
                    else if (sbData.hitType == (int)SkillTypes.HitType.All) bea.actionCallback = HitAllHeal;
                break;

			case SkillTypes.Type.Absorption:
            case SkillTypes.Type.AttackAbsorption:
                // For absorption skills, the effect named as the hit effect returns HP and SP to
                // the invoker, for both One and All. Every other effect deals absorbing damage.
                if ( bea.prefabName == sbData.hitEffectName ) {
                    Debug.Log ( "Absorption " + bea.prefabName  );
                    if (sbData.hitType == (int)SkillTypes.HitType.One)
                        bea.actionCallback = HitAbsorptionHeal;
                    else if (sbData.hitType == (int)SkillTypes.HitType.All)
                        bea.actionCallback = HitAbsorptionHeal;
                }
                else {
                    Debug.Log ( "通常 " + bea.prefabName  );
                    if (sbData.hitType == (int)SkillTypes.HitType.One)
                        bea.actionCallback = HitAbsorptionAtk;
                    else if (sbData.hitType == (int)SkillTypes.HitType.All)
                        bea.actionCallback = HitAllAbsorptionAtk;
                }
                break;
            }
        }
    }

    /// <summary>
    /// ヒットして、ダメージが入ったフラグを返す
    /// </summary>
    private void HitAtk( BtlUnitControl _target )
    {
		// HPSPの数値代入。
		BtlActionResult result = invoker.actionResult;
		// Values come from the invoker's action data, keyed by each unit's group type and index.
		BtlActionData data = invoker.actionData;

        string statusWindowEffectName = null;

        if ( _target != null )
        {
            Debug.Log ( "Hit " + _target.unitData.name );
            // ステータスにエフェクトを付けるために取得
            _target.statusWindowEffectName = setting.field_darkness ? string.Empty : GetElementUiEffectName(skill.element_attribute);
        }

        if (data.dicValueData != null) // NULLはエラー対策。
        {

            // Key example: group type 1 and index 3 give "1_3".
            string key = (int)_target.groupType + "_" + _target.index;
            if (data.dicValueData.ContainsKey(key))
            {
                List<BtlActionValueData> bavd = data.dicValueData[key];

                // The loop runs at most once, so each hit applies and removes only the first
                // queued value. A unit with three values needs three hits.
                for(int i = 0,i_max=bavd.Count; i < i_max; i++)
                {
                    Debug.Log ( "ダメージ" );
                    _target.Damage(result, data, bavd[i]);
                    // One specific skill id also spawns the hit effect at the target's centre,
                    // parented to this object.
                    if ( skill.skill_id == 192 ) {
                        BattleEffectManager.Instance.CreateEffect (setting.hit_effect_name,
                        _target.GetCenterPos ( true ), transform, null, false );
                    }
                    bavd.RemoveAt(i);
                    break;
                }

                // 辞書から削除
                if (data.dicValueData[key].Count <= 0)
                {
                    // Empty lists are removed, so later hits on this unit fail ContainsKey and do
                    // nothing.
                    data.dicValueData.Remove(key);
                }
            }
        }
    }

    /// <summary>
    /// ヒットして、HPが回復した
    /// </summary>
    private void HitHeal( BtlUnitControl _target )
    {
        Debug.Log ( "HitHeal() 回復Hit時" );

        // HPSPの数値代入。
        BtlActionResult result = invoker.actionResult;
        BtlActionData data = invoker.actionData;

        if (data.dicValueData != null) // NULLはエラー対策。
        {
            string key = (int)_target.groupType + "_" + _target.index;
                if (data.dicValueData.ContainsKey(key))
                {
                    List<BtlActionValueData> bavd = data.dicValueData[key];
                    // Values are not removed, so every hit reapplies the unit's full list.
                    foreach(BtlActionValueData bavd2 in bavd)
                    {
                        _target.Heal(result, data, bavd2, true );
                    }
                }
        }
        else
        {
            Debug.Log ( "<color=red>info.dicResult is null</color>");
        }

        // スキルのその他の効果を確認する
        string[] effects = skill.other_effects.Split(',');
       // Entries are compared as exact strings, so surrounding spaces prevent a match. The state
       // is set on the invoker, not on the healed target.
       foreach (string effect in effects)
        {
            // 100 のときは無敵状態にする
            if (effect == "100")
            {
                invoker.SetIronMass();
            }
        }
    }

    /// <summary>
    /// ヒットして、HPが回復した
    /// </summary>
    private void HitAllHeal( BtlUnitControl _beo )
    {
        Debug.Log ( "HitAll" );

        // HPSPの数値代入。
        BtlActionResult result = invoker.actionResult;
        BtlActionData data = invoker.actionData;

        // Ignores the unit passed in and heals every unit with queued values, parsing each key
        // back into group type and index. Nothing is removed.
        foreach ( string key in data.dicValueData.Keys )
        {
            string[] array = key.Split('_');
            BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(array[0]);
            int index = int.Parse(array[1]);

            BtlUnitControl _target = BattleUnitManager.Instance.GetBtlUnitControl(groupType, index);

            List<BtlActionValueData> bavd = data.dicValueData[key];

            foreach(BtlActionValueData bavd2 in bavd)
            {
                _target.Heal( result, data, bavd2, true );
            }
        }
    }

    /// <summary>
    /// 全体にヒット
    /// </summary>
    private void HitAllAtk(BtlUnitControl _beo)
    {
        // 一体ずつ出すように変更した
        // 各値を代入する。
        BtlActionResult result = invoker.actionResult;
        BtlActionData data = invoker.actionData;

        // Each hit gives every queued unit its first value and removes it. Example: if A has 2
        // values and B has 1, the first hit damages both and the second damages only A. Keys with
        // empty lists stay, and the inner loop skips them.
        foreach (string key in data.dicValueData.Keys)
        {
            string[] array = key.Split('_');
            BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(array[0]);
            int index = int.Parse(array[1]);

            BtlUnitControl _target = BattleUnitManager.Instance.GetBtlUnitControl(groupType, index);
            if ( _target != null )
            {
                Debug.Log ( "Hit " + _target.unitData.name );
                // Same darkness rule for the status window effect as HitAtk.
                _target.statusWindowEffectName = setting.field_darkness ? string.Empty : GetElementUiEffectName(skill.element_attribute);
            }

            List<BtlActionValueData> bavd = data.dicValueData[key];

            for(int i = 0,i_max=bavd.Count; i < i_max; i++)
            {
                Debug.Log ( "ダメージ" );
                _target.Damage(result, data, bavd[i]);
                bavd.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// ランダムパターンは１回のヒットで１対象にダメージを出す。
    /// </summary>
    /// <param name="_target"></param>
    private void HitAllRandomAtk(BtlUnitControl _target)
    {
        rndHitCnt++;
        string k = string.Empty; // 削除するキー

        BtlActionResult result = invoker.actionResult;
        BtlActionData data = invoker.actionData;

        Debug.Log ( "ランダム対象数 " + data.dicValueData.Count );

        // Takes the first key the dictionary enumerates, applies its first value and stops, so the
        // unit passed in is not used. With no keys, nothing happens.
        foreach (string key in data.dicValueData.Keys)
        {
            string[] array = key.Split('_');
            BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(array[0]);
            int index = int.Parse(array[1]);

            BtlUnitControl _target2 = BattleUnitManager.Instance.GetBtlUnitControl(groupType, index);

            List<BtlActionValueData> bavd = data.dicValueData[key];

            for(int i = 0,i_max=bavd.Count; i < i_max; i++)
            {
                _target2.Damage(result, data, bavd[i]);
                Debug.Log ( _target2.unitData.name + " ダメージ" );
                bavd.RemoveAt(i);
                break;
            }

            // The key is remembered and removal waits until after the loop. Example: if A with 2
            // values is enumerated first, two hits land on A, it is then removed, and the next hit
            // moves to another unit.
            k = key; // memo : 項目削除で foreachを抜ける。
            break;
        }

        // 辞書から削除
        if (data.dicValueData.ContainsKey(k))
        {
            if (data.dicValueData[k].Count == 0)
            {
                data.dicValueData.Remove(k);
            }
        }
    }

    /// <summary>
    /// HPを吸収した時にHPを取得し、回復のヒットに移動させる
    /// </summary>
    /// <param name="_target"></param>
    private void HitAbsorptionAtk(BtlUnitControl _target)
    {
        // Same flow as HitAtk but with AbsorptionDamage. The element effect name is set even when
        // the field is darkened.
        BtlActionResult result = invoker.actionResult;
        BtlActionData data = invoker.actionData;

        // ステータスにエフェクトを付けるために取得
        if ( _target != null )
        {
            Debug.Log ( "Hit " + _target.unitData.name );
            _target.statusWindowEffectName = GetElementUiEffectName(skill.element_attribute);
        }

        if (data.dicValueData != null) // NULLはエラー対策。
        {
            string key = (int)_target.groupType + "_" + _target.index;
            if (data.dicValueData.ContainsKey(key))
            {
                List<BtlActionValueData> bavd = data.dicValueData[key];

                // Runs at most once: one value is applied and removed per hit.
                for(int i = 0,i_max=bavd.Count; i < i_max; i++)
                {
                    _target.AbsorptionDamage(result, data, bavd[i]);
                    bavd.RemoveAt(i);
                    break;
                }

                // 辞書から削除
                if (data.dicValueData[key].Count <= 0)
                {
                    data.dicValueData.Remove(key);
                }
            }
        }
    }

    /// <summary>
    /// 全体にヒット
    /// </summary>
    private void HitAllAbsorptionAtk(BtlUnitControl _beo)
    {
        // 各値を代入する。
        BtlActionResult result = invoker.actionResult;
        BtlActionData data = invoker.actionData;

        foreach (string key in data.dicValueData.Keys)
        {
            string[] array = key.Split('_');
            BattleTypes.GroupType groupType = (BattleTypes.GroupType)int.Parse(array[0]);
            int index = int.Parse(array[1]);

            BtlUnitControl _target = BattleUnitManager.Instance.GetBtlUnitControl(groupType, index);
            if ( _target != null )
            {
                Debug.Log ( "Hit " + _target.unitData.name );
                _target.statusWindowEffectName = GetElementUiEffectName(skill.element_attribute);
            }

            List<BtlActionValueData> bavd = data.dicValueData[key];

            // Like HitAllAtk, each hit applies one queued value to every unit that still has one
            // and removes it.
            if (bavd.Count > 0)
            {
                _target.AbsorptionDamage(result, data, bavd[0]);
                bavd.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// 指定対象にヒット
    /// </summary>
    private void HitAbsorptionHeal( BtlUnitControl _target )
    {
        Debug.Log ( "HitAbsorptionHeal " + _target.unitData.name );

        BtlActionResult result = invoker.actionResult;
        // -1 means no positive absorption was found for that stat; the first positive value turns
        // it into a running sum. Example: HP absorptions of 30 and 20 give 50, and with none, -1
        // is passed.
        int healHpValue = -1;
        int healSpValue = -1;

        // Reads the snapshot, so the totals do not shrink as damage hits consume the live values.
        if ( dicSub != null ) {
            foreach (string key in dicSub.Keys)
            {
                // ダメージ計算結果一時メモ
                List<BtlActionValueData> bavd = dicSub[key];
                foreach(BtlActionValueData bavd2 in bavd)
                {
                    if (bavd2.absorptionHpValue > 0 )
                    {
                        if ( healHpValue == -1 ) healHpValue = 0;
                        healHpValue += bavd2.absorptionHpValue;
                    }
                    if (bavd2.absorptionSpValue > 0 )
                    {
                        if ( healSpValue == -1 ) healSpValue = 0;
                        healSpValue += bavd2.absorptionSpValue;
                    }
                    Debug.Log ( "healHp " + healHpValue );
                    Debug.Log ( "healSp " + healSpValue );
                }
            }
        }
        // 発動者に HP、SP回復させる
        invoker.AbsorptionHeal(healHpValue , healSpValue);
    }

    /// <summary>
    /// 属性を元にUI用のエフェクトの名前を返す
    /// </summary>
    private string GetElementUiEffectName( int _attribute )
    {
        // Each element maps to its own UI effect name; Non and any unlisted value share the last
        // name.
        switch ((SkillTypes.Attribute)_attribute)
        {
            case SkillTypes.Attribute.Fire:
                return "eui03";
            case SkillTypes.Attribute.Water:
                return "eui04";
            case SkillTypes.Attribute.Wind:
                return "eui05";
            case SkillTypes.Attribute.Earth:
                return "eui06";
            case SkillTypes.Attribute.Light:
                return "eui07";
            case SkillTypes.Attribute.Darkness:
                return "eui08";
            case SkillTypes.Attribute.Non:
            default:
                return "eui09";
        }
    }
}

/// <summary>
/// エフェクトを生成する際に使用する情報データ
/// </summary>
public class BtlSkillEffectData
{
    /// <summary>
    /// ムーブエフェクトが再生される順番
    /// </summary>
    public int index;

    /// <summary>
    /// プレハブ名
    /// </summary>
    public string prefabName;

    /// <summary>
    /// ビュー表示タイプ
    /// </summary>
    public int viewType;

    /// <summary>
    ///表示されるまでのフレーム数
    /// </summary>
    public float viewFrame;

    /// <summary>
    /// 移動のスタートするフレーム数
    /// </summary>
    public float moveStartFrame;

    /// <summary>
    /// エフェクトがhitターゲットに当たるまでのフレーム数
    /// </summary>
    public float moveFrame;

    /// <summary>
    /// 開始地点
    /// </summary>
    public Vector3 startPos;

    /// <summary>
    /// 目標地点
    /// </summary>
    public Vector3 targetPos;

    /// <summary>
    /// 移動先の生成タイプ
    /// </summary>
    public int moveTargetType;

    /// <summary>
    /// エフェクトを投げるタイプ
    /// </summary>
    public int moveType;

    /// <summary>
    /// スキル情報
    /// </summary>
    public MasterSkill.Param skill;

    /// <summary>
    /// エフェクトを生成したキャラクター
    /// </summary>
    public BtlUnitControl invoker;


    /// <summary>
    /// 目標対象
    /// </summary>
    /// <value>The target.</value>
    public BtlUnitControl target;

	/// <summary>
	/// Set only by the single start and single move builders, from sbData.isHead; the other
	/// builders leave it false.
	/// </summary>
	public bool isHead;

	/// <summary>
	/// ヒットタイプ
	/// </summary>
    public int hitType;

    /// <summary>
    /// エフェクトのヒットの配列
    /// </summary>
    public List<float> hitFrames;

    /// <summary>
    /// スタートエフェクトかどうか
    /// </summary>
    public bool isStartEffect;

    /// <summary>
    /// ムーブエフェクトかどうか
    /// </summary>
    public bool isMoveEffect;

    /// <summary>
    /// エンドエフェクトかどうか
    /// </summary>
    public bool isEndEffect;

    /// <summary>
    /// 角度タイプ
    /// </summary>
    public int angleType;
}

/*
 * Runs one battle unit: it loads and sets up the unit's model, builds or receives the action the
 * unit will take, and applies the results of actions to itself and to other units. A turn fills
 * actionResult and actionData, either with SetActionResultData or with one of the
 * ConstructActionInfo methods. SetAction then picks a private callback by action type, and Action
 * writes the battle log and invokes that callback. Results arrive through Damage, Heal,
 * AbsorptionDamage, ItemAction and Resuscitation, which change HP and SP in status.now, show
 * labels, and add or remove status effects; the damage paths finish in CheckDeath. Flags such as
 * isActionEnd, isDeathHandled and isDeathAlpha are shared between frames with Update and the
 * battle managers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// バトル中の個別ユニット操作クラス
/// </summary>
public class BtlUnitControl: MonoBehaviour
{
    /// <summary>
    /// actionResult holds the whole result of one turn, and its actionDataList has one entry per
    /// target. actionData points at the entry being handled now: the first entry after building or
    /// parsing, or the current loop entry inside SetActionResult.
    /// </summary>
    public BtlActionResult actionResult = new BtlActionResult();//行動結果情報
    public BtlActionData actionData     = new BtlActionData();//選択した行動情報

    /// <summary>
    /// groupType and index together form the key that status effect and value dictionaries use for
    /// this unit. The key is the group cast to int, an underscore, then the index; a group whose
    /// int value is 1 with index 2 gives "1_2".
    /// </summary>
    public BattleTypes.GroupType groupType;//グループ
    public int index = 0;//自分のインデックス

    /// <summary>
    /// isPlayer sets the model's facing and layer. It decides which side counts as own and which as
    /// opposing when actions are built, and whether the player status UI is refreshed.
    /// </summary>
    public bool isPlayer       = false;//プレイヤー
    public bool isActive       = false;//アクティブ 
    public bool isActionSelected = false;//行動選択完了
    /// <summary>
    /// isActionEnd is set when the unit is dead, has no callback, picks the Non action, fails a
    /// skill lookup, is hit by an instant-death effect, or goes through death handling. Action
    /// returns at once while it is true, and Initialize clears it.
    /// </summary>
    public bool isActionEnd      = false;//行動終了
    public bool isNextTurnOk     = false;//次ユニットに行動を回して良いか
    public GameObject model = null;//モデル
    /// <summary>
    /// CreateModel fills this list with every material on the model's skinned mesh renderers. The
    /// shader swap, fade-in and fade-out methods loop over it, so they do nothing until a model has
    /// been created.
    /// </summary>
    public List<Material> materials;
    public BtlUnitStatus status = null;//ステータス
    public BtlUnitAction action = null;//行動処理
    public BtlUnitAnimation anim = null;//アニメーション
    public BtlUnitAi ai = null;//AI

    /// <summary>
    /// SetTargetCtrl resolves this from actionData, and CheckTarget can replace it. It is null when
    /// the entry targets a whole group, which is marked by a groupIndex below zero.
    /// </summary>
    public BtlUnitControl targetCtrl = null;//行動対象
    /// <summary>
    /// Carries the chosen target into the ConstructActionInfo methods, which copy it into the new
    /// entry's groupIndex; -1 stands for a whole group.
    /// </summary>
    public int targetUnitIndex       = 0;//ターゲットになったユニットインデックス
    /// <summary>
    /// Counts how many actionDataList entries SetActionResult has processed. CheckTarget uses it as
    /// the index of the entry to retarget, so it must restart at zero before a new result is
    /// processed; SetActionResultData and Initialize reset it.
    /// </summary>
    public int actionNum             = 0;//行動回数
    private const float criticalRatio = 5f;//クリティカル率
    private const float criticalMagni = 2.5f;//クリティカル倍率
    /// <summary>
    /// ConstructActionInfoSkill sets this from the selected skill, and Skill sets it again from
    /// BattleSkillManager's skill table when the action plays.
    /// </summary>
    public MasterSkill.Param invokeSkill;//発動するするスキル

    public Transform overHead = null;//カメラ用頭上
    public Transform head     = null;//カメラ用頭
    public Transform center   = null;//カメラ用中央
    public Transform interval = null;//足と体の間
    public Transform left     = null;//左
    public Transform right    = null;//右
    public Transform mouth = null;//口
    public Transform uiStatus = null;//ステータスUI表示位置
    public Transform uiTarget = null;//ターゲットUI表示位置例（選択ユニット）

    public Transform leftCamera  = null;//左カメラ座標
    public Transform rightCamera = null;//右カメラ座標
    public GameObject shadowOrigin;//影のプレハブ

    public float moveTime;//動く時間

    public float backTime;//動く時間

    public float distanttime;//移動時間

    /// <summary>
    /// Only SetAttackCallback assigns this. Attack calls it directly, so it must be set before a
    /// normal attack that is not friendly fire plays out.
    /// </summary>
    private System.Action attackCallback;//攻撃コールバック 

    /// <summary>
    /// SetAction chooses this callback and Action runs it. When it is null, Action marks the action
    /// finished instead.
    /// </summary>
    public System.Action actionCallback;//行動コールバック

    public bool isBoss = false;//ボス

    public BtlEnemyData enemyData = null;//敵ユニットデータ

    public UnitData unitData;//ユニットデータ

    public MasterUnitAiStyle.Param aiData;//AIデータ

    private bool isCritical = false;//クリティカル

    /// <summary>
    /// Holds the model's resting rotation, set in CreateModel: 180 degrees on Y for players and 0
    /// otherwise. ResetAngle restores it after LookAtTarget has turned the model.
    /// </summary>
    private Vector3 baseAngle = Vector3.zero;//規定値

    /// <summary>
    /// Takes incoming damage in place of the unit while status.now.isScapegoat is true.
    /// GetCenterPos and GetFootPos also use its positions.
    /// </summary>
    public BtlScapegoat scapegoat = null;//身代わり

    /// <summary>
    /// Heal, absorption, resuscitation and status effect code each overwrite this, so only the last
    /// name written within one result remains.
    /// </summary>
    public string statusWindowEffectName = null;//ステータスウィンドウエフェクト名

    public BtlDropItemData dropItem = null;//ドロップアイテムデータ

    /// <summary>
    /// CreateModel adds this collider once and sizes it to the model's height. CheckDeath destroys
    /// it outside Arena mode.
    /// </summary>
    private BoxCollider thisCollider = null;//タップ用コリジョン

    public BtlEffect guardEffect;//防御エフェクト

    public int giveExp = 0;//与える経験値

    public int giveSz = 0;//与えるゴールド

    public BtlUiDamageLabelCtrl damageLblCtrl;//ダメージ表記コントローラー

    public int invokeHitCnt = 0;//エフェクト発動回数

    /// <summary>
    /// Once this is true, every later SetActionResult call returns before it processes any entry.
    /// Nothing in this class sets it back to false.
    /// </summary>
    public bool isResultSkip = false;//ステータス変化で行動終了

    /// <summary>
    /// While this is true, Update fades the materials each frame through DeathAlpha. The death
    /// animation callback in CheckDeath sets it for enemies outside Arena mode.
    /// </summary>
    public bool isDeathAlpha = false;

    /// <summary>
    /// Makes CheckDeath's one-time death processing run only once per death. Initialize,
    /// Resuscitation, the revive status effect and ContinueUnit clear it so the unit can die again.
    /// </summary>
    private bool isDeathHandled = false;//死亡時処理済み

    /// <summary>
    /// AlphaView sets this when a material reaches full alpha, and DeathAlpha clears it when the
    /// fade-out ends.
    /// </summary>
    public bool isReload = false;//差し替え対象かどうか

    // =======================================================

    void Start()
    {

    }

	/// <summary>
	/// Does work only while isDeathAlpha is set; otherwise DeathAlpha returns at once.
	/// </summary>
	void Update()
	{
		DeathAlpha();
	}

    /// <summary>
    /// ユニットデータから初期化
    /// </summary>
    public void Initialize(UnitData _unit)
    {
        Debug.Log(_unit.unitId + " 生成");
        unitData    = _unit;
        // The AI style is looked up from master data by the aiType of the unit data assigned on
        // the line above, so the assignment order matters.
        aiData      = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAiType(unitData.aiType);
        // New result and data objects drop whatever an earlier battle left. actionNum restarts so
        // that CheckTarget indexes the new list from its first entry.
        actionNum   = 0;
        actionResult = new BtlActionResult();
        actionData   = new BtlActionData();
        isActionEnd  = false;
        isNextTurnOk = false;
        isDeathHandled = false;
        status.Initialize();
        // Target searches such as ConstructActionInfoFog and the battle log skip inactive units,
        // so the unit becomes selectable only from here on.
        isActive = true;
    }

    /// <summary>
    /// モデルをこのオブジェクトの子に追加
    /// </summary>
    public void CreateModel(bool _isModelHide = false)
    {
        // The prefab is found in the asset bundle by unitId, so Initialize must run first to set
        // unitData. If a model already exists it is destroyed before the new instance replaces it,
        // so a second call swaps the model instead of stacking copies.
        string path = AssetBundlePath.GetUnitPath(unitData.unitId);
        string assetName = AssetBundlePath.GetUnitAssetName(unitData.unitId);
        GameObject origin = AssetBundleManager.Instance.GetAsset<GameObject>(path, assetName);
        if (model != null)
        {
            Destroy(model);
        }
        // The model is instantiated at the world origin and then parented. Both position and
        // localPosition are zeroed so it sits exactly on this object wherever the parent is.
        model = (GameObject)GameObject.Instantiate(origin, Vector3.zero, Quaternion.identity);
        model.name = "unit_" + assetName;
        model.transform.SetParent(transform);
        model.transform.position      = Vector3.zero;
        model.transform.localPosition = Vector3.zero;
        //layerの設定
        model.layer = isPlayer ? 29 : 30;

        //SkinnedMeshRendererの列挙
        List<SkinnedMeshRenderer> smrList = new List<SkinnedMeshRenderer>();
        // GetAllChild returns every descendant but not the model root, so the layer copy and the
        // renderer search cover only children; the root layer is set just above.
        List<GameObject> result = GetAllChild(model);
        foreach (var r in result)
        {
            //layerの修正
            r.layer = model.layer;
            SkinnedMeshRenderer smr = r.GetComponent<SkinnedMeshRenderer>();
            if (smr != null)
            {
                smrList.Add(smr);
            }
        }
        Debug.Log(" smrList.Count " + smrList.Count);

        //縁取りマテリアルでモデルを構築する
        materials = new List<Material>();
        // rimMin is 0 when IsTrust() returns true and 1 otherwise. It is written as _RimMin on
        // every material and is the only per-unit difference in the outline setup.
        float rimMin = unitData.IsTrust() ? 0f : 1f;
        foreach (var smr in smrList)
        {
            Debug.Log("smr.materials.Length " + smr.materials.Length);
            // Reading Renderer.materials in Unity gives per-renderer material instances. The edits
            // here therefore touch only this model, and the list keeps those instances for the
            // later shader swaps and alpha changes.
            foreach (Material mat in smr.materials)
            {
                mat.shader = Shader.Find("Custom/UnlitTextureRim");
                mat.SetColor("_RimColor", Color.red);
                mat.SetFloat("_MultiplyRimColorByColor", 1.0f);
                mat.SetFloat("_RimMin", rimMin);
                // 2000 is Unity's Geometry render queue, so every material draws in the opaque
                // pass whatever the custom shader declares.
                mat.renderQueue = 2000;
                materials.Add(mat);
            }
        }

        //モデルの回転
        float angleY = (isPlayer) ? 180 : 0;
        // Players turn 180 degrees around Y and other units do not turn. The vector is kept so
        // ResetAngle can return to it.
        baseAngle = new Vector3(0, angleY, 0);
        model.transform.Rotate(baseAngle);

        //モデルから個別Transform取得
        List<GameObject> all = GetAllChild(model);
        // A second walk of the hierarchy finds the anchor transforms by exact name; "Cenetr" and
        // "Lleft" are matched as well as "Center" and "Left". When a name appears more than once,
        // the last one in walk order wins. When a name is missing, the field keeps the value it
        // had before, and each position getter applies its own fallback.
        foreach (GameObject g in all)
        {
            if (g.name == "OverHead")
            {
                overHead = g.transform;
            }
            if (g.name == "Head")
            {
                head = g.transform;
            }
            if (g.name == "Center" || g.name == "Cenetr")
            {
                center = g.transform;
            }
            if (g.name == "Interval")
            {
                interval = g.transform;
            }
            if (g.name == "Left" || g.name == "Lleft")
            {
                left = g.transform;
            }
            if (g.name == "Right")
            {
                right = g.transform;
            }
            if (g.name == "Mouth")
            {
                mouth = g.transform;
            }
            if (g.name == "Status")
            {
                uiStatus = g.transform;
            }
            if (g.name == "Target")
            {
                uiTarget = g.transform;
            }
            if (g.name == "LeftCamera")
            {
                leftCamera = g.transform;
            }
            if (g.name == "RightCamera")
            {
                rightCamera = g.transform;
            }
        }

        //アニメーションを設定する
        anim.SetAnim(this, model);

        //アクションコールバックのタイミングを設定する
        action.SetActionCallback();

        //ユニット表示
        gameObject.SetActive(true);

        // Hiding deactivates the model and sets every material's alpha to zero, so AlphaView can
        // later fade it back in.
        if (_isModelHide)
        {
            model.SetActive(false);
            AlphaHide();
        }

        //コリジョンサイズに頭の位置を設定
        if (thisCollider == null)
        {
            // The collider is added only on the first call; later calls reuse and resize it.
            thisCollider = gameObject.AddComponent<BoxCollider>();
        }
        if (overHead != null)
        {
            // The box reaches from the unit's origin up to the overHead marker's world height. For
            // example, overHead at y 2.4 gives size (1, 2.4, 1) with its center at y 1.2.
            thisCollider.size   = new Vector3(1f, overHead.position.y, 1f);
            thisCollider.center = new Vector3(0f, overHead.position.y / 2, 0f);
        }
        else //頭の位置を取得できなければ、コリジョンサイズをデフォルトにする
        {
            // Without an overHead marker the box falls back to a unit cube that rests on the
            // origin.
            thisCollider.size   = Vector3.one;
            thisCollider.center = new Vector3(0f, 0.5f, 0f);
        }

        //影作成
        GameObject shadow = GameObject.Instantiate(shadowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
        // The shadow is parented to the model, so it moves with the model and is destroyed with it
        // when CreateModel replaces the model.
        shadow.transform.SetParent(model.transform);
        shadow.layer = model.layer;
        shadow.transform.localPosition = Vector3.zero;//0にしておく
        // The shadow scale comes from the model width. A width of 3 gives x and z scale 0.3, and a
        // model without left and right anchors has width 1, which gives 0.1.
        float size = GetWidth() * 0.1f;
        shadow.transform.localScale = new Vector3(size, 0.1f, size);
        shadow.SetActive(true);

        //防御エフェクトの設定
        UpdateGuardEffect();

    }

    /// <summary>
    /// 防御エフェクトの生成
    /// </summary>
    public void CreateGuardEffect(bool _isRot = false)
    {
        // The guard effect is created by its fixed name and placed like UpdateGuardEffect places
        // it: at the hit effect position, scaled by half the model width.
        guardEffect.Create("eoth0063", _isRot);
        //位置の調整
        Vector3 pos = GetHitEffectPos();
        guardEffect.SetPositionScale(pos, GetWidth() / 2f);

        // The effect is offset 0.5 along z, to negative z when _isRot is true and to positive z
        // otherwise.
        float randZ = (_isRot) ? -0.5f : 0.5f;
        guardEffect.bishamon.EffectTranslation = new Vector3(0f, 0f, randZ);
    }

    /// <summary>
    /// 防御エフェクトの位置と大きさの更新
    /// </summary>
    public void UpdateGuardEffect()
    {
        // Recomputes position and scale without recreating the effect. CreateModel calls it so the
        // effect follows the anchors of a newly loaded model.
        Vector3 pos = GetHitEffectPos();
        guardEffect.SetPositionScale(pos, GetWidth() / 2f);
    }

    /// <summary>
    /// 鉄塊
    /// </summary>
    public void SetIronMass()
    {
        // Swaps the shader on every stored material and freezes the animator with speed 0. The rim
        // properties written in CreateModel stay on the materials, so ClearIronMass only has to
        // switch the shader back.
        Debug.Log("鉄塊");
        //マテリアル変更
        foreach (var m in materials)
        {
            m.shader = Shader.Find("Shader Forge/Metal");
        }
        //アニメを止める
        anim.anim.speed = 0;
    }

    /// <summary>
    /// 鉄塊解除
    /// </summary>
    public void ClearIronMass()
    {
        // Animator speed goes back to exactly 1, not to whatever speed it had before SetIronMass.
        Debug.Log("鉄塊解除");
        //マテリアル戻す
        foreach (var m in materials)
        {
            m.shader = Shader.Find("Custom/UnlitTextureRim");
        }
        //アニメを元に戻す
        anim.anim.speed = 1;
    }

    /// <summary>
    /// 行動のコールバックを開始する
    /// </summary>
    public void Action()
    {
        Debug.Log("<color=lime> ************************* Action ************************* </color>");
        Debug.Log("isActionEnd " + isActionEnd);
        string team = (isPlayer) ? "自チーム : " : "相手チーム : ";
        Debug.Log(" 行動ユニット : " + team + unitData.name);
        //死亡状態なら行動終了
        if (status.now.isDead)
        {
            // A dead unit is marked finished, and the check below then returns. A dead unit
            // therefore neither raises the action count nor writes a log entry.
            isActionEnd = true;
        }

        // This also stops units that already ended for other reasons. The counter, the log and the
        // callback run only for a unit that can still act.
        if (isActionEnd)
        {
            return;
        }

        //行動カウントを増やす
        BattleSceneManager.Instance.actionCnt++;

		//行動結果を戦闘ログに追加する処理
		SetActionResultToBattleLog();

        //行動コールバック実行
        if (actionCallback != null)
        {
            // The log is written before the callback, so it records HP and SP as they stand before
            // this action's results are applied.
            actionCallback.Invoke();
        }
        else
        {
            // When SetAction chose no callback, the action counts as finished at once.
            isActionEnd = true;
        }
    }

    /// <summary>
    /// 行動結果を設定する
    /// </summary>
    public void SetActionResultData(string _stData, bool isArenaClient=false)
    {
        //actionResult未設定用
        actionNum   = 0;
        // The parsed string replaces the whole result, and actionNum goes back to zero so
        // SetActionResult and CheckTarget start from the first entry.
        actionResult = new BtlActionResult();
        //戦闘結果設定
        actionResult.SetStringData(_stData, isArenaClient);
        // With a null or empty list, actionData keeps its previous value, and SetTargetCtrl below
        // still works from that old entry.
        if (actionResult.actionDataList != null && actionResult.actionDataList.Count > 0) {
            actionData = actionResult.actionDataList[0];
            //マルチ設定アイテム使用数を1減らしておく
            if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi && unitData.userId != SingletonMonoBehaviour<GameDataManager>.Instance.UserId) {
                foreach (BtlActionData adata in actionResult.actionDataList)
                {
                    int itemId = adata.itemId;
                    if (itemId > 0)
                    {//1以上ならアイテム使用あり
                        int index = adata.itemIndex;
                        if (SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation.Count > index && SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation[index].itemId == itemId)
                        {
                            SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation[index].count--;
                            if (SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation[index].count <= 0)
                            {
                                SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation[index].count = 0;
                            }
                        }
                    }
                }
            }
            // This pass runs in every mode. Item entries that carry no value data give one item
            // back to their matching slot, so a count of 3 becomes 4. In Multi mode such an entry
            // is first lowered by the loop above and then raised here, which leaves the count
            // where it began.
            foreach (BtlActionData adata in actionResult.actionDataList)
            {
                int itemId = adata.itemId;
                if (itemId > 0 && adata.dicValueData.Count <= 0)
                {//1以上ならアイテム使用あり
                    //Effect使用不可でも消費アイテムを1戻す
                    int index = adata.itemIndex;
                    Debug.Log("<color=lime>選択したアイテムの個数を戻す</color> index " + index);
                    if (SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation.Count > index && SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation[index].itemId == itemId)
                    {
                        Debug.Log("戻し");
                        SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.battleFormation[index].count++;
                    }
                }
            }
        }

        //相手ユニットがいれば相手ユニットの参照を持っておく、死亡済み等なら行動しない
        SetTargetCtrl();
    }

    /// <summary>
    /// ターゲット
    /// </summary>
    public void SetTargetCtrl()
    {
        // A missing actionData leaves targetCtrl untouched.
        if (actionData == null)
        {
            return;
        }
        // A negative groupIndex marks a whole-group action, so there is no single target.
        // Otherwise the unit is looked up by group and index in BattleUnitManager.
        if (actionData.groupIndex < 0)
        {
            targetCtrl = null;
        }
        else
        {
            targetCtrl = BattleUnitManager.Instance.GetBtlUnitControl(actionData.groupType, actionData.groupIndex);
        }
    }

    /// <summary>
    /// 行動コールバック実行
    /// </summary>
    public void SetAction()
    {
        Debug.Log("SetAction() " + unitData.name + " 行動コールバックの設定");
        //状態異常チェック
        bool isAb = actionResult.isSleepActionEnd;
        if (!isAb)
        {
            isAb = actionResult.isFogActionEnd;
        }
        if (!isAb)
        {
            isAb = actionResult.isParalysisActionEnd;
        }
        if (isAb)
        {
            Debug.Log("状態異常のため行動不可");
            actionCallback = Abnormal;//状態異常
        }
        //アクション種別でアクションを設定する
        else if (actionResult != null)
        {
            // actionCallback is assigned only inside the cases. For Non it keeps whatever an
            // earlier turn set, but isActionEnd makes Action return before that callback could
            // run.
            switch (actionResult.actionType)
            {
                case BattleTypes.ActionType.Attack:
                    actionCallback = Attack;//通常攻撃
                    break;
                case BattleTypes.ActionType.Skill:
                    //沈黙してますよ
                    if (status.now.HasStatusEffect(BtlStatusEffect.Kind.Silence))
                    {
                        Debug.Log("沈黙のため行動不可");
                        actionCallback = Abnormal;//沈黙状態
                    }
                    else
                    {
                        actionCallback = Skill;//スキル
                    }
                    break;
                case BattleTypes.ActionType.Guard:
                    // Guard sets isGuard as soon as the action is chosen, before its callback
                    // runs. Damage and AbsorptionDamage read this flag to play the guard effect
                    // instead of the hit animation.
                    status.now.isGuard = true;
                    actionCallback = Guard;//防御
                    break;
                case BattleTypes.ActionType.Item:
                    actionCallback = Item;//アイテム
                    break;
                case BattleTypes.ActionType.Non:
                    isActionEnd = true;
                    Debug.Log("行動コールバックなし");
                    break;
            }
        }
        else
        {
            isActionEnd = true;
            Debug.Log("<color=red>actionResult is Null</color>");
        }
    }

    /// <summary>
    /// アクション通常攻撃の情報を構築する
    /// </summary>
    public void ConstructActionInfoNormal()
    {
        Debug.Log("通常攻撃情報の構築");
        // An existing actionResult is reused and the new entry is appended. Entries from an
        // earlier construction stay in front, and actionData then points at index 0. On a fresh
        // result, such as after Initialize, the list holds just this one entry.
        if (actionResult == null)
        {
            actionResult = new BtlActionResult();
        }
        actionResult.actionUnitIndex = index;
        actionResult.actionUnitGroup = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
        actionResult.actionType      = BattleTypes.ActionType.Attack;//直接攻撃処理へ

        BtlActionData data = new BtlActionData();
        data.skillId       = 0;
        data.itemId        = 0;
        // A normal attack always aims at the opposing side: players target the Enemy group and
        // other units target the Player group, at targetUnitIndex.
        data.groupType     = (isPlayer) ? BattleTypes.GroupType.Enemy : BattleTypes.GroupType.Player;
        data.groupIndex    = targetUnitIndex;
        actionResult.actionDataList.Add(data);

        //actionResult未設定用
        actionData = actionResult.actionDataList[0];
    }

    /// <summary>
    /// アクションスキル攻撃の情報を構築する
    /// </summary>
    public void ConstructActionInfoSkill(BtlSelectSkillData _skill)
    {
        Debug.Log("ConstructActionInfoSkill() : スキル攻撃情報の構築");
        invokeSkill = _skill.skill;
        if (actionResult == null)
        {
            actionResult = new BtlActionResult();
        }
        actionResult.actionUnitIndex = index;
        actionResult.actionUnitGroup = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
        actionResult.actionType      = BattleTypes.ActionType.Skill;//スキルへ

        BtlActionData data = new BtlActionData();
        data.skillId       = invokeSkill.skill_id;
        data.itemId        = 0;
        // Skills with bounds below 4 target the unit's own side, and bounds of 4 or more target
        // the opposing side. For example, bounds 2 used by a player gives GroupType.Player.
        if (invokeSkill.bounds < 4)
        {
            data.groupType = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;//味方
        }
        else
        {
            data.groupType = (isPlayer) ? BattleTypes.GroupType.Enemy : BattleTypes.GroupType.Player;//敵
        }
        // The index starts from the selection and is then overridden: -1 for All and EneAll so no
        // single unit is fetched, and the unit's own index for Mine. targetUnitIndex keeps the
        // overridden value for later calls.
        targetUnitIndex = _skill.targetIndex;
        SkillTypes.Bouns type = (SkillTypes.Bouns)invokeSkill.bounds;
        //全体の場合は自軍でも相手でも-1を入れて相手を取得しない
        if (type == SkillTypes.Bouns.All
            || type == SkillTypes.Bouns.EneAll)
        {
            targetUnitIndex = -1;
        }
        //自分の場合は自分のインデックスを入れる
        if (type == SkillTypes.Bouns.Mine)
        {
            targetUnitIndex = index;
        }
        data.groupIndex = targetUnitIndex;
        Debug.Log("data.groupIndex " + data.groupIndex);
        actionResult.actionDataList.Add(data);

        actionData = actionResult.actionDataList[0];
    }

    /// <summary>
    /// アクション防御の情報を構築する
    /// </summary>
    public void ConstructActionInfoGuard()
    {
        if (actionResult == null)
        {
            actionResult = new BtlActionResult();
        }
        actionResult.actionUnitIndex = index;
        actionResult.actionUnitGroup = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
        actionResult.actionType      = BattleTypes.ActionType.Guard;//防御へ

        // The guard entry still records the opposing group and targetUnitIndex, and
        // SetActionResultToBattleLog reads them to fill the target columns.
        BtlActionData data = new BtlActionData();
        data.skillId       = 0;
        data.itemId        = 0;
        data.groupType     = (isPlayer) ? BattleTypes.GroupType.Enemy : BattleTypes.GroupType.Player;
        data.groupIndex    = targetUnitIndex;

        actionResult.actionDataList.Add(data);

        //actionResult未設定用
        actionData = actionResult.actionDataList[0];
    }

    /// <summary>
    /// アイテム使用情報を構築する
    /// </summary>
    /// <param name="_item"></param>
    public void ConstructActionInfoItem(BtlItemStatus _item)
    {
        // Builds an item entry the same way as a skill entry. itemIndex is copied so
        // SetActionResultData can find the formation slot to lower or give back.
        Debug.Log("アイテム使用情報の構築 " + _item.item_id + " " + _item.name);
        if (actionResult == null)
        {
            actionResult = new BtlActionResult();
        }
        actionResult.actionUnitIndex = index;
        actionResult.actionUnitGroup = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
        actionResult.actionType      = BattleTypes.ActionType.Item;//アイテム使用

        BtlActionData data = new BtlActionData();
        data.skillId       = 0;
        data.itemId        = _item.item_id;
        data.itemIndex     = _item.itemIndex;
        //デフォルトは敵
        data.groupIndex = targetUnitIndex;
        //回復は味方
        if ((int)_item.bounds < 4)//味方
        {
            data.groupType  = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;//味方
        }
        else
        {
            data.groupType  = (isPlayer) ? BattleTypes.GroupType.Enemy : BattleTypes.GroupType.Player;//敵
        }
        // All and EneAll items target the whole group, marked by -1, and do not use
        // targetUnitIndex.
        if (_item.bounds == BtlItemStatus.ItemBounds.All
            || _item.bounds == BtlItemStatus.ItemBounds.EneAll)
        {
            data.groupIndex = -1;
        }

        actionResult.actionDataList.Add(data);
        //actionResult未設定用
        actionData = actionResult.actionDataList[0];
    }

    /// <summary>
    /// 混乱を考慮した攻撃情報の構築
    /// </summary>
    public void ConstructActionInfoFog()
    {
        Debug.Log("通常攻撃情報の構築");
        // Unlike the other builders, this one always starts a new actionResult, so no entries from
        // before remain.
        actionResult = new BtlActionResult();
        actionResult.actionUnitIndex = index;
        actionResult.actionUnitGroup = (isPlayer) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
        actionResult.actionType      = BattleTypes.ActionType.Attack;//直接攻撃処理へ

        BtlActionData data = new BtlActionData();
        data.skillId       = 0;
        data.itemId        = 0;
        //敵味方どちらにするか
        int rand = UnityEngine.Random.Range(0, 100);
        // Either group is chosen with equal chance.
        data.groupType = (rand < 50) ? BattleTypes.GroupType.Player : BattleTypes.GroupType.Enemy;
        // The attack counts as friendly fire when the random group equals the unit's own
        // groupType, and Attack then goes to action.FriendlyFire instead of the camera and attack
        // callback.
        actionResult.isFriendlyFire = (data.groupType == groupType);

        //自動ターゲット
        List<BtlUnitControl> list = null;
        List<int> indexList = new List<int>();
        if (data.groupType == BattleTypes.GroupType.Player)
        {
            list = BattleUnitManager.Instance.playerUnits;
        }
        else
        {
            list = BattleUnitManager.Instance.enemyUnits;
        }
        // Candidates are the active, living units of the chosen group, collected by their index
        // field rather than their list position.
        foreach (BtlUnitControl ctrl in list)
        {
            if (!ctrl.isActive || ctrl.status.now.isDead)
            {
                continue;
            }
            indexList.Add(ctrl.index);
        }
        // One candidate is picked at random with equal weight. For example, living indexes [0, 2]
        // give Range(0, 2) as 0 or 1, so groupIndex becomes 0 or 2.
        int randTarget = 0;
        if (indexList.Count > 0)
        {
            randTarget = UnityEngine.Random.Range(0, indexList.Count);
        }
        data.groupIndex = indexList[randTarget];

        actionResult.actionDataList.Add(data);

        //actionResult未設定用
        actionData = actionResult.actionDataList[0];
    }

    /// <summary>
    /// 行動結果の設定
    /// </summary>
    public void SetActionResult()
    {
        Debug.Log("SetActionResult() 行動結果を設定する");
        //状態異常での行動終了チェック
        if (!isResultSkip)
        {
            // The abnormal status check runs only if no skip is in place yet, and the calc death
            // flag is checked after it. Either one stops the whole result from being applied.
            isResultSkip = status.CheckCalcAbnormal(actionResult);
        }
        //ステータス変化での行動終了チェック
        if (!isResultSkip)
        {
            isResultSkip = status.calc.isDead;
        }
        //チェックを外す場合、処理の最後に行動カウントの加算を行うこと
        //行動終了
        if (isResultSkip)
        {
            Debug.Log("行動スキップ");
            return;//ここで抜ける
        }
        // Each entry in turn becomes actionData and has its target resolved, because the action
        // methods read the current entry through these fields. actionNum rises with each entry so
        // CheckTarget rewrites the right one.
        foreach(BtlActionData data in actionResult.actionDataList)
        {
            Debug.Log("行動 " + (actionNum + 1) + " 回目 ターゲット " + data.groupIndex);
            actionData = data;
            //相手ユニットがいれば相手ユニットの参照を持っておく
            SetTargetCtrl();   //病気などで死亡している場合、回復が上手く入らない

            //行動タイプ別演出
            switch (actionResult.actionType)
            {
                case BattleTypes.ActionType.Attack://通常攻撃
                    Debug.Log("行動タイプ : 通常攻撃");
                    action.ResultNormalAttack();
                    break;
                case BattleTypes.ActionType.Skill:
                    Debug.Log("行動タイプ : スキル");
                    // Silence is checked on the calc status for each entry. A silenced entry
                    // applies nothing, but actionNum still counts it.
                    if (status.IsCalcSilence())
                    {
                        Debug.Log("沈黙中なので終了");
                        break;
                    }
                    action.ResultSkill();
                    break;
                case BattleTypes.ActionType.Guard:
                    Debug.Log("行動タイプ : 防御");
                    action.ResultGuard();
                    break;
                case BattleTypes.ActionType.Item:
                    Debug.Log("行動タイプ : アイテム");
                    action.UseItem();
                    break;
            }
            actionNum++;
        }

        //ログ表示アクション数
        BattleSceneManager.Instance.actionCnt++;
    }

    public void SetDropItem(ResEnemy _resEnemy)
    {
        // The drop is looked up by appearance_id. Experience and gold are stored whether or not a
        // drop exists, and CheckDeath adds them to BattleSceneManager's totals.
        dropItem = BattleDropItemManager.Instance.GetDropItem(_resEnemy.appearance_id);
        if (dropItem != null)
        {
            Debug.Log("敵ユニットID " + _resEnemy.unit_id + " ドロップアイテムあり");
        }
        //経験値、ゴールド追加
        giveExp = _resEnemy.give_exp;
        giveSz = _resEnemy.give_sz;
    }

    /// <summary>
    /// 攻撃コールバックセット
    /// </summary>
    public void SetAttackCallback(System.Action _callback)
    {
        // Stores the callback that Attack invokes for a normal attack that is not friendly fire.
        attackCallback = _callback;
    }

    /// <summary>
    /// 通常攻撃
    /// ※direct_damageがtrueの場合は、attackCallback内でDamageメソッド実行する
    /// </summary>
    void Attack()
    {
        // Friendly fire skips the camera, the facing and the callback. Otherwise the camera is
        // placed, the model turns toward targetCtrl, which must already be set, and the stored
        // callback runs.
        if (actionResult.isFriendlyFire)
        {
            action.FriendlyFire();
        }
        else
        {
            //アタック用カメラ設定
            BattleCameraManager.Instance.PlacementAttack(this);//位置変更
            LookAtTarget();//相手を見る
            attackCallback();//攻撃コールバック
        }
    }

    /// <summary>
    /// スキル
    /// </summary>
    void Skill()
    {
        // With no skill id, or an id missing from BattleSkillManager's table, the action ends
        // without any presentation.
        if (actionData == null || actionData.skillId <= 0)
        {
            isActionEnd = true;
            return;
        }
        if (!BattleSkillManager.Instance.skills.ContainsKey(actionData.skillId))
        {
            isActionEnd = true;
            return;
        }
        invokeSkill = BattleSkillManager.Instance.skills[actionData.skillId];//スキル情報の保持
        //スキル発動演出
        if (invokeSkill.type == (int)SkillTypes.Type.Scapegoat)
        {
            BattleSkillManager.Instance.InvokeScapegoat(invokeSkill.skill_id);//身代わり
        }
        //必殺スキルの場合、必殺スキル演出を再生する
        else if (invokeSkill.base_skill_type == (int)SkillTypes.BaseType.Burst2 || invokeSkill.base_skill_type == (int)SkillTypes.BaseType.Free)
        {
            BattleSkillManager.Instance.InvokeBurstSkill(invokeSkill.skill_id);//必殺スキル
        }
        //通常もしくは連携スキル
        else
        {
            BattleSkillManager.Instance.InvokeSkill(invokeSkill.skill_id, true);//通常スキル
        }
    }

    /// <summary>
    /// 防御
    /// </summary>
    void Guard()
    {
        action.Guard();
    }

    /// <summary>
    /// アイテム
    /// </summary>
    void Item()
    {
        action.Item();
    }

    /// <summary>
    /// 状態異常演出
    /// </summary>
    void Abnormal()
    {
        //撃ち合いのラベル、エフェクト位置に、
        BattleCameraManager.Instance.SetSpellPosition();
        //ステータス異常効果を表示する
        string effect = string.Empty;
        string abname = string.Empty;
        BtlStatusEffect abStatus = null;
        BtlStatusEffect.Kind kind = BtlStatusEffect.Kind.None;
        // Paralysis, sleep and fog are checked in that order, and each one found overwrites kind
        // and name, so the last one set wins. With both sleep and fog set, fog is shown. Silence
        // counts only when none of the three is set.
        if (actionResult.isParalysisActionEnd)
        {
            kind = BtlStatusEffect.Kind.Paralysis;//まひ
            abname = "まひ";
        }
        if (actionResult.isSleepActionEnd)
        {
            kind = BtlStatusEffect.Kind.Sleep;//睡眠
            abname = "睡眠";
        }
        if (actionResult.isFogActionEnd)
        {
            kind = BtlStatusEffect.Kind.Fog;//混乱
            abname = "混乱";
        }
        if (abname == string.Empty)
        {
            if (status.now.HasStatusEffect(BtlStatusEffect.Kind.Silence))
            {
                kind = BtlStatusEffect.Kind.Silence;//沈黙
                abname = "沈黙";
            }
        }
        // When no flag is set and the unit is not silenced, kind stays None. The lookup then
        // usually gives no effect, so only the skill name label is shown, with an empty name.
        abStatus = status.now.GetBtlStatusEffect(kind);
        if (abStatus != null)
        {
            effect = abStatus.effectName;
        }
        if (effect != string.Empty)
        {
            BattleEffectManager.Instance.CreateNameSpritEffect(effect, GetOverHeadPos());
        }
        BattleUIManager.Instance.ShowSkillName(abname);
        // action receives a callback that closes the name label, and the action is then ended.
        action.actionEndCallback = delegate () {
            BattleUIManager.Instance.CloseSkillName();
        };
        action.ActionEnd();
    }

    //ヒットストップ呼び出し
    void InvokeHitStop()
    {
        // A fixed camera shake. DamageResultView calls it when a hit is critical or weak.
        BattleCameraManager.Instance.Shake(0.8f, 0.0f, 0.0f, 0.5f);
    }

    public void Damage(BtlActionResult _action, BtlActionData _data, BtlActionValueData _result)
    {
        //身代わりが先に発動する
        if (status.now.isScapegoat)
        {
            // The scapegoat takes the whole hit: none of the value, label, voice, status effect or
            // death steps run. The flag is cleared so the next hit lands on the unit.
            scapegoat.Damage();
            status.now.isScapegoat = false;
        }
        else
        {
            // A guarding unit plays the guard effect instead of the hit animation, but it still
            // takes all the values below.
            if (!status.now.isGuard)
            {
                anim.Damage();
            }
            else
            {
                guardEffect.Play();
            }
            //回復
            DamageHealResultView(_result);
            //吸収
            AbsorptionResultView(_action, _result);
            //ダメージ
            DamageResultView(_action, _result);
            //デッドオーバーキル判定
            if (_result.isDeath)
            {
                // A death result forces HP to 0 whatever DamageResultView left.
                status.now.hp = 0;
            }
            //ボイス
            VoiceDamage(status.now.hp > 0, _result.isCritical);
            //ステータス効果の追加
            AddActionInfoStatusEffects(_data.dicAddStatusEffect);
            //ステータス効果の削除
            RemoveActionInfoStatusEffects(_data.dicRemoveStatusEffect);
            //フェイス更新
            if (isPlayer)
            {
                BattleUIManager.Instance.playerStatus.DamageAction(this);
                BattleUIManager.Instance.UpdatePlayerStatus(this);
            }
            // CheckDeath runs last so it also sees HP set to 0 by an instant-death status effect
            // added just above.
            CheckDeath();
        }
    }

    /// <summary>
    /// 装置の地雷ダメージ
    /// </summary>
    public void Damage(int _value)
    {
        // Mine damage has no scapegoat or guard check. It shows a plain label, subtracts HP and
        // then checks for death.
        anim.Damage();
        int damage = _value;
        damageLblCtrl.ShowPopDamage(damage, false, false, false, false, 0, false);

        string team = (isPlayer) ? "自チーム : " : "相手チーム : ";
        Debug.Log(team + unitData.name + " Damage : " + damage);
        status.now.DamageHp(damage);
        if (isPlayer)
        {
            BattleUIManager.Instance.UpdatePlayerStatus(this);
        }

        CheckDeath();
    }

    public void Heal(BtlActionResult _action, BtlActionData _data, BtlActionValueData _result, bool _isSkill = true)
    {
        // Unlike Damage, Heal never calls CheckDeath. Items pass _isSkill false, which skips the
        // heal voice entirely.
        Debug.Log("<color=lime> Heal() : 回復演出</color>");
        //回復
        HealResultView(_result);
        //回復時ボイス
        VoiceHealEffect(_result.isMiss, _isSkill);
        //ステータス効果の追加
        AddActionInfoStatusEffects(_data.dicAddStatusEffect);
        //ステータス効果の削除
        RemoveActionInfoStatusEffects(_data.dicRemoveStatusEffect);
        //フェイス更新
        if (isPlayer)
        {
            BattleUIManager.Instance.playerStatus.ActionEffect(this);
            BattleUIManager.Instance.UpdatePlayerStatus(this);
        }
    }


    /// <summary>
    /// アクション演出
    /// </summary>
    public void AbsorptionDamage(BtlActionResult _action, BtlActionData _data, BtlActionValueData _result)
    {
        // Same flow as Damage but without the absorption view. The attacker's own recovery is
        // shown separately through AbsorptionHeal.
        Debug.Log("<color=lime> AbsorptionDamage() : 吸収ダメージ演出処理</color>");
        //身代わりが先に発動する
        if (status.now.isScapegoat)
        {
            scapegoat.Damage();
            status.now.isScapegoat = false;
        }
        else
        {
            if (!status.now.isGuard)
            {
                anim.Damage();
            }
            else
            {
                guardEffect.Play();
            }
            //回復
            DamageHealResultView(_result);
            //ダメージ
            DamageResultView(_action, _result);
            //デッドオーバーキル判定
            if (_result.isDeath)
            {
                status.now.hp = 0;
            }
            //ボイス
            VoiceDamage(status.now.hp > 0, _result.isCritical);
            //ステータス効果の追加
            AddActionInfoStatusEffects(_data.dicAddStatusEffect);
            //ステータス効果の削除
            RemoveActionInfoStatusEffects(_data.dicRemoveStatusEffect);
            //フェイス更新
            if (isPlayer)
            {
                BattleUIManager.Instance.playerStatus.DamageAction(this);
                BattleUIManager.Instance.UpdatePlayerStatus(this);
            }
            CheckDeath();
        }
    }

    /// <summary>
    /// アクション演出
    /// </summary>
    public void AbsorptionHeal(int _abHp, int _abSp)
    {
        Debug.Log("<color=lime> AbsorptionHeal() : 吸収系回復演出</color>");
        //吸収の回復処理
        BtlActionResult action = actionResult;
        AbsorptionResultView(action, _abHp, _abSp);
        //ステータス効果の追加
        AddActionInfoStatusEffects(actionData.dicAddStatusEffect);
        //ステータス効果の削除
        RemoveActionInfoStatusEffects(actionData.dicRemoveStatusEffect);
        //フェイス更新
        if (isPlayer)
        {
            BattleUIManager.Instance.playerStatus.ActionEffect(this);
            BattleUIManager.Instance.UpdatePlayerStatus(this);
        }
    }


    /// <summary>
    /// アイテム使用による効果結果反映
    /// </summary>
    public void ItemAction(MasterBattleItem.Param _item, BtlActionResult _action, BtlActionData _data, BtlActionValueData _result)
    {
        //種別により処理を変える
        switch ((SkillTypes.Type)_item.effect_type)
        {
            // Buff and DeBuff items also go through Heal with _isSkill false, which applies only
            // values and status effects. Effect types not listed here do nothing.
            case SkillTypes.Type.Attack://攻撃
                Damage(_action, _data, _result);
                break;
            case SkillTypes.Type.Heal://HP回復
                Heal(_action, _data, _result, false);
                break;
            case SkillTypes.Type.Buff://バフ
                Heal(_action, _data, _result, false);
                break;
            case SkillTypes.Type.DeBuff://デバフ
                Heal(_action, _data, _result, false);
                break;
            case SkillTypes.Type.Resuscitation://蘇生
                Resuscitation(_action, _data, _result);
                break;
        }
    }

    /// <summary>
    /// 蘇生
    /// </summary>
    public void Resuscitation(BtlActionResult _action, BtlActionData _data, BtlActionValueData _result)
    {
        // Nothing happens when the value is zero; the unit is neither revived nor woken.
        int ressuscitationValue = _result.valueHp;//蘇生値
        Debug.Log("Resuscitation value " + ressuscitationValue);
        if (ressuscitationValue != 0)
        {
            int type = 1;//0:ダメージ 1:回復 2:SP回復
            //文字表示
            damageLblCtrl.ShowPopRecovery(ressuscitationValue, type);
            Debug.Log(unitData.name + " Heal : " + ressuscitationValue);
            status.now.Resuscitation(ressuscitationValue);//蘇生
            isDeathHandled = false;

            // Every status effect is cleared and abnormal states are restored before calc is
            // copied from now, so both views agree before the effects of this result are added.
            status.now.statusEffects.Clear();//回避ステータス効果削除
            status.now.RestoreAllStatus();//ステータス異常回復
            status.calc.Copy(status.now);
            //アニメーション再生
            anim.Wake();//アニメを元に戻す
            //ボイス
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 9);//蘇生ボイス
            //ステータス効果の追加
            AddActionInfoStatusEffects(_data.dicAddStatusEffect);
            statusWindowEffectName = "eui21";
            //遅延しているかもしれないので
            if (isPlayer)
            {
                BattleUIManager.Instance.playerStatus.ActionEffect(this);
                BattleUIManager.Instance.UpdatePlayerStatus(this);
            }
        }
    }

    void HealResultView(BtlActionValueData _result)
    {
        // Values of 0 or more are shown and applied, and negative values mean no HP or SP part. A
        // value of exactly 0 still shows a recovery label of 0.
        int heal = 0;
        //HP回復値がマイナスではない
        if (_result.valueHp >= 0)
        {
            Debug.Log("HealResultView HP 回復");
            heal = _result.valueHp;
            damageLblCtrl.ShowPopRecovery(heal, 1);//回復表示
            status.now.HpRecovery(heal);
            statusWindowEffectName = "eui19";
        }
        //SP回復値がマイナスではない
        if (_result.valueSp >= 0)
        {
            // When both HP and SP recover, the SP name replaces the HP name written above as the
            // window effect.
            Debug.Log("HealResultView SP 回復");
            heal = _result.valueSp;
            damageLblCtrl.ShowPopRecovery(heal, 2);//回復表示
            status.now.SpRecovery(heal);
            statusWindowEffectName = "eui20";
        }
    }

    void DamageHealResultView(BtlActionValueData _result)
    {
        // Applies the healing part of a damage result with the same rule: values of 0 or more are
        // shown and added, negative values are skipped.
        int heal = 0;
        //HP回復値が0以上
        if (_result.healHpValue >= 0)
        {
            Debug.Log("HealRDamageHealResultViewesultView HP 回復");
            heal = _result.healHpValue;
            damageLblCtrl.ShowPopRecovery(heal, 1);//回復表示
            status.now.HpRecovery(heal);
            statusWindowEffectName = "eui19";
        }
        //SP回復値が0以上
        if (_result.healSpValue >= 0)
        {
            Debug.Log("DamageHealResultView SP 回復");
            heal = _result.healSpValue;
            damageLblCtrl.ShowPopRecovery(heal, 2);//回復表示
            status.now.SpRecovery(heal);
            statusWindowEffectName = "eui20";
        }
    }

    void AbsorptionResultView(BtlActionResult _action, BtlActionValueData _result)
    {
        //吸収
        BtlUnitControl actionUnitCtrl = BattleUnitManager.Instance.GetBtlUnitControl(_action.actionUnitGroup, _action.actionUnitIndex);
        // The absorbed amount goes to the acting unit, which is looked up from the result's group
        // and index. The window effect name is still written on this unit, the one that was hit.
        int abValue = 0;
        if (_result.absorptionHpValue >= 0)
        {
            Debug.Log("AbsorptionResultView HP 回復 " + _result.absorptionHpValue);
            abValue = _result.absorptionHpValue;
            actionUnitCtrl.damageLblCtrl.ShowPopRecovery(abValue, 1);//回復表示
            actionUnitCtrl.status.now.HpRecovery(abValue);
            statusWindowEffectName = "eui19";
        }
        if (_result.absorptionSpValue >= 0)
        {
            Debug.Log("AbsorptionResultView SP 回復 " + _result.absorptionSpValue);
            abValue = _result.absorptionSpValue;
            actionUnitCtrl.damageLblCtrl.ShowPopRecovery(abValue, 2);//回復表示
            actionUnitCtrl.status.now.SpRecovery(abValue);
            statusWindowEffectName = "eui20";
        }
        if (actionUnitCtrl.isPlayer)
        {
            BattleUIManager.Instance.UpdatePlayerStatus(actionUnitCtrl);
        }
    }
    void AbsorptionResultView(BtlActionResult _action, int _abHp, int _abSp)
    {
        //吸収
        BtlUnitControl actionUnitCtrl = BattleUnitManager.Instance.GetBtlUnitControl(_action.actionUnitGroup, _action.actionUnitIndex);
        // Same as the overload above, but the HP and SP amounts are passed in directly instead of
        // being read from a value record.
        int abValue = 0;
        if (_abHp >= 0)
        {
            Debug.Log("AbsorptionResultView HP 回復");
            abValue = _abHp;
            actionUnitCtrl.damageLblCtrl.ShowPopRecovery(abValue, 1);//回復表示
            actionUnitCtrl.status.now.HpRecovery(abValue);
            statusWindowEffectName = "eui19";
        }
        if (_abSp >= 0)
        {
            Debug.Log("AbsorptionResultView SP 回復");
            abValue = _abSp;
            actionUnitCtrl.damageLblCtrl.ShowPopRecovery(abValue, 2);//回復表示
            actionUnitCtrl.status.now.SpRecovery(abValue);
            statusWindowEffectName = "eui20";
        }
        if (actionUnitCtrl.isPlayer)
        {
            BattleUIManager.Instance.UpdatePlayerStatus(actionUnitCtrl);
        }
    }

    /// <summary>
    /// ダメージ結果表示
    /// </summary>
    void DamageResultView(BtlActionResult _action,BtlActionValueData _result)
    {
        // A missed normal attack takes the first branch: it shows a miss label and changes neither
        // HP nor SP.
        int damage = 0;
        bool isAtkMiss = false;
        if (_action.actionType == BattleTypes.ActionType.Attack && _result.isMiss)
        {
            if (damage == 0)
            {
                isAtkMiss = true;
            }
        }
        if (isAtkMiss)
        {
            damageLblCtrl.ShowPopDamage(damage, false, false, false, _result.isMiss, 0, isAtkMiss);//被ダメ表示
        }
        else
        {
            // Otherwise HP damage applies when valueHp is 0 or more, and SP damage when valueSp is
            // 0 or more. For example, valueHp 120 with valueSp -1 subtracts 120 HP and shows one
            // label.
            bool isDmgView = false;
            //ダメージ値が0以上
            if (_result.valueHp >= 0)
            {
                //クリティカルか何かが発生したら
                if (_result.isCritical || _result.isWeak)
                {
                    InvokeHitStop();//ヒットストップ呼び出し
                }
                damage = _result.valueHp;
                status.now.DamageHp(damage);

                if (_action.actionType == BattleTypes.ActionType.Attack && _result.isMiss)
                {
                    if (damage == 0)
                    {
                        isAtkMiss = true;
                    }
                }
                damageLblCtrl.ShowPopDamage(damage, _result.isCritical, _result.isResist, _result.isWeak, _result.isMiss, 0, isAtkMiss);//被ダメ表示
                isDmgView = true;
            }
            //SPダメージ値が0以上
            if (_result.valueSp >= 0)
            {
                damage = _result.valueSp;
                Debug.Log("View SP Damage " + damage);
                status.now.DamageSp(damage);
                damageLblCtrl.ShowPopDamage(damage, _result.isCritical, _result.isResist, _result.isWeak, _result.isMiss);//被ダメ表示
                isDmgView = true;
            }
            //ダメージがない場合と回避の場合
            if (!isDmgView)
            {
                //miss表示
                if (_result.isMiss)
                {
                    // When neither part applied and the result is a miss, a label with -1 is
                    // shown; VoiceHealEffect passes the same -1 for its miss label.
                    damageLblCtrl.ShowPopDamage(-1, false, false, false, _result.isMiss);//被ダメ表示
                }
                isDmgView = true;
            }
        }
    }

    /// <summary>
    /// ステータス効果の追加
    /// </summary>
    /// <param name="_dicAdd"></param>
    void AddActionInfoStatusEffects(Dictionary<string, List<AddStatusEffect>> _dicAdd)
    {
        if (_dicAdd != null)
        {
            // This unit's key, for example "1_2", selects only the effects meant for it from a
            // dictionary that covers every target of the action.
            string groupindex = (int)groupType + "_" + index;
            // The key is removed once processed, so a second call with the same dictionary, for
            // example on a later hit, does not apply the effects again.
            if (_dicAdd.ContainsKey(groupindex))
            {
                List<BtlStatusEffect> list = BtlStatusEffect.GetStatusEffectList(_dicAdd[groupindex]);
                Debug.Log("追加ステータスエフェクト数 = " + list.Count);
                //蘇生
                foreach (BtlStatusEffect effect in list)
                {
                    // Only the first Resuscitation-kind effect in the list is examined. It revives
                    // the unit only if the unit is dead, and it runs before the effects are added,
                    // so they land on a living unit.
                    if (effect.kind == BtlStatusEffect.Kind.Resuscitation)
                    {
                        if (status.now.isDead)
                        {
                            Debug.Log("<color=lime>!!!!! 蘇生 !!!!!</color>");
                            status.now.isDead = false;
                            isDeathHandled = false;
                            status.now.statusEffects.Clear();//回避ステータス効果削除
                            status.now.RestoreAllStatus();//ステータス異常回復
                            status.calc.Copy(status.now);

                            anim.Wake();//アニメを元に戻す
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 9);//蘇生ボイス
                        }
                        break;
                    }
                }
                // The whole list is added to status.now, including the revive effect.
                status.AddNowStatusEffectNoCheck(list);
                //エフェクト再生
                foreach (BtlStatusEffect effect in list)
                {
                    //先にスキルエフェクトを再生する
                    if (effect.effectName != string.Empty)
                    {
                        // An effect name may hold several comma-separated effect names, and each
                        // one is spawned over the unit's head.
                        string[] effects = effect.effectName.Split(',');
                        foreach (string eName in effects)
                        {
                            Debug.Log(eName + "生成");
                            BattleEffectManager.Instance.CreateEffect(eName, GetOverHeadPos(), null, null, false);
                        }
                        statusWindowEffectName = effect.windowEffectName;
                    }
                    //状態効果による即死を追加
                    if (effect.kind == BtlStatusEffect.Kind.Deth)
                    {
                        Debug.Log("<color=red>即死発動</color>");
                        isActionEnd = true;
                        status.now.isDead = true;
                        status.now.hp     = 0;
                    }
                    //エフェクト効果説明を表示する
                    BattleUIManager.Instance.SetBattleDesc(status.GetDesc(effect));
                }
                _dicAdd.Remove(groupindex);//追加去れたものを含む行動情報に合わせて処理しているので残った行動情報を削除する
            }
        }
        else
        {
            Debug.Log("dicAdd is null");
        }
    }

    /// <summary>
    /// ステータス効果の削除
    /// </summary>
    /// <param name="_dicAdd"></param>
    void RemoveActionInfoStatusEffects(Dictionary<string, List<int>> _dicAdd)
    {
        if (_dicAdd != null)
        {
            // Unlike adding, removal handles every key. Each "group_index" key is parsed back into
            // a unit, so "0_1" means group 0 and index 1, and every effect of each listed id's
            // kind is removed. The keys are left in the dictionary.
            foreach (var key in _dicAdd.Keys)
            {
                string[] split = key.Split('_');
                int _group = int.Parse(split[0]);
                int _index = int.Parse(split[1]);
                BtlUnitControl ctrl = BattleUnitManager.Instance.GetBtlUnitControl((BattleTypes.GroupType)_group, _index);
                foreach (int statusId in _dicAdd[key])
                {
                    Debug.Log("行動情報からのステータス効果削除");
                    BtlStatusEffect targetEffect = BtlStatusEffect.GetStatusEffect(statusId);
                    ctrl.status.now.RemoveStatusEffectKindAll(targetEffect.kind);
                }
            }
        }
    }

    /// <summary>
    /// A living unit plays voice 4 on a critical hit and voice 3 otherwise. A unit left at 0 HP or
    /// less plays voice 7.
    /// </summary>
    void VoiceDamage(bool _isAlive, bool _isCritical)
    {
        if (_isAlive)
        {
            if (_isCritical)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 4);//クリティカルダメージ
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 3);//通常ダメージ
            }
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 7);//戦闘不能
        }
    }

    void VoiceHealEffect(bool _isMiss, bool _isSkill = true)
    {
        if (!_isSkill)
        {
            return;
        }
        // The skill is read from BattleSkillManager's current invokeSkill, not from this unit's
        // field. With no skill running, no voice plays.
        MasterSkill.Param skill = BattleSkillManager.Instance.invokeSkill;
        if (skill == null)
        {
            return;
        }
        // For the Cleer skill type, a hit plays the hit animation and a miss shows the -1 label
        // before voice 10. Every other type plays voice 6.
        if (skill.type == (int)SkillTypes.Type.Cleer)
        {
            if (!_isMiss)
            {
                anim.Damage();
            }
            else
            {
                damageLblCtrl.ShowPopDamage(-1, false, false, false, _isMiss);//miss
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 10);//状態異常回復はバフボイス
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBattleVoice(unitData.unitId, 6);//回復ボイス
        }
    }

    /// <summary>
    /// 死亡チェック
    /// </summary>
    public void CheckDeath()
    {
        // Zero or negative HP counts as death; the death handling runs only once until the unit
        // is revived.
        if (status.now.hp <= 0 && !isDeathHandled)
        {
            // The flag is set first, so the whole block runs once per death, even if the callbacks
            // below trigger another CheckDeath.
            isDeathHandled = true;
            Debug.Log("<color=red>死亡時処理を行う</color>");
            //味方死亡カウント増加
            if (isPlayer)
            {
                BattleSceneManager.Instance.playerDownCnt++;
            }
            //ドロップアイテム描画待ち
            if (BattleSceneManager.Instance.isInitialize && dropItem != null)
            {
                // During the first battle, an enemy with a drop makes BattleUnitManager wait until
                // the drop has been handled. One of the branches below clears the wait again.
                BattleUnitManager.Instance.isWaitDropEnd = true;
            }

			//コライダーを削除する
			if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Arena) {
                  // Outside Arena mode the tap collider is removed, so the dead unit can no longer
                  // be tapped.
                  if (thisCollider != null)
                  {
                       Destroy(thisCollider);
                  }
            }

            status.now.isDead = true;
            // Both now and calc are marked dead, and CheckTarget and SetActionResult test calc.
            status.calc.isDead = true;//カウンター、アビリティ発動を防止
            // The result is cleared and the action ended, so a dead unit does nothing more with
            // the result it held.
            actionResult.Clear();//表示用結果削除
            isActionEnd  = true;

            if(!isPlayer)
            {
                if(enemyData != null)
                {
                    enemyData.isDead = true;
                }
                // For an enemy, the target UI moves away from this index.
                BattleUIManager.Instance.ChangeTargetAtTargetDead(index);
            }

            // An enemy outside Arena mode with enemyData that is not yet faded gives its rewards
            // at once. Its drop is registered without a box, so the wait flag set above is cleared
            // at once, and the enemy goes to WeakIdle instead of the death animation.
            if (!isPlayer && SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Arena && enemyData != null && !enemyData.isDeadAlpha)
            {//敵だった場合取得値上げ
                if (BattleSceneManager.Instance.isInitialize)//初回戦闘時なら落としアイテム取得可能
                {
                    BattleSceneManager.Instance.dropExp  += giveExp;
					BattleSceneManager.Instance.dropGold += giveSz;
                    if (dropItem != null)
                    {
                        BattleDropItemManager.Instance.AddGetDropItem(dropItem);
                        BattleUnitManager.Instance.isWaitDropEnd = false;
                    }
                }
                anim.WeakIdle(); // ドロップを決めて敵の動作を終わらす
            }
            else
            {
                // Every other case plays the death animation. In its callback, an enemy outside
                // Arena mode in the first battle adds experience and gold, then spawns an effect
                // at its feet. After that effect, the drop box is created, and its callback clears
                // isWaitDropEnd.
                anim.Death(delegate () {//戦闘不能アニメーション
                    if (!isPlayer && SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Arena)//敵だった場合取得値上げ
                    {
                        if (BattleSceneManager.Instance.isInitialize)//初回戦闘時なら落としアイテム取得可能
                        {
                            BattleSceneManager.Instance.dropExp  += giveExp;
							BattleSceneManager.Instance.dropGold += giveSz;
							//敵死亡消滅エフェクト
			                BattleEffectManager.Instance.CreateEffect("eoth0002", GetFootPos(), null, delegate {
			                    if (dropItem != null)
			                    {
			                       Debug.Log("ドロップあり : " + unitData.name);
			                       BattleDropItemManager.Instance.CrateBox(dropItem, GetFootPos(), delegate {
			                            BattleUnitManager.Instance.isWaitDropEnd = false;
			                        });
			                    }
			                    
			                }, false);
                        }
                        // The fade-out starts for any enemy outside Arena mode, even when no
                        // rewards were given.
                        isDeathAlpha = true; // 死亡エフェクト後のドロップを決めて敵の動作を終わらす
                    }
                    // deathEnd is cleared after it has run once, so it does not fire again.
                    anim.mac.deathEnd = null;
                });//戦闘不能アニメーション
             }
        }
    }

    public void AlphaHide()
    {
        // Setting the color to white with alpha 0 also replaces any tint the material had.
        foreach (var m in materials)
        {
            m.color = new Color(1f, 1f, 1f, 0f);
            Debug.Log("MaterialAlpha " + m.color);
        }
    }

    public void AlphaView()
    {
        foreach (var m in materials)
        {
            // Meant to be called every frame. Alpha rises by deltaTime, so a full fade takes about
            // one second; at 60 frames per second each call adds about 0.017.
            if (m.color.a < 1f)
            {
                float alpha = m.color.a;
                alpha += 1f * Time.deltaTime;
                Debug.Log("alpha " + alpha);
                m.color = new Color(1f, 1f, 1f, alpha);
            }
            else
            {
                Debug.Log("AlphaView終了");
                m.color = new Color(1f, 1f, 1f, 1f);
                isReload = true;
            }
        }
    }

    private void DeathAlpha()//死亡アルファ減少
    {
        if (!isDeathAlpha)
        {
            return;
        }
        // Alpha drops by a fixed 0.1 per frame, so a material at alpha 1 fades out in roughly ten
        // frames, whatever the frame rate.
        foreach (var m in materials)
        {
            if (m.color.a > 0)
            {

                float alpha = m.color.a;
                alpha -= 0.1f;
                m.color = new Color(1f, 1f, 1f, alpha);
            }
            else
            {
                // The first material found at alpha 0 or below hides the model and ends the fade.
                // All materials start at the same alpha and fall at the same rate, so they reach
                // zero together.
                model.SetActive(false);
                isDeathAlpha = false;
                isReload = false;
            }
        }
    }

    /// <summary>
    /// 攻撃対象になるユニットが死亡している場合、ターゲットを再設定する
    /// </summary>
    /// <returns>再設定が必要ない時はfalseを返す</returns>
    public bool CheckTarget( BtlUnitControl _target )
    {
        // A target counts as dead by its calc status. The replacement is a random living unit from
        // the group of the entry at actionNum, and its index is written back into that entry. The
        // method returns false only when no candidate exists or actionNum is past the end of the
        // list.
        if (_target == null || _target.status.calc.isDead)
        {
            Debug.Log("ターゲット再設定");
            Debug.Log("actionDataList.Count : " + actionResult.actionDataList.Count + " actionNum : " + actionNum);
            List<BtlUnitControl> list = null;
            if (actionResult.actionDataList.Count > actionNum)
            {
                if (actionResult.actionDataList[actionNum].groupType == BattleTypes.GroupType.Player)
                {
                    list = BattleUnitManager.Instance.GetNoDeadPlayers();
                }
                else
                {
                    list = BattleUnitManager.Instance.GetNoDeadEnemies();
                }
            }
            if (list == null || list.Count <= 0)
            {
                targetCtrl = null;
                Debug.Log("相手がいないので終了");
                return false;
            }

            Debug.Log("相手数 " + list.Count);
            int rand = UnityEngine.Random.Range(0, list.Count);
            targetCtrl = list[rand];
            targetUnitIndex = targetCtrl.index;
            actionResult.actionDataList[actionNum].groupIndex = targetUnitIndex;
            return true;
        }
        else
        {
            // A living target is kept as it is.
            targetCtrl = _target;
            return true;
        }
    }

    /// <summary>
    /// ターゲットの方を向く
    /// </summary>
    public void LookAtTarget()
    {
        // targetCtrl and its model must both exist.
        model.transform.LookAt(targetCtrl.model.transform);
    }

    /// <summary>
    /// 角度を元に戻す
    /// </summary>
    public void ResetAngle()
    {
        // Returns the model to the rotation CreateModel stored.
        model.transform.localRotation = Quaternion.Euler(baseAngle);
    }

    /// <summary>
    /// 戦闘不能でも復活可能なユニットか
    /// </summary>
    public void ContinueUnit()
    {
        // Restores full HP and SP, clears death and every status effect, then copies now into
        // calc. The unit can then choose an action again and is woken.
        isActionSelected = false;//行動選択可能にする

        //血液凝固相当処理
        status.now.hp = status.now.maxHp;
        status.now.sp = status.now.maxSp;
        //デバフも取り外す。やり方がまずかったら死亡するかもしれない。
        status.now.isDead = false;
        isDeathHandled = false;
        status.now.statusEffects.Clear();//回避ステータス効果削除
        status.now.RestoreAllStatus();//ステータス異常回復
        status.calc.Copy(status.now);
        //アニメーション再生
        anim.Wake();//アニメを元に戻す
    }

    /// <summary>
    /// ヘイト値によるターゲット決定
    /// </summary>
    void SetAttackTarget()
    {
        Debug.Log("ヘイト値によるターゲット決定");
        //乱数値
        int rand = 0;
        //ヘイト値総数
        int total = 0;
        //ターゲットユニットリスト
        List<BtlUnitControl> list = null;
        if (isPlayer)
        {
            list = BattleUnitManager.Instance.GetActiveNoDeadEnemys();
        }
        else
        {
            list = BattleUnitManager.Instance.GetActiveNoDeadPlayers();
        }
        //ヘイト値加算
        foreach (BtlUnitControl data in list)
        {
            if (data.status.now.isDead)
            {
                continue;
            }
            // Hate values are summed over the living units. Fractional hate is truncated by the
            // int cast.
            total += (int)data.status.now.hate;
        }
        //乱数値算出
        rand = UnityEngine.Random.Range(0, total);
        //ターゲット検索
        int hateTotal = 0;
        // Weighted pick: hates 10, 30 and 60 give a total of 100, and a roll of 35 first passes
        // the running sum at the second unit, because 40 is greater than 35. With a total of 0 the
        // roll is 0 and no unit passes, so targetUnitIndex stays unchanged.
        foreach (BtlUnitControl data in list)
        {
            if (!data.isActive || data.status.now.isDead) continue;
            //手持ちヘイト値を加算していく
            hateTotal += (int)data.status.now.hate;
            //ターゲット確定
            if (hateTotal > rand)
            {
                Debug.Log(data.unitData.name + "がターゲット");
                targetUnitIndex = data.index;
                break;
            }
        }
    }

    /// <summary>
    /// 頭上部の座標
    /// </summary>
    public Vector3 GetOverHeadPos()
    {
        // Without an overHead marker, the point falls back to the world origin. The depth offset
        // is forward.z times 0.2, so a model whose forward.z is -1 is moved 0.2 toward negative z.
        Vector3 pos = Vector3.zero;
        if (overHead != null)
        {
            pos = overHead.position;
        }
        //奥行補正
        pos.z += model.transform.forward.z * 2 * 0.1f;
        return pos;
    }

    /// <summary>
    /// 頭部の座標
    /// </summary>
    public Vector3 GetHeadPos()
    {
        Vector3 pos = Vector3.zero;
        if (head != null)
        {
            pos = head.position;
        }
        //奥行補正
        pos.z += model.transform.forward.z * 2 * 0.1f;
        return pos;
    }

    /// <summary>
    /// 頭中間部の座標
    /// </summary>
    public Vector3 GetHeadMidlePos(float _t = 0.5f)
    {
        // Both head and overHead must be set. A _t of 0 gives the head and 1 gives overHead.
        Vector3 pos = Vector3.Lerp(head.position, overHead.position, _t);
        return pos;
    }

    /// <summary>
    /// 中央部の座標
    /// </summary>
    public Vector3 GetCenterPos(bool _isScapegoat=true)
    {
        // The point falls back from the center marker to the unit's root. A scapegoat, if present
        // and allowed by _isScapegoat, overrides both, even when the scapegoat status flag is off.
        Vector3 pos = transform.position;
        if (center != null)
        {
            pos = center.position;
        }
        if (_isScapegoat && scapegoat != null)
        {
            pos = scapegoat.GetCenterPos();
        }
        //奥行補正
        pos.z += model.transform.forward.z * 2 * 0.1f;
        return pos;
    }

    /// <summary>
    /// 中央部の手前の座標
    /// </summary>
	public Vector3 GetFrontPos() {
		// x and z come from the interval marker, or from the root if it is missing, and y always
		// comes from the center marker.
		Vector3 pos = transform.position;
		if (interval != null) {
			pos = interval.position;
		}
		pos.y = center.position.y;
		//奥行補正
		pos.z += model.transform.forward.z * 2 * 0.1f;
		return pos;
	}

    /// <summary>
    /// 足元の座標
    /// </summary>
    public Vector3 GetFootPos()
    {
        // The scapegoat's feet are used only while the scapegoat status flag is on.
        Vector3 pos = Vector3.zero;
        if (status.now.isScapegoat)
        {
            pos = scapegoat.GetFootPos();
        }
        else
        {
            pos = transform.position;
        }
        //奥行補正
        pos.z += model.transform.forward.z * 2 * 0.1f;
        return pos;
    }


    /// <summary>
    /// 足元の座標
    /// </summary>
    public Vector3 GetFrontFootPos()
    {
        // The point halfway between the interval marker and the root; interval must be set.
        Vector3 pos = Vector3.Lerp(interval.position, transform.position, 0.5f);
        //奥行補正
        pos.z += model.transform.forward.z * 2 * 0.1f;
        return pos;
    }

    /// <summary>
    /// 被撃エフェクトの生成位置
    /// </summary>
    public Vector3 GetHitEffectPos()
    {
        // Without both markers, the root position is used. Otherwise x and y lie midway between
        // the status marker and the root, and z lies midway between interval and the root; a
        // status marker at y 3 above a root at y 0 gives y 1.5.
        if (uiStatus == null || interval == null)
        {
            return transform.position;
        }
        //yにステータス、x,yは足と体の間の平均値にする
        Vector3 pos = Vector3.Lerp(uiStatus.position, transform.position, 0.5f);
        pos.z = Mathf.Lerp(interval.position.z,transform.position.z, 0.5f);
        return pos;
    }

    //幅を取得するメソッド
    public float GetWidth()
    {
        if (left == null || right == null)
        {
            return 1f;
        }
        // Only the x distance counts, so left at x 0.6 and right at x -0.6 give 1.2. The result
        // depends on the model facing along z.
        float width = left.position.x - right.position.x;
        return Mathf.Abs(width);
    }

    /// <summary>
    /// ステータスUI座標
    /// </summary>
    public Vector3 GetUiStatusPosition()
    {
        // Falls back to overHead, then to the world origin.
        Vector3 pos = Vector3.zero;
        if (uiStatus != null)
        {
            pos = uiStatus.position;
        }
        else
        {
            Debug.Log("<color=red> uiStatus is null </color>");
            if (overHead != null)
            {
                pos = overHead.position;
            }
        }
        return pos;
    }

    /// <summary>
    /// ターゲットUI座標
    /// </summary>
    public Vector3 GetTargetPosition()
    {
        // Falls back to the center marker, then to the world origin.
        Vector3 pos = Vector3.zero;
        if (uiTarget != null)
        {
            pos = uiTarget.position;
        }
        else
        {
            Debug.Log("<color=red> uiTarget is null </color>");
            if (center != null)
            {
                pos = center.position;
            }
        }
        return pos;
    }

    public Transform GetLeftCam()
    {
        // Falls back to overHead, and returns null when neither transform exists. GetRightCam
        // below follows the same rule.
        Transform pos = null;
        if (leftCamera != null)
        {
            pos = leftCamera;
        }
        else
        {
            Debug.Log("<color=red> leftCamera is null </color>");
            if (overHead != null)
            {
                pos = overHead;
            }
        }
        return pos;
    }

    public Transform GetRightCam()
    {
        Transform pos = null;
        if (rightCamera != null)
        {
            pos = rightCamera;
        }
        else
        {
            Debug.Log("<color=red> rightCamera is null </color>");
            if (overHead != null)
            {
                pos = overHead;
            }
        }
        return pos;
    }


    /// <summary>
    /// 子を探索して、指定した名前が見つかったら返す
    /// </summary>
    public Transform GetChildTransform(string _name)
    {
        // Returns the first match in depth-first order. The model root itself is never compared.
        List<GameObject> result = GetAllChild(model);
        foreach (var r in result)
        {
            if (r.name == _name)
            {
                return r.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// 子供を探して返す
    /// </summary>
    private List<GameObject> GetAllChild(GameObject obj)
    {
        List<GameObject> list = new List<GameObject>();
        GetChildren(obj, ref list);
        return list;
    }

    /// <summary>
    /// 子供を探して返す（隠し実装）
    /// </summary>
    private void GetChildren(GameObject obj, ref List<GameObject> allChildren)
    {
        // GetComponentInChildren checks the object itself first, so this is obj's own transform.
        // Each child is added before its own children, which gives depth-first pre-order.
        Transform transform = obj.GetComponentInChildren<Transform>();
        if (transform.childCount == 0)
        {
            return;
        }
        foreach (Transform t in transform)
        {
            allChildren.Add(t.gameObject);
            GetChildren(t.gameObject, ref allChildren);
        }
    }

    /// <summary>
    /// 自分とターゲットの中間点を取得
    /// </summary>
    public Vector3 GetMidwayTarget()
    {
        // targetCtrl must be set.
        Vector3 pos = Vector3.Lerp(transform.position, targetCtrl.transform.position, 0.5f);
        return pos;
    }

    /// <summary>
    /// AIパターンで行動設定する
    /// </summary>
    public void AutoAction()
    {
        BattleTypes.ActionType type = BattleTypes.ActionType.Non;

        // type is always Non at this point and is used only in the log text.
        Debug.Log( ((UnityEngine.Object)status).name + " 行動自動設定 : " + type);
        BtlAIAction act = ai.GetAction();
        // Action id 100000 builds a normal attack and 100001 a guard. Any other id is treated as a
        // skill id.
        switch (act.actionId)
        {
            case 100000://通常攻撃
                ConstructActionInfoNormal();
                break;
            case 100001://防御
                ConstructActionInfoGuard();
                break;
            default:
                BtlSelectSkillData skill = new BtlSelectSkillData(act.actionId);
                skill.targetIndex = targetUnitIndex;
                // Skills with bounds 3 or 5 get -1 as target before ConstructActionInfoSkill,
                // which then applies its own overrides for All, EneAll and Mine.
                if (skill.skill.bounds == 3
                    || skill.skill.bounds == 5)
                {
                    skill.targetIndex = -1;
                }
                ConstructActionInfoSkill(skill);
                break;
        }
        // The unit is marked as having chosen, whichever branch ran.
        isActionSelected = true;
    }

    /// <summary>
    /// レイヤーを変更する
    /// </summary>
    public void ChangeLayer(int _layer)
    {
        // Every descendant of this object, including the model and its shadow, gets the layer;
        // this object itself keeps its own.
        List<GameObject> all = GetAllChild(gameObject);
        foreach (var child in all)
        {
            child.layer = _layer;
        }
    }

    /// <summary>
    /// 行動結果を戦闘ログに追加する
    /// </summary>
    private void SetActionResultToBattleLog()
    {
        // Collects the actor's values once, then writes one log row for a single target or one row
        // per living unit for a group.
        int logType = 1;//ログ種別
        int actGroup = (isPlayer) ? 0 : 1;//行動ユニットのグループ
        // Enemies are logged with user id 0 and unique id 0.
        uint actUserId = (isPlayer) ? unitData.userId : 0u;
        int actUnitId = unitData.unitId;
        int actUniqueId = (isPlayer) ? unitData.uniqueId : 0;
        int actHp = status.now.hp;
        int actSp = status.now.sp;
        int actCalcHp = status.calc.hp;
        int actCalcSp = status.calc.sp;
        uint tgtUserId = 0u;
        int tgtUniqueId = 0;
        int tgtUnitId = 0;
        int tgtHp = 0;
        int tgtCalcHp = 0;
        int tgtSp = 0;
        int tgtCalcSp = 0;
        int skillId = 0;
        int isSkill = 0;
        int isSkillFirst = 0;
        int itemId = 0;
        int itemType = 0;
        int isNormal = 0;
        int totalValueHp = 0;
        int reserve = 0;

        // A missing actionData is replaced with an empty one, so the type checks and target lookup
        // below still run.
        if (actionData == null)
        {
            actionData = new BtlActionData();
        }
        //スキル
        if (actionResult.actionType == BattleTypes.ActionType.Skill)
        {
            skillId = actionData.skillId;
            isSkill = 1;
            // isSkillFirst marks only the first row of a skill. The group loop clears it after its
            // first row.
            isSkillFirst = 1;
        }
        else
        {
            skillId = 0;
            isSkill = 0;
        }
        //アイテム
        if (actionResult.actionType == BattleTypes.ActionType.Item)
        {
            Debug.Log("[バトルログ] アイテム使用 itemId : " + actionData.itemId);
            itemId = actionData.itemId;
            // Every item action is logged with the fixed item type 6.
            itemType = 6;
        }
        else
        {
            itemId = 0;
            itemType = 0;
        }
        //通常攻撃、防御
        if (actionResult.actionType == BattleTypes.ActionType.Attack || actionResult.actionType == BattleTypes.ActionType.Guard)
        {
            isNormal = 1;
        }
        else
        {
            isNormal = 0;
        }

        // A single target writes one row. Its HP value is the sum of valueHp over every value
        // record stored under the target's key.
        if (actionData.groupIndex != -1)
        {
            //単体対象
            BtlUnitControl target;
            if (actionData.groupType == BattleTypes.GroupType.Player)
            {
                target = BattleUnitManager.Instance.GetIndexPlayer(actionData.groupIndex);
            }
            else
            {
                target = BattleUnitManager.Instance.GetIndexEnemy(actionData.groupIndex);
            }
            if (target != null)
            {
                tgtUserId = (actionData.groupType == BattleTypes.GroupType.Player) ? target.unitData.userId : 0u;
                tgtUnitId = target.unitData.unitId;
                tgtUniqueId = (actionData.groupType == BattleTypes.GroupType.Player) ? target.unitData.uniqueId : 0;
                tgtHp = target.status.now.hp;
                tgtSp = target.status.now.sp;
                tgtCalcHp = target.status.calc.hp;
                tgtCalcSp = target.status.calc.sp;
            }
            // Without value data, the HP value stays 0.
            if (actionData.dicValueData != null)
            {
                string key = (int)actionData.groupType + "_" + actionData.groupIndex;
                if (actionData.dicValueData.ContainsKey(key))
                {
                    foreach (BtlActionValueData value in actionData.dicValueData[key])
                    {
                        totalValueHp += value.valueHp;
                    }
                }
            }
            reserve = 0;
            BattleSceneManager.Instance.AddBattleLog(logType, actGroup, actUserId, actUniqueId, actUnitId, tgtUserId, tgtUniqueId, tgtUnitId, actHp, actCalcHp, actSp, actCalcSp, tgtHp, tgtCalcHp, tgtSp, tgtCalcSp, skillId, isSkill, isSkillFirst, itemId, itemType, isNormal, totalValueHp, reserve);
        }
        else
        {
            //全体対象
            List<BtlUnitControl> targets = new List<BtlUnitControl>();
            // A whole-group action covers the active, living units of the target group whose
            // actionResult is not null.
            List<BtlUnitControl> units = (actionData.groupType == BattleTypes.GroupType.Player) ? BattleUnitManager.Instance.playerUnits : BattleUnitManager.Instance.enemyUnits;
            foreach (BtlUnitControl ctrl in units)
            {
                if (!ctrl.isActive || ctrl.actionResult == null)
                {
                    continue;
                }
                if (!ctrl.status.now.isDead)
                {
                    targets.Add(ctrl);
                }
            }
            foreach (BtlUnitControl target in targets)
            {
                tgtUserId = (actionData.groupType == BattleTypes.GroupType.Player) ? target.unitData.userId : 0u;
                tgtUnitId = target.unitData.unitId;
                tgtUniqueId = (actionData.groupType == BattleTypes.GroupType.Player) ? target.unitData.uniqueId : 0;
                tgtHp = target.status.now.hp;
                tgtSp = target.status.now.sp;
                tgtCalcHp = target.status.calc.hp;
                tgtCalcSp = target.status.calc.sp;
                if (actionData.dicValueData != null)
                {
                    string key = (int)target.groupType + "_" + target.index;
                    if (actionData.dicValueData.ContainsKey(key))
                    {
                        foreach (BtlActionValueData value in actionData.dicValueData[key])
                        {
                            totalValueHp += value.valueHp;
                        }
                    }
                }
                reserve = 0;
                BattleSceneManager.Instance.AddBattleLog(logType, actGroup, actUserId, actUniqueId, actUnitId, tgtUserId, tgtUniqueId, tgtUnitId, actHp, actCalcHp, actSp, actCalcSp, tgtHp, tgtCalcHp, tgtSp, tgtCalcSp, skillId, isSkill, isSkillFirst, itemId, itemType, isNormal, totalValueHp, reserve);
                // Only the first row of a group action carries isSkillFirst as 1.
                isSkillFirst = 0;
            }
        }
    }
}

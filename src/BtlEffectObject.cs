/*
 * Spawns a BishamonEffect prefab from an asset bundle as a child of this object, swaps in its
 * textures and models, then drives it each frame until it reports finished or 900 counted frames
 * pass, after which the object destroys itself. One of the Create overloads or CreateSkill must
 * run first: they load the master effect row, parse its comma-separated sound and action frame
 * lists, and choose mainCallback. Skill effects stay hidden until startCallback, polled every
 * Update, reveals them by setting isPlay. From then on, frame advances and the sound, damage, move
 * and head-follow steps fire by comparing it, or the skill manager's totalFrame, against
 * thresholds, marking each one -1 once done.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// バトルエフェクトオブジェ
/// </summary>
public class BtlEffectObject : MonoBehaviour
{
    /// <summary>
    /// エフェクトが再生できるかどうか
    /// </summary>
    public bool isPlay = false;

    /// <summary>
    /// フレーム
    /// </summary>
    [SerializeField]
    private float frame;

    /// <summary>
    /// bf
    /// </summary>
    public BishamonEffect bishamon;

    /// <summary>
    /// エフェクト
    /// </summary>
    public GameObject effect;

    /// <summary>
    /// エフェクトプレハブ
    /// </summary>
    public string prefabName;

    /// <summary>
    /// エフェクトデータ
    /// </summary>
    private MasterEffect.Param effectData;

    /// <summary>
    /// 音リスト
    /// </summary>
    public List<string> cueNames;

    /// <summary>
    /// 音を再生するフレーム時間
    /// </summary>
    public List<float> soundFrames;

    /// <summary>
    /// 音カウント
    /// </summary>
    private int soundCnt = 0;

    /// <summary>
    /// ダメージを再生するフレーム時間
    /// </summary>
    public List<float> actionFrames;

    /// <summary>
    /// ダメージカウント
    /// </summary>
    private int actionCnt = 0;

    /// <summary>
    /// アクション時呼び出す攻撃コールバック
    /// </summary>
    public Action<BtlUnitControl> actionCallback;

    /// <summary>
    /// スキルデータ
    /// </summary>
    public BtlSkillEffectData skillData;

    /// <summary>
    /// 発動者
    /// </summary>
    public BtlUnitControl invoker;

    /// <summary>
    /// 標的
    /// </summary>
    public BtlUnitControl target;

    /// <summary>
    /// スタートコールバック
    /// </summary>
    private Action startCallback;
    /// <summary>
    /// 再生中常時行うコールバック
    /// </summary>
    private Action mainCallback;
    /// <summary>
    /// 移動終了時コールバック
    /// </summary>
    public Action<int> moveEndCallback;
    /// <summary>
    /// 挙動終了コールバック
    /// </summary>
    public Action endCallback;


    /// <summary>
    /// バトルスキルマネージャー
    /// </summary>
    private BattleSkillManager bsm;
    /// <summary>
    /// 追従対象
    /// </summary>
    private Transform followingObj;
    /// <summary>
    /// ビュー判定
    /// </summary>
    public bool isView = false;

    /// <summary>
    /// スタート
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
    {
        // startCallback runs before the isPlay check because it is what turns a hidden skill
        // effect on; View, ViewFlg and ViewBless each set isPlay once their condition is met.
        if(startCallback != null)
        {
            startCallback();
        }

        if (!isPlay)
        {
            return;
        }

        // Counts frames at a nominal 60 per second whatever the real frame rate, so at 30 fps each
        // Update adds about 2; the sound and action thresholds are compared against this value.
        frame += 60 * Time.deltaTime;
        // mainCallback is NormalBehavior or SkillBehavior, chosen by whichever Create method set
        // this object up.
        mainCallback();

        // 900 counted frames is 15 seconds at the 60-per-second rate, a cap that ends the effect
        // even if BishamonEffect never reports it finished.
        if (bishamon.HasFinished() || frame >= 900)
        {
            if (endCallback != null)
            {
                endCallback();
            }
            endCallback = null;
            Destroy(gameObject);
        }
    }
    #region create

    /// <summary>
    /// エフェクトデータを整理する
    /// </summary>
    private void ConstructData()
    {
        // サウンドデータ整理
        if (effectData.cue_names != "-")
        {
            // A value of "-" means the column is empty, so the list keeps its serialized contents;
            // empty pieces are skipped, so "a,,b," gives two names.
            cueNames = new List<string>();
            string[] names = effectData.cue_names.Split(',');
            foreach (string s in names)
            {
                if (s != string.Empty)
                {
                    cueNames.Add(s);
                }
            }
        }

        if (effectData.sound_frames != "-")
        {
            soundFrames = new List<float>();
            string[] sFrame = effectData.sound_frames.Split(',');
            foreach (string s in sFrame)
            {
                if (s != string.Empty)
                {
                    // A sound_frames value of "10,25," gives 10 and 25; a piece that is not a
                    // number makes float.Parse throw. The nth entry here is later paired with the
                    // nth cue name.
                    soundFrames.Add(float.Parse(s));
                }
            }
        }

        if (effectData.action_frames != "-")
        {
            actionFrames = new List<float>();
            string[] dFrame = effectData.action_frames.Split(',');
            foreach (string d in dFrame)
            {
                if (d != string.Empty)
                {
                    // Action frames parse the same way; each entry later triggers actionCallback
                    // once.
                    actionFrames.Add(float.Parse(d));
                }
            }
        }
    }

    /// <summary>
    /// エフェクトを生成する
    /// </summary>
    /// <param name="_name">エフェクト名</param>
    /// <param name="_isLoop">ループ再生かどうか</param>
    /// <param name="_layer">所属レイヤー</param>
    public void Create(string _name, int _layer = 0, bool _isLoop = false, bool _isRotate = false)
    {
        // mainCallback is set before the lookup; if the entry is null the method returns before
        // isPlay is set, so Update then does nothing beyond the start callback.
        Debug.Log("<color=cyan>----- エフェクト生成 " + _name + " -----</color>");
        bsm = BattleSkillManager.Instance;
        mainCallback = NormalBehavior;
        effectData = BattleEffectManager.Instance.dicEffects[_name];
        if(effectData == null)
        {
            return;
        }

        ConstructData();

        string path = effectData.file_path + _name;
        GameObject go = AssetBundleManager.Instance.GetEffectAsset<GameObject>(path, _name);

        // The prefab is cloned at the origin, then parented and reset to zero local position, unit
        // scale and identity rotation, so it plays at this object's pose.
        effect = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        // The layer is set on the clone, so the shared prefab asset keeps its own.
        if(_layer != 0)
        {
            effect.layer = _layer;
        }
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.transform.localRotation = Quaternion.identity;
        bishamon = effect.GetComponent<BishamonEffect>();
        // With IsLoop set, ending relies on HasFinished or the 900-frame cap in Update.
        bishamon.IsLoop = _isLoop;

        if (_isRotate)
        {
            // _isRotate turns the effect 180 degrees about Y so it faces the other way.
            bishamon.EffectRotation = new Vector3(0, 180, 0);
        }
        // Textures and models are replaced before isPlay is set, so the first counted frame
        // already uses the bundle assets.
        SetTextureAndModel(bishamon);
        gameObject.SetActive(true);
        effect.transform.localPosition = Vector3.zero;
        isPlay = true;
    }

    /// <summary>
    /// エフェクトを生成する
    /// </summary>
    /// <param name="_name">エフェクト名</param>
    /// <param name="_w">エフェクトの大きさ</param>
    /// <param name="_frame">フレーム速度</param>
    /// <param name="_isLoop">ループ再生かどうか</param>
    /// <param name="_layer">所属レイヤー</param>
    public void Create(string _name, float _w = 1, float _frame = 60f, int _layer = 0, bool _isLoop = false, bool _isRotate = false)
    {
        bsm = BattleSkillManager.Instance;
        mainCallback = NormalBehavior;
        effectData = BattleEffectManager.Instance.dicEffects[_name];
        if (effectData == null)
        {
            return;
        }

        ConstructData();

        string path = effectData.file_path + _name;
        GameObject go = AssetBundleManager.Instance.GetEffectAsset<GameObject>(path, _name);

        effect = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        if (_layer != 0)
        {
            effect.layer = _layer;
        }
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        effect.transform.localRotation = Quaternion.identity;
        bishamon = effect.GetComponent<BishamonEffect>();
        bishamon.IsLoop = _isLoop;
        // _frame sets the effect's playback frame rate and _w scales it uniformly, e.g. _w 2 gives
        // scale (2, 2, 2).
        bishamon.frameRate = _frame;
        bishamon.EffecttScale = new Vector3(_w, _w, _w);

        if(_isRotate)
        {
            bishamon.EffectRotation = new Vector3(0, 180, 0);
        }

        SetTextureAndModel(bishamon);
        gameObject.SetActive(true);
        effect.transform.localPosition = Vector3.zero;
        isPlay = true;
    }

    /// <summary>
    /// エフェクトを生成する
    /// </summary>
    /// <param name="_name">エフェクト名</param>
    /// <param name="_isLoop">ループ再生かどうか</param>
    public void Create(string _name, BtlUnitControl _target, bool _isLoop = false)
    {
        bsm = BattleSkillManager.Instance;
        mainCallback = NormalBehavior;
        // target is stored because actionCallback is invoked with it when an action frame is
        // reached. Unlike the other overloads, this one applies no layer, no rotation and no local
        // rotation reset.
        target = _target;
        effectData = BattleEffectManager.Instance.dicEffects[_name];
        if (effectData == null)
        {
            return;
        }

        ConstructData();

        string path = effectData.file_path + _name;
        GameObject go = AssetBundleManager.Instance.GetEffectAsset<GameObject>(path, _name);
        effect = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
        bishamon = effect.GetComponent<BishamonEffect>();
        bishamon.IsLoop = _isLoop;
        SetTextureAndModel(bishamon);
        gameObject.SetActive(true);
        effect.transform.localPosition = Vector3.zero;
        isPlay = true;
    }

    /// <summary>
    /// スキルエフェクトを生成する
    /// </summary>
    /// <param name="_data">スキルエフェクトデータ</param>
    public void CreateSkill(BtlSkillEffectData _data)
    {
        bsm = BattleSkillManager.Instance;
        // Skill effects default to View, which reveals them at skillData.viewFrame; viewType 1
        // instead waits for isView to be set from outside.
        startCallback = View;
        // SkillBehavior adds head following and movement to the action and sound steps.
        mainCallback = SkillBehavior;
        skillData = _data;

        if(skillData.viewType == 1)
        {
            startCallback = ViewFlg;
        }

        invoker = skillData.invoker;
        target = skillData.target;
        effectData = BattleEffectManager.Instance.dicEffects[skillData.prefabName];
        if (effectData == null)
        {
            return;
        }

        ConstructData();

        prefabName = skillData.prefabName;
        string path = effectData.file_path + prefabName;

        if (skillData.skill.base_skill_type == 2)
        {
            if (skillData.isMoveEffect)
            {
                // For base_skill_type 2 effects that travel, the start is replaced by the group
                // position of the invoker's side, player or enemy.
                skillData.startPos = skillData.invoker.isPlayer ? BattleUnitManager.Instance.playerGroupPos : BattleUnitManager.Instance.enemyGroupPos;
            }
        }

        GameObject go = AssetBundleManager.Instance.GetEffectAsset<GameObject>(path, prefabName);
        effect = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        effect.transform.SetParent(transform);
        // World position is used here, unlike Create, so startPos is a scene coordinate rather
        // than an offset from this object.
        effect.transform.position = skillData.startPos;
        effect.transform.localScale = Vector3.one;

        // moveType 10 effects are neither aimed here nor moved later, since Move returns early for
        // them.
        if (skillData.moveType != 10)
        {
            // 標的の座標に合わせて方向を制御する
            if (skillData.skill.bounds == 3 || skillData.skill.bounds == 5)
            {
                // Bounds 3 and 5 aim at the stored target position; other bounds aim at the target
                // unit's front position.
                Vector3 targetPos = Vector3.zero;
                targetPos = skillData.targetPos;
                effect.transform.LookAt(targetPos);

                // Only the yaw from LookAt is kept; pitch and roll are zeroed so the effect stays
                // level even when the target point is higher or lower.
                Vector3 rotate = effect.transform.eulerAngles;
                rotate.x = 0f;
                rotate.z = 0f;
                effect.transform.eulerAngles = rotate;
            }
            else
            {
                Vector3 targetPos = Vector3.zero;
                targetPos = skillData.target.GetFrontPos();
                effect.transform.LookAt(targetPos);

                Vector3 rotate = effect.transform.eulerAngles;
                rotate.x = 0f;
                rotate.z = 0f;
                effect.transform.eulerAngles = rotate;
            }
        }

        bishamon = effect.GetComponent<BishamonEffect>();
        // The rotation defaults to 180 about Y; the branches below override it by side and skill.
        bishamon.EffectRotation = Vector3.zero;
        bishamon.EffectRotation = new Vector3(0, 180, 0);

        if (invoker.isPlayer)
        {
            // Skill ids 193 through 222 ignore the side: type 1 uses 0, and any other type uses
            // 180.
            if (skillData.skill.skill_id >= 193 && skillData.skill.skill_id <= 222)
            {
                if (skillData.skill.type == 1)
                {
                    bishamon.EffectRotation = new Vector3(0, 0, 0);
                }
                else
                {
                    bishamon.EffectRotation = new Vector3(0, 180, 0);
                }
            }
            else
            {
                // For players, a moving effect with angleType 1 turns to 0, and moveType 10 then
                // forces 180, winning over the angleType check.
                if (skillData.isMoveEffect && skillData.angleType == 1)
                {
                    bishamon.EffectRotation = new Vector3(0, 0, 0);
                }

                if (skillData.moveType == 10)
                {
                    bishamon.EffectRotation = new Vector3(0, 180, 0);
                }
            }
        }
        else
        {
            if (skillData.skill.skill_id >= 193 && skillData.skill.skill_id <= 222)
            {
                if (skillData.skill.type == 1)
                {
                    bishamon.EffectRotation = new Vector3(0, 0, 0);
                }
                else
                {
                    bishamon.EffectRotation = new Vector3(0, 180, 0);
                }
            }
            else
            {
                // For enemies, angleType 1 gives 0 and 2 gives 180, while other nonzero values
                // keep the default; moveType 10 then forces 0, the opposite of the player case.
                if(skillData.angleType != 0)
                {
                    if(skillData.angleType == 1)
                    {
                        bishamon.EffectRotation = new Vector3(0, 0, 0);
                    }
                    else if(skillData.angleType == 2)
                    {
                        bishamon.EffectRotation = new Vector3(0, 180, 0);
                    }
                }


                if (skillData.moveType == 10)
                {
                    bishamon.EffectRotation = new Vector3(0, 0, 0);
                }
            }
        }

        // Only stationary head effects follow; the mouth is preferred and the head is the
        // fallback, and Head leaves the effect in place if both are null.
        if (skillData.isHead && !skillData.isMoveEffect)
        {
            followingObj = invoker.mouth;
            if (followingObj == null)
            {
                followingObj = invoker.head;
            }
        }

        bishamon.IsLoop = false;
        SetTextureAndModel(bishamon);
        gameObject.SetActive(true);
        // The clone starts inactive with isPlay false, so frame does not advance and no sound or
        // action fires until the start callback reveals it.
        effect.SetActive(false);
    }
    #endregion

    /// <summary>
    /// エフェクトに必要なデータを読み込む
    /// </summary>
    /// <param name="_bf"></param>
    private void SetTextureAndModel(BishamonEffect _bf)
    {
        // Each texture slot is replaced, at the same index, by the bundle texture named after the
        // slot's lowercased name.
        for (int i = 0; i < _bf.texture_names.Count; i++)
        {
            string fileName = _bf.texture_names[i].ToLower();
            string path = AssetBundlePath.GetBtlEffTexPath(fileName);
            _bf.textures[i] = AssetBundleManager.Instance.GetEffectAsset<Texture2D>(path, fileName);
        }

        for (int i = 0; i < _bf.models.Count; i++)
        {
            // Each model slot is replaced by a TextAsset from the shared model path, named after
            // the current model plus ".bytes".
            string fileName = _bf.models[i].name + ".bytes";
            string path = AssetBundlePath.BtlEffectM3R;
            _bf.models[i] = AssetBundleManager.Instance.GetEffectAsset<TextAsset>(path, fileName);
        }
    }

    #region frame
    /// <summary>
    /// 常に呼び出されるフレーム
    /// </summary>
    private void NormalBehavior()
    {
        Action();
        Sound();
    }

    /// <summary>
    /// スキル用フレーム
    /// </summary>
    private void SkillBehavior()
    {
        Head();
        Move();
        Action();
        Sound();
    }

    /// <summary>
    /// ビューフレーム
    /// </summary>
    private void View()
    {
        // viewFrame -1 marks the effect as already shown, so it is revealed once; e.g. viewFrame
        // 30 shows it on the first Update where the skill manager's totalFrame is 30 or more.
        if(skillData.viewFrame <= -1)
        {
            return;
        }

        if(bsm.totalFrame >= skillData.viewFrame)
        {
            skillData.viewFrame = -1;
            effect.SetActive(true);
            isPlay = true;
        }
    }

    /// <summary>
    /// 移動フレーム
    /// </summary>
    private void Move()
    {
        // moveStartFrame uses the same -1 sentinel, so the move starts once; moveFrame is passed
        // as iTween's time, which iTween reads in seconds.
        if (skillData.moveStartFrame <= -1 || skillData.moveType == 10)
        {
            return;
        }

        if (bsm.totalFrame >= skillData.moveStartFrame)
        {
            skillData.moveStartFrame = -1;
            MoveEffect(skillData.moveFrame);
        }
    }

    /// <summary>
    /// エフェクトを移動
    /// </summary>
    /// <param name="_time"></param>
    private void MoveEffect(float _time)
    {
        // iTween calls MoveEnd by name on this object when the move is done, so renaming that
        // method silently stops the callback.
        iTween.MoveTo(effect.gameObject, iTween.Hash(
                "position", skillData.targetPos,
                "time", _time,
                "easetype", iTween.EaseType.linear,
                 "oncompletetarget", this.gameObject,
                "oncomplete", "MoveEnd"
            ));
    }

    /// <summary>
    /// 移動終了
    /// </summary>
    private void MoveEnd()
    {
        // moveTargetType 18 carries the effect 8 units further along its facing, over twice the
        // first move's time.
        if(skillData.moveTargetType == 18)
        {
            Vector3 pos = effect.transform.position;
            pos += effect.transform.forward * 8;
            iTween.MoveTo(effect.gameObject, iTween.Hash(
                    "position", pos,
                    "time", skillData.moveFrame * 2,
                    "easetype", iTween.EaseType.linear
                ));
        }

        if (moveEndCallback != null)
        {
            // skillData.index tells the listener which effect of the skill arrived.
            moveEndCallback(skillData.index);
        }
    }

    /// <summary>
    /// ダメージフレーム
    /// </summary>
    private void Action()
    {
        if (actionFrames == null) return;
        if (actionCnt >= actionFrames.Count) return;

        // Every threshold already passed fires in the same call, so if frame jumps from 9 to 21,
        // both 10 and 20 fire. Each fired entry is overwritten with -1 and counted, and once
        // actionCnt reaches the count, later calls return early.
        for (int i = 0; i < actionFrames.Count;i++)
        {            
            if (actionFrames[i] == -1) continue;

            if (frame >= actionFrames[i])
            {
                if (actionCallback != null)
                {
                    // The callback receives target as it stands; the first two Create overloads do
                    // not assign it.
                    actionCallback(target);
                }

                actionFrames[i] = -1;
                actionCnt++;
            }
        }
    }

    /// <summary>
    /// サウンドフレーム
    /// </summary>
    private void Sound()
    {
        if (soundFrames == null) return;
        if (soundCnt >= soundFrames.Count) return;

        for (int i = 0; i < soundFrames.Count; i++)
        {
            if (soundFrames[i] == -1) continue;

            if (frame >= soundFrames[i])
            {
                // cueNames is indexed by the sound frame's position, so the nth sound frame plays
                // the nth cue name.
                SoundManager.Instance.PlayBtlSe(cueNames[i]);
                soundFrames[i] = -1;
                soundCnt++;
            }
        }
    }

    /// <summary>
    /// 標的の頭に追従させる座標を設定
    /// </summary>
    private void Head()
    {
        if (!skillData.isHead || followingObj == null)
        {
            return;
        }

        // Copied every frame so the effect tracks the mouth or head as the invoker animates.
        effect.transform.position = followingObj.position;
    }

    #endregion
    #region コールバック設定

    /// <summary>
    /// ビューデータ登録用
    /// </summary>
    public void ChangeViewCallback()
    {
        // Replaces whatever start condition CreateSkill chose, so it must be called after
        // CreateSkill, which assigns startCallback itself.
        startCallback = ViewBless;
    }

    /// <summary>
    /// ビュー 開始フラグ
    /// </summary>
    private void ViewFlg()
    {
        // isView is set from outside; the isPlay check makes the reveal happen only once.
        if (!isView || isPlay)
        {
            return;
        }

        skillData.viewFrame = -1;
        effect.SetActive(true);
        isPlay = true;
    }

    /// <summary>
    /// ビュー 祝福付き
    /// </summary>
    private void ViewBless()
    {
        // Waits for the skill manager's sb.isBlessView flag instead of a frame number.
        if (!bsm.sb.isBlessView || isPlay)
        {
            return;
        }

        skillData.viewFrame = -1;
        effect.SetActive(true);
        isPlay = true;
    }

    #endregion
}

/*
 * Runs a cover field that one unit places on another. SetInvoke links the caster and the protected
 * unit, flags the target's status and builds three effect parts at the target. It also plays the
 * cast effect and takes SP when the skill is known. The start part plays from the cast effect's
 * callback and, when it finishes, ends the caster's action. Each Damage call lowers hp and either
 * replays the main loop or, at zero, removes it, runs endCallback and plays the sub part; the sub
 * part's end clears the flag and destroys this object.
 */
using UnityEngine;

// かばうフィールド
public class BtlScapegoat : MonoBehaviour {
    // エフェクト名定義
    const string StartName = "ebuf0412";
    const string LoopMainName = "ebuf0413";
    const string LoopSubName = "ebuf0414";

    // プロパティ
    public BtlScapegoatParts startParts;
    public BtlScapegoatParts loopMainParts;
    public BtlScapegoatParts loopSubParts;
    public System.Action endCallback;

    public BtlUnitControl invoker;
    public BtlUnitControl target;

    // 体力
    public int hp = 1;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    // かばうフィールド設定
    public void SetInvoke(BtlUnitControl _invoker, BtlUnitControl _target, int _id, System.Action _endCallback = null)
    {
        invoker = _invoker;
        target = _target;
        // The flag and the back-reference are set first, so the target counts as covered from this
        // point. Only the sub part's end callback clears the flag.
        target.status.now.isScapegoat = true;
        target.scapegoat = this;

        // An _id with no entry in settings throws here and stops the whole setup.
        var mss = BattleSkillManager.Instance.settings[_id];

        this.gameObject.SetActive(true);
        // 終了コールバック設定
        this.endCallback = _endCallback;

        // パーツ設定
        InitParts();

        // エフェクト

		// 詠唱エフェクトを生成
		BattleEffectManager.Instance.CreateEffect(
            mss.spell_effect_name
			, invoker.GetFootPos()
			, null
			, () =>
		{
			// Relies on InitParts having already run, since this plays the startParts that
			// InitParts creates.
			startParts.Play();
			BattleCameraManager.Instance.SetMemberViewPosition(invoker.actionData.groupType);
		    BattleUIManager.Instance.CloseSkillName();
		});

        BattleCameraManager.Instance.SetSpellPosition();

        // スキル発動
        if (BattleSkillManager.Instance.skills.ContainsKey(mss.skill_id))
        {
            // SP is taken only when the skill id is found in skills; otherwise the field still
            // runs, at no cost.
            var skill = BattleSkillManager.Instance.skills[mss.skill_id];
            BattleUIManager.Instance.ShowSkillName(skill.name);
            // 消費SP
            invoker.status.now.DamageSp(skill.need_sp);
            if (invoker.isPlayer) {
				BattleUIManager.Instance.UpdatePlayerStatus(invoker);
			}
		}
    }

    public void InitParts()
    {
        var pos = target.interval.position;
        startParts.Create(StartName, pos, false, StartPartsEnd);
        loopMainParts.Create(LoopMainName, pos, false);
        loopSubParts.Create(LoopSubName, pos, false);
        // Set after Create, which was given no callback, so this is the sub part's only end
        // action.
        loopSubParts.endCallback = () =>
        {
            target.status.now.isScapegoat = false;
            Destroy(this.gameObject);
        };
    }

    // ダメージ
    public void Damage()
    {
        // hp starts at 1, so by default the first hit breaks the field. With hp 2, the first hit
        // only replays the main loop.
        hp--;
        if( hp <= 0 )
        {
            // Unity compares a destroyed component as null, so after the break, later hits skip
            // this block.
            if( loopMainParts != null ) { 
                Destroy(loopMainParts.gameObject);
                if( endCallback != null ) { 
                    this.endCallback();
                }
                loopSubParts.Play();
            }
        } else
        {
            if (loopMainParts != null) {
                loopMainParts.Play();
            }
        }
    }

    void StartPartsEnd()
    {
        Destroy(startParts.gameObject);
        // Control goes back to the caster only here, once the start effect has finished.
        invoker.action.ActionEnd();
    }
    
    public Vector3 GetFootPos()
    {
        return transform.position;
    }

    public Vector3 GetCenterPos()
    {
        var pos = transform.position;
        // The y value is fixed at 1 whatever the field's own height is.
        pos.y = 1;
        return pos;
    }
}

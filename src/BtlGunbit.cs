/*
 * Decides whether an enemy swaps its normal AI choice for a conditional skill. The constructor
 * finds the enemy's table row by unit id and AI type and parses that row's JSON condition list.
 * CheckGunbit then walks the list in order, tests each entry's trigger (a buff on one side, or the
 * turn count) and for buff triggers rolls the entry's rate. It returns the first action that
 * SetGunbitSkill builds. SetGunbitSkill takes the id from the entry, or from the row's default
 * ability when the entry's id is 0 or less, and leaves its result in the shared action field.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility only fills list elements whose type is serializable, so this attribute lets the
/// cond_list entries be read. The field names must match the JSON keys.
/// </summary>
[System.Serializable]
public class Gunbit
{
    public int kind_type;                   // ガンビットの種類
    public int check_type;                  // チェックタイプ
    public int check_per;                   // チェックした時の割合
    public int check_cond;                  // 状態異常耐性のタイプ
    public int target;                      // 0敵 1プレイヤー
    public int rate;                        // 発動確立
    public int value;                       // 各固有の値 ターン制ならターン数
    public int skill_type;                  // 使用スキル
    public int skill_id;                    // 使用スキルID
}

public class GunbitList
{
    public List<Gunbit> cond_list;          // ガンビットチェックリスト
}

//--------------------------------------------------------------------------------------
/// <summary>
/// バトルガンビットクラス
/// </summary>
//--------------------------------------------------------------------------------------
public class BtlGunbit
{
    BtlUnitAi ai;

    /// <summary>
    /// Null when the table has no row for this unit and AI type; CheckGunbit then returns null at
    /// once.
    /// </summary>
    MasterEnemyGunBit.Param enemyGunbitList;             // テーブル内容
    /// <summary>
    /// Parsed only when enemyGunbitList is non-null.
    /// </summary>
    GunbitList gunbitList;                               // 設定情報

    // 発動する行動
	BtlAIAction action;

    /// <summary>
    /// Leaves every field null, so CheckGunbit on an instance made this way returns null.
    /// </summary>
    public BtlGunbit() { }

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_ai">親</param>
	public BtlGunbit(BtlUnitAi _ai)
	{
		ai = _ai;
        enemyGunbitList = MasterDataManager.Instance.GetEnemyGunBit(ai.unitId, ai.aiType);
        if ( enemyGunbitList != null) {
            gunbitList = JsonUtility.FromJson<GunbitList>(enemyGunbitList.cond);
        }
	}

    /// <summary>
    /// ガンビット行動チェック
    /// </summary>
    public BtlAIAction CheckGunbit()
    {
        if( enemyGunbitList == null) {
            return null;
        }

        Debug.Log("<color=lime>---------- CheckGunbit ガンビット行動チェック 開始 ----------</color>");
        // Cleared on every call so a result from an earlier check never carries into this one.
        action = null;

		List<BtlUnitControl> targetList = null;
		bool isInvoked = false;

		// Entries are tried in list order and the loop stops at the first one that yields an
		// action, so earlier entries win.
		foreach ( var gun in gunbitList.cond_list )
        {
            // 大分類
            var kind = (BattleTypes.GunbitKind)gun.kind_type;
            Debug.Log("Gunbit kind : " + kind);

			var flg = false;
            switch ( kind )
            {
                // バフタイプ
                case BattleTypes.GunbitKind.Buff:
                    Debug.Log("バフチェック");
					// A target of 1 checks living active players and any other value checks living
					// active enemies. The entry passes if at least one of them has a buff.
					targetList = (gun.target == 1) ? BattleUnitManager.Instance.GetActiveNoDeadPlayers() : BattleUnitManager.Instance.GetActiveNoDeadEnemys();
					foreach ( var target in targetList )
                    {
                        if (target.status.now.CheckBuff())
                        {
                            flg = true;
                            break;
                        }
                    }

                    if ( flg )
                    {
                        // 確率判定
                        var random = UnityEngine.Random.Range(0, 100);
                        // Range(0, 100) returns 0 to 99 and this test is inclusive. So a rate of
                        // 30 passes on 31 of 100 rolls, and any rate of 99 or more always passes.
                        if ( random <= gun.rate )
                        {
                            Debug.Log("発動");
                            isInvoked = SetGunbitSkill(gun);
						}
                    }

                    break;

                // 相手の状態異常
                case BattleTypes.GunbitKind.AllStatusAndAllResist:
                    // check_type 0 triggers nothing, and values other than 0 and 1 match no case
                    // and do nothing.
                    switch ( gun.check_type )
                    {
                        // 相手のフラグ
                        case 0:
                            break;

                        // バフ状態数
                        case 1:
                            Debug.Log("相手のバフチェック");
                            targetList = (gun.target == 1) ? BattleUnitManager.Instance.GetActiveNoDeadPlayers() : BattleUnitManager.Instance.GetActiveNoDeadEnemys();
                            foreach ( var target in targetList )
                            {
                                if ( target.status.now.CheckBuff())
                                {
                                    flg = true;
                                    break;
                                }
                            }

                            if( flg )
                            {
                                // 確率判定
                                int random = UnityEngine.Random.Range(0, 100);
                                if (random <= gun.rate)
                                {
                                    Debug.Log("発動");
                                    isInvoked = SetGunbitSkill(gun);
								}
                            }
                            
							break;
					}
                    break;

                // バトルターン
                case BattleTypes.GunbitKind.BattleTurn:
                    Debug.Log("指定ターン数 " + gun.value);
                    // A value of 0 or less is skipped, which also keeps the modulo below from
                    // dividing by zero.
                    if (gun.value > 0)
                    {
                        int nowTurn = BattleSceneManager.Instance.turnCnt;
                        Debug.Log("今のターン " + nowTurn);

                        // Fires on every multiple of value, for example turns 3, 6 and 9 when
                        // value is 3. No rate roll applies to this kind.
                        if (nowTurn % gun.value == 0)
                        {
                            Debug.Log("発動");
                            isInvoked = SetGunbitSkill(gun);
						}
                    }
                    break;
            }

            // isInvoked only becomes true after a successful SetGunbitSkill, so breaking here
            // keeps that entry's action as the result.
            if (isInvoked) { break; }
        }

	    Debug.Log("<color=lime>-----------------------------End----------------------------</color>");
	    return action;
    }

    /// <summary>
    /// ガンビットスキルに設定
    /// </summary>
    /// <param name="_gun"></param>
    /// <returns></returns>
    bool SetGunbitSkill(Gunbit _gun)
    {
        // ガンビット設定の中にIDがあれば
        if ( _gun.skill_id > 0 )
        {
            // 1の時はスキルから指定なので、そもそもスキル発動じゃなくても良い
			action = new BtlAIAction();
			// An entry id above 0 becomes the action id. Only skill_type 1 looks up the skill and
			// succeeds; other types drop to the failure path below.
			action.actionId = _gun.skill_id;
            if (_gun.skill_type == 1)
            {
                action.skill = MasterDataManager.Instance.GetSkill(action.actionId);
                Debug.Log("ガンビット cond設定 : スキル " + action.skill.skill_id + "  " + action.skill.name + " 使用!!");

				return true;
			}
        }
        // IDがなければ敵の
        else
        {
			action = new BtlAIAction();
			// With no id in the entry, the row's default ability id and ability_type are used
			// instead. This also succeeds only when the type is 1.
			action.actionId = enemyGunbitList.ability_id;
            if (enemyGunbitList.ability_type == 1)
            {
                action.skill = MasterDataManager.Instance.GetSkill(action.actionId);
                Debug.Log("ガンビット デフォルト設定 : スキル " + action.skill.skill_id + "  " + action.skill.name + " 使用!!");

				return true;
			}
        }

        Debug.Log("設定が足らず発動できない");
        // The partly filled action is discarded, so CheckGunbit returns null unless a later entry
        // succeeds.
        action = null;
        return false;
    }
}

/*
 * Counts the uses of one limited ability against its table's use_count. limit must be assigned
 * before any call, because the default constructor leaves it null.
 */
using UnityEngine;

// 制限スキルクラス
public class LimitSkill
{
    // テーブル情報
    public MasterLimitedAbility.Param limit;
	// 制限スキルの発動回数
	public int invokeCnt;

	public LimitSkill(){}

    // 制限スキルの発動チェック
    public bool isCheckInvoke()
    {
        Debug.Log("制限スキルチェック limit.use_count " + limit.use_count);
        Debug.Log("invokeCnt " + invokeCnt);

        // True once the limit is reached; with use_count 2, it returns true after two InvokeCntUp
        // calls.
        bool flg = invokeCnt >= limit.use_count;

		return flg;
    }

    // カウントアップ
    public void InvokeCntUp()
    {
        invokeCnt++;
        Debug.Log("<color=cyan> " + limit.limited_id + " 制限スキルカウントアップ</color>" + limit.ability_id + " : " + invokeCnt);
	}

    // リセット
    public void Reset()
    {
        invokeCnt = 0;
    }
}

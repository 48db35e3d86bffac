/*
 * Holds one chosen battle action as plain public fields: an action id, the skill found for it, a
 * percentage value and a target unit. The constructor sets none of them.
 */
using UnityEngine;

//------------------------------------------------------------
/// <summary>
///  セット用のクラス
/// </summary>
//------------------------------------------------------------
public class BtlAIAction
{
    public int actionId;                                            // 行動ID
    public MasterSkill.Param skill;                                 // スキルパラメータ
    public int per;                                                 // 行動値(%指定)
    public BtlUnitControl target;

    /*-------------------------------------------------*/
    /* メソッド                                        */
    /*-------------------------------------------------*/
    public BtlAIAction(){}
}

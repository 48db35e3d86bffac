/*
 * Relays the animation events OnDeathEnd, OnBurstEnd and OnBlessEnd to the matching assignable
 * actions; an event whose action is unset does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// ユニットモデルのアニメーションイベント受け取り (BtlUnitAnimation が終了イベントを仕込む)
/// </summary>
public class ModelAnimationCallback : MonoBehaviour
{
	public Action deathEnd;
	public Action burstEnd;
	public Action blessEnd;

	void OnDeathEnd()
	{
		if (deathEnd != null) deathEnd();
	}

	void OnBurstEnd()
	{
		if (burstEnd != null) burstEnd();
	}

	void OnBlessEnd()
	{
		if (blessEnd != null) blessEnd();
	}
}

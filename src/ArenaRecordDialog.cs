using System;
using UnityEngine;

/// <summary>
/// アリーナの戦績: the player's arena class, points and battle points; closing runs the callback.
/// </summary>
public class ArenaRecordDialog : MonoBehaviour
{
	public UILabel lblClass;
	public UILabel lblPoint;
	public UILabel lblBp;

	Action callback;

	public void Set(Action _callback)
	{
		callback = _callback;
		ArenaData arena = SingletonMonoBehaviour<GameDataManager>.Instance.arena;
		lblClass.text = arena.status.classRank.ToString();
		lblPoint.text = arena.status.point.ToString();
		lblBp.text = arena.status.bp.ToString();
	}

	public void OnCloseButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		if (callback != null) { callback(); }
		Destroy(gameObject);
	}
}

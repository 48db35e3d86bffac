using System;
using UnityEngine;

/// <summary>
/// ダンジョンボタン: one dungeon on the world map; a tap hands its rows to the map's callback.
/// </summary>
public class DungeonButton : MonoBehaviour
{
	public UILabel lblName;

	MasterDungeon.Param data;
	MasterMapIcon.Param mapIcon;
	Action<MasterDungeon.Param, MasterMapIcon.Param> callback;

	public void Set(MasterDungeon.Param _data, MasterMapIcon.Param _mapIcon, Action<MasterDungeon.Param, MasterMapIcon.Param> _callback)
	{
		data = _data;
		mapIcon = _mapIcon;
		callback = _callback;
		if (lblName != null) { lblName.text = (_data != null) ? _data.name : string.Empty; }
		UIButton btn = GetComponent<UIButton>();
		if (btn == null) { btn = gameObject.AddComponent<UIButton>(); }
		EventDelegate.Set(btn.onClick, OnButton);
	}

	public void OnButton()
	{
		if (callback != null && data != null) { callback(data, mapIcon); }
	}

	/// <summary>
	/// 出現演出 (it fades in, then _callback)
	/// </summary>
	public void ShowDungeon(Action _callback)
	{
		gameObject.SetActive(true);
		TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.5f, 1f);
		ta.from = 0f;
		EventDelegate.Set(ta.onFinished, () => {
			if (_callback != null) { _callback(); }
		});
	}

	/// <summary>
	/// 選択中の印の演出 (a short bounce)
	/// </summary>
	public void CheckAnim()
	{
		transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		TweenScale.Begin(gameObject, 0.3f, Vector3.one);
	}
}

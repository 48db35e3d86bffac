/*
 * Fills a quest detail dialog from a quest row, its waves and its mission progress, then waits for
 * one of two buttons. Set writes the labels and toggles and always hides the multi group, so
 * SetMulti calls Set first and only then shows the group. Each button plays its sound, runs its
 * callback at most once behind the isBtn guard, and destroys the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト詳細: the quest's name, level, cost, waves, boss and missions. OK runs callback and
/// Cancel callbackCancel; either closes the dialog.
/// </summary>
public class QuestInfoDialog : MonoBehaviour
{
	public UILabel lblTitle;
	public UILabel lblDifficultyValue;
	public UILabel lblCostValue;
	public UILabel lblWaveValue;
	public GameObject objBossImg;
	public GameObject objClearImg;
	/// <summary>
	/// マルチ用のボタン (join)
	/// </summary>
	public GameObject objMultiGroup;
	public List<QuestMissionItem> questMissionItems = new List<QuestMissionItem>();
	public Action callback;
	public Action callbackCancel;

	/// <summary>
	/// Set by the first button press. Any later press of either button still plays its sound but
	/// returns early, so only one callback ever runs.
	/// </summary>
	bool isBtn;

	public void Set(MasterQuest.Param _quest, List<MasterWave.Param> _waves, List<TrophyProgress> _trophies, bool _isBoss, bool _isClear)
	{
		lblTitle.text = _quest.name;
		lblDifficultyValue.text = _quest.challenge_level.ToString();
		lblCostValue.text = _quest.cost.ToString();
		// A null wave list shows "0"; otherwise the count is shown, so three waves show "3".
		lblWaveValue.text = (_waves != null ? _waves.Count : 0).ToString();
		objBossImg.SetActive(_isBoss);
		objClearImg.SetActive(_isClear);
		objMultiGroup.SetActive(false);
		for (int i = 0; i < questMissionItems.Count; i++) {
			// Mission items pair with trophies by index, and items past the trophy count are
			// hidden. With 3 items and 2 trophies, items 0 and 1 are filled and shown and item 2
			// is hidden. A null trophy list hides every item.
			bool isSet = _trophies != null && i < _trophies.Count;
			if (isSet) { questMissionItems[i].Set(_trophies[i]); }
			questMissionItems[i].gameObject.SetActive(isSet);
		}
	}

	/// <summary>
	/// マルチのルームのクエスト (OK joins)
	/// </summary>
	public void SetMulti(MasterQuest.Param _quest, List<MasterWave.Param> _waves, List<TrophyProgress> _trophies, bool _isBoss, bool _isClear)
	{
		Set(_quest, _waves, _trophies, _isBoss, _isClear);
		objMultiGroup.SetActive(true);
	}

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// The sound comes before the guard, so a repeated press is still heard.
		if (isBtn) { return; }
		isBtn = true;
		if (callback != null) { callback(); }
		Destroy(gameObject);
	}

	public void OnCancelButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		if (isBtn) { return; }
		isBtn = true;
		if (callbackCancel != null) { callbackCancel(); }
		Destroy(gameObject);
	}
}

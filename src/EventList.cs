using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントクエスト一覧: the quests of the events open now (not the main story, event 1), one
/// row each. Choosing a quest opens the formation window for it; closing runs endCallback.
/// </summary>
public class EventList : MonoBehaviour
{
	public GameObject listGroup;
	public GameObject questItemOrigin;
	public UIGrid grid;
	public GameObject formationWindowOrigin;
	public Action endCallback;

	GameDataManager gdm;

	public void Open()
	{
		OpenWithoutCallback(false);
	}

	/// <summary>
	/// 一覧を開く (_isFormation: with the formation window of the chosen quest open again)
	/// </summary>
	public void OpenWithoutCallback(bool _isFormation)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		gameObject.SetActive(true);
		listGroup.SetActive(true);
		CreateList();
		if (_isFormation && gdm.selectQuest != null) { OpenFormation(); }
	}

	void CreateList()
	{
		foreach (Transform child in grid.transform) { Destroy(child.gameObject); }
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		long now = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		foreach (MasterEvent.Param ev in mdm.master_event.param) {
			long start, end;
			long.TryParse(ev.started_at, out start);
			long.TryParse(ev.closed_at, out end);
			if (ev.event_id <= 1 || start > now || end < now) { continue; }
			foreach (MasterQuest.Param quest in mdm.GetQuestEvent(ev.event_id)) {
				MasterQuest.Param q = quest;
				GameObject row = Instantiate(questItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
				row.name = "eventQuest" + q.event_id + "-" + q.dungeon_id + "-" + q.quest_id;
				row.transform.SetParent(grid.transform, false);
				row.SetActive(true);
				row.GetComponentInChildren<UILabel>().text = q.name + "  " + q.cost;
				UIButton btn = row.GetComponent<UIButton>();
				if (btn == null) { btn = row.AddComponent<UIButton>(); }
				EventDelegate.Set(btn.onClick, () => SelectQuest(q));
			}
		}
		grid.repositionNow = true;
	}

	void SelectQuest(MasterQuest.Param _quest)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("quest_choice");
		gdm.selectQuest = _quest;
		gdm.selectDungeon = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDungeon(_quest.event_id, _quest.world_id, _quest.dungeon_id);
		// The world map comes back to this list after the battle or the formation screens.
		gdm.isFromWorldEvent = true;
		OpenFormation();
	}

	void OpenFormation()
	{
		listGroup.SetActive(false);
		GameObject obj = Instantiate(formationWindowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<FormationWindow>().backCollback = () => {
			gdm.isFromWorldEvent = false;
			listGroup.SetActive(true);
		};
		obj.SetActive(true);
	}

	public void OnCloseButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		gameObject.SetActive(false);
		if (endCallback != null) { endCallback(); }
	}
}

/*
 * Builds a dungeon's quest rows and leads from choosing a quest to the friend picker and then the
 * formation window. Set resolves each progress row to a quest through master data and skips rows
 * it cannot find; AddRow clones the row template and wires the row click and a detail button. Set
 * also caches gdm, which the later handlers and ShowListItem read, so Set must run before them. A
 * chosen quest is stored in gdm.selectQuest. Each window opened from here hides listGroup, and its
 * back or end callback shows the list again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト一覧: the quests of a dungeon (its progress rows), one row "questD-Q" each with a
/// DetailButton for the quest's details. Choosing a quest (the row's trigger) opens the friend
/// selection for it, then the formation window.
/// </summary>
public class QuestList : MonoBehaviour
{
	public UILabel lblTitle;
	public GameObject listGroup;
	public GameObject questItemOrigin;
	public UIGrid grid;
	public GameObject formationWindowOrigin;
	public GameObject friendBattleSelectWindowOrigin;
	public GameObject questInfoDialogOrigin;
	public Action closeCallback;

	/// <summary>
	/// Cached in Set and read by every later handler.
	/// </summary>
	GameDataManager gdm;

	public void Set(MasterDungeon.Param _dungeon, List<MasterEventProgress.Param> _list, int _destinationId)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		// With an id of 0 or below no destination is looked up and the title is only the dungeon
		// name. With both present the title is the destination name, a line break, then the
		// dungeon name.
		MasterDestination.Param destination = (_destinationId > 0) ? mdm.GetDestination(_destinationId) : null;
		lblTitle.text = (destination != null ? destination.destination_name + "\n" : string.Empty) + (_dungeon != null ? _dungeon.name : string.Empty);
		foreach (MasterEventProgress.Param progress in _list) {
			MasterQuest.Param quest = mdm.GetQuest(progress.event_id, progress.world_id, progress.dungeon_id, progress.quest_id);
			// Progress rows with no matching quest get no row, so there can be fewer rows than
			// entries in _list.
			if (quest != null) { AddRow(quest); }
		}
		// Asks the grid to lay out the rows once they have all been added.
		grid.repositionNow = true;
	}

	void AddRow(MasterQuest.Param _quest)
	{
		GameObject row = Instantiate(questItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		// Names the row after the quest, so dungeon 3, quest 2 gives "quest3-2".
		row.name = "quest" + _quest.dungeon_id + "-" + _quest.quest_id;
		row.transform.SetParent(grid.transform, false);
		row.SetActive(true);
		// The first UILabel under the row shows the quest name, two spaces, then the cost.
		row.GetComponentInChildren<UILabel>().text = _quest.name + "  " + _quest.cost;
		if (row.GetComponent<UIButton>() == null) { row.AddComponent<UIButton>(); }
		UIEventTrigger trigger = row.GetComponent<UIEventTrigger>();
		if (trigger == null) { trigger = row.AddComponent<UIEventTrigger>(); }
		// The lambda captures this row's quest, so each row selects its own quest.
		EventDelegate.Set(trigger.onClick, () => SelectQuest(_quest));

		Transform detail = row.transform.Find("DetailButton");
		// If the template has no DetailButton child, an empty object is made and parented under
		// the row. It gets a collider and a UIButton so it can take the click that opens the quest
		// info.
		GameObject detailObj = (detail != null) ? detail.gameObject : new GameObject("DetailButton");
		detailObj.transform.SetParent(row.transform, false);
		if (detailObj.GetComponent<BoxCollider>() == null) { detailObj.AddComponent<BoxCollider>(); }
		UIButton detailBtn = detailObj.GetComponent<UIButton>();
		if (detailBtn == null) { detailBtn = detailObj.AddComponent<UIButton>(); }
		EventDelegate.Set(detailBtn.onClick, () => ShowQuestInfo(_quest));
	}

	void SelectQuest(MasterQuest.Param _quest)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("quest_choice");
		// Stored before the friend window opens, so the formation window and ShowListItem can use
		// it later.
		gdm.selectQuest = _quest;
		OpenFriendSelect();
	}

	/// <summary>
	/// 助っ人選択: a friend chosen (or none) opens the formation; back shows the list again. In the
	/// tutorial its step fills the list itself.
	/// </summary>
	void OpenFriendSelect()
	{
		GameObject obj = Instantiate(friendBattleSelectWindowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		FriendBattleSelectWindow win = obj.GetComponent<FriendBattleSelectWindow>();
		win.endCallback = () => listGroup.SetActive(true);
		System.Action show = () => listGroup.SetActive(false);
		// Clears both the chosen friend and its detail, then opens the formation with no friend.
		System.Action remove = () => { gdm.battleFriend = null; gdm.battleFriendDetail = null; OpenFormation(); };
		// In the formation tutorial step the callbacks are assigned and the window is activated
		// directly instead of going through Show.
		if (gdm.tutorialProgress == TutorialProgress.Formation) {
			win.callback = OpenFormation;
			win.callbackRemove = remove;
			win.callbackShow = show;
			obj.SetActive(true);
		} else {
			win.Show(OpenFormation, remove, show);
		}
	}

	void OpenFormation()
	{
		// Hides the list while the formation is open; its back callback shows it again.
		listGroup.SetActive(false);
		GameObject obj = Instantiate(formationWindowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<FormationWindow>().backCollback = () => listGroup.SetActive(true);
		obj.SetActive(true);
	}

	void ShowQuestInfo(MasterQuest.Param _quest)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		GameObject obj = Instantiate(questInfoDialogOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		// The dialog receives the quest's waves, its trophy progress and its boss flag; the clear
		// flag is always false here.
		obj.GetComponent<QuestInfoDialog>().Set(_quest,
			mdm.GetQuestWithWave(_quest.event_id, _quest.world_id, _quest.dungeon_id, _quest.quest_id),
			gdm.trophyProgress.GetTrophyProgressList(_quest.event_id, _quest.world_id, _quest.dungeon_id, _quest.quest_id),
			mdm.IsQuestWithBoss(_quest.event_id, _quest.world_id, _quest.dungeon_id, _quest.quest_id), false);
		obj.SetActive(true);
	}

	/// <summary>
	/// 一覧を表示 (_isFormation: with the formation window of the chosen quest open again)
	/// </summary>
	public void ShowListItem(bool _isFormation)
	{
		listGroup.SetActive(true);
		// Reopens the formation only when a quest has already been chosen.
		if (_isFormation && gdm.selectQuest != null) { OpenFormation(); }
	}

	public void OnCloseButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		// Runs the close callback before the list destroys itself.
		if (closeCallback != null) { closeCallback(); }
		Destroy(gameObject);
	}
}

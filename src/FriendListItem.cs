/*
 * Shows one friend entry in a scrolling list or a detail view: it fills the labels, unit icon,
 * element sprite and rarity stars from either a FriendData or a FriendDetailData record, and turns
 * button taps into callbacks. UpdateData is the scroll view's entry point; it applies the cell
 * data's alpha values and then calls the FriendData overload of Set. The FriendDetailData overload
 * also builds a UnitData from the detail, which OnButton passes to formationCallback. The approve,
 * deny, release and cancel handlers each open a confirmation dialog and call their callback only
 * when the player confirms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendListItem : FreeScrollViewCell
{
	public FLType type;
	public UISprite imgUnit;
	public UISprite imgType;
	public UIGrid	rankStarGrid;
	public GameObject[] rankStars;
	public UILabel lblName;
	public UILabel lblLvValue;
	public UILabel lblLastPlayTime;
	public UILabel lblUnitLv;
	public GameObject unitLvGroup;
	public GameObject unitLvMaxGroup;

	public UIWidget timeGroup;
	public UIWidget commentGroup;
	public UILabel lblComment;

	public GameObject approvalBtn;
	public GameObject denialBtn;
	public GameObject releaseBtn;
	public GameObject cancelBtn;

	/// <summary>
	/// Assigned by the FriendData overload of Set, which stores null when no callback is passed, as
	/// happens when UpdateData calls it.
	/// </summary>
	public Action<FriendData> callback;
	public Action<FriendData> approvalCallback;
	public Action<FriendData> denialCallback;
	public Action<FriendData> releaseCallback;
	public Action<FriendData> cancelCallback;

	/// <summary>
	/// Assigned only by the FriendDetailData overload of Set.
	/// </summary>
	public Action<UnitData, FriendDetailData> formationCallback;

	FriendData friendData;
	FriendListData friendListData;

	UnitData unit;
	FriendDetailData friendDetailData;
	public GameObject itemGroup;
	public GameObject removeGroup;


	private void Update()
	{
	}

	/// <summary>
	/// Cell data of any other type is ignored. Otherwise the alpha values are copied to the time
	/// and comment groups, the item is shown, the remove group is hidden if present, and the friend
	/// record is drawn.
	/// </summary>
	public override void UpdateData(FreeCellData CellData)
	{
		FriendListData _friendListData = CellData as FriendListData;
		if(_friendListData == null) return;
		timeGroup.alpha 	= _friendListData.timeGroupAlpha;
		commentGroup.alpha 	= _friendListData.statusGroupAlpha;
		friendListData = _friendListData;
		itemGroup.SetActive(true);
		if(removeGroup != null) removeGroup.SetActive(false);
		// When the data is not flagged isRecieve, it keeps a reference to this cell as its
		// recieveItem.
		if(!_friendListData.isRecieve) _friendListData.recieveItem = this;
		Set(_friendListData.friendData);
		return;
	}
	
	int animeCount = 0;
	bool animeReverse = false;
	bool alphaAnime = false;
	float mAlpha = 0.0f;

	public void Set(FriendData _data, Action<FriendData> _callback = null)
	{
		this.friendData = _data;
		this.callback = _callback;

		// Status 0 shows only the cancel button, 1 shows approve and deny, and 2 shows only
		// release. Any other value leaves the buttons as they were.
		switch(_data.status)
		{
		case 0:
			cancelBtn.SetActive(true);

			denialBtn.SetActive(false);
			approvalBtn.SetActive(false);
			releaseBtn.SetActive(false);
			break;
		case 1:
			denialBtn.SetActive(true);
			approvalBtn.SetActive(true);

			cancelBtn.SetActive(false);
			releaseBtn.SetActive(false);
			break;
		case 2:
			releaseBtn.SetActive(true);

			cancelBtn.SetActive(false);
			denialBtn.SetActive(false);
			approvalBtn.SetActive(false);
			break;
		}

		imgUnit.atlas = GameDataManager.Instance.unitListAtlas;
		imgUnit.spriteName = _data.unitId.ToString();

		lblName.text = _data.name;
		lblComment.text = _data.comment;
		lblLvValue.text = _data.userLv.ToString();
		// playtime is divided by 60 into whole minutes, and negative values are clamped to zero.
		// For example, 7500 gives 125 minutes, which becomes 2 hours and 0 days, leaving 5
		// minutes.
		long totalmmm = _data.playtime / 60;
		if(totalmmm < 0) totalmmm = 0;
		long totalhh = totalmmm / 60;
		long totaldd = totalhh / 24;
		totalmmm = (totalmmm % 60);
		totalhh = (totalhh % 24);

		// Only the largest nonzero unit is shown: days if there is at least one, else hours, else
		// minutes. So the 7500 example shows 2 hours, and 25 hours shows 1 day.
		string lb = "プレイ ";
		if(totaldd >= 1) lb += totaldd + "日前";
		else if(totalhh >= 1) lb += totalhh + "時間前"; 
		else lb += totalmmm + "分前";
		lblLastPlayTime.text = lb;


		MasterUnit.Param param = MasterDataManager.Instance.GetUnit(_data.unitId);

		var groupUnit = MasterDataManager.Instance.GetUnitWithGroupId(param.group_id);
		// The rarity of the third unit returned for the same group_id decides how many star slots
		// are used.
		var maxLevel = groupUnit[2].rarity;

		if(param != null) 
		{
			// A unit at its master max_level shows the max group. Any other level shows the
			// numeric level label. Each widget is optional and is null-checked.
			if(param.max_level == _data.unitLv)
			{
				if(unitLvMaxGroup != null) unitLvMaxGroup.SetActive(true);
				if(unitLvGroup != null) unitLvGroup.SetActive(false);
			}	
			else
			{
				if(unitLvMaxGroup != null) unitLvMaxGroup.SetActive(false);
				if(unitLvGroup != null) unitLvGroup.SetActive(true);
				if(lblUnitLv != null) lblUnitLv.text = _data.unitLv.ToString();
			}
		}

		imgType.spriteName = "element_" + param.elements;

		// With maxLevel 5 and rarity 3, stars 0 to 2 get the filled sprite, 3 and 4 get the back
		// sprite, and any later slots are hidden by the next loop.
		for(int i = 0; i < maxLevel; i++)
		{
			var obj = rankStars[i];
			obj.SetActive(true);
			if(i < param.rarity) obj.GetComponent<UISprite>().spriteName = "chr_rarity_star";
			else obj.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
		}

		for(int i = maxLevel; i < rankStars.Length; i++)
		{
			var obj = rankStars[i];
			obj.SetActive(false);
		}
        // Asks the grid to lay out the stars again, because their active states changed.
        rankStarGrid.repositionNow = true;

	}

	public void Set(FriendDetailData _detail, UIAtlas _atlas, Action<UnitData, FriendDetailData> _callback = null)
	{
		this.formationCallback = _callback;
		this.friendDetailData = _detail;

		imgUnit.atlas = _atlas;
		imgUnit.spriteName = _detail.unitId.ToString();

		lblName.text = _detail.name;
		lblComment.text = _detail.comment;
		lblLvValue.text = _detail.userLv.ToString();
		long totalmmm = _detail.playtime / 60;
		if(totalmmm < 0) totalmmm = 0;
		long totalhh = totalmmm / 60;
		long totaldd = totalhh / 24;
		totalmmm = (totalmmm % 60);
		totalhh = (totalhh % 24);

		string lb = "プレイ ";
		if(totaldd >= 1) lb += totaldd + "日前";
		else if(totalhh >= 1) lb += totalhh + "時間前"; 
		else lb += totalmmm + "分前";
		lblLastPlayTime.text = lb;

		MasterUnit.Param param = MasterDataManager.Instance.GetUnit(_detail.unitId);

		unit = new UnitData();
		unit.CreateUnitData(_detail.unitId, _detail.unitLv);
		unit.userId = _detail.userId;
		unit.userName = _detail.name;
		unit.equipAcceId = _detail.accessoryId;
		unit.equipAcceLevel = _detail.accessoryLv;
		unit.equipAcceTrust = _detail.accessoryTrust;
		unit.abilityFrameCnt = _detail.skillNum;

		// Empty skill slots with value 0 are skipped, so each list holds only the nonzero entries
		// in slot order.
		unit.equipAbilityIds = new List<int>();
		if(_detail.skillId1 != 0) unit.equipAbilityIds.Add(_detail.skillId1);
		if(_detail.skillId2 != 0) unit.equipAbilityIds.Add(_detail.skillId2);
		if(_detail.skillId3 != 0) unit.equipAbilityIds.Add(_detail.skillId3);
		if(_detail.skillId4 != 0) unit.equipAbilityIds.Add(_detail.skillId4);

		unit.equipAbilityTypes = new List<int>();
		if(_detail.skillType1 != 0) unit.equipAbilityTypes.Add(_detail.skillType1);
		if(_detail.skillType2 != 0) unit.equipAbilityTypes.Add(_detail.skillType2);
		if(_detail.skillType3 != 0) unit.equipAbilityTypes.Add(_detail.skillType3);
		if(_detail.skillType4 != 0) unit.equipAbilityTypes.Add(_detail.skillType4);

		unit.masterdSkillIds = new List<int>();
		foreach(var skillId in _detail.unitSphere)
		{
			unit.masterdSkillIds.Add(skillId);
		}

		unit.masterdAcceSkillIds = new List<int>();
		foreach(var skillId in _detail.acceSphere)
		{
			unit.masterdAcceSkillIds.Add(skillId);
		}

		unit.MathUpStatusToFriend();
		if(param != null) 
		{
			if(param.max_level == _detail.unitLv)
			{
				if(unitLvMaxGroup != null) unitLvMaxGroup.SetActive(true);
				if(unitLvGroup != null) unitLvGroup.SetActive(false);
			}	
			else
			{
				if(unitLvMaxGroup != null) unitLvMaxGroup.SetActive(false);
				if(unitLvGroup != null) unitLvGroup.SetActive(true);
				if(lblUnitLv != null) lblUnitLv.text = _detail.unitLv.ToString();
			}
		}

		imgType.spriteName = "element_" + param.elements;

		// In this overload, all stars are hidden first and then the first param.rarity stars are
		// shown. Their sprite names are left unchanged.
		foreach(var _r in rankStars) _r.SetActive(false);
		for(int i = 0; i < param.rarity; i++)
		{
			var obj = rankStars[i];
			obj.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the button sound, then calls every callback that is set: m_callback with the list cell
	/// data, callback with the friend record, and formationCallback with the unit built by the
	/// detail overload.
	/// </summary>
	public void OnButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");
		if(m_callback != null) m_callback(friendListData);
		if(callback != null) callback(friendData);
		if(formationCallback != null) formationCallback(unit, friendDetailData);
	}
	
	public void OnApprovalButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");
		// The first action runs on confirm and passes the current friend record to
		// approvalCallback. The second action does nothing. The other three handlers below follow
		// the same pattern.
		DialogManager.Instance.Open("フレンド申請を承認しますか?",
			() => {
				if(approvalCallback != null) approvalCallback(friendData);
			},
			() => {
			}
		);
	}
	
	public void OnDenialButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");
		DialogManager.Instance.Open("フレンド申請を拒否しますか?",
			() => {
				if(denialCallback != null) denialCallback(friendData);
			},
			() => {
			}
		);
	}
	
	public void OnReleaseButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");
		DialogManager.Instance.Open("フレンドを解除しますか?",
			() => {
				if(releaseCallback != null) releaseCallback(friendData);
			},
			() => {
			}
		);
	}
	
	public void OnCancelButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");
		DialogManager.Instance.Open("フレンド申請を取り消しますか?",
			() => {
				if(cancelCallback != null) cancelCallback(friendData);
			},
			() => {
			}
		);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// ユーザーデイリーミッション情報. The server sends the missions as a JSON array of Param rows
/// (mission_id, title, short_desc, value, complete_value, reward_type_id, reward_item_id,
/// reward_item_count, is_received); the reward's name, icon and rarity come from the master data.
/// </summary>
public class UserMission
{
	/// <summary> Same order as RewardItemData.ItemCategoryType. </summary>
	public enum RewardCategoryType { Unit = 1, Acce, Item, Other, Recipe }

	/// <summary> Reward item types (item_type numbers) that get special handling. </summary>
	public enum RewardType { ACCESSORY = 2, CONTINUE_PIECE = 13 }

	public class Param
	{
		public int mission_id;
		public string title;
		public string short_desc;
		public int value;
		public int complete_value;
		public int reward_type_id;
		public int reward_item_id;
		public int reward_item_count;
		public int is_received;

		public float complete_progress;
		public RewardCategoryType reward_category_type;
		public string itemName;
		public string fileName;
		public int itemRare;
		public int itemElements;
		public bool isNew;

		public void UpdateNew(bool _isNew)
		{
			isNew = _isNew;
		}

		/// <summary> Progress 0..1 of value towards complete_value. </summary>
		public void UpdateProgress()
		{
			complete_progress = complete_value > 0 ? Mathf.Clamp01((float)value / complete_value) : 1f;
		}
	}

	const string ViewDataKey = "MissionViewData";

	public List<Param> datas = new List<Param>();

	public void Construct(string _json)
	{
		datas = new List<Param>();
		AddNewMission(_json);
	}

	public void ClearData()
	{
		datas.Clear();
	}

	/// <summary>
	/// Adds the missions (JSON array of Param), replacing any with the same id.
	/// </summary>
	public void AddNewMission(string _json)
	{
		if (string.IsNullOrEmpty(_json)) return;
		foreach (Param param in JsonMapper.ToObject<List<Param>>(_json)) {
			RewardItemData reward = new RewardItemData();
			reward.Set(param.reward_type_id, param.reward_item_id, param.reward_item_count);
			param.reward_category_type = (RewardCategoryType)(int)reward.category_type;
			param.itemName = reward.name;
			param.fileName = reward.file_name;
			param.itemRare = reward.rare;
			param.itemElements = reward.elements;
			param.isNew = !IsMissionViewData(param.mission_id);
			param.UpdateProgress();
			datas.RemoveAll(p => p.mission_id == param.mission_id);
			datas.Add(param);
		}
	}

	/// <summary>
	/// Progress update: JSON array of {"mission_id", "value"}.
	/// </summary>
	public void UpdateMission(string _json)
	{
		if (string.IsNullOrEmpty(_json)) return;
		foreach (Param value in JsonMapper.ToObject<List<Param>>(_json)) {
			Param param = datas.Find(p => p.mission_id == value.mission_id);
			if (param != null) {
				param.value = value.value;
				param.UpdateProgress();
			}
		}
	}

	/// <summary>
	/// Marks the missions whose reward was received: their ids separated by ',' ("[...]" allowed).
	/// </summary>
	public void ReceivedRewardMission(string _ids)
	{
		if (string.IsNullOrEmpty(_ids)) return;
		foreach (string id in _ids.Trim('[', ']').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			int missionId = int.Parse(id);
			Param param = datas.Find(p => p.mission_id == missionId);
			if (param != null) param.is_received = 1;
		}
	}

	/// <summary> Reached the goal, reward not yet received. </summary>
	public List<Param> GetMissionListWithClear()
	{
		return datas.FindAll(p => p.is_received == 0 && p.value >= p.complete_value);
	}

	/// <summary> Still under way. </summary>
	public List<Param> GetMissionListWithCharenge()
	{
		return datas.FindAll(p => p.is_received == 0 && p.value < p.complete_value);
	}

	/// <summary> Reward received. </summary>
	public List<Param> GetMissionListWithComplete()
	{
		return datas.FindAll(p => p.is_received != 0);
	}

	/// <summary> Whether the mission's details were opened once on this device. </summary>
	public static bool IsMissionViewData(int _missionId)
	{
		return Array.IndexOf(PlayerPrefs.GetString(ViewDataKey, string.Empty).Split(','), _missionId.ToString()) >= 0;
	}

	public static void AddMissionViewData(int _missionId)
	{
		if (IsMissionViewData(_missionId)) return;
		string ids = PlayerPrefs.GetString(ViewDataKey, string.Empty);
		PlayerPrefs.SetString(ViewDataKey, ids.Length > 0 ? ids + "," + _missionId : _missionId.ToString());
		PlayerPrefs.Save();
	}
}

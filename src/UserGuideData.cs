/*
 * Builds per-category collection lists from master guide data and then marks each entry from a
 * server-style string. Construct runs five Create/Update pairs; each Create builds a fresh list
 * with every entry's is_taking set to -1, and the matching Update overwrites is_taking for entries
 * found in the string. Unit and monster lists take an explicit flag per record, while accessory,
 * item and skill lists set 1 for any listed entry. IsUnitGuide then reads the unit list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserGuideData {
	public List<GuideData> unitGuide;
	public List<GuideData> monsterGuide;
	public List<GuideData> accessoryGuide;
	public List<GuideData> itemGuide;
	public List<GuideData> skillGuide;

	public UserGuideData () {
	}

	/// <summary>
	/// Each Create must run before its Update, because AddData and AddDataUnit return without
	/// changes when the list is still null.
	/// </summary>
	public void Construct(string _item,string _skill,string _acce,string _unit,string _monster) {
		//新規作る
		CreateUnitGuide ();
		UpdateUnitGuide (_unit);
		CreateAccessoryGuide ();
		UpdateAcceGuide (_acce);
		CreateItemGuide ();
		UpdateItemGuide (_item);
		CreateSkillGuide ();
		UpdateSkillGuide (_skill);
		CreateMonsterGruide ();
		UpdateMonsterGuide (_monster);
	}

	/// <summary>
	/// Each list is emptied and then nulled, so later Update calls return early until Construct or
	/// a Create method runs again.
	/// </summary>
	public void ClearData() {
		if (itemGuide != null) {
			itemGuide.Clear ();
			itemGuide = null;
		}
		if (skillGuide != null) {
			skillGuide.Clear ();
			skillGuide = null;
		}
		if (accessoryGuide != null) {
			accessoryGuide.Clear ();
			accessoryGuide = null;
		}
		if (unitGuide != null) {
			unitGuide.Clear ();
			unitGuide = null;
		}
		if (monsterGuide != null) {
			monsterGuide.Clear ();
			monsterGuide = null;
		}
	}

	//新規作成
	public void CreateUnitGuide() {
		// Guide type 1 fills the unit list; the other Create methods use 3 accessory, 4 item, 5
		// skill and 2 monster. The value -1 marks entries that no update string has touched yet.
		unitGuide = new List<GuideData> ();
		List<MasterGuide.Param> paramList = MasterDataManager.Instance.GetGuideWithType (1);
		foreach (MasterGuide.Param param in paramList) {
			GuideData gData = new GuideData ();
			gData.no = param.index_id;
			gData.item_type = param.item_type;
			gData.item_id = param.item_id;
			gData.is_taking = -1;
			unitGuide.Add (gData);
		}
	}

	public void CreateAccessoryGuide() {
		accessoryGuide = new List<GuideData> ();
		List<MasterGuide.Param> paramList = MasterDataManager.Instance.GetGuideWithType (3);
		foreach (MasterGuide.Param param in paramList) {
			GuideData gData = new GuideData ();
			gData.no = param.index_id;
			gData.item_type = param.item_type;
			gData.item_id = param.item_id;
			gData.is_taking = -1;
			accessoryGuide.Add (gData);
		}
	}

	public void CreateItemGuide() {
		itemGuide = new List<GuideData> ();
		List<MasterGuide.Param> paramList = MasterDataManager.Instance.GetGuideWithType (4);
		foreach (MasterGuide.Param param in paramList) {
			GuideData gData = new GuideData ();
			gData.no = param.index_id;
			gData.item_type = param.item_type;
			gData.item_id = param.item_id;
			gData.is_taking = -1;
			itemGuide.Add (gData);
		}
	}

	public void CreateSkillGuide() {
		skillGuide = new List<GuideData> ();
		List<MasterGuide.Param> paramList = MasterDataManager.Instance.GetGuideWithType (5);
		foreach (MasterGuide.Param param in paramList) {
			GuideData gData = new GuideData ();
			gData.no = param.index_id;
			gData.item_type = param.item_type;
			gData.item_id = param.item_id;
			gData.is_taking = -1;
			skillGuide.Add (gData);
		}
	}

	public void CreateMonsterGruide() {
		monsterGuide = new List<GuideData> ();
		List<MasterGuide.Param> paramList = MasterDataManager.Instance.GetGuideWithType (2);
		foreach (MasterGuide.Param param in paramList) {
			GuideData gData = new GuideData ();
			gData.no = param.index_id;
			gData.item_type = param.item_type;
			gData.item_id = param.item_id;
			gData.is_taking = -1;
			monsterGuide.Add (gData);
		}
	}

	/// <summary>
	/// Records are separated by U+0001 and columns by tabs, with item type, item id and flag in
	/// that order. For example, "3\t7\t0" sets is_taking to 0 on the first entry whose item_type is
	/// 3 and item_id is 7. Records that match no entry are ignored, and an empty string changes
	/// nothing.
	/// </summary>
	public void AddDataUnit (List<GuideData> dataList, string _list) {
		if (dataList == null) {
			return;
		}

		if (_list == string.Empty) {
			return;
		}

		List<string[]> gridList = new List<string[]> ();
		string[] tmpArray = _list.Split(new char[]{'\u0001'});
		foreach(var item in tmpArray) {
			string[] column = item.Split(new char[]{'\t'});
			gridList.Add(column);
		}

		foreach (string[] column in gridList) {
			int item_type = int.Parse (column [0]);
			int item_id = int.Parse (column [1]);
			int is_taking = int.Parse (column [2]);
			GuideData gData = dataList.Find (p => p.item_type == item_type && p.item_id == item_id);
			if (gData != null) {
				gData.is_taking = is_taking;
			}
		}
	}
	/// <summary>
	/// Same record format, but only the type and id columns are read, and every matched entry is
	/// set to 1. For example, "4\t120" marks the entry with type 4 and id 120.
	/// </summary>
	public void AddData (List<GuideData> dataList, string _list) {
		if (dataList == null) {
			return;
		}

		if (_list == string.Empty) {
			return;
		}

		List<string[]> gridList = new List<string[]> ();
		string[] tmpArray = _list.Split(new char[]{'\u0001'});
		foreach(var item in tmpArray) {
			string[] column = item.Split(new char[]{'\t'});
			gridList.Add(column);
		}

		foreach (string[] column in gridList) {
			int item_type = int.Parse (column [0]);
			int item_id = int.Parse (column [1]);
			int is_taking = 1;
			GuideData gData = dataList.Find (p => p.item_type == item_type && p.item_id == item_id);
			if (gData != null) {
				gData.is_taking = is_taking;
			}
		}
	}
	public void UpdateUnitGuide(string _list) {
		AddDataUnit (unitGuide, _list);
	}
	public void UpdateAcceGuide (string _list) {
		AddData (accessoryGuide, _list);
	}
	public void UpdateItemGuide(string _list) {
		AddData (itemGuide, _list);
	}
	public void UpdateSkillGuide (string _list) {
		AddData (skillGuide, _list);
	}
	public void UpdateMonsterGuide(string _list) {
		AddDataUnit (monsterGuide, _list);
	}
	/// <summary>
	/// Matches on item_id alone, ignoring item_type. Returns true only when the flag is exactly 1,
	/// so untouched entries (-1) and missing ids both give false.
	/// </summary>
	public bool IsUnitGuide(int _unitId) {
		GuideData gData = unitGuide.Find (p => p.item_id == _unitId);
		if (gData != null) {
			return gData.is_taking == 1;
		}
		return false;
	}
}

/*
 * Keeps the player's normal and arena unit parties as slot tables built from server rows, lets UI
 * code swap or clear units in them, and sends only the changed slots back to the server.
 * Construction fills three things: formations, keyed by "edit_type_group_id" and then slot no; the
 * normalFormation and arenaFormation views, which share the same inner dictionaries; and a
 * separate originFormations copy holding the server state. The swap and remove methods edit the
 * slot that changeId selects, in the group that mainId or arenaMainId selects. CreateUpadeData
 * diffs formations against originFormations into reqEditParty, and ConnectEditParty posts it. On
 * success, UpdateOriginFormation and the original main ids make the current state the new
 * baseline.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 魔者編成情報更新API リクエスト用構造体
/// </summary>
public class ReqEditParty
{
	/// <summary>
	/// Serialized as a whole with JsonUtility.ToJson as the body of the party edit request;
	/// CreateUpadeData fills it.
	/// </summary>
	public uint user_id;
	/// <summary>
	/// One entry per edited edit_type and group pair; CreateUpadeData rebuilds this list on every
	/// call.
	/// </summary>
	public List<ReqFormationInfo> party;
	//テスト用
	public int arena_debug_party;
}

/// <summary>
/// Change set for one group: exchange lists its changed slots, and SetMainParty or
/// SetArenaMainParty set is_main to 1 when this group is the chosen main group.
/// </summary>
[System.Serializable]
public class ReqFormationInfo
{
	//編成タイプ
	public byte edit_type;
	//編成グループ
	public byte edit_group;
	//メイン編成 0:非メイン編成 1:メイン編成
	public byte is_main;
	//替え情報
	public List<ReqExchange> exchange;
}

/// <summary>
/// One slot change; for a removal unique_unit_id holds the unit that was taken out, for a set it
/// holds the unit placed in slot no.
/// </summary>
[System.Serializable]
public class ReqExchange
{
	//入れ替え
	public byte no;
	public int unique_unit_id;
	//設定フラグ 0:解除 1:設定
	public byte is_set;
}

/// <summary>
/// One slot row from the server as read by Construction; its unit_id is not read there, because the
/// unit id is looked up from unique_unit_id instead.
/// </summary>
[System.Serializable]
public class ReqEditGroup
{
	//編成タイプ
	public byte edit_type;
	//編成グループ
	public byte group_id;
	public int id;
	public uint user_id;
	public byte no;
	public int unique_unit_id;
	public int unit_id;
}

/// <summary>
/// 魔者編成情報
/// </summary>
public class UnitFormation
{
	//編成タイプ 通常
	const byte NormalType = 1;
	//編成タイプ アリーナ
	const byte ArenaType = 2;

	//編成情報
	public Dictionary<string, Dictionary<byte, FormationData>> formations;
	//サーバーから受け取った編成情報
	public Dictionary<string, Dictionary<byte, FormationData>> originFormations;
	/// <summary>
	/// Views of formations keyed by group_id alone; each inner dictionary is the same object stored
	/// in formations, so a change made through either is seen by both. Rows whose edit_type is
	/// neither 1 nor 2 appear only in formations.
	/// </summary>
	public Dictionary<byte, Dictionary<byte, FormationData>> normalFormation;
	public Dictionary<byte, Dictionary<byte, FormationData>> arenaFormation;
	//メイン編成
	public byte mainId;
	//サーバーから受け取ったメイン編成
	public byte originalMainId;
	//アリーナメイン編成
	public byte arenaMainId;
	/// <summary>
	/// Arena main group id as last committed by ConnectEditParty; SetArenaMainParty compares it
	/// with arenaMainId to decide whether to send a main change.
	/// </summary>
	public byte arenaOriginalMainId;

	//魔者入れ替え処理用入れ替え対象id
	public byte changeId;

	/// <summary>
	/// Built by CreateUpadeData and set back to null by ConnectEditParty after a server response.
	/// </summary>
	public ReqEditParty reqEditParty;

	/// <summary>
	/// getter:メイン編成indexを取得
	/// </summary>
	/// <value>The main index.</value>
	public byte mainIndex
	{
		get
		{
			// mainId is a 1-based group id, so mainId 1 gives index 0; mainId 0 wraps to 255
			// through the byte cast.
			return (byte)(mainId - 1);
		}
	}

	/// <summary>
	/// getter:アリーナメイン編成indexを取得
	/// </summary>
	/// <value>The main index.</value>
	public byte arenaMainIndex
	{
		get
		{
			// Same 1-based conversion as mainIndex, applied to the arena main group.
			return (byte)(arenaMainId - 1);
		}
	}


	/// <summary>
	/// Rebuilds every table from the server rows and drops earlier contents. Example: a row with
	/// edit_type 1, group_id 3 and no 2 lands in formations["1_3"][2] and normalFormation[3][2],
	/// and as a separate object in originFormations["1_3"][2].
	/// </summary>
	public void Construction(List<ReqEditGroup> _list)
	{
		GameDataManager gameDataManager = GameDataManager.Instance;

		formations = new Dictionary<string, Dictionary<byte, FormationData>>();
		originFormations = new Dictionary<string, Dictionary<byte, FormationData>>();
		normalFormation = new Dictionary<byte, Dictionary<byte, FormationData>>();
		arenaFormation = new Dictionary<byte, Dictionary<byte, FormationData>>();

		// The first pass creates every group dictionary so the second pass can index
		// formations[key] directly.
		foreach(ReqEditGroup data in _list)
		{
			string key = data.edit_type + "_" + data.group_id;
			if(!formations.ContainsKey(key))
			{
				Dictionary<byte, FormationData> dic = new Dictionary<byte, FormationData>();
				formations.Add(key, dic);
				if(data.edit_type == NormalType)
				{
					// The same dictionary goes into formations and into the view; only after that
					// is dic replaced by a new one for originFormations.
					normalFormation.Add(data.group_id, dic);
				}
				else if(data.edit_type == ArenaType)
				{
					arenaFormation.Add(data.group_id, dic);
				}
				dic = new Dictionary<byte, FormationData>();
				originFormations.Add(key, dic);
			}
		}

		foreach(ReqEditGroup data in _list)
		{
			string key = data.edit_type + "_" + data.group_id;
			// Two separate FormationData objects per row keep originFormations unchanged when
			// slots in formations are edited.
			FormationData formation = new FormationData();
			FormationData originFormation = new FormationData();
			UnitData unit = null;
			// An id of 0 marks an empty slot; unit_id is filled only when the unit is found, and
			// otherwise keeps its default.
			if(data.unique_unit_id != 0)
			{
				unit = gameDataManager.userUnit.GetUnitData(data.unique_unit_id);
			}
			formation.id = data.id;
			formation.edit_type = data.edit_type;
			formation.group_id = data.group_id;
			formation.no = data.no;
			formation.unique_unit_id = data.unique_unit_id;
			if(unit != null)
				formation.unit_id = unit.unitId;
			originFormation.id = data.id;
			originFormation.edit_type = data.edit_type;
			originFormation.group_id = data.group_id;
			originFormation.no = data.no;
			originFormation.unique_unit_id = data.unique_unit_id;
			if(unit != null)
				originFormation.unit_id = unit.unitId;

			// Add throws if two rows share the same edit_type, group_id and no.
			formations[key].Add(data.no, formation);
			originFormations[key].Add(data.no, originFormation);
		}
	}

	/// <summary>
	/// mainId, arenaMainId and the original ids keep their values; the table-based methods throw
	/// until Construction runs again.
	/// </summary>
	public void ClearData()
	{
		if(formations != null) formations.Clear();
		formations = null;
		if(originFormations != null) originFormations.Clear();
		originFormations = null;
		if(normalFormation!=null) normalFormation.Clear();
		normalFormation = null;
		if(arenaFormation!=null) arenaFormation.Clear();
		arenaFormation = null;
		changeId = 0;
		reqEditParty = null;
	}

	/// <summary>
	/// Searches every group of every edit type; passing 0 returns true whenever any slot is empty.
	/// </summary>
	public bool CheckFormationUnit(int _uniqueId)
	{
		foreach(string key in formations.Keys)
		{
			foreach(byte subKey in formations[key].Keys)
			{
				if(_uniqueId == formations[key][subKey].unique_unit_id)
					return true;
			}
		}
		return false;
	}

	public bool CheckNormalFormationUnit(int _uniqueId)
	{
		foreach(byte key in normalFormation.Keys)
		{
			foreach(byte subKey in normalFormation[key].Keys)
			{
				if(_uniqueId == normalFormation[key][subKey].unique_unit_id)
					return true;
			}
		}
		return false;
	}

	public bool CheckArenaFormationUnit(int _uniqueId)
	{
		foreach(byte key in arenaFormation.Keys)
		{
			foreach(byte subKey in arenaFormation[key].Keys)
			{
				if(_uniqueId == arenaFormation[key][subKey].unique_unit_id)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The leader is the slot whose no is 1 in the arena main group; throws KeyNotFoundException if
	/// arenaMainId is not a group in arenaFormation.
	/// </summary>
	public bool CheckArenaFormationLeaderUnit(int _uniqueId)
	{
		foreach(byte subKey in arenaFormation[arenaMainId].Keys)
		{
			if(_uniqueId == arenaFormation[arenaMainId][subKey].unique_unit_id && arenaFormation[arenaMainId][subKey].no == 1)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Gives the same result as CheckMainFormationLeaderUnit and also logs mainId.
	/// </summary>
	public bool CheckFormationLeaderUnit(int _uniqueId)
	{
		Debug.Log("++ CheckFormationLeaderUnit  mainId : " + mainId);
		foreach(byte subKey in normalFormation[mainId].Keys)
		{
			if(_uniqueId == normalFormation[mainId][subKey].unique_unit_id && normalFormation[mainId][subKey].no == 1)
				return true;
		}
		return false;
	}

	public bool CheckMainFormationLeaderUnit(int _uniqueId)
	{
		foreach(byte subKey in normalFormation[mainId].Keys)
		{
			if(_uniqueId == normalFormation[mainId][subKey].unique_unit_id && normalFormation[mainId][subKey].no == 1)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Sets changeId to the slot key holding the unit in the main normal group. If no slot holds
	/// it, changeId keeps its previous value; if several do, the last one enumerated wins.
	/// </summary>
	public void ChangeFormationIndexToUnit(int _uniqueId)
	{
		foreach(byte subKey in normalFormation[mainId].Keys)
		{
			if(_uniqueId == normalFormation[mainId][subKey].unique_unit_id)
			{
				changeId = subKey;
				Debug.Log("++ ChangeFormationIndexToUnit  changeId : " + changeId);
			}
		}
	}

	/// <summary>
	/// The list is new, but its elements are the stored FormationData objects, so editing them
	/// edits formations.
	/// </summary>
	public List<FormationData> GetFormation()
	{
		return normalFormation[mainId].Values.ToList<FormationData>();
	}

	public List<FormationData> GetArenaFormation()
	{
		return arenaFormation[arenaMainId].Values.ToList<FormationData>();
	}

	/// <summary>
	/// True only when at least two slots of the main group hold a unit. Example: slots holding ids
	/// 10, 0 and 25 count 2, so it returns true.
	/// </summary>
	public bool CheckFormationNum()
	{
		int formationNum = 0;
		foreach(byte key in normalFormation[mainId].Keys)
		{
			if(normalFormation[mainId][key].unique_unit_id > 0)
			{
				formationNum++;
			}
		}
		return (formationNum > 1);
	}

	public bool CheckArenaFormationNum()
	{
		int formationNum = 0;
		foreach(byte key in arenaFormation[arenaMainId].Keys)
		{
			if(arenaFormation[arenaMainId][key].unique_unit_id > 0)
			{
				formationNum++;
			}
		}
		return (formationNum > 1);
	}

	/// <summary>
	/// Slot chosen by changeId in the main group; throws KeyNotFoundException when changeId is not
	/// one of its slot keys.
	/// </summary>
	public FormationData GetFormationChangeData()
	{
		return normalFormation[mainId][changeId];
	}

	public FormationData GetArenaFormationChangeData()
	{
		return arenaFormation[arenaMainId][changeId];
	}

	/// <summary>
	/// ※PT変更以外からは呼び出さないこと ex) ChangeMainParty.instance.Select(0);
	/// </summary>
	public void ChangeMainParty(byte _index)
	{
		// _index is 0-based, so index 0 selects group 1; the change is not sent until
		// CreateUpadeData and ConnectEditParty run.
		mainId = (byte)(_index + 1);
		SingletonMonoBehaviour<GameDataManager>.Instance.SetUpdateData();
	}

	/// <summary>
	/// ※アリーナPT変更以外からは呼び出さないこと ex) ChangeArenaMainParty.instance.Select(0);
	/// </summary>
	public void ChangeArenaMainParty(byte _index)
	{
		arenaMainId = (byte)(_index + 1);
		SingletonMonoBehaviour<GameDataManager>.Instance.SetUpdateData();
	}

        /// <summary>
        /// 編成魔者外し
        /// </summary>
        public void RemoveFormation()
        {
            // Empties the slot in place, which CreateUpadeData later sends as a removal of the
            // original unit.
            FormationData removeFormationData = GetFormationChangeData();
            removeFormationData.unique_unit_id = 0;
            removeFormationData.unit_id = 0;
        }

    #region 仕様変更 Can't edit formation

    //魔者編成変更仕様変更 20150625 start
    /// <summary>
    /// 魔者の入れ替えをする
    /// </summary>
    /// <param name="_unit">Unit.</param>
    public void ChangeFormation(UnitData _unit)
        {
            // Moves _unit into the changeId slot. If the unit already sat in another slot, that
            // slot takes the replaced unit, or becomes empty when the changeId slot was empty.
            // Example: slots 1:A and 2:B with changeId 2 and _unit A end as 1:B and 2:A.
            List<FormationData> formationList = GetFormation(); //編成
            FormationData changeData = GetFormationChangeData();    //替わる魔者

            foreach(FormationData formationData in formationList)
            {
                // When _unit already sits in the changeId slot, this loop clears that same object
                // and the check below then sees 0. The final assignment puts _unit back, so
                // nothing changes.
                if(formationData.unique_unit_id == _unit.uniqueId)
                {
                    formationData.unique_unit_id = 0;
                    formationData.unit_id = 0;

                    if(changeData.unique_unit_id != 0) //替えたいユニットがいない場合は外した魔者なし扱いにする
                    {
                        formationData.unique_unit_id = changeData.unique_unit_id;
                        formationData.unit_id = changeData.unit_id;
                    }
                }
            }

            changeData.unique_unit_id = _unit.uniqueId;
            changeData.unit_id = _unit.unitId;

            Debug.Log("ChangeFormation  unit_id : " + changeData.unit_id + ", unique_unit_id : " + changeData.unique_unit_id);
            _unit.isNewGet = false;
        }


        /// <summary>
        /// アリーナ編成の入れ替え
        /// </summary>
        /// <param name="_unit">Unit.</param>
        public void ChangeArenaFormation(UnitData _unit)
        {
            List<FormationData> formationList = GetArenaFormation(); //編成（アリーナ用）
            FormationData changeData = GetArenaFormationChangeData();    //替わる魔者

            // GetInt returns 0 when the key is missing, so the duplicate check runs unless the
            // flag has been set to a non-zero value.
            int debugArenaPartyFlag = PlayerPrefs.GetInt("DebugArenaPartyLogicFlag");

            if (debugArenaPartyFlag == 0)
            {
                foreach(FormationData formationData in formationList)
                {
                    // Compares unit_id, not unique_unit_id, so two copies of the same unit are
                    // refused. This also refuses moving _unit from another arena slot into the
                    // changeId slot, because that other slot holds its unit_id.
                    if (formationData.no != changeData.no)
                    {
                        if (formationData.unit_id == _unit.unitId)
                        {
                            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("アリーナでは同じ魔者を編成することはできません。", () =>{ });
                            return;                            
                        }
                    }
                }
            }


            // Same swap as ChangeFormation, applied to the arena main group.
            foreach(FormationData formationData in formationList)
            {
                if(formationData.unique_unit_id == _unit.uniqueId)
                {
                    formationData.unique_unit_id = 0;
                    formationData.unit_id = 0;

                    if(changeData.unique_unit_id != 0) //替えたいユニットがいない場合は外した魔者なし扱いにする
                    {
                        formationData.unique_unit_id = changeData.unique_unit_id;
                        formationData.unit_id = changeData.unit_id;
                    }
                }
            }

            changeData.unique_unit_id = _unit.uniqueId;
            changeData.unit_id = _unit.unitId;

            _unit.isNewGet = false;
        }

		public void ChangeFormationEasy()
		{
		}
	//魔者編成変更仕様変更 20150625 end

    #endregion
    
    /// <summary>
    /// 編成魔者外し
    /// </summary>
    public void RemoveArenaFormation()
    {
      // Empties the arena changeId slot in place; CreateUpadeData sends it as a removal.
      FormationData removeFormationData = GetArenaFormationChangeData();
      removeFormationData.unique_unit_id = 0;
      removeFormationData.unit_id = 0;
    }


    /// <summary>
    /// アップデート用データ作成
    /// </summary>
    public void CreateUpadeData()
    {
        // Precondition: formations and originFormations have the same group and slot keys, as
        // Construction builds them; a slot missing from originFormations throws.
        GameDataManager gameDataManager = GameDataManager.Instance;
        if(reqEditParty == null)
        {
            reqEditParty = new ReqEditParty();
        }
        reqEditParty.user_id = gameDataManager.UserId;
        // The party list is rebuilt on each call, so repeated calls do not pile up entries.
        reqEditParty.party = new List<ReqFormationInfo>();
        int debugArenaPartyFlag = PlayerPrefs.GetInt("DebugArenaPartyLogicFlag");
        reqEditParty.arena_debug_party = debugArenaPartyFlag;
        foreach(string key in formations.Keys)
        {
            foreach(byte subKey in formations[key].Keys)
            {
                // Only slots whose unit differs from the server copy are sent. A slot changed from
                // A to B goes as one set of B, with no separate removal of A.
                if(formations[key][subKey].unique_unit_id != originFormations[key][subKey].unique_unit_id)
                {
                    bool isAdd = true;
                    ReqFormationInfo info = null;
                    //同じ編成更新情報があるか
                    foreach(ReqFormationInfo ufi in reqEditParty.party)
                    {
                        if(ufi.edit_group == formations[key][subKey].group_id && ufi.edit_type == formations[key][subKey].edit_type)
                        {
                            info = ufi;
                            isAdd = false;
                        }

                    }
                    if(info == null)
                    {
                        info = new ReqFormationInfo();
                        info.edit_group = formations[key][subKey].group_id;
                        info.edit_type = formations[key][subKey].edit_type;
                        info.exchange = new List<ReqExchange>();
                    }
                    ReqExchange ex = new ReqExchange();
                    ex.no = formations[key][subKey].no;
                    // Example: origin 40 and now 0 gives unique_unit_id 40 with is_set 0; origin 0
                    // and now 55 gives 55 with is_set 1.
                    if(formations[key][subKey].unique_unit_id == 0)//解除
                    {
                        ex.unique_unit_id = originFormations[key][subKey].unique_unit_id;
                        ex.is_set = 0;
                    }
                    else//設定
                    {
                        ex.unique_unit_id = formations[key][subKey].unique_unit_id;
                        ex.is_set = 1;
                    }
                    info.exchange.Add(ex);
                    if(isAdd) 
                        reqEditParty.party.Add(info);
                }
            }
        }
        // Runs after the slot diff, so an entry already created for the main group is marked
        // rather than duplicated.
        SetMainParty();
        SetArenaMainParty();
    }

    /// <summary>
    /// メイン編成更新情報設定
    /// </summary>
    private void SetMainParty()
    {
        // Marks is_main on the main group's entry even when mainId is unchanged. An entry with no
        // exchanges is added only when mainId differs from originalMainId and the group had no
        // slot changes. Example: originalMainId 1, mainId 2 and no edits in group 2 add edit_type
        // 1, group 2, an empty exchange and is_main 1.
        bool isAdd=true;
        foreach(ReqFormationInfo info in reqEditParty.party)
        {
            if(info.edit_type == NormalType && info.edit_group == mainId)
            {
                info.is_main = 1;
                isAdd = false;
            }
        }
        if (mainId == originalMainId) 
            return;

        if (isAdd)
        {
            ReqFormationInfo info = new ReqFormationInfo();
            info.edit_group = mainId;
            info.edit_type = NormalType;
            info.exchange = new List<ReqExchange>();
            info.is_main = 1;
            reqEditParty.party.Add(info);
        }
    }

    /// <summary>
    /// アリーナメイン編成更新情報設定
    /// </summary>
    private void SetArenaMainParty()
    {
        // Same rule as SetMainParty, applied to the arena type with arenaMainId and
        // arenaOriginalMainId.
        bool isAdd=true;
        foreach(ReqFormationInfo info in reqEditParty.party)
        {
            if(info.edit_type == ArenaType && info.edit_group == arenaMainId)
            {
                info.is_main = 1;
                isAdd = false;
            }
        }
        if (arenaMainId == arenaOriginalMainId) 
            return;

        if (isAdd)
        {
            ReqFormationInfo info = new ReqFormationInfo();
            info.edit_group = arenaMainId;
            info.edit_type = ArenaType;
            info.exchange = new List<ReqExchange>();
            info.is_main = 1;
            reqEditParty.party.Add(info);
        }
    }

    /// <summary>
    /// 魔者編成情報をAPIへ送信
    /// </summary>
    public void ConnectEditParty(System.Action _callback)
    {
        // Expects CreateUpadeData to have filled reqEditParty; the body delegate serializes
        // reqEditParty at the moment it is invoked.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect(
            "party/edit/",
            ()=>{ return JsonUtility.ToJson(reqEditParty); },
        (ResStatus _res) =>
		{
			NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
			// A set UnitFormationStint bit shows a dialog and leaves the originals as they were,
			// so the same edits still count as changes on the next CreateUpadeData.
			if((statusCode & NetworkErrorCheck.StatusCode.UnitFormationStint) != 0)
			{
				Debug.Log("statusCode = 魔者編成制限");
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者編成制限", () => {});
			}
			else
			{
	            // On any other status, the current main ids and slots become the baseline that
	            // later diffs compare against, and game data is saved.
	            originalMainId = mainId;
	            arenaOriginalMainId = arenaMainId;
	            UpdateOriginFormation();
	            SingletonMonoBehaviour<GameDataManager>.Instance.Save();
			}
            // Runs on both result paths, so the next update starts from a new request object.
            reqEditParty = null;
            _callback();
        },
        (ResStatus _error)=>
		{
            // On error, reqEditParty is kept and only the callback runs.
            _callback();
        },
        ()=>
        {
            // The third delegate sends the same request again with the same callback and builds no
            // new request data.
            ConnectEditParty(_callback);
        });
    }

    /// <summary>
    /// ユニット編成情報のオリジナルを更新(送信を行っていい場合呼ぶ)
    /// </summary>
    public void UpdateOriginFormation()
    {
        // Copies field by field into the existing origin objects, keeping them separate from the
        // edited ones; throws if a key in formations has no counterpart in originFormations.
        foreach(string key in formations.Keys)
        {
            foreach(byte subKey in formations[key].Keys)
            {
                originFormations[key][subKey].id = formations[key][subKey].id;
                originFormations[key][subKey].edit_type = formations[key][subKey].edit_type;
                originFormations[key][subKey].group_id = formations[key][subKey].group_id;
                originFormations[key][subKey].no = formations[key][subKey].no;
                originFormations[key][subKey].unique_unit_id = formations[key][subKey].unique_unit_id;
                originFormations[key][subKey].unit_id = formations[key][subKey].unit_id;
            }
        }
    }
}

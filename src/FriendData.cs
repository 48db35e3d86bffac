using System;
using System.Collections.Generic;

/// <summary>
/// フレンドリストの1件. status: 0 request sent, 1 awaiting this user's approval, 2 friend.
/// skillTypeN/skillIdN are the leader's equipped skills (skillNum of them).
/// </summary>
[Serializable]
public class FriendData
{
	public uint userId;
	public string name;
	public string comment;
	public int userLv;
	public long playtime;
	public int status;
	public long s_id;
	public int unitId;
	public int unitLv;
	public float trust;
	public int skillNum;
	public int skillType1;
	public int skillId1;
	public int skillType2;
	public int skillId2;
	public int skillType3;
	public int skillId3;
	public int skillType4;
	public int skillId4;
	public int accessoryId;
	public int accessoryLv;
	public float accessoryTrust;
	public List<int> unitSphere;
	public List<int> acceSphere;

	/// <summary>
	/// Copies every field of a detail row; the sphere lists are copied, not shared.
	/// </summary>
	public void Set(FriendDetailData _data)
	{
		userId = _data.userId;
		name = _data.name;
		comment = _data.comment;
		userLv = _data.userLv;
		playtime = _data.playtime;
		status = _data.status;
		s_id = _data.s_id;
		unitId = _data.unitId;
		unitLv = _data.unitLv;
		trust = _data.trust;
		skillNum = _data.skillNum;
		skillType1 = _data.skillType1;
		skillId1 = _data.skillId1;
		skillType2 = _data.skillType2;
		skillId2 = _data.skillId2;
		skillType3 = _data.skillType3;
		skillId3 = _data.skillId3;
		skillType4 = _data.skillType4;
		skillId4 = _data.skillId4;
		accessoryId = _data.accessoryId;
		accessoryLv = _data.accessoryLv;
		accessoryTrust = _data.accessoryTrust;
		unitSphere = _data.unitSphere != null ? new List<int>(_data.unitSphere) : null;
		acceSphere = _data.acceSphere != null ? new List<int>(_data.acceSphere) : null;
	}
}

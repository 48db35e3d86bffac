using System;
using System.Collections.Generic;

/// <summary>
/// フレンド詳細 (friend/battle の1件, 詳細画面). Same fields as FriendData, status as a byte, plus
/// accessoryIsEvo (1 when the leader's accessory is evolved).
/// </summary>
[Serializable]
public class FriendDetailData
{
	public uint userId;
	public string name;
	public string comment;
	public int userLv;
	public long playtime;
	public byte status;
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
	public int accessoryIsEvo;
	public List<int> unitSphere;
	public List<int> acceSphere;

	/// <summary>
	/// Copies every field of a list row; the sphere lists are copied, not shared.
	/// </summary>
	public void Set(FriendData _data)
	{
		userId = _data.userId;
		name = _data.name;
		comment = _data.comment;
		userLv = _data.userLv;
		playtime = _data.playtime;
		status = (byte)_data.status;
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

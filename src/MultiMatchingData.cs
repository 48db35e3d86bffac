/*
 * Plain data holders for multiplayer matching. MultiPlayer pairs a numeric user id with a name. A
 * matched user keeps every profile field as a string, plus a unit list, a ready flag and item
 * data. Each unit record carries unit, accessory, skill, sphere and trust values, all as strings,
 * and a selection flag.
 */
using System.Collections.Generic;

public class MultiPlayer
{
	public uint userId;
	public string userName;
}

public class MultiMatchingUserData
{
    public string number;
    public string nickName;
    public string userId;
    public string userLv;
    public string mainUnitId;

    public List<MultiMatchingUnitData> unitDatas;

    /// <summary>
    /// Every new user record starts as not ready.
    /// </summary>
    public bool isReady = false;
    public string itemData;
}

public class MultiMatchingUnitData
{
    public string unitId;
    public string unitLv;
	public string uniqueUnitId;
    public string accessoryId;
    public string accessoryLv;
	public string accessoryIsEvo;
	public string accessoryTrust;
    public string skillNum;       // スキルの数
	/// <summary>
	/// Together with skillTypes and skillUniqueIds, holds a unit's skills as strings; skillNum
	/// carries their count, also as a string.
	/// </summary>
	public string skillIds;
	public string skillTypes;
	public string skillUniqueIds;
	public string unitSpheres;	// ユニット球強化
	public string acceSpheres;	// 装備球強化
	public string trust;			// 信頼度
	public bool isSelect;
}

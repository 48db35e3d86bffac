using System.Collections.Generic;

/// <summary>
/// friend/index: one entry per user in each list, aligned by index. values, options, unit_sp and
/// accessory_sp pack the users with '@' and their fields with ','.
/// </summary>
[System.Serializable]
public class ResFriendList
{
	public List<string> names;
	public List<string> comments;
	public string values;
	public string options;
	public string unit_sp;
	public string accessory_sp;
}

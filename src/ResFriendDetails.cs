using System.Collections.Generic;

/// <summary>
/// friend/battle: the friends offered for a battle, packed as ResFriendList but with the list
/// names name and comment.
/// </summary>
[System.Serializable]
public class ResFriendDetails
{
	public List<string> name;
	public List<string> comment;
	public string values;
	public string options;
	public string unit_sp;
	public string accessory_sp;
}

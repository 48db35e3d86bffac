using System.Collections.Generic;

/// <summary>
/// friend/accept: ids in accepts are approved; ids in removes are denied, withdrawn or released.
/// </summary>
[System.Serializable]
public class ReqFriendAccept
{
	public uint user_id;
	public List<uint> accepts;
	public List<uint> removes;
}

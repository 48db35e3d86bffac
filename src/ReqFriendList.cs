/// <summary>
/// Body of friend/index and friend/battle: only the asking user.
/// </summary>
[System.Serializable]
public class ReqFriendList
{
	public uint user_id;
}

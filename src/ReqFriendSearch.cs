/// <summary>
/// Body of friend/search: the asking user and the id of the player looked for.
/// </summary>
[System.Serializable]
public class ReqFriendSearch
{
	public uint user_id;
	public uint friend_id;
}

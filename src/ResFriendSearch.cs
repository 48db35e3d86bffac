/// <summary>
/// Answer of friend/search, friend/apply and friend/accept: status 0 is success, any other value is
/// a friend error code (NetworkErrorCheck.CheckFriendErrorCode). friend/search also carries the
/// player it found, as one row of friend/index (ResFriendList).
/// </summary>
[System.Serializable]
public class ResFriendSearch : ResFriendList
{
	public int status;
}

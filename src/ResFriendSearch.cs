/// <summary>
/// Answer of friend/apply and friend/accept: status 0 is success, any other value is a friend
/// error code (NetworkErrorCheck.CheckFriendErrorCode).
/// </summary>
[System.Serializable]
public class ResFriendSearch
{
	public int status;
}

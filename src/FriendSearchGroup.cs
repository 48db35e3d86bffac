using UnityEngine;

/// <summary>
/// フレンド検索: the friend list's search tab. A player's ID typed in the input is looked up on the
/// server; the player found opens in the friend list's detail window, whose button follows the
/// relation (apply, cancel, approve or deny, release).
/// </summary>
public class FriendSearchGroup : MonoBehaviour {

	public FriendListSceneState friendListSceneState;
	public UIInput inputUserId;

	/// <summary>
	/// 検索ボタンを押した
	/// </summary>
	public void OnSearchButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// A text that is no number is sent as 0, which no player has.
		uint friendId;
		uint.TryParse(inputUserId.value, out friendId);
		Search(friendId);
	}

	/// <summary>
	/// Status 0 opens the player found; any other status or a transport error shows a message from
	/// the error code table. The retry callback re-sends the same request.
	/// </summary>
	void Search(uint _friendId){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>(
			"friend/search/",
			() => JsonUtility.ToJson(new ReqFriendApply(){
				user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId,
				friend_id = _friendId
			}),
			(ResFriendSearch _res) => {
				if(_res.status == 0){
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.FriendSearch);
					friendListSceneState.CreateDetailWindow(friendListSceneState.ReadFriendData(_res)[0]);
				}else{
					OpenError(_res.status);
				}
			},
			(ResStatus _error) => {
				OpenError(_error.error.code);
			},
			() => {
				Search(_friendId);
			}
		);
	}

	/// <summary>
	/// The message of a friend error code (NetworkErrorCheck.CheckFriendErrorCode), as the other
	/// friend calls show it.
	/// </summary>
	void OpenError(int _code){
		SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(NetworkErrorCheck.CheckFriendErrorCode(_code), () => {
		});
	}
}

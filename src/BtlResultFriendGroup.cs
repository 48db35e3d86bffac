/*
 * Shows a friend or friend candidate on the battle result screen and lets the player act on the
 * friendship. Set stores the FriendDetailData, fills the user and unit details, and enables the
 * one button that matches the friend status. Each On-button handler plays a sound and opens a
 * confirm dialog. Its yes branch calls RegistrationCallback, ApprovalCallback or CancelCallback,
 * which post to the server using the stored record. On success they swap which status button is
 * visible and show a message, and on failure they show error text.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// バトルリザルトシーンのフレンドグループ
/// </summary>
public class BtlResultFriendGroup : MonoBehaviour {
	//=========================================================
	// 定義
	//=========================================================
	// ユニット
	public UISprite	imgUnitIcon;
	public UISprite	imgElements;
	public UILabel lblUnitLv;
	public UIGrid starGrid;
	public List<GameObject> stars;

	// ユーザー名
	public UILabel	lblUserName;
	public UILabel lblUserLv;
	public UILabel lblUserComment;

	// フレンドステータス
	public GameObject btnFriendRegist;
	public GameObject btnFriendCancel;
	public GameObject btnFriendApproval;
	public GameObject btnFriend;

	/// <summary>
	/// Set must run before any request method, because the requests read the friend's userId from
	/// this record.
	/// </summary>
	private FriendDetailData friendDetail;


	//=========================================================
	// 処理
	//=========================================================
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
	}

	/// <summary>
	/// 設定
	/// </summary>
	/// <param name="_friend">Friend.</param>
	/// <param name="_atlas">Atlas.</param>
	public void Set(FriendDetailData _friend, UIAtlas _atlas) {
		friendDetail = _friend;

		lblUserName.text = friendDetail.name;
		// Levels are zero-padded to three digits, so 7 becomes "007".
		lblUserLv.text = friendDetail.userLv.ToString("D3");
		lblUserComment.text = string.Empty;


		// Only the button matching the status is switched on and none is switched off, so a value
		// outside 0–3 enables no button.
		switch (friendDetail.status) {
		// フレ申請中
		case 0:
			btnFriendCancel.SetActive(true);
			break;
		// フレ申請受諾
		case 1:
			btnFriendApproval.SetActive (true);
			break;
		// フレ
		case 2:
			btnFriend.SetActive (true);
			break;
		case 3:
			btnFriendRegist.SetActive (true);
			break;
		}


		// A UnitData is built from the friend's unit id and level to get its element, level and
		// rarity values for display.
		UnitData unit = new UnitData ();
		unit.CreateUnitData(friendDetail.unitId, friendDetail.unitLv);
		unit.trust = friendDetail.trust;
		imgUnitIcon.atlas = _atlas;
		imgUnitIcon.spriteName = unit.unitId.ToString ();
		imgElements.spriteName = "element_" + unit.element.ToString ();
		lblUnitLv.text = unit.lv.ToString("D3");

		//rare数が進化可能なキャラに対して満たしているいないかで分岐
		for(int i = 0; i < unit.max_rarity; i++){
			stars[i].SetActive(true);
			if (i < unit.rare) {
				//満たしているキャラ
				stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
			} else {
				//満たしていないキャラ
				stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
			}
		}

		//進化段階を満たしていないキャラの制御
		for(int i = unit.max_rarity; i < stars.Count; i++){
			stars[i].SetActive(false);
		}
		starGrid.repositionNow = true;
	}


	//=========================================================
	// ボタンコールバック
	//=========================================================
	/// <summary>
	/// Registrations the callback.
	/// </summary>
	public void RegistrationCallback() {
		//フレンド申請処理
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>("friend/apply",
			() => {
				// The request body pairs the local user id with the friend's id.
				return JsonUtility.ToJson(new ReqFriendApply() {
					user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId,
					friend_id = friendDetail.userId
				});
			},
			(_res) => {
				// Status 0 is success: the register button is replaced by cancel to match the now
				// pending request, and UpdateAdjust is notified.
				if (_res.status == 0) {
					btnFriendRegist.SetActive(false);
					btnFriendCancel.SetActive(true);
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.FriendRequest);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("フレンド申請をしました。", ()=>{});
				}
				else {
					// A non-zero status goes through the same friend error lookup that is used for
					// transport errors.
					string errorText = NetworkErrorCheck.CheckFriendErrorCode (_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(errorText, ()=>{});
				}
			},
			(_error) => {
				string errorText = NetworkErrorCheck.CheckFriendErrorCode (_error.error.code);
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(errorText, ()=>{});
			},
			() => {
				// The last delegate calls this method again, which re-sends the whole request with
				// a freshly built body.
				RegistrationCallback();
			}
		);	
	}

	/// <summary>
	/// Approvals the callback.
	/// </summary>
	public void ApprovalCallback() {
		//フレンド申請処理
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>("friend/accept",
			() => {
				ReqFriendAccept _req = new ReqFriendAccept();
				_req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
				_req.accepts = new List<uint>();
				_req.removes = new List<uint>();
				// Approval puts the friend in accepts and leaves removes empty; CancelCallback
				// uses the same endpoint with the id in removes instead.
				_req.accepts.Add(friendDetail.userId);
				return JsonUtility.ToJson(_req);
			},
			(_res) => {
				if (_res.status == 0) {
					btnFriendApproval.SetActive (false);
					btnFriend.SetActive (true);
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.FriendApproval);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("フレンド申請を承認しました。", ()=>{});
				} else {
					string errorText = NetworkErrorCheck.CheckFriendErrorCode (_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(errorText, ()=>{});
				}
			},
			(_error) => {
				// Error code 178 gets its own message, and all other codes go through the shared
				// lookup.
				if (_error.error.code == 178) {
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("申請情報がありません。", ()=>{});
				} else {
					string errorText = NetworkErrorCheck.CheckFriendErrorCode (_error.error.code);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(errorText, ()=>{});
				}
			},
			() => {
				ApprovalCallback();
			}
		);
	}

	/// <summary>
	/// Cancels the callback.
	/// </summary>
	public void CancelCallback(){
		//フレンド申請処理
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>("friend/accept",
			() => {
				ReqFriendAccept _req = new ReqFriendAccept();
				_req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
				_req.accepts = new List<uint>();
				_req.removes = new List<uint>();
				_req.removes.Add(friendDetail.userId);
				return JsonUtility.ToJson(_req);
			},
			(_res) => {
				if (_res.status == 0) {
					// On success the row goes back to showing the register button, and unlike the
					// other two calls no Adjust update is made.
					btnFriendCancel.SetActive (false);
					btnFriendRegist.SetActive (true);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("フレンド申請を取り消しました。", ()=>{});
				} else {
					string errorText = NetworkErrorCheck.CheckFriendErrorCode (_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(errorText, ()=>{});
				}
			},
			(_error) => {
				string errorText = NetworkErrorCheck.CheckFriendErrorCode (_error.error.code);
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(errorText, ()=>{});
			},
			() => {
				CancelCallback();
			}
		);
	}


	/// <summary>
	/// フレンド登録ボタン
	/// </summary>
	public void OnBtnFriendRegist() {
		//サウンド再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		//フレンド申請確認ダイアログを開く
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド登録申請してよろしいですか?", () => {
			// The request is sent only from the dialog's confirm branch; the other branch does
			// nothing.
			RegistrationCallback();
		}, () => {
		});
	}

	/// <summary>
	/// フレンド申請承認ボタン
	/// </summary>
	public void OnBtnFriendApproval() {
		//サウンド再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		//フレンド申請確認ダイアログを開く
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド申請を承認しますか?", () => {
			ApprovalCallback();
		}, () => {
		});
	}

	/// <summary>
	/// Ons the button friend cancel.
	/// </summary>
	public void OnBtnFriendCancel(){
		//サウンド再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		//フレンド申請キャンセルダイアログを開く
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド申請を取り消しますか?", () => {
			CancelCallback();
		}, () => {
		});
	}
}

/*
 * Runs the friend-list scene, which has four tabs: friends, requests waiting for this user's
 * approval, requests this user has sent, and search. Awake posts friend/index. ConstructFriendData
 * splits the parsed users into three dictionaries by status. ChangeView shows one tab, and an
 * IE_Create coroutine rebuilds that tab's grid from its dictionary after sorting it. Row taps open
 * a FriendDetail window. Approve, deny, release, cancel and apply actions post to the server, edit
 * the dictionaries on success, and call ChangeView with a forced rebuild once the result dialog
 * closes. Update runs a shared fade that swaps each row between two display groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendListSceneState : MonoBehaviour {

	public enum ViewType {
		Friend,
		Approval,
		Applying,
		Search
	}

	/// <summary>
	/// The tab currently shown. It is serialized, so the inspector chooses the first tab that the
	/// friend/index response opens.
	/// </summary>
	[SerializeField]
	public ViewType type;

	public GameObject listInfoGroup;
	public GameObject listItemOrigin;

	#region ユーザーフレンド一覧 ScrollView関連
#pragma warning disable 0414
	[Header("----- フレンド一覧 ScrollView関連 -----")]
	public GameObject listGroup;
	public FreeScrollGrid grid;
#pragma warning restore 0414
	/// <summary>
	/// Set once the friend grid has been built, so ChangeView only needs to rerun the build
	/// coroutine instead of calling InitData again. Update also reads it to decide whether to
	/// animate this grid.
	/// </summary>
	bool isListInit = false;
	#endregion

	#region 承認待ち ScrollView関連
#pragma warning disable 0414
	[Header("----- 承認待ち ScrollView関連 -----")]
	public GameObject approvalListGroup;
	public FreeScrollGrid approvalGrid;
#pragma warning restore 0414
	bool isApprovalInit = false;
	#endregion

	#region 申請中 ScrollView関連
#pragma warning disable 0414
	[Header("----- 申請中 ScrollView関連 -----")]
	public GameObject applyingListGroup;
	public FreeScrollGrid applyingGrid;
#pragma warning restore 0414
	bool isApplyingInit = false;
	#endregion

	#region 検索関連
#pragma warning disable 0414
	[Header("----- 検索関連 -----")]
	public GameObject SearchGroup;
#pragma warning restore 0414
	#endregion

	#region 詳細ウィンドウ関連
	[Header("----- Friend詳細関連 -----")]
	public GameObject detailOrigin;
	
	bool isDetail = false;

	FriendDetail friendDetail = null;
	#endregion

	#region タブ関連
	[Header("----- Tab -----")]
	public UISprite imgFriendTab;
	public SwitchTabSetting imgFriend;
	public UISprite imgApprovalTab;
	public SwitchTabSetting imgApproval;
	public UISprite imgApplyingTab;
	public SwitchTabSetting imgApplying;
	public UISprite imgSearchTab;
	public SwitchTabSetting imgSearch;
	#endregion

	#region 数表示関連
	public UISprite[] imgCountNowList;
	public UISprite[] imgCountAllList;
	public UILabel lblCountNow;
	public UILabel lblCountAll;
	public UILabel lblSortType;
	public UISprite imgOrderType;
	#endregion

	public GameObject prefabDialogFriendSort;

	// ソートのタイプ
	string[] sortName = {
		"最終ログイン時間",
		"ユーザーLV",
		"魔者LV",
	};

	/// <summary>
	/// Shown as the upper bound in the count display of the Approval and Applying tabs, in place of
	/// the user's friend limit.
	/// </summary>
	const int FriendApprovalMaxCnt = 50;

	ResFriendList dammy = new ResFriendList();
	/// <summary>
	/// Fills the dammy response with five sample users. Every record after the last one is skipped
	/// by the '@' separator, so splitting each joined string on '@' yields exactly five entries.
	/// </summary>
	public void Dammy(){
		dammy.names = new List<string>();
		for(int i = 0; i < 5; ++i){
			dammy.names.Add("name"+i);
			string sep = "@";
			if(i == 4){
				sep = string.Empty;
			}
			dammy.values += "11,"+UnityEngine.Random.Range(1,100)+",12345,"+ UnityEngine.Random.Range(1,100) + ",12,"+UnityEngine.Random.Range(0,3)+",1234567890"+sep;
			dammy.options += "1,1,0,0,0,1,"+sep;
			dammy.unit_sp += "1"+sep;
			dammy.accessory_sp += "1"+sep;
		}
	}

	/// <summary>
	/// Keyed by userId. ConstructFriendData resets them on every friend/index response, and the
	/// action callbacks then edit them. allData also keeps entries whose status is not 0, 1 or 2.
	/// </summary>
	Dictionary<uint, FriendData> friends;
	Dictionary<uint, FriendData> applying;
	Dictionary<uint, FriendData> approval;
	Dictionary<uint, FriendData> allData;

	/// <summary>
	/// Row data currently held by each grid. The IE_Create coroutines replace these lists, and
	/// Update rewrites their alpha values during a fade.
	/// </summary>
	List<FriendListData> friendList = new List<FriendListData>();
	List<FriendListData> applyingList = new List<FriendListData>();
	List<FriendListData> approvalList = new List<FriendListData>();

	GameDataManager gdm;

	/// <summary>
	/// All three grids share ListItemCallback, so a tap on a row of any tab opens the same detail
	/// window. gdm must be assigned before ConnectFriendIndex, because the request body and
	/// SetAllListCount both read it.
	/// </summary>
	void Awake(){

		grid.SetupItemCallback(ListItemCallback);
		approvalGrid.SetupItemCallback(ListItemCallback);
		applyingGrid.SetupItemCallback(ListItemCallback);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Friend);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight (FooterType.Friend);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system","mypage");
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		ConnectFriendIndex();

		// The labels show 0 over the friend limit until the response arrives and ChangeView fills
		// in the real count.
		SetListCount(0);
		SetAllListCount(gdm.user.data.max_friend_count);
	}

	/// <summary>
	/// Fade state. animeCount counts frames between fades. mAlpha runs from 0 to 1 within a fade.
	/// animeReverse picks the direction, and it flips after each fade so the two row groups take
	/// turns being visible.
	/// </summary>
	int animeCount = 0;
	bool animeReverse = false;
	bool alphaAnime = false;
	float mAlpha = 0.0f;

	/// <summary>
	/// Between fades, animeCount goes up by one each frame. At 180 frames (about three seconds at
	/// 60 fps) a fade starts. mAlpha then rises by 2 per second, so a fade lasts about half a
	/// second. Example: at 0.25 s into a forward fade, timeGroupAlpha is 0.5 and statusGroupAlpha
	/// is 0.5. At the end they are 0 and 1, and the next fade reverses them.
	/// </summary>
	void Update(){
		if (alphaAnime) {
			mAlpha += 2.0f * Time.deltaTime;
			if(mAlpha > 1.0f){
				mAlpha = 1.0f;
			}

			// Only grids that have been built are touched. Each changed list is pushed to its grid
			// with UpdateAllCellData every frame of the fade.
			if (isListInit) {
				foreach (var data in friendList) {
					if (!animeReverse) {
						data.timeGroupAlpha = 1.0f - mAlpha;
						data.statusGroupAlpha = mAlpha;
					} else {
						data.timeGroupAlpha = mAlpha;
						data.statusGroupAlpha = 1.0f - mAlpha;
					}
				}
				grid.UpdateAllCellData ();
			}
			if (isApprovalInit) {
				foreach (var data in approvalList) {
					if (!animeReverse) {
						data.timeGroupAlpha = 1.0f - mAlpha;
						data.statusGroupAlpha = mAlpha;
					} else {
						data.timeGroupAlpha = mAlpha;
						data.statusGroupAlpha = 1.0f - mAlpha;
					}
				}
				approvalGrid.UpdateAllCellData ();
			}
			if (isApplyingInit) {
				foreach (var data in applyingList) {
					if (!animeReverse) {
						data.timeGroupAlpha = 1.0f - mAlpha;
						data.statusGroupAlpha = mAlpha;
					} else {
						data.timeGroupAlpha = mAlpha;
						data.statusGroupAlpha = 1.0f - mAlpha;
					}
				}
				applyingGrid.UpdateAllCellData ();
			}
			// mAlpha was clamped to 1 above, so this branch runs on the last frame of every fade.
			// It resets the fade and flips its direction for the next one.
			if(mAlpha >= 1.0f){
				mAlpha = 0.0f;
				alphaAnime = false;
				if(!animeReverse){
					animeReverse = true;
				}else{
					animeReverse = false;
				}
			}
		} else {
			animeCount++;
			if (animeCount >= 180) {
				animeCount = 0;
				alphaAnime = true;
			}
		}

	}

	/// <summary>
	/// Requests every user related to this user. On success the dictionaries are rebuilt and the
	/// current tab is redrawn with a forced update. The error callback does nothing. The last
	/// callback calls this method again, which sends the same request once more.
	/// </summary>
	void ConnectFriendIndex(){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendList>(
			"friend/index",
			() => JsonUtility.ToJson(new ReqFriendList(){
				user_id = gdm.UserId
			}),
			(ResFriendList _res) => {
				ConstructFriendData(_res);
				ChangeView(type, true);
			},
			(ResStatus _error) => {

			},
			() => {
			ConnectFriendIndex();
			}
		);
	}

	/// <summary>
	/// Clears the tab's grid with InitData(null) the first time it is shown, then builds its rows.
	/// The Search tab has no grid here, so nothing is done for it.
	/// </summary>
	void InitGroup(ViewType target){
		switch(target){
			case ViewType.Friend:
				grid.InitData(null);
				StartCoroutine(
				IE_CreateList()
				);
				isListInit = true;
				break;
			case ViewType.Approval:
				approvalGrid.InitData(null);
				StartCoroutine(
				IE_CreateApproval()
				);
				isApprovalInit = true;
				break;
			case ViewType.Applying:
				applyingGrid.InitData(null);
				StartCoroutine(
				IE_CreateApplying()
				);
				isApplyingInit = true;
				break;
			case ViewType.Search:
				break;
		}
	}

	/// <summary>
	/// Tab taps pass isUpdata false, so tapping the tab already shown is ignored. Data changes pass
	/// true to force the rows to be rebuilt even when the tab stays the same. Each list tab turns
	/// on its own tab image and list group and turns off the others. It then builds or rebuilds its
	/// grid and sets the count's upper bound.
	/// </summary>
	void ChangeView(ViewType _type, bool isUpdata = false){
		if(type == _type && !isUpdata){
			return;
		}

		type = _type;
		SetListCountView(type);

		switch(type){
			case ViewType.Friend:
				imgFriend.Set(true);
				imgApproval.Set(false);
				imgApplying.Set(false);
				imgSearch.Set (false);
		
				listInfoGroup.SetActive(true);
				listGroup.SetActive(true);
				approvalListGroup.SetActive(false);
				applyingListGroup.SetActive(false);
				SearchGroup.SetActive(false);
				if(!isListInit){
				InitGroup(type);
				}else{
					StartCoroutine(
						IE_CreateList()
					);
				}

				// For the Friend tab the bound is the user's friend limit, and the current count
				// comes from SetListCountView above.
				SetAllListCount(gdm.user.data.max_friend_count);
				break;
			case ViewType.Approval:
				imgFriend.Set(false);
				imgApproval.Set(true);
				imgApplying.Set(false);
				imgSearch.Set (false);

				listInfoGroup.SetActive(true);
				listGroup.SetActive(false);
				approvalListGroup.SetActive(true);
				applyingListGroup.SetActive(false);
				SearchGroup.SetActive(false);
				if(!isApprovalInit){
				InitGroup(type);
				}else{
					StartCoroutine(
						IE_CreateApproval()
					);
				}

				SetAllListCount(FriendApprovalMaxCnt);
				break;
			case ViewType.Applying:
				imgFriend.Set(false);
				imgApproval.Set(false);
				imgApplying.Set(true);
				imgSearch.Set (false);

				listInfoGroup.SetActive(true);
				listGroup.SetActive(false);
				approvalListGroup.SetActive(false);
				applyingListGroup.SetActive(true);
				SearchGroup.SetActive(false);
				if(!isApplyingInit){
				InitGroup(type);
				}else{
					StartCoroutine(
						IE_CreateApplying()
					);
				}

				SetAllListCount(FriendApprovalMaxCnt);
				break;
			case ViewType.Search:
				imgFriend.Set(false);
				imgApproval.Set(false);
				imgApplying.Set(false);
				imgSearch.Set (true);

				// The Search tab hides the count area as well as all three lists.
				listInfoGroup.SetActive(false);
				listGroup.SetActive(false);
				approvalListGroup.SetActive(false);
				applyingListGroup.SetActive(false);
				
				SearchGroup.SetActive(true);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// A coroutine with one yield at the end, so StartCoroutine runs the whole build at once. It
	/// sorts the friends by the saved sort setting. Each row starts at the fade's current alpha so
	/// it matches rows that are already shown. The rows are added to the grid, release callbacks
	/// are wired on rows that have a recieveItem, and the scroll position is reset to the top.
	/// </summary>
	IEnumerator IE_CreateList(){
		ListSortData sortData = gdm.sortFilter.SortTypeFriend;
		lblSortType.text = sortData.GetSortName ();
		imgOrderType.spriteName = sortData.GetOrderSpriteName ();
		List<FriendData> list = GetFriendData (friends);
		friendList = new List<FriendListData>();
		foreach(var friend in list){
			var data = new FriendListData();
			data.friendData = friend;
			data.listType = FriendListData.FriendListType.Friend;

			if (!animeReverse) {
				data.timeGroupAlpha = 1.0f - mAlpha;
				data.statusGroupAlpha = mAlpha;
			} else {
				data.timeGroupAlpha = mAlpha;
				data.statusGroupAlpha = 1.0f - mAlpha;
			}

			friendList.Add(data);
		}

		grid.ClearItem (false);
		foreach (var data in friendList) {
			grid.AddItem (data, false);
		}
		grid.UpdateAllCellData ();


		// アイテムの取得チェック
		foreach (var data in friendList) {
			// This is checked only after UpdateAllCellData. Rows whose recieveItem is still null
			// at this point get no release callback.
			if (data.recieveItem != null) {
				data.recieveItem.releaseCallback = ReleaseCallback;
			}
		}

		grid.m_ReuseScrollView.ResetPosition();

		isListInit = true;

		yield return null;
	}

	/// <summary>
	/// Builds the requests this user has sent, the same way as IE_CreateList, but wires the cancel
	/// callback. The sort label and sort order come from the friend sort setting.
	/// </summary>
	IEnumerator IE_CreateApplying(){
		ListSortData sortData = gdm.sortFilter.SortTypeFriend;
		lblSortType.text = sortData.GetSortName();
		imgOrderType.spriteName = sortData.GetOrderSpriteName();

		List<FriendData> list = GetFriendData (applying);
		applyingList = new List<FriendListData>();
		foreach(var friend in list){
			var data = new FriendListData();
			data.friendData = friend;
			data.listType = FriendListData.FriendListType.Friend;

			if (!animeReverse) {
				data.timeGroupAlpha = 1.0f - mAlpha;
				data.statusGroupAlpha = mAlpha;
			} else {
				data.timeGroupAlpha = mAlpha;
				data.statusGroupAlpha = 1.0f - mAlpha;
			}

			applyingList.Add(data);
		}

		applyingGrid.ClearItem(false);
		foreach (var data in applyingList) {
			applyingGrid.AddItem (data, false);
		}
		applyingGrid.UpdateAllCellData ();

		// アイテムの取得チェック
		foreach (var data in applyingList) {
			if (data.recieveItem != null) {
				data.recieveItem.cancelCallback = CancelCallback;
			}
		}

		applyingGrid.m_ReuseScrollView.ResetPosition();

		isApplyingInit = true;

		yield return null;
	}

	/// <summary>
	/// Builds the requests waiting for this user's approval. Each row with a recieveItem gets both
	/// the deny and the approve callback.
	/// </summary>
	IEnumerator IE_CreateApproval(){
		ListSortData sortData = gdm.sortFilter.SortTypeFriend;
		lblSortType.text = sortData.GetSortName ();
		imgOrderType.spriteName = sortData.GetOrderSpriteName ();

		List<FriendData> list = GetFriendData (approval);
		approvalList = new List<FriendListData>();
		foreach(var friend in list){
			var data = new FriendListData();
			data.friendData = friend;
			data.listType = FriendListData.FriendListType.Friend;

			if (!animeReverse) {
				data.timeGroupAlpha = 1.0f - mAlpha;
				data.statusGroupAlpha = mAlpha;
			} else {
				data.timeGroupAlpha = mAlpha;
				data.statusGroupAlpha = 1.0f - mAlpha;
			}

			approvalList.Add(data);
		}

		approvalGrid.ClearItem (false);
		foreach (var data in approvalList) {
			approvalGrid.AddItem (data, false);
		}
		approvalGrid.UpdateAllCellData ();

		// アイテムの取得チェック
		foreach (var data in approvalList) {
			if (data.recieveItem != null) {
				data.recieveItem.denialCallback = DenialCallback;
				data.recieveItem.approvalCallback = ApprovalCallback;
			}
		}

		approvalGrid.m_ReuseScrollView.ResetPosition();

		isApprovalInit = true;

		yield return null;
	}


	/// <summary>
	/// Status 0 goes into applying, 1 into approval and 2 into friends. Every user also goes into
	/// allData. An empty values string leaves all four dictionaries empty. The guard is needed
	/// because Split on an empty string still returns one empty record. A userId that appears twice
	/// makes Dictionary.Add throw. The friend-request badge count is set to the number of requests
	/// awaiting approval.
	/// </summary>
	void ConstructFriendData(ResFriendList _list){
		friends = new Dictionary<uint, FriendData>();
		applying = new Dictionary<uint, FriendData>();
		approval = new Dictionary<uint, FriendData>();
		allData = new Dictionary<uint, FriendData>();

		if(_list.values == string.Empty){
			return;
		}

		foreach(var friend in ReadFriendData(_list)){
			switch(friend.status){
					// 申請中
				case 0:
					applying.Add(friend.userId, friend);
					break;
					// 承認待ち
				case 1:
					approval.Add(friend.userId, friend);
					break;
					// フレンド
				case 2:
					friends.Add(friend.userId, friend);
					break;
			}
			allData.Add(friend.userId, friend);
		}

		gdm.playerInfo.notification_num_of_friend = approval.Count;
	}

	/// <summary>
	/// The users of a friend/index answer (or the one of a friend/search answer), one FriendData
	/// each, in the order of the response.
	/// </summary>
	public List<FriendData> ReadFriendData(ResFriendList _list){
		// Each of the four strings holds one record per user, split by '@', and each record holds
		// fields split by ','. Records are matched across the strings by position. So options,
		// unit_sp, accessory_sp and names must have at least as many entries as values, and
		// comments must be either empty or just as long. A field that does not parse throws.
		List<FriendData> list = new List<FriendData>();
		List<string[]> values = new List<string[]>();
		List<string[]> options = new List<string[]>();
		List<string[]> unit_sp = new List<string[]>();
		List<string[]> accessory_sp = new List<string[]>();
		string[] sep_values = _list.values.Split('@');
		string[] sep_options = _list.options.Split('@');
		string[] sep_unit_sp = _list.unit_sp.Split('@');
		string[] sep_accessory_sp = _list.accessory_sp.Split('@');
		foreach(var val in sep_values){
			string[] sep = val.Split(',');
			values.Add(sep);
		}
		foreach(var opt in sep_options){
			string[] sep = opt.Split(',');
			options.Add(sep);
		}
		foreach(var unit in sep_unit_sp){
			string[] sep = unit.Split(',');
			unit_sp.Add(sep);
		}
		foreach(var acce in sep_accessory_sp){
			string[] sep = acce.Split(',');
			accessory_sp.Add(sep);
		}

		int c = 0;
		foreach(var value in values){
			FriendData friend = new FriendData();
			friend.name = _list.names[c];
			// When there are no comments at all, every user gets an empty comment instead of an
			// index error.
			friend.comment = _list.comments.Count > 0 ? _list.comments[c] : string.Empty;
			// The values fields are unitId, unitLv, userId, userLv, playtime, status and s_id,
			// plus an optional eighth trust field that defaults to 0.
			friend.unitId = int.Parse(value [0]);
			friend.unitLv = int.Parse(value [1]);
			friend.userId = uint.Parse(value [2]);
			friend.userLv = int.Parse(value [3]);
			friend.playtime = long.Parse(value [4]);
			friend.status = byte.Parse(value[5]);
			friend.s_id = long.Parse(value[6]);
			friend.trust = value.Length > 7 ? float.Parse(value[7]) : 0f;


			string[] option = options[c];
			friend.skillNum = int.Parse(option[0]);
			string[] skill_1 = option[1].Split('\u0001');
			friend.skillType1 = int.Parse(skill_1[0]);
			friend.skillId1 = int.Parse(skill_1[1]);
			string[] skill_2 = option[2].Split('\u0001');
			friend.skillType2 = int.Parse(skill_2[0]);
			friend.skillId2 = int.Parse(skill_2[1]);
			string[] skill_3 = option[3].Split('\u0001');
			friend.skillType3 = int.Parse(skill_3[0]);
			friend.skillId3 = int.Parse(skill_3[1]);
			string[] skill_4 = option[4].Split('\u0001');
			friend.skillType4 = int.Parse(skill_4[0]);
			friend.skillId4 = int.Parse(skill_4[1]);

			friend.accessoryId = int.Parse(option[5]);
			friend.accessoryLv = int.Parse(option[6]);
			// Field 5 is the accessory id and field 6 its level. An optional field 7 sets
			// accessoryTrust, which defaults to 0.
			friend.accessoryTrust = option.Length > 7 ? float.Parse(option[7]) : 0f;

			// A sphere list stops at the first empty or zero field. For example, the record
			// "3,5,0,7" gives [3, 5], and a trailing comma ends the list the same way.
			if(unit_sp.Count > 0){
				string[] usps = unit_sp[c];
				friend.unitSphere = new List<int>();
				foreach(var usp in usps){
					if(usp == string.Empty){
						break;
					}
					int uspi = int.Parse(usp);
					if(uspi == 0){
						break;
					}
					friend.unitSphere.Add(uspi);
				}
			}

			if(unit_sp.Count > 0){
				string[] asps = accessory_sp[c];
				friend.acceSphere = new List<int>();
				foreach(var asp in asps){
					if(asp == string.Empty){
						break;
					}
					int aspi = int.Parse(asp);
					if(aspi == 0){
						break;
					}
					friend.acceSphere.Add(aspi);
				}
			}

			list.Add(friend);
			c++;
		}
		return list;
	}

	/// <summary>
	/// Copies the dictionary's values and sorts them by login time, user level or unit level,
	/// ascending or descending as the setting says. Equal keys are ordered by userId in the same
	/// direction. Example: in ascending userLv, users at level 10 with ids 5 and 3 compare to 0 on
	/// level, and 5 - 3 = 2 places id 3 first. Any other sort type leaves the dictionary's order
	/// unchanged.
	/// </summary>
	List<FriendData> GetFriendData(Dictionary<uint, FriendData> _dic){

		var friendData = new List<FriendData>();

		foreach (var friend in _dic.Values) {
			friendData.Add (friend);
		}

		ListSortData sortData = gdm.sortFilter.SortTypeFriend;
		SortType sortType = sortData.sortType;
		SortOrderType order = sortData.orderType;
		
		switch (sortType) {
		case SortType.LoginTime:
			friendData.Sort((FriendData _a, FriendData _b) => {

				int aPlaytime = (int)_a.playtime;
				int bPlaytime = (int)_b.playtime;

				if (order == SortOrderType.Ascending) {
					int fixed_a = aPlaytime - bPlaytime;
					return fixed_a ==0 ? (int)(_a.userId - _b.userId) : fixed_a;
				}
				else {
					int fixed_b = bPlaytime - aPlaytime;
					return fixed_b ==0 ? (int)(_b.userId - _a.userId) : fixed_b;
				}
			});
			break;
		case SortType.UserLv:
			friendData.Sort((FriendData _a, FriendData _b) => {
				if (order == SortOrderType.Ascending) {
					int fixed_a = _a.userLv - _b.userLv;
					return fixed_a ==0 ? (int)(_a.userId - _b.userId) : fixed_a;
				}
				else {
					int fixed_b = _b.userLv - _a.userLv;
					return fixed_b ==0 ? (int)(_b.userId - _a.userId) : fixed_b;
				}
			});
			break;
		case SortType.UnitLv:
			friendData.Sort((FriendData _a, FriendData _b) => {
				if (order == SortOrderType.Ascending) {
					int fixed_a = _a.unitLv - _b.unitLv;
					return fixed_a ==0 ? (int)(_a.userId - _b.userId) : fixed_a;
				}
				else {
					int fixed_b = _b.unitLv - _a.unitLv;
					return fixed_b ==0 ? (int)(_b.userId - _a.userId) : fixed_b;
				}
			});
			break;
		}
		return friendData;
	}

	/// <summary>
	/// Rows of all three grids come here. The cell data is cast back to FriendListData to reach the
	/// FriendData that the detail window shows.
	/// </summary>
	void ListItemCallback(FreeCellData _data){
		FriendListData fd = _data as FriendListData;
		isDetail = true;
		CreateDetailWindow(fd.friendData);
	}

	void InitFlagReset(){
		isListInit = false;
		isApplyingInit = false;
		isApprovalInit = false;
	}

	/// <summary>
	/// Create the friend sort dialog.
	/// </summary>
	public void CreateFriendSortDialog(){
		// The saved sort is replaced, and the current tab rebuilt, only when CheckChangeData
		// reports that the dialog's choice differs from it.
		GameObject obj = Instantiate(
			prefabDialogFriendSort, 
			Vector3.zero,
			Quaternion.identity);
		
		obj.transform.localScale = Vector3.one;
		ListSortData sortData = gdm.sortFilter.SortTypeFriend;
		AllSortDialog sort = obj.GetComponent<AllSortDialog>();
		sort.Set(sortData, AllSortDialog.AllSortType.SortFriend);
		sort.callback = delegate(ListSortData _sortData) {
			if(gdm.sortFilter.SortTypeFriend.CheckChangeData(_sortData)){
				gdm.sortFilter.SortTypeFriend = _sortData;
				ChangeView(type, true);
			}
		};
		obj.SetActive(true);
	}

	/// <summary>
	/// Sends a friend request to the user. A response status of 0 means success. In that case the
	/// user is marked as applying (0) and added to applying and allData, and closing the dialog
	/// rebuilds the current tab. Any other status, and any error, is shown as the message from
	/// CheckFriendErrorCode. The last callback sends the same request again.
	/// </summary>
	public void RegistrationCallback(FriendData _data){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>(
			"friend/apply",
			() => JsonUtility.ToJson(new ReqFriendApply(){
				user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId,
				friend_id = _data.userId
			}),
			(ResFriendSearch _res) => {
				if(_res.status == 0){
					_data.status = 0;
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.FriendRequest);
					// Dictionary.Add throws if this userId is already in applying or allData.
					applying.Add(_data.userId, _data);
					allData.Add(_data.userId, _data);
					SetListCountView(type);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						"フレンド申請をしました。",
						() => {
							ChangeView(type, true);
						}
					);
				}else{
					string code = NetworkErrorCheck.CheckFriendErrorCode(_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						code,
						() => {
						}
					);
				}
			},
			(ResStatus _error) => {
				string code = NetworkErrorCheck.CheckFriendErrorCode(_error.error.code);
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
					code,
					() => {
					}
				);
			},
			() => {
				RegistrationCallback(_data);
			}
		);
	}

	/// <summary>
	/// Accepts one request, using friend/accept with the user in accepts and an empty removes list.
	/// On success a status-2 copy is added to friends and the user is removed from approval. The
	/// original entry stays in allData with its status set to 2. The badge count drops by one.
	/// Error code 178 gets its own message, and every other error code is mapped by
	/// CheckFriendErrorCode.
	/// </summary>
	public void ApprovalCallback(FriendData _data){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>(
			"friend/accept",
			() => {
				ReqFriendAccept req = new ReqFriendAccept();
				req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
				req.accepts = new List<uint>();
				req.removes = new List<uint>();
				req.accepts.Add(_data.userId);
				return JsonUtility.ToJson(req);
			},
			(ResFriendSearch _res) => {
				if(_res.status == 0){
					_data.status = 2;
					SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.FriendApproval);
					AddFriend(_data);
					approval.Remove(_data.userId);
					gdm.playerInfo.notification_num_of_friend--;
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateFriendReqBadge(gdm.playerInfo.notification_num_of_friend);
					SetListCountView(type);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						"フレンド申請を承認しました。",
						() => {
							ChangeView(type, true);
						}
					);
				}else{
					string code = NetworkErrorCheck.CheckFriendErrorCode(_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						code,
						() => {
						}
					);
				}
			},
			(ResStatus _error) => {
				if (_error.error.code == 178) {
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						"申請情報がありません。",
						() => {
						}
					);
				} else {
					string code = NetworkErrorCheck.CheckFriendErrorCode(_error.error.code);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						code,
						() => {
						}
					);
				}
			},
			() => {
				ApprovalCallback(_data);
			}
		);
	}

	/// <summary>
	/// Declines a request, using the same friend/accept endpoint with the user in removes. On
	/// success the user is dropped from approval and allData, and the badge count drops by one.
	/// </summary>
	public void DenialCallback(FriendData _data){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>(
			"friend/accept",
			() => {
				ReqFriendAccept req = new ReqFriendAccept();
				req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
				req.accepts = new List<uint>();
				req.removes = new List<uint>();
				req.removes.Add(_data.userId);
				return JsonUtility.ToJson(req);
			},
			(ResFriendSearch _res) => {
				if(_res.status == 0){
					approval.Remove(_data.userId);
					allData.Remove(_data.userId);
					gdm.playerInfo.notification_num_of_friend--;
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateFriendReqBadge(gdm.playerInfo.notification_num_of_friend);
				SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.FriendRejection);
					SetListCountView(type);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						"フレンド申請を拒否しました。",
						() => {
							ChangeView(type, true);
						}
					);
				}else{
					string code = NetworkErrorCheck.CheckFriendErrorCode(_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						code,
						() => {
						}
					);
				}
			},
			(ResStatus _error) => {
				string code = NetworkErrorCheck.CheckFriendErrorCode(_error.error.code);
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
					code,
					() => {
					}
				);
			},
			() => {
				DenialCallback(_data);
			}
		);
	}

	/// <summary>
	/// Removes an existing friend through friend/accept with the user in removes. On success the
	/// user is dropped from friends and allData. The badge count is not changed.
	/// </summary>
	public void ReleaseCallback(FriendData _data){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>(
			"friend/accept",
			() => {
				ReqFriendAccept req = new ReqFriendAccept();
				req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
				req.accepts = new List<uint>();
				req.removes = new List<uint>();
				req.removes.Add(_data.userId);
				return JsonUtility.ToJson(req);
			},
			(ResFriendSearch _res) => {
				if(_res.status == 0){
					friends.Remove(_data.userId);
					allData.Remove(_data.userId);
					SetListCountView(type);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						"フレンドを解除しました。",
						() => {
							ChangeView(type, true);
						}
					);
				}else{
					string code = NetworkErrorCheck.CheckFriendErrorCode(_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						code,
						() => {
						}
					);
				}
			},
			(ResStatus _error) => {
				string code = NetworkErrorCheck.CheckFriendErrorCode(_error.error.code);
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
					code,
					() => {
					}
				);
			},
			() => {
				ReleaseCallback(_data);
			}
		);
	}

	/// <summary>
	/// Withdraws a request this user sent, again through friend/accept with removes. On success the
	/// user is dropped from applying and allData.
	/// </summary>
	public void CancelCallback(FriendData _data){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendSearch>(
			"friend/accept",
			() => {
				ReqFriendAccept req = new ReqFriendAccept();
				req.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
				req.accepts = new List<uint>();
				req.removes = new List<uint>();
				req.removes.Add(_data.userId);
				return JsonUtility.ToJson(req);
			},
			(ResFriendSearch _res) => {
				if(_res.status == 0){
					applying.Remove(_data.userId);
					allData.Remove(_data.userId);
					SetListCountView(type);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						"フレンド申請を取り消しました。",
						() => {
							ChangeView(type, true);
						}
					);
				}else{
					string code = NetworkErrorCheck.CheckFriendErrorCode(_res.status);
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
						code,
						() => {
						}
					);
				}
			},
			(ResStatus _error) => {
				string code = NetworkErrorCheck.CheckFriendErrorCode(_error.error.code);
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
					code,
					() => {
					}
				);
			},
			() => {
				CancelCallback(_data);
			}
		);
	}

	/// <summary>
	/// Makes a new FriendData with status 2 for the friends dictionary, and gives it its own copies
	/// of the sphere lists. Fields that are not assigned here keep the defaults of a new
	/// FriendData. friends.Add throws if the userId is already present.
	/// </summary>
	void AddFriend(FriendData _data){
		FriendData f = new FriendData();
		f.name = _data.name;
		f.unitId = _data.unitId;
		f.unitLv = _data.unitLv;
		f.userId = _data.userId;
		f.userLv = _data.userLv;
		f.playtime = _data.playtime;
		f.status = 2;
		f.s_id = _data.s_id;
		f.skillNum = _data.skillNum;
		f.skillId1 = _data.skillId1;
		f.skillId2 = _data.skillId2;
		f.skillId3 = _data.skillId3;
		f.skillId4 = _data.skillId4;
		f.skillType1 = _data.skillType1;
		f.skillType2 = _data.skillType2;
		f.skillType3 = _data.skillType3;
		f.skillType4 = _data.skillType4;
		f.accessoryId = _data.accessoryId;

		f.unitSphere = new List<int>();
		foreach(var us in _data.unitSphere){
			f.unitSphere.Add(us);
		}
		f.acceSphere = new List<int>();
		foreach(var ac in _data.acceSphere){
			f.acceSphere.Add(ac);
		}
		friends.Add(f.userId, f);
	}


	/// <summary>
	/// The local type shadows the field and only picks the detail layout. Users whose status equals
	/// FRIENDS get the friend layout, and all others get the non-friend layout. The close callback
	/// turns listGroup back on and destroys the window.
	/// </summary>
	public void CreateDetailWindow(FriendData _data){
		GameObject obj = Instantiate(
			detailOrigin, 
			Vector3.zero,
			Quaternion.identity);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		FriendDetailData dd = new FriendDetailData();
		dd.Set(_data);

		FriendDetailType type = _data.status == (int)GameDataEnum.FriendState.FRIENDS ? FriendDetailType.Friend : FriendDetailType.NoFriend;
		friendDetail = obj.GetComponent<FriendDetail>();
		friendDetail.Set(dd, type, () => {
				listGroup.SetActive(true);
			friendDetail.DestroyWindow();
			isDetail = false;
		});
		obj.SetActive(true);

		// Only the actions that fit the relationship are wired. A sent request can be cancelled, a
		// received one denied or approved, a friend released, and status 3 registered. Any other
		// status gets no action callbacks.
		switch (_data.status) {
		case 0:
			friendDetail.cancelCallback = CancelCallback;
			break;
		case 1:
			friendDetail.denialCallback = DenialCallback;
			friendDetail.approvalCallback = ApprovalCallback;
			break;
		case 2:
			friendDetail.releaseCallback = ReleaseCallback;
			break;
		case 3:
			friendDetail.registrationCallback = RegistrationCallback;
			break;
		}
	}

	/// <summary>
	/// Fills only the current-count label. The upper bound is set separately by SetAllListCount.
	/// </summary>
	void SetListCount(int count){
		lblCountNow.text = count.ToString ();
	}

	void SetAllListCount(int count){
		lblCountAll.text = count.ToString ();
	}

	/// <summary>
	/// Shows the size of the dictionary behind the current tab. For the Search tab the label is
	/// left unchanged.
	/// </summary>
	void SetListCountView(ViewType _type){
		switch (type) {
		case ViewType.Friend:
			SetListCount (friends.Count);
			break;
		case ViewType.Approval:
			SetListCount (approval.Count);
			break;
		case ViewType.Applying:
			SetListCount (applying.Count);
			break;
		}
	}

	/// <summary>
	/// Turns a FriendDetailData into a new FriendData with status 0 and adds it to applying only.
	/// It does not go into allData, and the grid is not rebuilt here. Adding a userId that is
	/// already present throws.
	/// </summary>
	public void AddApply(FriendDetailData _data){
		FriendData add = new FriendData();
		add.name = _data.name;
		add.unitId = _data.unitId;
		add.unitLv = _data.unitLv;
		add.userId = _data.userId;
		add.userLv = _data.userLv;
		add.playtime = _data.playtime;
		add.status = ( byte )0;
		add.s_id = _data.s_id;
		add.skillNum = _data.skillNum;
		add.skillId1 = _data.skillId1;
		add.skillId2 = _data.skillId2;
		add.skillId3 = _data.skillId3;
		add.skillId4 = _data.skillId4;
		add.skillType1 = _data.skillType1;
		add.skillType2 = _data.skillType2;
		add.skillType3 = _data.skillType3;
		add.skillType4 = _data.skillType4;
		add.accessoryId = _data.accessoryId;

		add.unitSphere = new List<int>();
		foreach(var us in _data.unitSphere){
			add.unitSphere.Add(us);
		}
		add.acceSphere = new List<int>();
		foreach(var ac in _data.acceSphere){
			add.acceSphere.Add(ac);
		}
		applying.Add(add.userId, add);


	}

	/// <summary>
	/// Leaves the scene. The footer is lit for the MyPage tab before that scene is loaded.
	/// </summary>
	public void BackButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight (FooterType.MyPage);
		SceneControl.Load(SceneType.MyPage, true);
	}

	/// <summary>
	/// Every tab button passes false, so tapping the tab that is already open only plays the sound.
	/// </summary>
	public void OnFriendTab(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ChangeView(ViewType.Friend, false);
	}
	public void OnApprovalTab(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ChangeView(ViewType.Approval, false);
	}
	public void OnApplyingTab(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ChangeView(ViewType.Applying, false);
	}
	public void OnSearchTab(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ChangeView(ViewType.Search, false);
	}

	public void OnSortButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		CreateFriendSortDialog();
	}

}

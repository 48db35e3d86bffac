/*
 * Runs the stamp chat on the matching page. Each StampButton's callback finds the local player's
 * 1-based position among the keys of mmc.mutchingPlayerInfo. It then sends PopStampRPC to all
 * players with the stamp, user id, main unit id and that position, and slides the selection window
 * away. PopStampRPC appends an entry marked own or other to the scroll grid and scrolls to the
 * end. A coroutine started in Start refreshes every entry's minutes value every 20 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class StampControl : Photon.MonoBehaviour {

	[Header("----- スタンプ関連 -----")]
	public FreeScrollView scrollView;
	public FreeScrollGrid grid;

	[Header ("----- スタンプ選択Window関連 -----")]
	public List<StampButton> stamps;
	public GameObject stampSelectWindow;
	public GameObject mask;
	UIAtlas atlas;

	[Header ("----- Photon View -----")]
	public int myViewId;
	public PhotonView pv;

	public MultiMatchingCtrl mmc;


	bool isStampReady;

	private List<StampListData> ownStamps = new List<StampListData>();
	private List<StampListData> otherStamps = new List<StampListData>();
	private List<StampListData> stampListDatas = new List<StampListData>();

	bool isBtn;


	void Awake() {
		Set ();
		isStampReady = true;

	}

	// Use this for initialization
	void Start () {
		grid.InitData (null);
		StartCoroutine (IE_StampTimeUpdate());
	}
	private void Set() {
		foreach (StampButton btn in stamps) {
			btn.callback = (string _name) => {
				MultiMatchingUserData mud = mmc.userData;

				// Counting starts at 1 and stops at the local user's key. Example: keys A, B, C
				// with local user B give 2. If the user is absent, the result is the key count
				// plus 1.
				int playerNum = 1;
				foreach(string userId in mmc.mutchingPlayerInfo.Keys) {
					if (userId == mud.userId) {
						break;
					}
					playerNum ++;
				}

				// PhotonTargets.All includes the sender, so the local entry is also added through
				// PopStampRPC.
				pv.RPC("PopStampRPC",
				       PhotonTargets.All,
				       _name, mud.userId, mud.mainUnitId, playerNum.ToString()
				       );

				// y = -900 is the hidden position of the selection window and -270 the shown one,
				// matching CloseButton and OnStampButton.
				TweenPosition tp = TweenPosition.Begin (this.stampSelectWindow, 0.2f, new Vector3 (0, -900, 0));
				
				EventDelegate.Set (tp.onFinished, () => {
					mask.SetActive(false);
					isBtn = false;
					Destroy(tp);
					
				});
			};
		}
	}


	[PunRPC]
	public void PopStampRPC(string _stampName, string _userId,string _unitId, string _num) {
		
		StampListData sld = new StampListData (
			_stampName, _unitId, _num);
		StampListData ssld = new StampListData();
		// Matching the sender's user id against the local one decides which layout the cell uses.
		// Both branches append the entry, refresh the grid and set the scroll bar to 1 to show the
		// newest entry.
		if (mmc.userData.userId == _userId) {
			sld.isOwn = true;
			grid.AddItem (sld,false);
			grid.UpdateAllCellData ();
			scrollView.verticalScrollBar.value = 1.0f;
		} else {
			sld.isOwn = false;
			grid.AddItem (sld,false);
			grid.UpdateAllCellData ();
			scrollView.verticalScrollBar.value = 1.0f;
		}
		
		stampListDatas.Add (sld);
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		
	}
	
	
	
	IEnumerator IE_StampTimeUpdate() {
		while (true) {
			long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime ();
			// Each pass recomputes whole minutes since the stamp was created, so a stamp made 150
			// seconds ago shows 2. Values can lag by up to the 20-second wait.
			for (int i = 0; i < grid.MaxCellData; i ++) {
				StampListData st = grid.GetCellData (i) as StampListData;
				long time = st.stampTime;
				long check = nowTime - time;
				int m = (int)check/60;
				st.time_m = m;
			}
			grid.UpdateAllCellData();
			yield return new WaitForSeconds (20.0f);
		}
	}

	public void OnStampButton() {

		if (!isStampReady) {
			return;
		}

		if (isBtn) {
			return;
		}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		mask.SetActive (true);

		TweenPosition tp = TweenPosition.Begin (this.stampSelectWindow, 0.2f, new Vector3 (0, -270, 0));

		EventDelegate.Set (tp.onFinished, () => {
			isBtn = false;
			Destroy(tp);

		});
	}

	public void CloseButton() {
		if (isBtn) {
			return;
		}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		TweenPosition tp = TweenPosition.Begin (this.stampSelectWindow, 0.2f, new Vector3 (0, -900, 0));
		
		EventDelegate.Set (tp.onFinished, () => {
			isBtn = false;
			mask.SetActive(false);
			Destroy(tp);

		});
	}

}

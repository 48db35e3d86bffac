/*
 * Drives the arena top screen, where the player scrolls sideways between five arena parties, picks
 * a unit slot to inspect or fill, and moves on to a match, the rankings or other screens. Awake
 * reads the stored main party, starts loading the unit assets, lays out the party panels and fills
 * the view from cached arena data, then requests fresh ranking data and redraws when it arrives.
 * Update runs a drag state machine, and the flags it sets, such as isAutoMove, isScroll and
 * isSelectInfo, are also checked by the unit buttons. All navigation buttons share the isBtn flag
 * to ignore repeat taps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アリーナのステート遷移をメインに行う
/// </summary>
public class ArenaSceneState : MonoBehaviour 
{
	//	定数
	private const int MaxMember = 3;				//	最大最大編成数
	/// <summary>
	/// Spacing between neighbouring party panels and the stop offsets for a swipe; ResetPosition
	/// places panels at multiples of this value.
	/// </summary>
	private const float XPos = 600f;					//	左右画面外加工用X座標
	/// <summary>
	/// A release must be more than this far from the touch start, in touch-position units, to
	/// switch party; shorter drags snap back.
	/// </summary>
	private const float DragDiff = 100f;				//	ドラッグする距離

	//	オブジェクト参照
	public GameObject			uiRoot;					//	UIのルートオブジェクト
	public UIPanel				scrollPanel;			//	スクロール範囲のUIパネル
	public Transform			scrollParty;			//	スクロールするオブジェクト
	public Camera				uiCamera;				//	UIのカメラ
	public GameObject[]			bpIcons;				//	バトルポイントのアイコン
	public Transform			imgIndexNow;			//	現在の編成位置
	public Transform[]			imgIndex;					//	編成切替のインデックス
	public GameObject			selectArrow;			//	編成選択の矢印オブジェクト
	public new List<UILabel>	lblRanks;					//	表示順位のラベル
	public UILabel				lblArenaPoint;		//	アリーナポイントのラベル
	public GameObject			recordWindow;		//	アリーナ対戦記録のウインドウ
	public ArenaTopController	atc;						//	アリーナトップコントローラー

	[SerializeField]
	private bool				isScrollStart;			//	スクロール開始したか
	[SerializeField]
	private bool				isScroll;					//	スクロール中か
	[SerializeField]
	private bool				isAutoMove;			//	自動移動中か
	[SerializeField]
	private bool				isHoldMove;			//	ホールド判定
	[SerializeField]
	private bool				isHoldAfter;			//	ホールドフラグ
	[SerializeField]
	private bool				isSelectInfo;			//	情報表示編成選択
	[SerializeField]
	private byte				nowPartyId;			//	現在のパーティID

	/// <summary>
	/// Tween targets indexed by moveType: 0 slides left to show the next party, 1 returns to the
	/// centre, 2 slides right to show the previous one.
	/// </summary>
	private float[]				targetPanelPos =
		new float[] { -XPos, 0f, XPos };				//	止める場所
	/// <summary>
	/// Slot index picked by the last tap; -1 means no slot, so the next tap on any filled slot
	/// selects it rather than opening its details.
	/// </summary>
	private int					selectIndex = -1;			//	現在の選択位置

	//	マスタデータ管理参照
	private GameDataManager		gdm;
	
	/// <summary>
	/// ウィンドウ類の参照
	/// </summary>
	public UnitSettingInfoWindow	unitInfo;
	public GameObject				unitInfoWindow;

	//	編成選択アニメーション用
	public PartyGroup[]				partys;				//	表示する編成達
	/// <summary>
	/// Party index the drag moves toward; it wraps within 0..4 and is copied into nowPartyId only
	/// when the slide tween finishes.
	/// </summary>
	public int						changePartyId;		//	ドラッグで変化するまでの編成番号
	/// <summary>
	/// Four x positions, one for each unit slot 0..3 that SelectInfo can receive.
	/// </summary>
	private float[]					arrowPosX =
		new float[] { -220f, -72f, 72f, 220f };			//	矢印位置X座標
	private bool					isSelectUnit;			//	ユニット選択したか

    //	リカバリBP購入ウィンドウ
    public ShopRecoveryBpWindow recoveryBpWindow;
    public Fade fade;               //	フェードクラス参照

    private int _arenaLife;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
	{
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Arena);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(false);

        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;	//	参照

		// Starting from the stored main party makes the first layout centre that party.
		nowPartyId = gdm.unitFormation.arenaMainIndex;			//	アリーナデフォルトパーティ
		changePartyId = nowPartyId;

		// Party contents arrive through an asynchronous asset load, but the layout that follows
		// only moves transforms, so it does not wait for the load.
		SetParties();
		ResetPosition();
		SetIndexNow();

		// Draws from the arena data already cached so the screen shows something before the
		// network reply.
		CreateView();											//	View再構築

		ConnectPvpTop();										//	アリーナ情報更新

		// Easyデバック用
		SceneControl.easyCallback = atc.OnBackArenaTop;
	}

	/// <summary>
	/// 開始
	/// </summary>
	void Start()
	{
		gdm.isArenaFormation = false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		ScrollParty();
	}

    /// <summary>
    /// 通信アリーナランキングアクセス
    /// </summary>
    private void ConnectPvpTop()
	{
        //　通信リクエスト
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResArenaRanking>
			("pvp/top/",
			() => JsonUtility.ToJson(new ReqUserId{user_id = gdm.UserId}),
			(ResArenaRanking res) =>
			{
				// The status is treated as bit flags; any set arena-limit bit shows the dialog and
				// leaves the cached data and view unchanged.
				NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)res.status;
				if ((statusCode & NetworkErrorCheck.StatusCode.PresentGetStint) != 0)
				{
					Debug.Log("statusCode = アリーナ制限");
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("アリーナ制限", () => { });
				}
				else
				{
	                // Every ranking and status section is rebuilt before CreateView, because the
	                // view reads the status these calls replace.
	                gdm.arena.ConstructRanking(res.my_ranking);
	                gdm.arena.ConstructMyAroundRanking(res.my_around_ranking);
					gdm.arena.ConstructFriendRanking(res.friend_ranking);
					gdm.arena.ConstructTopRanking(res.top_ranking);
					gdm.arena.ConstructClassRanking(res.class_ranking);
					gdm.arena.ConstructStatus(res.arena_status);
					gdm.arena.ConstructReceivedClassReward(res.arena_received_class_reward);
					CreateView();
					gdm.SetUpdateData();
				}
			},
			(ResStatus _error) =>
			{
            },
			() =>
			{
                //　通信関数
                ConnectPvpTop();
			}
		);
	}

	/// <summary>
	/// アリーナライフ表示を合わせる
	/// </summary>
	public void UpdateArenaLife()
	{
        // The bp value must not exceed bpIcons.Length, or the first loop indexes past the array;
        // for example, bp 2 with 5 icons turns on icons 0 and 1 and turns off 2 through 4.
        _arenaLife = gdm.arena.status.bp;
        for (int i = 0; i < gdm.arena.status.bp; ++i)
        {
            bpIcons[i].SetActive(true);
        }
        for (int i = gdm.arena.status.bp; i < bpIcons.Length; ++i)
        {
            bpIcons[i].SetActive(false);
        }
	}

	/// <summary>
	/// 画面の再構築
	/// </summary>
	void CreateView()
	{
        // Same icon pass as UpdateArenaLife, so it needs the same bound on bp.
        for (int i = 0; i < gdm.arena.status.bp; ++i)
        {
			bpIcons[i].SetActive(true);
        }
        for (int i = gdm.arena.status.bp; i < bpIcons.Length; ++i)
        {
			bpIcons[i].SetActive(false);
        }
		foreach (var label in lblRanks)
		{
			label.gameObject.SetActive(false);
		}
		// classRank is 1-based: rank 1 shows lblRanks[0]. A rank of 0 or one above the label count
		// would fall outside the list.
		lblRanks[gdm.arena.status.classRank - 1].gameObject.SetActive(true);
		lblArenaPoint.text = gdm.arena.status.point.ToString();
	}

	/// <summary>
	/// アリーナ編成をセットする
	/// </summary>
	void SetParties()
	{
		Dictionary<byte, Dictionary<byte, FormationData>> formation =
			gdm.unitFormation.arenaFormation;
		List<string> bundleList = new List<string>();
		// Only units with a positive unique id that resolve to owned unit data add a bundle path;
		// empty slots and unknown ids are skipped.
		foreach (var party in formation)
		{
			foreach (var unit in party.Value)
			{
				int uniqueId = unit.Value.unique_unit_id;
				if (uniqueId > 0)
				{
					UnitData data = gdm.userUnit.GetUnitData(uniqueId);
					if (data != null)
					{
						bundleList.Add(
							AssetBundlePath.GetUnitPath(data.unitId));
					}
				}
			}
		}
		// When no unit resolves, nothing is loaded, so no party gets members and none is activated
		// here.
		if (bundleList.Count > 0)
		{
			AssetBundleManager.Instance.LoadAssetBundle(bundleList.ToArray(),
				(_isSuccess, _error) =>
				{
					if (_isSuccess)
					{
						int count = 0;
						// Parties are given to partys[0], partys[1] and so on in the dictionary's
						// enumeration order, so partys needs at least as many entries as formation
						// has parties.
						foreach (var party in formation)
						{
							partys[count].SetPartyMember(
								party.Value.Values.ToArray());
							++count;
						}
						// Only the current party is switched on in this path.
						partys[nowPartyId].gameObject.SetActive(true);
					}
					else
					{
						Debug.Log("ロード失敗 : " + _error);
					}
				});
		}
	}

    private const float MinTuchY = 0f;
    private const float MaxTuchY = 0.3f;

    private float start;
    private float end;
    private float startPanelPos;
    public bool isBtn;

    /// <summary>
    /// ドラッグ意思判定
    /// </summary>
    /// <returns></returns>
    bool CheckTouchYPos()
	{
        var tpos = TouchUtil.GetTouchWorldPosition(uiCamera);
        var tty = tpos.y;
        // Both ends are exclusive, so a drag only starts or continues with the touch inside this
        // band of world y.
        return tty < MaxTuchY && tty > MinTuchY;
	}

	/// <summary>
	/// 編成スクロール移動
	/// </summary>
	void ScrollParty()
	{
		// 選択中は処理をしない
		if (isSelectUnit || isSelectInfo)
		{
			return;
		}

		// Touches during a slide tween and its short cooldown are dropped, so a new swipe cannot
		// start before the panels are recentred.
		if (isAutoMove)
		{
			return;
		}
		
		TouchInfo touch = TouchUtil.GetTouch();

		if (touch == TouchInfo.Began)			//	スワイプ開始
		{
            if (!CheckTouchYPos()) { return; }

			isScrollStart = true;		//	ドラッグを始めた判定
			start = TouchUtil.GetTouchPosition().x;
			end = 0;
			startPanelPos = scrollParty.localPosition.x;
		}
		if (touch == TouchInfo.Moved)			//	スワイプ中
		{
			if (!isScrollStart) { return; }		//	ドラッグが始まっていなければ判定しない

			if (!CheckTouchYPos()) { return; }

			float pos = TouchUtil.GetTouchPosition().x;
			end = pos;
			if (!isScroll)
			{
				// The first drag of more than 10 units marks a real scroll; a tap never sets it,
				// so the Ended branch returns early and unit buttons still work.
				isScroll = Mathf.Abs(pos - start) > 10f;
			}

			var newPos = scrollParty.localPosition;
			// The strip follows the finger from where it sat at touch start, so repeated Moved
			// frames do not build up error.
			newPos.x = startPanelPos + (pos - start);
			scrollParty.localPosition = newPos;
		}
		if (touch == TouchInfo.Ended)			//	スワイプ終了
		{
			if (!isScrollStart) { return; }   //	スワイプ開始していなかった場合
			if (!isScroll) { return; }		//	ドラッグしていなかった場合

			isScroll = false;

            // If no in-band Moved frame recorded a position, the release point is read now to
            // measure the swipe.
            if (start != 0f && end == 0) {
                end = TouchUtil.GetTouchPosition().x;
            }

			// Positive diff means the finger moved left. For example, start 500 and end 320 give
			// 180, which is more than 100, so changePartyId goes up by one and the strip slides to
			// -600.
			float diff = start - end;					//	移動距離

			//	方向によって指定場所を決める
			int moveType = 1;					//	左0 中1 右2
			if (isScrollStart)
			{
				if (diff > DragDiff)
				{
					//	左へ移動
					changePartyId++;
					moveType = 0;
					// Five parties, 0 through 4, form a ring: going up from 4 gives 0 and going
					// down from 0 gives 4.
					if (changePartyId > 4)
					{
						changePartyId = 0;
					}
				}
				if (diff < -DragDiff)
				{
					//	右へ移動
					changePartyId--;
					moveType = 2;
					if (changePartyId < 0)
					{
						changePartyId = 4;
					}
				}
			}

			if (moveType != 1)
			{
				SoundManager.Instance.PlaySE("mamono_slide");
			}

			//	移動先を決める
			isAutoMove = true;
			// MaxTuchY doubles as the tween length, so the snap takes 0.3 seconds.
			TweenPosition tween =
				TweenPosition.Begin(scrollParty.gameObject, MaxTuchY,
				new Vector3(targetPanelPos[moveType], 0f, 0f));
			// The new party is committed only when the slide ends. ResetPosition then recentres
			// the strip, and the tween component is destroyed so a later Begin starts fresh.
			EventDelegate.Set(tween.onFinished, () =>
			{
                //	アニメーションが終わった場合
                StartCoroutine(IE_WaitBtn());
				nowPartyId = (byte)changePartyId;
				gdm.unitFormation.ChangeArenaMainParty(nowPartyId);
				ResetPosition();
				SetIndexNow();
				Destroy(scrollParty.gameObject.GetComponent<TweenPosition>());
			});
							
			isScrollStart = false;					
			start = 0;
			end = 0;
		}
	}

	/// <summary>
	/// 待機時間
	/// </summary>
	/// <returns></returns>
	IEnumerator IE_WaitBtn()
	{
		// After this delay the drag state is cleared and touches and unit buttons are accepted
		// again.
		yield return new WaitForSeconds(0.2f);	//	待機
		isAutoMove = false;		//	自動パネル移動を切る
		isScrollStart = false;
		start = 0;
		end = 0;
	}

	/// <summary>
	/// アリーナの編成順番をいじる
	/// 常に5個並べて真ん中で止められるようにする
	/// </summary>
	void ResetPosition()
	{
		//	-600~600で止める
		switch (nowPartyId)
		{
			// The current party always sits at 0, the next two at +600 and +1200, and the previous
			// two at -600 and -1200, with indexes wrapping modulo five. For party 3 the order is
			// 1, 2, 3, 4, 0, so a slide to -600 shows party 4 at the centre.
			case 0:
				partys[3].transform.localPosition = new Vector3(-XPos*2f, 0);
				partys[4].transform.localPosition = new Vector3(-XPos, 0);

				partys[0].transform.localPosition = Vector3.zero;
				partys[1].transform.localPosition = new Vector3(XPos, 0);
				partys[2].transform.localPosition = new Vector3(XPos*2f, 0);
				break;

			case 1:
				partys[4].transform.localPosition = new Vector3(-XPos*2f, 0);
				partys[0].transform.localPosition = new Vector3(-XPos, 0);

				partys[1].transform.localPosition = Vector3.zero;
				partys[2].transform.localPosition = new Vector3(XPos, 0);
				partys[3].transform.localPosition = new Vector3(XPos * 2f, 0);
				break;

			case 2:
				partys[0].transform.localPosition = new Vector3(-XPos * 2f, 0);
				partys[1].transform.localPosition = new Vector3(-XPos, 0);

				partys[2].transform.localPosition = Vector3.zero;
				partys[3].transform.localPosition = new Vector3(XPos, 0);
				partys[4].transform.localPosition = new Vector3(XPos * 2f, 0);
				break;

			case 3:
				partys[1].transform.localPosition = new Vector3(-XPos * 2f, 0);
				partys[2].transform.localPosition = new Vector3(-XPos, 0);

				partys[3].transform.localPosition = Vector3.zero;
				partys[4].transform.localPosition = new Vector3(XPos, 0);
				partys[0].transform.localPosition = new Vector3(XPos * 2f, 0);
				break;

			case 4:
				partys[2].transform.localPosition = new Vector3(-XPos * 2f, 0);
				partys[3].transform.localPosition = new Vector3(-XPos, 0);

				partys[4].transform.localPosition = Vector3.zero;
				partys[0].transform.localPosition = new Vector3(XPos, 0);
				partys[1].transform.localPosition = new Vector3(XPos * 2f, 0);
				break;
		}
		// Setting the strip back to zero after the rearrangement leaves the new current party at
		// the same screen spot as before, so the view does not jump.
		scrollParty.localPosition = Vector3.zero;
	}	

	/// <summary>
	/// ボトムの情報を切り替える
	/// </summary>
	void ChangeBottomInfo()
	{
        // ウェイト付きでアルファを戻す。
        unitInfo.isShowEndAlpha = true;
        // The callback clears the selection and hides the arrow, which lets dragging start again.
        unitInfo.Set(() => 
		{
			selectArrow.SetActive(false);
			isSelectInfo = false;
			selectIndex = -1;
		});
    }

	/// <summary>
	/// アリーナ編成情報を表示するようにする
	/// </summary>
	void SelectInfo(byte _index)
	{
		SoundManager.Instance.PlaySE("button_nomal");
		int uniqueId = partys[nowPartyId].GetMemberId(_index);

		// An id of 0 means an empty slot; it opens the formation list with changeId set to the
		// 1-based slot number.
		if (uniqueId == 0)
		{
			gdm.SelectUnit = null;
			gdm.unitFormation.changeId = (byte)(_index+1);
			gdm.isArenaFormation = true;
			SceneControl.exclusionScenes.Add(SceneType.UnitFormationList);
			SceneControl.Load(SceneType.UnitFormationList);
		}
		else
		{
			// A second tap on an already selected slot opens the unit window for gdm.SelectUnit,
			// which the first tap set.
			if (selectIndex == _index)
			{
				//	ユニット表示
				isSelectUnit = true;
				gdm.IsDirectUnit = true;
				GameObject unitInfoObj =
					Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity);
				unitInfoObj.transform.localScale = Vector3.one;
				UnitInfoWindow infoWin = unitInfoObj.GetComponent<UnitInfoWindow>();
				infoWin.Set(gdm.SelectUnit, null, 0);
				infoWin.backBtnCallback = () =>
				{
					unitInfo.UpdateStatus();
					isSelectUnit = false;
					uiRoot.SetActive(true);
				};
				// The main UI stays hidden until the window's back callback shows it again and
				// clears isSelectUnit.
				uiRoot.SetActive(false);
			}
			else
			{
				//	編成情報
				SetSelectArrow(_index);
				selectIndex = _index;
				gdm.SelectUnit = gdm.userUnit.GetUnitData(uniqueId);
				gdm.unitFormation.changeId = (byte)(_index+1);
				gdm.isArenaFormation = true;

				ChangeBottomInfo();
				isSelectInfo = true;

				// Any drag already started is cancelled so that lifting the finger does not
				// trigger a slide.
				isScrollStart = false;
			}
		}
	}

	/// <summary>
	/// 情報表示の選択矢印
	/// </summary>
	/// <param name="_index"></param>
	void SetSelectArrow(int _index)
	{
		Vector3 pos = selectArrow.transform.localPosition;
		pos.x = arrowPosX[_index];
		selectArrow.transform.localPosition = pos;

		//	矢印の表示
		selectArrow.SetActive(true);
	}

	/// <summary>
	/// 編成切替の位置をいじる
	/// </summary>
	void SetIndexNow()
	{
		// Moves the marker onto the indicator that matches nowPartyId.
		imgIndexNow.localPosition = imgIndex[nowPartyId].localPosition;	//	位置
	}

	/// <summary>
	/// 「戻る」ボタンを押した場合
	/// </summary>
	public void OnBackButton()
	{
		// isBtn is not cleared here, because the scene is being replaced.
		if (isBtn) { return; }
	    isBtn = true;

	    SoundManager.Instance.PlaySE("button_back");
		atc.OnBackArenaTop();
		SceneControl.Load(SceneType.MyPage);
	}

	/// <summary>
	/// 編成のユニット1を押した
	/// </summary>
	public void OnUnit1()
	{
		// Slot taps are ignored during a drag or a slide so a swipe does not also select a unit.
		if (isAutoMove || isScroll)	{ return; }

		SelectInfo(0);
	}

	/// <summary>
	/// 編成のユニット2を押した
	/// </summary>
	public void OnUnit2()
	{
		if (isAutoMove || isScroll)	{ return; }

		SelectInfo(1);
	}

	/// <summary>
	/// 編成のユニット3を押した
	/// </summary>
	public void OnUnit3()
	{
		if (isAutoMove || isScroll)	{ return; }

		SelectInfo(2);
	}

	/// <summary>
	/// 編成のユニット4を押した
	/// </summary>
	public void OnUnit4()
	{
		if (isAutoMove || isScroll)	{ return; }

		SelectInfo(3);
	}

	/// <summary>
	/// 詳細ボタンを押した
	/// </summary>
	public void OnDetailsButton()
	{
		if (isBtn) { return; }
	    isBtn = true;

	    SoundManager.Instance.PlaySE("button_nomal");
        fade.FadeOut(0.35f, () =>
        {
            SceneControl.Load(SceneType.ArenaClassReward);
        });
	}

	/// <summary>
	/// 対戦開始ボタンを押した
	/// </summary>
	public void OnStartButton()
	{
		if (isBtn) { return; }
		isBtn = true;

		// With battle points left the match starts; otherwise a dialog offers recovery, and a
		// successful purchase redraws the view.
		if (gdm.arena.status.bp > 0)
		{
			SoundManager.Instance.PlaySE("arena_start");
			SceneControl.ForciblyCallback(() => atc.MattingStart());
        }
		else
		{
            SingletonMonoBehaviour<DialogManager>.Instance.Open("バトルポイントが足りません。\n\nスカイゴールドを\n使用して回復しますか?"
                , () =>
                {
                    isBtn = false; // 回復処理に行く前に、falseにする
                    recoveryBpWindow.Set();
                    recoveryBpWindow.success_callback = () => { CreateView(); };
                }
                , () => { isBtn = false; });
		}
		// Runs in both branches and clears isBtn after 0.2 seconds, even while the dialog is still
		// open.
		StartCoroutine(IE_WaitIsBtn());
    }
    
	//--------------------------------------------

    IEnumerator IE_WaitIsBtn()
    {
        yield return new WaitForSeconds(0.2f); //	アニメーションが終わったら
		isBtn = false;
	}

    /// <summary>
    /// 順位表ボタンを押した
    /// </summary>
    public void OnRankingButton()
	{
		if (isBtn) { return; }
	    isBtn = true;
	    SoundManager.Instance.PlaySE("button_nomal");
		// isBtn stays set because the scene changes when the fade ends.
		fade.FadeOut(0.35f ,() =>
		{
			SceneControl.Load(SceneType.ArenaRanking);
		});
	}

	/// <summary>
	/// 対戦記録ボタンを押した
	/// </summary>
	public void OnRecordButton()
	{
		if (isBtn) { return; }
	    isBtn = true;
	    SoundManager.Instance.PlaySE("button_nomal");
		GameObject recordObj =
			Instantiate(recordWindow, Vector3.zero, Quaternion.identity);
		recordObj.transform.localScale = Vector3.one;
		ArenaRecordDialog recordDlg = recordObj.GetComponent<ArenaRecordDialog>();
		// The dialog's callback frees the buttons again.
		recordDlg.Set(() => isBtn = false);
		recordObj.SetActive(true);
	}

	/// <summary>
	/// Clears the shared tap guard so that other screens can allow button taps here again.
	/// </summary>
	public void EnableButtons()
	{
		 isBtn = false; 
	}
}

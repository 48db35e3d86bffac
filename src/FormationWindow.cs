/*
 * Runs a quest's party formation screen: five party groups sit in a wrapping horizontal carousel
 * that the player drags by touch, with a sliding quest title, member-slot selection, a friend
 * helper slot and a quest info dialog. Awake takes the saved main party index and starts an
 * asynchronous asset bundle load whose callback fills the parties and lays them out. Update polls
 * touch every frame through ScrollParty, which tweens the carousel and, when the tween finishes,
 * commits the new main party and re-centres the layout. Several flags (isScrollOk, isSelectInfo,
 * isSelectFriend, isAutoMove) gate scrolling, and isButton blocks repeated button presses until a
 * window callback clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FormationWindow : MonoBehaviour
{
	const int MaxMember = 3;
	/// <summary>
	/// Horizontal spacing between neighbouring parties in ResetPosition; it matches the ±600 snap
	/// targets in targetPanelPos.
	/// </summary>
	const float XPos = 600f;
	/// <summary>
	/// A drag must travel more than this many units horizontally, between press and release, to
	/// switch parties; shorter drags snap back.
	/// </summary>
	const float DragDiff = 100f;
	const float PanelYpos = -16f;
	/// <summary>
	/// Presses and moves count only while the touch's world Y lies strictly between MinTuchY and
	/// MaxTuchY; MinTuchY is also reused as the 0.2 s cooldown in IE_WaitBtn.
	/// </summary>
	const float MinTuchY = 0.2f;
	const float MaxTuchY = 0.6f;

	/// <summary>
	/// Guard against repeated presses: a handler sets it on entry, and the callbacks of the window
	/// it opens clear it.
	/// </summary>
	[SerializeField] bool isButton;
	/// <summary>
	/// Set when a press begins inside the valid Y band; Moved and Ended ignore touches without it.
	/// </summary>
	[SerializeField] bool isScrollStart;
	/// <summary>
	/// Becomes true once the finger has moved more than 10 units; a release without it leaves the
	/// carousel untouched.
	/// </summary>
	[SerializeField] bool isScroll;
	/// <summary>
	/// True from the start of the snap tween until 0.2 s after it ends; blocks scrolling and the
	/// unit buttons.
	/// </summary>
	[SerializeField] bool isAutoMove;

	public bool isSelectInfo;
	/// <summary>
	/// Index of the centred party into partys and imgIndexs, kept in 0..4.
	/// </summary>
	public byte nowPartyId;
	/// <summary>
	/// Target party chosen at release; it wraps within 0..4 and is copied to nowPartyId only when
	/// the tween finishes.
	/// </summary>
	int changePartyId;

	public UIPanel scrollPanel;
	public Transform scrollParty;
	public Camera uiCamera;

	public PartyGroup[] partys;
	public UISprite[] imgIndexs;
	public GameObject selectArrow;

	public UnitSettingInfoWindow unitInfo;

	/// <summary>
	/// Indexed by moveType: 0 moves the container to -600 to bring the next party to centre, 1
	/// snaps back to 0, 2 moves to +600 for the previous party.
	/// </summary>
	float[] targetPanelPos = new float[] {-600f, 0f, 600f};
	/// <summary>
	/// X position of the selection arrow for member slots 0..3; slot 3 is the friend slot.
	/// </summary>
	float[] arrowPosX = new float[] {-220f, -72f, 72f, 220f};

	public GameObject bottomGroup;

	public GameObject normalBtnGroup;
	public GameObject multiOnlyGroup;

	public GameObject multiSettingPanel;

	/// <summary>
	/// Touch X at press (start) and at the latest move (end); 0 stands for "not recorded".
	/// </summary>
	float start;
	float end;

	/// <summary>
	/// Container X at press; during a drag the container sits at this value plus the finger's
	/// offset.
	/// </summary>
	float startPanelPos;

	public System.Action backCollback;

	GameDataManager gdm;

	public GameObject friendBattleSelectWindow;
	public GameObject prefabDialogQuestInfo;

	[SerializeField]
	public bool isScrollOk = true;

	bool isPlayMarquee;

	/// <summary>
	/// Final X where the title stops: minus half the label width, clamped to minus half the marquee
	/// width.
	/// </summary>
	float titleCenterPosX;
	float marqueeSizeX;

	public UISprite marqueeGroup;
	public UILabel lblMarqueeTitle;

	public UISprite multiBtnImg;
	public UILabel multiBtnLabel;

	public GameObject unitInfoWindow;

	public SingleSetupItem setupItemWindow;

	public System.Action friendBackCallback;

	/// <summary>
	/// Parsed friend records, reused between calls and cleared when the friend window closes.
	/// </summary>
	List<FriendDetailData> friends;
	bool isSelectFriend;

	/// <summary>
	/// Works out where the title stops and whether it overflows. Example: label width 300 and
	/// marquee width 400 give 150 &lt; 200, so the title stops at -150 without marquee; a label
	/// width of 600 clamps to -200 and turns the marquee on.
	/// </summary>
	void SetQuestTitle(string _title)
	{
		lblMarqueeTitle.text = _title;
		titleCenterPosX = lblMarqueeTitle.localSize.x / 2f;

		isPlayMarquee = false;
		marqueeSizeX = marqueeGroup.localSize.x / 2f;
		if (titleCenterPosX > marqueeSizeX)
		{
			titleCenterPosX = marqueeSizeX;
			isPlayMarquee = true;
		}
		titleCenterPosX *= -1;

		StartCoroutine(IE_PlayStartAnimTitle());
	}

	/// <summary>
	/// Places the label at the marquee's right half-width, waits one frame, then slides it left at
	/// 240 units per second until it reaches titleCenterPosX.
	/// </summary>
	IEnumerator IE_PlayStartAnimTitle()
	{
		Vector3 start_pos = lblMarqueeTitle.transform.localPosition;
		start_pos.x = marqueeSizeX;
		lblMarqueeTitle.transform.localPosition = start_pos;

		yield return null;

		while (true)
		{
			Vector3 pos = lblMarqueeTitle.transform.localPosition;
			pos.x -= Time.deltaTime * 240f;
			lblMarqueeTitle.transform.localPosition = pos;
			// The last step can overshoot, so the label is pinned exactly at the stop position.
			if (lblMarqueeTitle.transform.localPosition.x <= titleCenterPosX)
			{
				pos.x = titleCenterPosX;
				lblMarqueeTitle.transform.localPosition = pos;
				break;
			}
			yield return null;
		}

		// Only titles wider than the marquee go on to scroll continuously.
		if (isPlayMarquee)
		{
			StartCoroutine(IE_UpdateTitleMarquee());
		}
	}

	/// <summary>
	/// After a 1.5 s pause, moves the title left at 60 units per second with no end. Once it has
	/// passed -(label width + half marquee width), it jumps back to the right edge and runs again.
	/// </summary>
	IEnumerator IE_UpdateTitleMarquee()
	{
		yield return new WaitForSeconds(1.5f);

		while (true)
		{
			Vector3 pos = lblMarqueeTitle.transform.localPosition;
			pos.x -= Time.deltaTime * 60f;
			lblMarqueeTitle.transform.localPosition = pos;
			if (lblMarqueeTitle.transform.localPosition.x <= -(lblMarqueeTitle.localSize.x + marqueeSizeX))
			{
				pos.x = marqueeSizeX;
				lblMarqueeTitle.transform.localPosition = pos;
			}

			yield return null;
		}
	}

	void Awake()
	{
		Debug.Log("++ FormationWindow - Awake");

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// changePartyId starts equal to the main party, so the first swipe steps from the saved
		// party.
		nowPartyId = gdm.unitFormation.mainIndex;
		changePartyId = nowPartyId;

		// The load is asynchronous, so the parties are filled and positioned only later, inside
		// its callback.
		ImageLoad();

		gdm.SetUpdateData();
		MasterQuest.Param quest = gdm.selectQuest;
		SetQuestTitle(quest.name);

		// The multi button is greyed when the quest has no multi flag or multi play is not
		// released; SettingMultiBattle checks the same condition before opening the panel.
		if (quest.multi_flag == 0 || !SingletonMonoBehaviour<MasterDataManager>.Instance.IsMultiRelease())
		{
			multiBtnImg.color = Color.gray;
			multiBtnLabel.color = Color.gray;
		}

		MasterEvent.Param eventData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent(quest.event_id);

		// quest_type 1 shows only the multi-only buttons; every other type shows the normal
		// buttons.
		normalBtnGroup.SetActive(eventData.quest_type != 1);
		multiOnlyGroup.SetActive(eventData.quest_type == 1);

		//設定系
		setupItemWindow.inCallback = () => { isScrollOk = false; };
		setupItemWindow.outCallback = () => { isScrollOk = true; };
	}

	void Start()
	{
	}

	void Update()
	{
		ScrollParty();
	}

	/// <summary>
	/// 編成キャラ画像ロード
	/// </summary>
	void ImageLoad()
	{
		// Builds one batch of bundle paths: one for each formation slot whose unique_unit_id is
		// above 0 and resolves to owned unit data, plus the friend's unit. With an empty list
		// nothing is loaded, and the parties are neither filled nor laid out.
		Dictionary<byte, Dictionary<byte, FormationData>> formation = gdm.unitFormation.normalFormation;

		List<string> pathList = new List<string>();
		foreach (byte index in formation.Keys)
		{
			foreach (byte pos in formation[index].Keys)
			{
				int id = formation[index][pos].unique_unit_id;
				if (id > 0)
				{
					UnitData unit = gdm.userUnit.GetUnitData(id);
					if (unit != null)
					{
						pathList.Add(AssetBundlePath.GetUnitPath(unit.unitId));
					}
				}
			}
		}

		if (gdm.battleFriend != null)
		{
			pathList.Add(AssetBundlePath.GetUnitPath(gdm.battleFriend.unitId));
		}

		if (pathList.Count > 0)
		{
			AssetBundleManager.Instance.LoadAssetBundle(pathList.ToArray(), (_isSuccess, _error) =>
			{
				if (_isSuccess)
				{
					Debug.Log("ロード成功");

					int cnt = 0;
					// Parties are assigned to partys[0], partys[1], … in the order formation.Keys
					// enumerates, so partys must have at least as many entries as the formation
					// has keys.
					foreach (byte key in formation.Keys)
					{
						partys[cnt].SetBattlePartyMember(formation[key].Values.ToArray());
						cnt++;
					}

					// Only the current party is activated here.
					partys[nowPartyId].gameObject.SetActive(true);

					if (gdm.battleFriend != null)
					{
						foreach (var party in partys)
						{
							party.SetFriend(gdm.battleFriend);
						}
					}

					ResetPosition();
					ChangeImgIndex();

					partys[nowPartyId].ShowStartParty();
				}
				else
				{
					Debug.Log("ロード失敗 : " + _error);
				}
			});
		}
	}

	/// <summary>
	/// タッチするY座標チェック
	/// </summary>
	/// <returns>範囲内ならTRUE</returns>
	bool CheckTouchYPos()
	{
		// Converts the touch to world coordinates through the UI camera, so the band limits are
		// world units.
		float yPos = TouchUtil.GetTouchWorldPosition(uiCamera).y;
		return yPos < MaxTuchY && yPos > MinTuchY;
	}

	/// <summary>
	/// スクロール処理
	/// </summary>
	void ScrollParty()
	{
		// Touch state machine. Began records the start; Moved makes the container follow the
		// finger; Ended picks a direction and tweens. Example: press at x=500 and release at x=350
		// give result 150 > 100, so party 2 becomes 3 and the container tweens to -600.
		if (!isScrollOk) return;

		//ユニット展開中なら何もしない
		if (isSelectInfo) {
			return;
		}

		if (isSelectFriend) {
			return;
		}

		//移動中なら何もしない
		if (isAutoMove) {
			return;
		}

		TouchInfo info = TouchUtil.GetTouch();
		switch (info)
		{
			case TouchInfo.Began:
				if (!CheckTouchYPos()) return;

				isScrollStart = true;
				start = TouchUtil.GetTouchPosition().x;
				end = 0f;
				startPanelPos = scrollParty.localPosition.x;
				break;
			case TouchInfo.Moved:
				if (!isScrollStart)
				{
					return;
				}

				if (!CheckTouchYPos())
				{
					return;
				}

				float pos = TouchUtil.GetTouchPosition().x;
				end = pos;

				if (!isScroll)
				{
					isScroll = Mathf.Abs(pos - start) > 10f;
				}

				Vector3 temp = scrollParty.localPosition;
				temp.x =  startPanelPos + (pos - start);

				scrollParty.localPosition = temp;
				break;
			case TouchInfo.Ended:
				if (!isScrollStart)
				{
					return;
				}

				if (!isScroll)
				{
					return;
				}

				isScroll = false;

				//terminate入力が取れない時は終端点だけ取得する
				if (start != 0f && end == 0f) {
					end = TouchUtil.GetTouchPosition().x;
				}

				float result = start - end;

				byte moveType = 1;
				if (isScrollStart)
				{
					if (result > DragDiff)
					{
						changePartyId++;
						moveType = 0;

						// Wraps forward, 4 to 0.
						if (changePartyId > 4)
						{
							changePartyId = 0;
						}
					}
					if (result < -DragDiff)
					{
						changePartyId--;
						moveType = 2;

						// Wraps backward, 0 to 4.
						if (changePartyId < 0)
						{
							changePartyId = 4;
						}
					}
				}

				//モーション
				if (moveType != 1)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("mamono_slide");
				}

				// Blocks input until IE_WaitBtn clears it 0.2 s after the tween.
				isAutoMove = true;
				TweenPosition tp = TweenPosition.Begin(scrollParty.gameObject, 0.3f, new Vector3(targetPanelPos[moveType], 0f, 0f));
				// At the end of the tween the container sits at ±600 with the target party
				// centred. ResetPosition then moves that party to 0 and zeroes the container, so
				// nothing jumps on screen. The finished TweenPosition is destroyed so the next
				// Begin starts from a fresh component.
				EventDelegate.Set(tp.onFinished, () =>
					{
						StartCoroutine(IE_WaitBtn());

						nowPartyId = (byte)changePartyId;
						gdm.unitFormation.ChangeMainParty(nowPartyId);

						ResetPosition();
						ChangeImgIndex();

						Destroy(scrollParty.gameObject.GetComponent<TweenPosition>());
					}
				);

				// Clears the press state now, even though isAutoMove keeps blocking input until
				// the cooldown ends.
				isScrollStart = false;
				start = 0f;
				end = 0f;
				break;
		}
	}

	/// <summary>
	/// Cooldown after the snap; it clears the drag state once more once input is allowed again.
	/// </summary>
	IEnumerator IE_WaitBtn()
	{
		yield return new WaitForSeconds(MinTuchY);
		isAutoMove = false;

		isScrollStart = false;
		start = 0f;
		end = 0f;
	}

	/// <summary>
	/// 表示するパーティーの表示位置をセットする
	/// </summary>
	void ResetPosition()
	{
		// Puts the current party at 0, the next at +600, the one after at +1200, the previous at
		// -600 and the one before that at -1200, wrapping modulo five. Example: nowPartyId 3 puts
		// party 4 at +600 and party 0 at +1200.
		switch (nowPartyId)
		{
			case 0:
				partys[3].transform.localPosition = new Vector3(-1200f, 0f);
				partys[4].transform.localPosition = new Vector3(-600f, 0f);
				partys[0].transform.localPosition = Vector3.zero;
				partys[1].transform.localPosition = new Vector3(XPos, 0f);
				partys[2].transform.localPosition = new Vector3(1200f, 0f);
				break;
			case 1:
				partys[4].transform.localPosition = new Vector3(-1200f, 0f);
				partys[0].transform.localPosition = new Vector3(-600f, 0f);
				partys[1].transform.localPosition = Vector3.zero;
				partys[2].transform.localPosition = new Vector3(XPos, 0f);
				partys[3].transform.localPosition = new Vector3(1200f, 0f);
				break;
			case 2:
				partys[0].transform.localPosition = new Vector3(-1200f, 0f);
				partys[1].transform.localPosition = new Vector3(-600f, 0f);
				partys[2].transform.localPosition = Vector3.zero;
				partys[3].transform.localPosition = new Vector3(XPos, 0f);
				partys[4].transform.localPosition = new Vector3(1200f, 0f);
				break;
			case 3:
				partys[1].transform.localPosition = new Vector3(-1200f, 0f);
				partys[2].transform.localPosition = new Vector3(-600f, 0f);
				partys[3].transform.localPosition = Vector3.zero;
				partys[4].transform.localPosition = new Vector3(XPos, 0f);
				partys[0].transform.localPosition = new Vector3(1200f, 0f);
				break;
			case 4:
				partys[2].transform.localPosition = new Vector3(-1200f, 0f);
				partys[3].transform.localPosition = new Vector3(-600f, 0f);
				partys[4].transform.localPosition = Vector3.zero;
				partys[0].transform.localPosition = new Vector3(XPos, 0f);
				partys[1].transform.localPosition = new Vector3(1200f, 0f);
				break;
		}

		scrollParty.localPosition = Vector3.zero;
	}

	/// <summary>
	/// 画面下のインデックスを変更
	/// </summary>
	void ChangeImgIndex()
	{
		// Only the marker whose index equals nowPartyId gets the "on" sprite.
		for (int i = 0; i < imgIndexs.Length; i++)
		{
			if (i == nowPartyId)
			{
				imgIndexs[i].spriteName = "deck_on";
			}
			else
			{
				imgIndexs[i].spriteName = "deck_off";
			}
		}
	}

	/// <summary>
	/// _index must be 0..3 to stay inside arrowPosX.
	/// </summary>
	void SetSelectArrow(int _index)
	{
		Vector3 temp = selectArrow.transform.localPosition;
		temp.x = arrowPosX[_index];
		selectArrow.transform.localPosition = temp;
		selectArrow.SetActive(true);
	}

	void ChangeBottomInfo()
	{
		// The close callback restores the bottom group, hides the arrow and sets selectIndex back
		// to -1, so the next tap on any slot is treated as a first selection again.
		unitInfo.Set(() =>
		{
			//元に戻す
			if (bottomGroup != null)
			{
				bottomGroup.SetActive(true);
			}
			selectArrow.SetActive(false);
			isSelectInfo = false;
			start = 0f;
			end = 0f;
			selectIndex = -1;
			Debug.Log("ChangeBottomInfo 終了");
		});
	}

	/// <summary>
	/// Slot chosen by the last tap, or -1 when none; a second tap on the same slot opens the full
	/// unit window.
	/// </summary>
	int selectIndex = -1;

	/// <summary>
	/// Handles three cases. An empty slot opens the formation list scene. A second tap on the
	/// selected slot opens the unit detail window and hides this one. Any other occupied slot is
	/// selected and its info shown at the bottom.
	/// </summary>
	void SelectInfo(byte _index)
	{
		Debug.Log("SelectInfo");

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		int unitId = partys[nowPartyId].GetMemberId(_index);

		//所属ユニットが0なら、編成ユニット一覧に飛ぶ
		if (unitId == 0)
		{
			// changeId is 1-based: slot 0 is stored as 1.
			gdm.unitFormation.changeId = (byte)(_index + 1);
			SceneControl.exclusionScenes.Add(SceneType.UnitFormationList);
			SceneControl.Load(SceneType.UnitFormationList, true);
		}
		else
		{
			Debug.Log("selectIndex " + selectIndex + " : _index " + _index);
			if (selectIndex == _index)
			{
				Debug.Log("選択されていてさらに選択したら");
				gdm.IsDirectUnit = true;

				GameObject obj = Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
				obj.transform.localScale = Vector3.one;
				UnitInfoWindow win = obj.GetComponent<UnitInfoWindow>();
				win.Set(gdm.SelectUnit, null, 0);
				win.backBtnCallback = () => {
					this.gameObject.SetActive(true);
				};
				// This window stays hidden until the detail window's back button reactivates it.
				this.gameObject.SetActive(false);
			}
			else{
				//選択情報を見れるようにする
				Debug.Log("選択 ステータス表示");
				if (bottomGroup != null)
				{
					bottomGroup.SetActive(false);
				}

				SetSelectArrow(_index);

				selectIndex = _index;

				// SelectUnit is what the detail window shows after a second tap on this slot.
				gdm.SelectUnit = gdm.userUnit.GetUnitData(unitId);
				gdm.unitFormation.changeId = (byte)(_index + 1);
				gdm.isArenaFormation = false;

				ChangeBottomInfo();
				isSelectInfo = true;
				isSelectFriend = false;
			}
		}
	}

		/// <summary>
		/// Parses the friend response. values, options, unit_sp and accessory_sp each hold
		/// '@'-separated records, one per entry of name and matched by position, with
		/// comma-separated fields. Each of the four strings needs at least as many records as name
		/// has entries.
		/// </summary>
		public void ConstructFriends(ResFriendDetails _details)
		{
			if (bottomGroup != null)
			{
				bottomGroup.SetActive(true);
			}
			selectArrow.SetActive(false);
			selectIndex = -1;

			if (friends == null)
			{
				friends = new List<FriendDetailData>();
			}
			List<string[]> valueList = new List<string[]>();
			List<string[]> optionList = new List<string[]>();
			List<string[]> sList = new List<string[]>();
			List<string[]> aList = new List<string[]>();

			// values fields: unitId, unitLv, userId, userLv, playtime, status, s_id, and an
			// optional trust that defaults to 0.
			string[] value = _details.values.Split('@');
			string[] option = _details.options.Split('@');
			string[] us = _details.unit_sp.Split('@');
			string[] acs = _details.accessory_sp.Split('@');
			foreach (string s in value)
			{
				string[] v = s.Split(',');
				valueList.Add(v);
			}
			foreach (string s in option)
			{
				string[] o = s.Split(',');
				optionList.Add(o);
			}
			foreach (string s in us)
			{
				string[] s3 = s.Split(',');
				sList.Add(s3);
			}
			foreach (string s in acs)
			{
				string[] a3 = s.Split(',');
				aList.Add(a3);
			}

			int cnt = 0;
			foreach (string s in _details.name)
			{
				FriendDetailData data = new FriendDetailData();
				data.name = s;
				data.comment = _details.comment[cnt];
				string[] v = valueList[cnt];
				data.unitId = int.Parse(v[0]);
				data.unitLv = int.Parse(v[1]);
				data.userId = uint.Parse(v[2]);
				data.userLv = int.Parse(v[3]);
				data.playtime = long.Parse(v[4]);
				data.status = byte.Parse(v[5]);
				data.s_id = long.Parse(v[6]);
				data.trust = v.Length <= 7 ? 0f : float.Parse(v[7]);

				Debug.Log("userid "+ data.userId +" s_id " + data.s_id);

				string[] o = optionList[cnt];

				// options fields: skill count, four skills each written as type and id split by
				// the \x01 character, accessory id, accessory level, and an optional accessory
				// trust that defaults to 0.
				data.skillNum = int.Parse(o[0]);
				string[] skill1 = o[1].Split('\x01');
				data.skillType1 = int.Parse(skill1[0]);
				data.skillId1 = int.Parse(skill1[1]);
				string[] skill2 = o[2].Split('\x01');
				data.skillType2 = int.Parse(skill2[0]);
				data.skillId2 = int.Parse(skill2[1]);
				string[] skill3 = o[3].Split('\x01');
				data.skillType3 = int.Parse(skill3[0]);
				data.skillId3 = int.Parse(skill3[1]);
				string[] skill4 = o[4].Split('\x01');
				data.skillType4 = int.Parse(skill4[0]);
				data.skillId4 = int.Parse(skill4[1]);
				data.accessoryId = int.Parse(o[5]);
				data.accessoryLv = int.Parse(o[6]);
				data.accessoryTrust = o.Length <= 7 ? 0f : float.Parse(o[7]);

				string[] sp = sList[cnt];
				data.unitSphere = new List<int>();
				// Sphere ids are read until the first empty or zero entry. Example: "12,7,0,5"
				// yields [12, 7].
				foreach (string s2 in sp)
				{
					if (s2 == string.Empty)
					{
						break;
					}
					int id = int.Parse(s2);
					if (id == 0)
					{
						break;
					}
					data.unitSphere.Add(id);
				}

				string[] a = aList[cnt];
				data.acceSphere = new List<int>();
				foreach (string a2 in a)
				{
					if (a2 == string.Empty)
					{
						break;
					}
					int id = int.Parse(a2);
					if (id == 0)
					{
						break;
					}
					data.acceSphere.Add(id);
				}
				friends.Add(data);
				cnt++;
			}

			GameObject obj = Instantiate(friendBattleSelectWindow, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.localScale = Vector3.one;
			FriendBattleSelectWindow win = obj.GetComponent<FriendBattleSelectWindow>();

			// The confirm callback loads the chosen friend's unit bundle behind a connecting
			// indicator, then gives the friend to every party. The remove callback clears the
			// friend from every party and from gdm.
			win.Set(friends, () =>
			{
				if (gdm.battleFriend != null)
				{
					SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

					string path = AssetBundlePath.GetUnitPath(gdm.battleFriend.unitId);
					AssetBundleManager.Instance.LoadAssetBundle(path, (_isSuccess, _error) =>
					{
						if (_isSuccess)
						{
							Debug.Log("ロード成功");

							foreach (var party in partys)
							{
								party.SetFriend(gdm.battleFriend);
							}

							friends.Clear();
							this.gameObject.SetActive(true);
							isButton = false;

						}
						else
						{
							Debug.Log("ロード失敗 : " + _error);
						}
						SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
					});
				}
				else
				{
					friends.Clear();
					this.gameObject.SetActive(true);
					isButton = false;
				}
			},
			() =>
				{
					foreach (var party in partys)
					{
						party.SetFriend(null);
					}

					gdm.battleFriend = null;

					friends.Clear();
					this.gameObject.SetActive(true);
					isButton = false;
				});

			win.endCallback = FriendBackCallback;

			// This window is hidden while the friend window is open, and unitInfo is closed.
			this.gameObject.SetActive(false);
			unitInfo.OnClose();
		}

		/// <summary>
		/// Opens the same friend window through Show without friend data. Its third callback hides
		/// this window, and the confirm and remove callbacks restore it and clear isButton.
		/// </summary>
		void ShowFriendList()
		{
			GameObject obj = Instantiate(friendBattleSelectWindow, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.localScale = Vector3.one;
			FriendBattleSelectWindow win = obj.GetComponent<FriendBattleSelectWindow>();

			win.Show(() =>
				{
					if (gdm.battleFriend != null)
					{
						foreach (var party in partys)
						{
							party.SetFriend(gdm.battleFriend);
						}

						this.gameObject.SetActive(true);
						isButton = false;
					}
					else
					{
						this.gameObject.SetActive(true);
						isButton = false;
					}
				},
				() =>
				{
					foreach (var party in partys)
					{
						party.SetFriend(null);
					}

					gdm.battleFriend = null;

					this.gameObject.SetActive(true);
					isButton = false;
				},
				() =>
					{
						this.gameObject.SetActive(false);
					});

			win.endCallback = FriendBackCallback;

			unitInfo.OnClose();
			bottomGroup.SetActive(true);
		}

		/// <summary>
		/// Runs when the friend window ends: reactivates this window, clears the press guard and
		/// forwards to friendBackCallback if one is set.
		/// </summary>
		void FriendBackCallback()
		{
			isButton = false;
			this.gameObject.SetActive(true);
			if (friendBackCallback != null) {
				friendBackCallback();
			}
		}

		/// <summary>
		/// Writes every parsed friend record to the console.
		/// </summary>
		void Log()
		{
			foreach (FriendDetailData data in friends)
			{
				Debug.Log("---------------------------");
				Debug.Log("name " + data.name);
				Debug.Log("unitId " + data.unitId);
				Debug.Log("unitLv " + data.unitLv);
				Debug.Log("userId " + data.userId);
				Debug.Log("userLv " + data.userLv);
				Debug.Log("skillNum " + data.skillNum);
				Debug.Log("skillId1 " + data.skillId1);
				Debug.Log("skillId2 " + data.skillId2);
				Debug.Log("unitSphere");
				foreach (int i in data.unitSphere)
				{
					Debug.Log("skill " + i);
				}
				Debug.Log("acceSphere");
				foreach (int i in data.acceSphere)
				{
					Debug.Log("skill " + i);
				}
			}
		}

		/// <summary>
		/// Gathers wave data, boss presence and trophy progress for the selected quest by its four
		/// ids. Both dialog callbacks undo the scroll lock and press guard that OnQuestInfoButton
		/// set.
		/// </summary>
		void CreateDialogQuestInfo()
		{
			MasterQuest.Param quest = gdm.selectQuest;

			List<MasterWave.Param> waveData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuestWithWave(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id);
			bool isGetBoss = SingletonMonoBehaviour<MasterDataManager>.Instance.IsQuestWithBoss(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id);
			List<TrophyProgress> tpList = gdm.trophyProgress.GetTrophyProgressList(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id);

			GameObject obj = Instantiate(prefabDialogQuestInfo, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.localScale = Vector3.one;
			QuestInfoDialog dialog = obj.GetComponent<QuestInfoDialog>();

			dialog.Set(quest, waveData, tpList, isGetBoss, false);
			dialog.callback = () => {
				isScrollOk = true;
				isButton = false;
			};
			dialog.callbackCancel = () => {
				isScrollOk = true;
				isButton = false;
			};
			obj.SetActive(true);
		}

		#region ボタンイベント

		/// <summary>
		/// Slots 0..2 are blocked only while the carousel is moving; they do not use isButton.
		/// </summary>
		public void OnUnit1()
		{
			Debug.Log("OnUnit1");

			//移動中なら何もしない
			if (isAutoMove) {
				return;
			}

			SelectInfo(0);
		}

		public void OnUnit2()
		{
			Debug.Log("OnUnit2");

			//移動中なら何もしない
			if (isAutoMove) {
				return;
			}

			SelectInfo(1);
		}

		public void OnUnit3()
		{
			Debug.Log("OnUnit3");

			//移動中なら何もしない
			if (isAutoMove) {
				return;
			}

			SelectInfo(2);
		}

		/// <summary>
		/// Friend slot 3. An empty slot opens the friend list. A first tap on a filled slot selects
		/// it and shows the friend's info; a second tap while it is selected opens the list.
		/// isButton stays set on the list paths until a friend window callback clears it.
		/// </summary>
		public void OnUnit4()
		{
			if(isButton)
			{
				return;
			}
			isButton = true;
			Debug.Log("OnUnit4");

			//移動中なら何もしない
			if(isAutoMove)
			{
				isButton = false;
				return;
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

			int unitId = partys[nowPartyId].GetMemberId(3);
			if (unitId == 0)
			{
				ShowFriendList();
			}
			else{
				if (isSelectFriend) {
					isSelectFriend = false;
					ShowFriendList();
				} else {
					isSelectFriend = true;
					selectIndex = 3;
					SetSelectArrow(selectIndex);
					isButton = false;
					unitInfo.SetFriend(() =>
						{
							//元に戻す
							if (bottomGroup != null)
							{
								bottomGroup.SetActive(true);
							}
							selectArrow.SetActive(false);

							start = 0f;
							end = 0f;
							selectIndex = -1;
							isButton = false;
							isSelectFriend = false;
							Debug.Log("ChangeBottomInfo 終了");
						});
				}
			}
		}

		/// <summary>
		/// Posts the user id to "friend/battle" and builds the friend window from the response. The
		/// last callback calls this method again, sending the same request anew.
		/// </summary>
		void ConnectFriendBattle()
		{
			SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendDetails>("friend/battle", () =>
				{
					ReqFriendList req = new ReqFriendList();
					req.user_id = gdm.UserId;
					return JsonUtility.ToJson(req);
				},
				(ResFriendDetails _res) =>
				{
					//フレンドと接続
					ConstructFriends(_res);
				},
				(ResStatus _error) =>
				{
					//通信エラー
				},
				() =>
				{
					ConnectFriendBattle();
				});
		}

		/// <summary>
		/// Runs the caller's back callback before the window destroys itself.
		/// </summary>
		public void OnBackButton()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

			if (backCollback != null)
			{
				backCollback();
			}

			gdm.isFromWorld = false;


			Destroy(gameObject);
		}

		/// <summary>
		/// クエスト情報ボタン
		/// </summary>
		public void OnQuestInfoButton()
		{
			// Locks scrolling and presses until the quest dialog's callbacks release them.
			if(isButton)
			{
				return;
			}
			isButton = true;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
			isScrollOk = false;

			//クエスト情報
			CreateDialogQuestInfo();
		}

		public void SettingMultiBattle()
		{
			if (gdm.selectQuest.multi_flag == 1 && SingletonMonoBehaviour<MasterDataManager>.Instance.IsMultiRelease())
			{
				multiSettingPanel.SetActive(true);
			}
			else
			{
				Debug.Log("<color=red>マルチモードなし</color>");
			}
		}

		public void MultiBattleCancel()
		{
			// The panel is only closed when the quest has the multi flag.
			if (gdm.selectQuest.multi_flag == 1)
			{
				multiSettingPanel.SetActive(false);
			}
		}
		#endregion
	}

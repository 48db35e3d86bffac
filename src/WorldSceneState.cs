/*
 * Runs the world map screen: it shows one age and mainland at a time, lets the player swipe
 * between unlocked ages, switch mainlands and open dungeon quest windows, and plays a reveal when
 * progress has moved ahead of what the map last showed. Awake compares the saved "now" ids in
 * PlayerPrefs with the "next" ids from the latest progress record. Start builds the dungeon
 * layout, loads the map texture and, after the fade-in, starts at most one reveal: a time-travel
 * movie for a new age, the mainland sequence for a new mainland, or a new dungeon. Flags such as
 * isOnBtn, isNotMove, isShowNewDungeon, isShowNewWorld and isShowMainland are shared by button
 * handlers, coroutines and fade callbacks, and block input while a transition runs. Quests launch
 * through Photon: solo creates a room in offline mode, while multiplayer registers a room with the
 * server, connects and creates a room, and OnJoinedRoom loads the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Random = UnityEngine.Random;

/// <summary>
/// Derives from Photon.MonoBehaviour, and Photon reaches the OnJoinedLobby, OnLeftLobby and
/// OnJoinedRoom methods below by name.
/// </summary>
public class WorldSceneState : Photon.MonoBehaviour {

	public UIScrollView				worldScroll;
	public UITexture				texWorld;
	public Camera					camWorld;
	public Camera					uiCamera;
	public Fade						fade;
	public GameObject				eventBtn;
	public GameObject				destinationWindowOrigin;
	public GameObject				questWindowOrigin;

	/// <summary>
	/// Indexed by ageId - 1, so it needs an entry for every age up to progressAgeId.
	/// </summary>
	public List<WorldDungeon>		worldDungeons;
	public SelectWorlds				selectWorldsGroup;
	public GameObject				changeMainlandGroup;
	public UILabel					changeMainlandLabel;
	public EventList				eventList;
	public GameObject				selectDungeonArrow;
	public Animation				selectDungeonArrowAnim;
	public UILabel					lblNextStory;
	/// <summary>
	/// Start reads exactly MaxAgeCount entries, so this list must hold at least five items.
	/// </summary>
	public List<GameObject>			ageEraList = new List<GameObject>();
	public GameObject				ageRingGroup;
	public GameObject				ageRing;
	public AlphaFadeUtillity		texFade;
	public GameObject				movieFade;
	public CriManaMovieMaterial		movieTexture;

	/// <summary>
	/// Map-space bounds for the camera target; SetMoveCam and the reveal methods clamp x to ±1500
	/// and y to ±1000.
	/// </summary>
	const float	MaxXPos = 1500f;
	const float	MaxYPos = 1000f;
	/// <summary>
	/// Touches whose screen y is at or above this value never switch the age in ChangeAge.
	/// </summary>
	const float	LimitYpos = 260f;
	const float Speed = 2f;

	const int		MaxAgeCount = 5;

	/// <summary>
	/// Ring angle per age, indexed by ageId - 1; for example age 3 turns the ring to 140 degrees.
	/// </summary>
	float[] ageRotateZ = new float[]{ 0f, 60f, 140f, -140f, -60f };

	/// <summary>
	/// True from movie playback until MovieStop; the skip button does nothing while it is false.
	/// </summary>
	bool isMovieStart = false;
	/// <summary>
	/// isMove is set while a one-finger touch is down; isNotMove makes ChangeAge ignore swipes and
	/// starts true, and window close callbacks and fade completions clear it.
	/// </summary>
	public bool isMove = false;
	public bool isNotMove = true;
	public bool isCamMove = false;

	/// <summary>
	/// True while the ring turns or the age texture fades; it starts true and Start's AgeFadeIn
	/// callback clears it.
	/// </summary>
	bool isAgeRotation = true;

	/// <summary>
	/// Screen position where the current one-finger touch began; ChangeAge measures the swipe from
	/// it.
	/// </summary>
	Vector3 startPos;

	GameDataManager	gdm;

	List<MasterEventProgress.Param>	progressList;
	/// <summary>
	/// ageId and mainlandId are what the map currently shows, and progressAgeId is the highest age
	/// unlocked, kept in PlayerPrefs and never lowered.
	/// </summary>
	int		progressId;
	int		worldId;
	int		ageId;
	int		mainlandId;
	int		progressAgeId;

	/// <summary>
	/// Each now/next pair holds the id the map has already revealed (saved in PlayerPrefs) and the
	/// id from the latest progress; when they differ a reveal plays, and then now is set to next
	/// and saved.
	/// </summary>
	int		nowDungeonId;
	int		nextDungeonId;

	int 	nowWorldId;
	int 	nextWorldId;

	int 	nowAgeId;
	int 	nextAgeId;

	int 	nowMainlandId;
	int 	nextMainlandId;

	/// <summary>
	/// Last destination window created; a quest window that closes returns to it when it is not
	/// null.
	/// </summary>
	DestinationWindow	dWindow;

	/// <summary>
	/// While either is true, Update skips camera handling and the button handlers return at once.
	/// </summary>
	bool	isShowNewDungeon;
	bool	isShowNewWorld;

	// Event
	public GameObject		eventViewGroup;
	/// <summary>
	/// Badge that cycles through the active bonus sprites in listEvent.
	/// </summary>
	public UISprite			imgEventType;

	public List<string>		listEvent;
	/// <summary>
	/// adjustIndex picks the sprite, alphaAdjust is true while fading back in, isDisableAdjust
	/// enables the cycling when true, and timeEventSprite counts seconds before a fade starts.
	/// </summary>
	int						adjustIndex		= 0;
	bool					alphaAdjust		= false;
	bool					isDisableAdjust	= false;
	float					timeEventSprite	= 0f;

	public RaidEventQuestList	raidEventQuestList;

	/// <summary>
	/// Progress rows for the chosen dungeon, grouped by destination_id, each group sorted with the
	/// highest progress_id first.
	/// </summary>
	Dictionary<int,List<MasterEventProgress.Param>>	dicDestination;

	/// <summary>
	/// Cool-down after a two-finger touch; it drops 0.05 per frame, so the 0.5 start value blocks
	/// one-finger handling for about 10 frames.
	/// </summary>
	float pinchEndTime = 0;

	/// <summary>
	/// Age shown before a switch, used to hide that age's dungeons once the new age is built.
	/// </summary>
	int		oldAgeId;

	private void Awake () {
		Debug.Log("-- WorldSceneState Awake");

		// Header and footer must exist before the header mode changes.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(null);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(true, false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("map", "tenku1000");

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		worldId = gdm.lastWorldStayId;
		ageId = gdm.lastAgeStayId;
		// Stay mainlands are stored per age at ageId - 1, so ageId must be 1 or more.
		mainlandId = gdm.lastMainlandStayIds[ageId - 1];

		MasterEventProgress.Param progress = gdm.progress.master;

		Debug.Log ("<color=lime>---------------------------------------------------</color>");
		Debug.Log ("現在の最新進捗");
		Debug.Log ("progress_id " + progress.progress_id);
		Debug.Log ("next_progress_id " + progress.next_progress_id);
		Debug.Log ("event_id " + progress.event_id);
		Debug.Log ("world_id " + progress.world_id);
		Debug.Log ("age_id " + progress.age_id);
		Debug.Log ("mainland_id " + progress.mainland_id);
		Debug.Log ("dungeon_id " + progress.dungeon_id);
		Debug.Log ("quest_id " + progress.quest_id);
		Debug.Log ("<color=lime>---------------------------------------------------</color>");

		// When progress_id equals next_progress_id, the hint comes from the id after it; for
		// example both 12 means the message for 13 is shown, otherwise the one for
		// next_progress_id.
		if(progress.progress_id == progress.next_progress_id){
			MasterNextQuest.Param next = SingletonMonoBehaviour<MasterDataManager>.Instance.GetNextQuest(progress.event_id, progress.next_progress_id+1);
			lblNextStory.text = (next != null) ? next.message : string.Empty;
		}
		else {
			MasterNextQuest.Param next = SingletonMonoBehaviour<MasterDataManager>.Instance.GetNextQuest(progress.event_id, progress.next_progress_id);
			lblNextStory.text = (next != null) ? next.message : string.Empty;
		}

		this.CheckAdjustEvent();

		//現在の最新進捗を取得
		progressId = PlayerPrefs.GetInt("UpdateNowProgressId");
		if(progressId != progress.progress_id) {
			PlayerPrefs.SetInt("UpdateNowProgressId", progress.progress_id);
			PlayerPrefs.Save();
			progressId = progress.progress_id;

			if(gdm.selectDestinationId != progress.destination_id) {
				gdm.selectDestinationId = progress.destination_id;
			}
		}
		// The highest age reached only goes up; a lower progress age leaves the saved value as it
		// is.
		progressAgeId = PlayerPrefs.GetInt("UpdateProgressWorldId");
		if(progressAgeId < progress.age_id) {
			PlayerPrefs.SetInt("UpdateProgressWorldId", progress.age_id);
			PlayerPrefs.Save();
			progressAgeId = progress.age_id;
		}
		// GetInt returns 0 when no value is saved, so on a first visit "now" is seeded from
		// current progress and no reveal plays.
		nowDungeonId = PlayerPrefs.GetInt("NowProgressDungeonId");
		if(nowDungeonId == 0) {
			Debug.Log("nowDungeonId == 0");
			nowDungeonId = progress.dungeon_id;
			PlayerPrefs.SetInt("NowProgressDungeonId", nowDungeonId);
			PlayerPrefs.Save();
		}
		// A later difference from nowDungeonId makes Start play ShowNewDungeonEvent.
		nextDungeonId = progress.dungeon_id;
		Debug.Log("nowDungeonId " + nowDungeonId + " nextDungeonId " + nextDungeonId);

		nowWorldId = PlayerPrefs.GetInt("NowProgressWorldId");
		if(nowWorldId == 0) {
			Debug.Log("nowWorldId == 0");
			nowWorldId = progress.world_id;
			PlayerPrefs.SetInt("NowProgressWorldId", nowWorldId);
			PlayerPrefs.Save();
		}
		nextWorldId = progress.world_id;
		Debug.Log("nowWorldId " + nowWorldId + " nextWorldId " + nextWorldId);

		Debug.Log("worldId " + worldId + " progress.world_id " + progress.world_id);
		// The stay world only moves forward; a stored world beyond current progress is kept.
		if(worldId < progress.world_id) {
			gdm.lastWorldStayId = progress.world_id;
			gdm.Save();
			worldId = progress.world_id;
		}

		nowAgeId = PlayerPrefs.GetInt("NowProgressAgeId");
		if(nowAgeId == 0) {
			Debug.Log("nowAgeId == 0");
			nowAgeId = progress.age_id;
			PlayerPrefs.SetInt("NowProgressAgeId", nowAgeId);
			PlayerPrefs.Save();
		}

		nextAgeId = progress.age_id;
		Debug.Log("nowAgeId " + nowAgeId + " nextAgeId " + nextAgeId);

		nowMainlandId = PlayerPrefs.GetInt("NowProgressMainlandId");
		if(nowMainlandId == 0) {
			Debug.Log("nowMainlandId == 0");
			nowMainlandId = progress.mainland_id;
			PlayerPrefs.SetInt("NowProgressMainlandId", nowMainlandId);
		}

		nextMainlandId = progress.mainland_id;
		Debug.Log("nowMainlandId " + nowMainlandId + " nextMainlandId " + nextMainlandId);

		// The age ring appears only when more than one age is unlocked.
		ageRingGroup.SetActive(progressAgeId > 1);
	}

	private void Start () {
		Debug.Log("-- WorldSceneState Start");

		// Offline mode lets the solo CreateRoom in BattleSetting complete locally and raise
		// OnJoinedRoom.
		PhotonNetwork.Disconnect();
		PhotonNetwork.offlineMode = true;

		// Back from a pre-battle story: the solo battle starts at once and the map is never built.
		if(gdm.isFromWorldBattleStory){
			gdm.isFromWorld				= false;
			gdm.isFromWorldBattleStory	= false;
			QuestActionSoro();
			return;
		}

		// Reports the event period to the server; the callback does nothing, and the retry hook
		// posts again with the same callback.
		this.ConnectUpdateEventPeriod(()=>{
			return;
		});

		// Must run before ReturnWorld, which reads dungeon positions from the layout built here.
		this.ConstructDungeon();

		// In the formation tutorial, destination 1 is forced.
		if(SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress == TutorialProgress.Formation) {
			gdm.selectDestinationId = 1;
			SingletonMonoBehaviour<TutorialManager>.Instance.SetUiRoot(true);
		}

		// The quest window reopens only when no dungeon reveal is pending and the player did not
		// come back from an event.
		if(nowDungeonId == nextDungeonId && !gdm.isFromWorldEvent) {
			if(gdm.isFromWorld) {
				Debug.Log("<color=lime>編成画面から戻ってきた場合</color>");
				// Back from the formation screen: the quest window reopens with the formation
				// flag.
				this.ReturnWorld(true);
			}
			else {
				gdm.battleFriend = null;
				gdm.battleFriendDetail = null;
			}

			if(gdm.isFromWorldStory) {
				gdm.isFromWorldStory = false;
				this.ReturnWorld();
			}

			if(gdm.isFromWorldBattle) {
				gdm.isFromWorldBattle = false;
				this.ReturnWorld();
			}
		}
		else if(gdm.isFromWorldEvent) {
			gdm.isFromWorldEvent = false;
			if(gdm.isFromWorldBattle) {
				gdm.isFromWorldBattle = false;
				this.ReturnWorldFromEvent();
			}
			else {
				this.ReturnWorldFromEvent(true);
			}
		}

		// Cleared on every path so these return flags do not affect the next visit.
		gdm.isFromWorldStory = false;
		gdm.isFromWorldBattle = false;

		// Sets the ring straight to the current age's angle without a tween.
		ageRing.transform.localEulerAngles = new Vector3(0f, 0f, this.ageRotateZ[ageId - 1]);

		// Era labels are shown for ages 1 through progressAgeId; for example progressAgeId 2 shows
		// the first two of five.
		for(int i = 0; i < MaxAgeCount; i++) {
			int idx = i + 1;
			GameObject	go = ageEraList[i];

			go.SetActive(idx <= progressAgeId);
		}

		// Dragging stays off until the texture has loaded and the fade-in ends.
		SetTexWorldDrag(false);
		SetWorldTex(()=> {
			if(SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress == TutorialProgress.Formation) {
				SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.Formation);
			}

			fade.FadeIn(0.5f, ()=>{
				SetTexWorldDrag(true);

				// Checked in this order, so one reveal at most starts: new age first, then new
				// mainland, then new dungeon.
				if(nowAgeId != nextAgeId) {
					Debug.Log("新しい時代の出現演出 1 ShowNewWorldEvent");
					ShowNewWorldEvent();
					// The new age's stay mainland is set to the progress mainland so ChangeAge
					// loads that texture after the movie.
					MasterEventProgress.Param progress = gdm.progress.master;
					mainlandId = progress.mainland_id;
					nowMainlandId = mainlandId;
					PlayerPrefs.SetInt("NowProgressMainlandId", nowMainlandId);
					gdm.lastMainlandStayIds[nextAgeId -1] = mainlandId;
					gdm.Save();
				}
				else if(nowMainlandId != nextMainlandId) {
					ShowNewMainlandToNewDungeonEvent(nextMainlandId, true);
				}
				else if(nowDungeonId != nextDungeonId) {
					// A new dungeon in an age other than the one shown starts with the time-travel
					// movie, and the dungeon reveal follows in ChangeAge.
					if(ageId != nextAgeId) {
						Debug.Log("新しい時代の出現演出 2 ShowNewWorldEvent");
						ShowNewWorldEvent();
						MasterEventProgress.Param progress = gdm.progress.master;
						mainlandId = progress.mainland_id;
						nowMainlandId = mainlandId;
						PlayerPrefs.SetInt("NowProgressMainlandId", nowMainlandId);
						gdm.lastMainlandStayIds[nextAgeId -1] = mainlandId;
						gdm.Save();
					}
					else {
						ShowNewDungeonEvent();
					}
				}
			});

			// Runs alongside the screen fade; swipes are possible once it clears isAgeRotation.
			this.AgeFadeIn(2.0f, ()=>{
				this.isAgeRotation = false;
			});
		});
	}

	private void Update () {
		this.ViewEventSprite();

		// The event badge keeps cycling during reveals, but touch and scripted scrolling pause.
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		OperationWorldCam();
		AutoMoveCam();
	}

	/// <summary>
	/// Posts the user id; success and error both invoke _callback, and the last handler repeats the
	/// request.
	/// </summary>
	private void ConnectUpdateEventPeriod(Action _callback) {

		GameDataManager	gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResStatus>("player/event_period/", ()=>{
			var req = new ReqUpdateEventPeriod();
			req.user_id = gdm.UserId;
			return JsonUtility.ToJson(req);
		}, (res)=>{
			_callback.Invoke();
		}, (_error)=>{
			_callback.Invoke();
		}, ()=>{
			this.ConnectUpdateEventPeriod(_callback);
		});
	}

	/// <summary>
	/// Builds the badge sprite list from active bonuses in a fixed order: events, cost reduction,
	/// then exp and zeny bonuses looked up with 2. With no bonus the badge is hidden and cycling
	/// stops.
	/// </summary>
	private void CheckAdjustEvent() {
		var list = new List<string>();
		var count = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventCount(true);
		if(count > 0) {
			list.Add( "event_now" );
		}
		count = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventCostAdjust();
		if(count > 0) {
			list.Add( "lp_half");
		}
		MasterEventExpAdjust.Param expEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventExpAdjust( 2 );
		if(expEvent != null) {
			list.Add( "exp_double");
		}
		MasterEventSzAdjust.Param szEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventSzAdjust( 2 );
		if(szEvent != null) {
			list.Add( "zeny_double");
		}

		this.listEvent = list;
		if(listEvent != null && listEvent.Count > 0) {
			imgEventType.spriteName = GetEventAdjustSprite();
			eventViewGroup.SetActive( true );
			this.isDisableAdjust = true;
		}
		else {
			eventViewGroup.SetActive( false );
			this.isDisableAdjust = false;
		}
	}

	public void UpdateRaidLife() {
		this.raidEventQuestList.UpdateRaidLife();
	}

	/// <summary>
	/// Wraps adjustIndex to 0 when it passes the end; for example with 3 sprites, index 3 shows the
	/// first. Returns an empty name for an empty list.
	/// </summary>
	private string GetEventAdjustSprite() {
		if(this.listEvent != null && this.listEvent.Count > 0) {
			if(this.adjustIndex >= listEvent.Count) {
				this.adjustIndex = 0;
			}
			return this.listEvent[this.adjustIndex];
		}
		return string.Empty;
	}

	/// <summary>
	/// After 1 s, alpha falls 0.05 per frame to 0.1 (about 18 frames from 1.0), the next sprite is
	/// set, alpha rises back to 1 and the timer resets. The steps are per frame, not per second.
	/// </summary>
	private void ViewEventSprite () {
		if(this.isDisableAdjust == false) {
			return;
		}

		// Only this wait scales with Time.deltaTime.
		timeEventSprite += 1.0f * Time.deltaTime;
		if(timeEventSprite >= 1f) {
			if(alphaAdjust == false) {
				this.imgEventType.alpha -= 0.05f;
				if(this.imgEventType.alpha <= 0.1f) {
					this.imgEventType.alpha = 0.1f;
					this.adjustIndex++;
					imgEventType.spriteName = GetEventAdjustSprite();
					alphaAdjust = true;
				}
			}
			else {
				this.imgEventType.alpha += 0.05f;
				if(this.imgEventType.alpha >= 1f) {
					this.imgEventType.alpha = 1.0f;
					alphaAdjust = false;
					timeEventSprite = 0f;
				}
			}
		}
	}

	/// <summary>
	/// The bundle name comes from age and mainland; for example age 2, mainland 3 gives
	/// "WorldMap/world_map_2_3" with asset "world_map_2_3". _callback runs only on success, so on
	/// failure the caller's next step never runs.
	/// </summary>
	private void SetWorldTex(Action _callback) {
		string fileName = "world_map_" + ageId + "_" + mainlandId;
		string bundleName = "WorldMap/" + fileName;

		AssetBundleManager.Instance.LoadAssetBundle(bundleName, (_isSuccess, _error)=> {
			if(_isSuccess) {
				texWorld.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleName, fileName);

				if(_callback == null) {
					Debug.Log("_callback is null");
				}
				if(_callback != null) {
					_callback.Invoke();
				}
			}
			else {
			}
		});
	}

	/// <summary>
	/// Turning the scroll view component off stops finger dragging of the map.
	/// </summary>
	private void SetTexWorldDrag(bool isDrag) {
		this.worldScroll.enabled = isDrag;
	}

	/// <summary>
	/// Rebuilds the dungeon and mainland entries for the current age from the main progress rows
	/// and places the arrow and camera. Dungeons are keyed by age and dungeon id and mainlands by
	/// age and mainland id, so repeated rows do not add entries.
	/// </summary>
	private void ConstructDungeon () {

		Debug.Log ("++ gdm.progress.GetMainProgressId() : " + gdm.progress.GetMainProgressId());

		// The previous list is emptied before the new query result replaces it.
		if(progressList != null) {
			progressList.Clear();
		}
		progressList = null;
		progressList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventProgressList(gdm.progress.GetMainProgressId());

		List<ProgressWorlds>	pWorlds = new List<ProgressWorlds>();
		List<ProgressDungeons>	pDungeons = new List<ProgressDungeons>();

		foreach(MasterEventProgress.Param item in progressList) {
			
			// Rows from other ages are skipped, so only the shown age is built.
			if(item.age_id != ageId) {
				continue;
			}

			ProgressDungeons pDungeon = null;

			if(pDungeons.Count <= 0) {
				pDungeon = new ProgressDungeons();
				pDungeon.eventId = item.event_id;
				pDungeon.worldId = item.world_id;
				pDungeon.ageId = item.age_id;
				pDungeon.mainlandId = item.mainland_id;
				pDungeon.dungeonId = item.dungeon_id;
				pDungeons.Add(pDungeon);
			}

			bool	isNew = true;
			// A repeated dungeon takes the later row's world_id and is marked isAdd.
			foreach(var data in pDungeons) {
				if((data.ageId == item.age_id) &&
				   (data.dungeonId == item.dungeon_id)) {
					data.worldId = item.world_id;
					data.isAdd = true;
					isNew = false;
					break;
				}
			}

			if(isNew) {
				pDungeon = new ProgressDungeons();
				pDungeon.eventId = item.event_id;
				pDungeon.worldId = item.world_id;
				pDungeon.ageId = item.age_id;
				pDungeon.mainlandId = item.mainland_id;
				pDungeon.dungeonId = item.dungeon_id;
				pDungeons.Add(pDungeon);
			}	

			ProgressWorlds pWorld = null;
			if(pWorlds.Count <= 0) {
				pWorld = new ProgressWorlds();
				pWorld.eventId = item.event_id;
				pWorld.worldId = item.world_id;
				pWorld.ageId = item.age_id;
				pWorld.mainlandId = item.mainland_id;
				pWorlds.Add(pWorld);
			}

			isNew = true;
			foreach(var data in pWorlds) {
				if((data.ageId == item.age_id) &&
				   (data.mainlandId == item.mainland_id)) {
					data.isAdd = true;
					isNew = false;
					break;
				}
			}

			if(isNew) {
				pWorld = new ProgressWorlds();
				pWorld.eventId = item.event_id;
				pWorld.worldId = item.world_id;
				pWorld.ageId = item.age_id;
				pWorld.mainlandId = item.mainland_id;
				pWorlds.Add(pWorld);
			}
		}

		this.selectWorldsGroup.SetWorld(pWorlds, MainlandBtnCalback);
		// The mainland switch button appears only when this age has more than one mainland.
		changeMainlandGroup.SetActive(pWorlds.Count > 1);

		worldDungeons[ageId - 1].SetLandDungeon(mainlandId, pDungeons, DungeonBtnCallback);

		MasterEventProgress.Param progress = gdm.progress.master;
		// The arrow is shown only when the player is viewing the age and mainland of the current
		// progress.
		if(progress.age_id == ageId &&
		   progress.mainland_id == mainlandId) {
			Vector3 pos = worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id);
			// The arrow sits 170 units above the dungeon.
			pos.y += 170.0f;
			selectDungeonArrow.transform.localPosition = pos;
			selectDungeonArrow.SetActive(true);
		}
		else {
			selectDungeonArrow.SetActive(false);
		}

		// With no dungeon reveal pending, the camera centres on the progress dungeon, or on the
		// mainland's position when another mainland is shown.
		if(nowDungeonId == nextDungeonId) {
			if(progress.mainland_id != mainlandId) {
				SetMoveCam( worldDungeons[ageId - 1].GetDungenPosToMainland(mainlandId) );
			}
			else {
				SetMoveCam(worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id));
			}
		}
		else {
			// A pending reveal hides the new dungeon and starts the camera on the last revealed
			// one, so ShowNewDungeonEvent can scroll to it.
			worldDungeons[ageId - 1].HideDungeon(mainlandId, progress.dungeon_id);
			SetMoveCam(worldDungeons[ageId - 1].GetDungeonPos(mainlandId, nowDungeonId));
			selectDungeonArrow.SetActive(false);
		}
	}

	/// <summary>
	/// Scrolls to the next dungeon, plays its appearance, then shows the arrow, restores dragging
	/// and saves nowDungeonId.
	/// </summary>
	void ShowNewDungeonEvent() {
		Debug.Log("<color=lime>新しいダンジョンの出現演出</color>");

		isShowNewDungeon = true;
		SetTexWorldDrag(false);

		// The target is clamped first so the scroll interpolates toward a reachable point;
		// otherwise the lerp would reach the clamp early and sit still for the rest of the scroll.
		Vector3 pos = worldDungeons[ageId - 1].GetDungeonPos(mainlandId, nextDungeonId);
		if(pos.x >= MaxXPos) {
			pos.x = MaxXPos;
		}
		if(pos.x <= -MaxXPos) {
			pos.x = -MaxXPos;
		}
		if(pos.y >= MaxYPos) {
			pos.y = MaxYPos;
		}
		if(pos.y <= -MaxYPos) {
			pos.y = -MaxYPos;
		}

		StartCoroutine(IE_NewDungeonWorldScroll(pos, ()=>{
			DungeonButton	dungeon = worldDungeons[ageId - 1].GetDungeon(mainlandId, nextDungeonId);
			dungeon.ShowDungeon(()=>{
				selectDungeonArrow.SetActive(true);

				isShowNewDungeon = false;
				SetTexWorldDrag(true);

				// Saved once the animation ends, so this reveal does not replay on the next visit.
				PlayerPrefs.SetInt("NowProgressDungeonId", nextDungeonId);
				PlayerPrefs.Save();
				nowDungeonId = nextDungeonId;
			});
			dungeon.gameObject.SetActive(true);
		}));
	}

	/// <summary>
	/// From the mainland selection view, scrolls to the given mainland, saves it as the stay
	/// mainland, loads its texture, then under a white fade swaps back to the dungeon view and
	/// plays the check animation on the progress dungeon.
	/// </summary>
	void GoToProgressMainland(int _toNextMainlandId) {
		Debug.Log("++ GoToProgressMainland  _toNextMainlandId : " + _toNextMainlandId);
		isShowNewDungeon = true;
		SetTexWorldDrag(false);

		Vector3 pos = selectWorldsGroup.GetWorldPos(_toNextMainlandId);
		if(pos.x >= MaxXPos) {
			pos.x = MaxXPos;
		}
		if(pos.x <= -MaxXPos) {
			pos.x = -MaxXPos;
		}
		if(pos.y >= MaxYPos) {
			pos.y = MaxYPos;
		}
		if(pos.y <= -MaxYPos) {
			pos.y = -MaxYPos;
		}

		StartCoroutine(IE_NewDungeonWorldScroll(pos, ()=>{
			mainlandId = _toNextMainlandId;
			gdm.lastMainlandStayIds[ageId - 1] = mainlandId;
			gdm.Save();
			
			SetWorldTex(()=> {
				fade.SetFadeColor(Color.white);
				fade.FadeOutIn(1f, ()=>{
					selectWorldsGroup.gameObject.SetActive(false);
					this.ageRingGroup.SetActive(progressAgeId > 1);
					worldDungeons[ageId - 1].HideDungeon();
					this.ConstructDungeon();
					// Set while the screen is covered; IE_CamWorldFadeIn then shrinks it by 1.75
					// over 25 frames.
					camWorld.orthographicSize = 2f;
				}, ()=>{
					fade.SetFadeColor(Color.black);
					worldDungeons[ageId - 1].DungeonCheckAnim(mainlandId, gdm.progress.master.dungeon_id);
					isShowMainland = false;
					isShowNewDungeon = false;
					SetTexWorldDrag(true);
				});
				StartCoroutine(IE_CamWorldFadeIn());
			});
		}));
	}

	/// <summary>
	/// Moves the camera from its current point to _newPos, then calls _callback. The start point is
	/// the negated scroll position because SetMoveCam stores negated coordinates.
	/// </summary>
	IEnumerator IE_NewDungeonWorldScroll(Vector3 _newPos, Action _callback) {

		float	_t = 0;

		float	_targetX = -worldScroll.transform.localPosition.x;
		float	_targetY = -worldScroll.transform.localPosition.y;

		while(_t < 1f) {
			// t rises 1.8 per second, so the scroll takes about 0.56 s; Lerp caps t at 1, so the
			// last frame lands on the target.
			_t += Time.deltaTime * 1.8f;
			
			float	x = Mathf.Lerp(_targetX, _newPos.x, _t);
			float	y = Mathf.Lerp(_targetY, _newPos.y, _t);

			Vector3	pos = new Vector3(x, y, 0f);

			SetMoveCam(pos);

			yield return null;
		}

		_callback();
	}

	/// <summary>
	/// Plays the time-travel movie; when it ends, ageId becomes nextAgeId and AgeRotation runs, and
	/// its ChangeAge clears isShowNewWorld, starts any pending dungeon reveal and saves the now
	/// ids.
	/// </summary>
	void ShowNewWorldEvent() {
		Debug.Log("<color=lime>新しい時代の出現演出</color>");

		isShowNewWorld = true;
		
		ShowMovieTimetravel(()=> {
			oldAgeId = ageId;
			ageId = nextAgeId;
			this.ageRingGroup.SetActive( progressAgeId > 1 );
			AgeRotation();
		});
	}

	/// <summary>
	/// isNew true reveals a newly unlocked mainland and then the new dungeon; false only moves to
	/// an existing mainland.
	/// </summary>
	void ShowNewMainlandToNewDungeonEvent(int _toNextMainlandId, bool isNew) {
		StartCoroutine(IE_ShowNewMainlandToNewDungeonEvent(_toNextMainlandId, isNew));
	}

	/// <summary>
	/// Locks input, then under a white fade switches to the selection view, centred on the current
	/// mainland and zoomed out by IE_CamWorldFade, and then scrolls to the target mainland.
	/// </summary>
	IEnumerator IE_ShowNewMainlandToNewDungeonEvent(int _toNextMainlandId, bool isNew) {
		isShowNewDungeon = true;
		SetTexWorldDrag(false);
		selectDungeonArrow.SetActive(false);

		// A short wait lets the arrow and drag changes take effect before the fade starts.
		yield return new WaitForSeconds(0.1f);

		Debug.Log("<color=lime>大陸選択へ移動</color>");
		fade.SetFadeColor(Color.white);
		fade.FadeOutIn(1f, ()=>{
			
			if(isNew) {
				selectWorldsGroup.SetShowNewMainland(_toNextMainlandId);
			}

			this.ageRingGroup.SetActive(false);
			worldDungeons[ageId - 1].gameObject.SetActive(false);
			selectWorldsGroup.gameObject.SetActive(true);

			Vector3 pos = selectWorldsGroup.GetWorldPos(mainlandId);
			SetMoveCam(pos);
			camWorld.orthographicSize = 2f;
		}, ()=>{
			fade.SetFadeColor(Color.black);
			Debug.Log("<color=lime>新しい大陸の出現演出 _toNextMainlandId : </color>" + _toNextMainlandId);

			Vector3 pos = selectWorldsGroup.GetWorldPos(_toNextMainlandId);
			if(pos.x >= MaxXPos) {
				pos.x = MaxXPos;
			}
			if(pos.x <= -MaxXPos) {
				pos.x = -MaxXPos;
			}
			if(pos.y >= MaxYPos) {
				pos.y = MaxYPos;
			}
			if(pos.y <= -MaxYPos) {
				pos.y = -MaxYPos;
			}

			StartCoroutine(IE_NewDungeonWorldScroll(pos, ()=>{
				// For a new mainland, nowMainlandId is saved only after its reveal animation, and
				// ShowNewDungeonEvent follows once the dungeon view is built; it clears
				// isShowNewDungeon at its end.
				if(isNew) {
					selectWorldsGroup.ShowNewMainland(_toNextMainlandId, ()=> {
						selectDungeonArrow.SetActive(true);
						PlayerPrefs.SetInt("NowProgressMainlandId", _toNextMainlandId);
						PlayerPrefs.Save();
						nowMainlandId = _toNextMainlandId;
						mainlandId = _toNextMainlandId;
						
						gdm.lastMainlandStayIds[ageId -1] = mainlandId;
						gdm.Save();
						
						SetWorldTex(()=> {
							fade.SetFadeColor(Color.white);
							fade.FadeOutIn(1f, ()=>{
								this.selectWorldsGroup.gameObject.SetActive(false);
								this.ageRingGroup.SetActive(progressAgeId > 1);
								worldDungeons[ageId - 1].HideDungeon();
								this.ConstructDungeon();
								camWorld.orthographicSize = 2f;
							}, ()=>{
								fade.SetFadeColor(Color.black);
								ShowNewDungeonEvent();
							});
							StartCoroutine(IE_CamWorldFadeIn());
						});
					});
				}
				else {
					selectDungeonArrow.SetActive(true);
					mainlandId = _toNextMainlandId;

					gdm.lastMainlandStayIds[ageId -1] = mainlandId;
					gdm.Save();

					SetWorldTex(()=> {
						fade.SetFadeColor(Color.white);
						fade.FadeOutIn(1f, ()=>{
							this.selectWorldsGroup.gameObject.SetActive(false);
							this.ageRingGroup.SetActive(progressAgeId > 1);
							worldDungeons[ageId - 1].HideDungeon();
							this.ConstructDungeon();
							camWorld.orthographicSize = 2f;
						}, ()=>{
							fade.SetFadeColor(Color.black);
							worldDungeons[ageId - 1].DungeonCheckAnim(mainlandId, gdm.progress.master.dungeon_id);
							isShowNewDungeon = false;
							SetTexWorldDrag(true);
						});
						StartCoroutine(IE_CamWorldFadeIn());
					});
				}
			}));
		});

		StartCoroutine(IE_CamWorldFade());
	}

	/// <summary>
	/// Mainland chosen in the selection view: saves it as the stay mainland, loads its texture and,
	/// under a white fade, switches back to its dungeon view.
	/// </summary>
	void MainlandBtnCalback(MasterMainland.Param _data) {
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		if(isOnBtn) {
			return;
		}
		isOnBtn	= true;
		isNotMove = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("quest_choice");

		mainlandId = _data.mainland_id;
		gdm.lastMainlandStayIds[ageId -1] = mainlandId;
		gdm.Save();

		SetWorldTex(()=> {
			fade.SetFadeColor(Color.white);
			fade.FadeOutIn(1f, ()=>{
				changeMainlandLabel.text = "ワールドマップへ";
				selectWorldsGroup.gameObject.SetActive(false);
				this.ageRingGroup.SetActive(progressAgeId > 1);
				worldDungeons[ageId - 1].HideDungeon();
				this.ConstructDungeon();
				SetTexWorldDrag(true);
				camWorld.orthographicSize = 2f;
			}, ()=>{
				fade.SetFadeColor(Color.black);
				isOnBtn	= false;
				isNotMove = false;
				isShowMainland = false;
			});
			StartCoroutine(IE_CamWorldFadeIn());
		});
	}

	/// <summary>
	/// Shrinks the orthographic size by 0.07 per frame for 25 frames, 1.75 in total.
	/// </summary>
	IEnumerator IE_CamWorldFadeIn() {
		for(int i = 0; i < 25; i++) {
			camWorld.orthographicSize -= 0.07f;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Groups this dungeon's progress rows (for the icon's age) by destination, leaving out rows
	/// beyond the player's progress_id. Two or more destinations open the destination window; one
	/// opens its quest window directly; none opens nothing.
	/// </summary>
	void DungeonBtnCallback(MasterDungeon.Param _data, MasterMapIcon.Param _dataMapIcon) {
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		if(isOnBtn) {
			return;
		}
		isOnBtn	= true;
		isNotMove = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("quest_choice");
		
		gdm.selectDungeon = _data;

		MasterEventProgress.Param progress = gdm.progress.master;

		List<MasterEventProgress.Param>	progressList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventProgressToAgeId(_data.event_id, _dataMapIcon.age_id, _data.dungeon_id);

		dicDestination = new Dictionary<int,List<MasterEventProgress.Param>>();

		// A descending sort: for ids 5 and 9, b - a is positive for a = 5, so 9 comes first.
		progressList.Sort(delegate(MasterEventProgress.Param a, MasterEventProgress.Param b){
			return (b.progress_id - a.progress_id);
		});

		foreach(var item in progressList) {
			if(item.progress_id > progress.progress_id) {
				continue;
			}

			if(dicDestination.ContainsKey(item.destination_id)) {
				dicDestination[item.destination_id].Add(item);
			}
			else {
				var pList = new List<MasterEventProgress.Param>();
				pList.Add(item);
				dicDestination.Add(item.destination_id, pList);
			}
		}

		foreach(var key in dicDestination.Keys) {
			var item = dicDestination[key];
			if(item.Count > 1) {
				item.Sort(delegate(MasterEventProgress.Param a, MasterEventProgress.Param b){
					return (b.progress_id - a.progress_id);
				});
			}
		}

		if(dicDestination.Count > 1) {
			Debug.Log("<color=lime>CreateDestinationWindow ディスティネーションウィンドウ生成</color>");
			// 異なったディスティネーションがある場合
			CreateDestinationWindow(dicDestination);
		}
		else {
			Debug.Log("<color=lime>CreateQuestWindow クエストウィンドウ生成</color>");
			// There is one key here, so this loop runs once and records that destination before
			// opening its quests.
			foreach(var key in dicDestination.Keys) {
				gdm.selectDestinationId = key;
				CreateQuestWindow(dicDestination[key]);
			}
		}

		isOnBtn	= false;
	}

	/// <summary>
	/// The window's selection callback opens the quest list with gdm.selectDestinationId as read at
	/// the moment of the choice; closing the window re-enables swipes.
	/// </summary>
	void CreateDestinationWindow(Dictionary<int,List<MasterEventProgress.Param>> _list) {
		var go = Instantiate(destinationWindowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.localScale = Vector3.one;

		this.dWindow = go.GetComponent<DestinationWindow>();
		this.dWindow.Set(_list, (listProgress)=>{
			// ディスティネーションが選ばれた
			CreateQuestWindow(listProgress, false, SingletonMonoBehaviour<GameDataManager>.Instance.selectDestinationId);

		});
		this.dWindow.closeCallback	= ()=>{
			isNotMove	= false;
		};
		go.SetActive(true);
	}

	/// <summary>
	/// _destinationId 0 is passed when the dungeon has a single destination.
	/// </summary>
	void CreateQuestWindow(List<MasterEventProgress.Param> _list, bool _isFormation = false, int _destinationId = 0) {

		MasterDungeon.Param		dungeon = gdm.selectDungeon;
		
		var go = Instantiate(questWindowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.localScale = Vector3.one;
		QuestList	questList = go.GetComponent<QuestList>();
		questList.Set(dungeon, _list, _destinationId);
		// Closing returns to the destination window when one was created, otherwise it re-enables
		// swipes.
		questList.closeCallback	= ()=>{
			if(this.dWindow != null) {
				this.dWindow.ViewWindow ();
			}
			else {
				isNotMove	= false;
			}
		};
		go.SetActive(true);

		if(_isFormation) {
			questList.ShowListItem(_isFormation);
		}
	}

	/// <summary>
	/// Rebuilds the destination groups for the selected dungeon (by world id), centres the camera
	/// on it and reopens its quest window. gdm.selectDestinationId must be one of the grouped keys,
	/// since the dictionary indexer is used directly.
	/// </summary>
	void ReturnWorld(bool _isFormation = false) {
		this.isNotMove = true;
		if(gdm.selectDungeon == null) {
			return;
		}
		var progressList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventProgress(gdm.selectDungeon.event_id, gdm.selectDungeon.world_id, gdm.selectDungeon.dungeon_id);
		this.dicDestination = new Dictionary<int,List<MasterEventProgress.Param>>();
		foreach(var item in progressList) {
			if(item.progress_id > gdm.progress.master.progress_id) {
				continue;
			}
			if(this.dicDestination.ContainsKey(item.destination_id)) {
				this.dicDestination[item.destination_id].Add(item);
			}
			else {
				var pList = new List<MasterEventProgress.Param>();
				pList.Add(item);
				this.dicDestination.Add(item.destination_id, pList);
			}
		}
		
		foreach(var key in dicDestination.Keys) {
			var item = dicDestination[key];
			if(item.Count > 1) {
				item.Sort(delegate(MasterEventProgress.Param a, MasterEventProgress.Param b){
					return (b.progress_id - a.progress_id);
				});
			}
		}
		if(gdm.selectDungeon != null) {
			int	index = this.ageId - 1;
			// The age index is range-checked before the camera is moved.
			if(this.worldDungeons.Count > index && index >= 0) {
				SetMoveCam(this.worldDungeons[index].GetDungeonPos(this.mainlandId, gdm.selectDungeon.dungeon_id));
			}
			
		}

		// Destination id is only passed when there are several destinations, matching
		// DungeonBtnCallback.
		var destinationId = (dicDestination.Count > 1) ? gdm.selectDestinationId : 0;
		
		CreateQuestWindow(dicDestination[gdm.selectDestinationId], _isFormation, destinationId);
	}

	/// <summary>
	/// Reopens the event list after returning from an event quest; the formation flag is passed to
	/// OpenWithoutCallback.
	/// </summary>
	void ReturnWorldFromEvent(bool _isFormation = false) {
		this.isNotMove = true;
		this.isOnBtn	= true;
		this.isNotMove = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("eventquest");
		isShowEvent = true;
		eventList.gameObject.SetActive(true);
		eventBtn.SetActive(false);
		eventList.endCallback	= ()=>{
			isShowEvent = false;
			eventBtn.SetActive(true);
			this.isNotMove = false;
		};
		eventList.OpenWithoutCallback(_isFormation);
		isOnBtn = false;
	}

	/// <summary>
	/// One-finger drag tracking for age swipes. When a second finger lands, a 0.5 cool-down starts,
	/// and after the fingers lift it counts down 0.05 per frame while this method returns early, so
	/// a pinch's last finger is not read as a swipe.
	/// </summary>
	void OperationWorldCam() {
		if(isAutoMove) {
			return;
		}
		if(UnityEngine.Input.touchCount < 2) {
			if(pinchEndTime > 0) {
				pinchEndTime -= 0.05f;
				if(pinchEndTime <= 0) {
					pinchEndTime = 0;
				}
				return;
			}
		}
		else {
			if(pinchEndTime == 0) {
				isCamMove = false;
				pinchEndTime = 0.5f;
			}
		}
		
		TouchInfo	touchInfo = TouchUtil.GetTouch();
		switch(touchInfo) {
		case TouchInfo.Began:
			// A touch that begins with two fingers is not tracked.
			if(UnityEngine.Input.touchCount >= 2) {
				return;
			}
			isMove = true;
			startPos = TouchUtil.GetTouchPosition();
			break;

		default:
			break;
		}

		// Runs every frame while a touch is held, so the swipe fires as soon as it passes the
		// threshold.
		ChangeAge();

		if(touchInfo == TouchInfo.Ended) {
			isMove = false;
			startPos = Vector3.zero;
		}
	}

	/// <summary>
	/// A swipe over 100 pixels switches age. Moving the finger left advances and wraps from
	/// progressAgeId to 1; for example with 3 ages, age 3 goes to 1. Moving right goes back and
	/// wraps from 1 to progressAgeId. With one age unlocked nothing changes.
	/// </summary>
	void ChangeAge() {
		if(isMove == false ||
		   isNotMove ||
		   isAgeRotation ||
		   isAutoMove ||
		   isShowNewDungeon ||
		   isShowNewWorld ||
		   isShowMainland) {
			return;
		}

		Vector3	currentPos = TouchUtil.GetTouchPosition();

		if(currentPos.y >= LimitYpos) {
			return;
		}

		Vector3	dragPos = startPos - currentPos;

		if(dragPos.x > 100f) {
			oldAgeId = ageId;
			ageId += 1;
			if(ageId > this.progressAgeId) {
				ageId = 1;
			}
			
			if(oldAgeId != ageId) {
				// Set before the rotation so the frames that follow, while the finger is still
				// down, do not switch again.
				isAgeRotation = true;
				AgeRotation();
			}
		}
		else if(dragPos.x < -100f) {
			oldAgeId = ageId;
			ageId -= 1;

			if(ageId < 1) {
				ageId = this.progressAgeId;
			}
			if(oldAgeId != ageId) {
				isAgeRotation = true;
				AgeRotation();
			}
		}
	}

	/// <summary>
	/// Tweens the ring to the new age over 0.2 s, then runs the ChangeAge overload below and
	/// removes the tween component. If the ring is hidden, the tween is skipped.
	/// </summary>
	void AgeRotation(Action _callback = null) {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("age_choice");
		SetTexWorldDrag(false);
		// 見えない状態で演出
		if(ageRingGroup.activeSelf == false) {
			ChangeAge(_callback);
			return;
		}

		int		index = ageId - 1;

		TweenRotation	tr = TweenRotation.Begin(ageRing, 0.2f, Quaternion.Euler(0f, 0f, ageRotateZ[index]));
		EventDelegate.Set(tr.onFinished, ()=>{
			ChangeAge(_callback);
			Destroy (tr);
		});
	}

	/// <summary>
	/// Fades out the age texture, loads the new age's stay mainland map, saves the age, hides the
	/// old age's dungeons, rebuilds the layout, runs _callback and fades back in. The fade-in end
	/// releases the input locks, and after a time-travel movie it also finishes that reveal.
	/// </summary>
	void ChangeAge(Action _callback = null) {

		AgeFadeOut(2f, ()=>{
			mainlandId = gdm.lastMainlandStayIds[ageId -1];
			SetWorldTex(()=> {
				gdm.lastAgeStayId = ageId;
				gdm.Save();
				worldDungeons[oldAgeId - 1].HideDungeon();
				this.ConstructDungeon();
				SetTexWorldDrag(true);
				if(_callback != null) {
					_callback.Invoke ();
				}
				AgeFadeIn(1f, ()=>{
					isMove = true;
					isNotMove = false;
					isAgeRotation = false;
					isOnBtn = false;
					// 新たなタイムトラベル終了
					if(this.isShowNewWorld) {
						this.isShowNewWorld = false;
						// A dungeon reveal that waited for the new age starts here.
						if(nowDungeonId != nextDungeonId) {
							ShowNewDungeonEvent();
						}
					
						// Saving the now ids stops the new-age reveal from replaying on the next
						// visit.
						nowAgeId = nextAgeId;
						Debug.Log("save nowAgeId " + nowAgeId);
						PlayerPrefs.SetInt("NowProgressAgeId", nowAgeId);

						nowWorldId = nextWorldId;
						Debug.Log("save nowWorldId " + nowWorldId);
						PlayerPrefs.SetInt("NowProgressWorldId", nowWorldId);
						PlayerPrefs.Save();
					}
				});
			});
		});
	}

	/// <summary>
	/// Clamps the target to the map bounds and moves the scroll content the opposite way. The
	/// panel's clip offset gets the un-negated value, so the visible window stays on the target;
	/// for example (1800, -300) clamps to (1500, -300), the content goes to (-1500, 300) and the
	/// clip offset to (1500, -300).
	/// </summary>
	private void SetMoveCam(Vector3 pos) {
		if(pos.x >= MaxXPos) {
			pos.x = MaxXPos;
		}
		if(pos.x <= -MaxXPos) {
			pos.x = -MaxXPos;
		}
		if(pos.y >= MaxYPos) {
			pos.y = MaxYPos;
		}
		if(pos.y <= -MaxYPos) {
			pos.y = -MaxYPos;
		}

		pos.x = -pos.x;
		pos.y = -pos.y;
		this.worldScroll.transform.localPosition = pos;
		var clipOffset = this.worldScroll.panel.clipOffset;
		clipOffset.x = -pos.x;
		clipOffset.y = -pos.y;
		this.worldScroll.panel.clipOffset = clipOffset;
		this.worldScroll.UpdateScrollbars(false);
	}

	/// <summary>
	/// While true, AutoMoveCam drives the camera and OperationWorldCam ignores touches.
	/// </summary>
	public bool isAutoMove = false;
	private bool isPlayCheckAnim = false;

	/// <summary>
	/// targetX and targetY are the start point, target the end point, and time runs from 0 to 1.
	/// </summary>
	float	targetX, targetY;
	Vector3	target;
	float	time;

	/// <summary>
	/// Dungeon that gets the check animation when the scripted scroll ends.
	/// </summary>
	int		progressDungeonId;

	/// <summary>
	/// Interpolates at the same 1.8 per second rate as IE_NewDungeonWorldScroll; at the end it
	/// restores dragging and plays the pending check animation once.
	/// </summary>
	void AutoMoveCam() {
		if(isAutoMove == false) {
			return;
		}

		time += Time.deltaTime * 1.8f;

		float	x = Mathf.Lerp(targetX, target.x, time);
		float	y = Mathf.Lerp(targetY, target.y, time);
		
		var	pos = new Vector3(x, y, 0f);
		SetMoveCam(pos);
		if(time >= 1f) {
			isAutoMove = false;
			SetTexWorldDrag(true);
			time = 0f;
			
			if(this.isPlayCheckAnim) {
				worldDungeons[ageId - 1].DungeonCheckAnim(mainlandId, this.progressDungeonId);
				this.progressDungeonId = 0;
				this.isPlayCheckAnim = false;
			}
		}
	}

	public void AgeFadeIn(float _speed, Action _callback) {
		texFade.FadeIn(_speed, ()=>{
			if(_callback != null) {
				_callback.Invoke();
			}
		});
	}
	
	public void AgeFadeOut(float _speed, Action _callback) {
		texFade.FadeOut(_speed, ()=>{
			if(_callback != null) {
				_callback.Invoke();
			}
		});
	}

	/// <summary>
	/// Shared double-tap guard; each handler sets it on entry and clears it when its action has
	/// started or ended.
	/// </summary>
	bool	isOnBtn;

	/// <summary>
	/// isOnBtn stays set because the scene is replaced.
	/// </summary>
	public void OnBackButton () {
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		if(isOnBtn) {
			return;
		}
		isOnBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SceneControl.Load(SceneType.MyPage, true);
	}

	bool	isShowEvent;
	/// <summary>
	/// Opens the event list; its end callback restores the event button and swipes.
	/// </summary>
	public void OnEvent () {
		if(isShowEvent) {
			return;
		}
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		if(isOnBtn) {
			return;
		}
		isOnBtn = true;
		isNotMove = true;
		Debug.Log("++ OnEvent");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("eventquest");
		isShowEvent = true;
		eventList.gameObject.SetActive(true);
		eventBtn.SetActive(false);
		eventList.endCallback	= ()=>{
			isShowEvent = false;
			eventBtn.SetActive(true);
			isNotMove = false;
		};
		eventList.Open();
		isOnBtn = false;
	}
	
	/// <summary>
	/// Takes the view to the current progress dungeon, doing nothing when progress_id equals
	/// next_progress_id. A different age rotates to it first; in the selection view it goes to the
	/// progress mainland; a different mainland runs the non-new mainland sequence; otherwise the
	/// camera scrolls in place.
	/// </summary>
	public void OnNextProgress () {
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		if(isOnBtn) {
			return;
		}
		isOnBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		MasterEventProgress.Param	progress = gdm.progress.master;
		
		if(progress.progress_id == progress.next_progress_id) {
			isOnBtn = false;
			return;
		}

		if(this.ageId != progress.age_id) {
			if(this.isShowMainland) {
				this.ageRingGroup.SetActive(progressAgeId > 1);
			}
			this.isAgeRotation = true;
			this.oldAgeId = this.ageId;
			this.ageId = progress.age_id;
			this.AgeRotation(()=>{
				if(this.isShowMainland) {
					this.changeMainlandLabel.text = "ワールドマップへ";
					this.selectWorldsGroup.gameObject.SetActive(false);
					this.isShowMainland = false;
				}
				// The layout is rebuilt at once, but the camera and arrow wait for the new texture
				// to load.
				if(this.mainlandId != progress.mainland_id) {
					this.mainlandId = progress.mainland_id;
					gdm.lastMainlandStayIds[ageId - 1] = mainlandId;
					gdm.Save();
					this.worldDungeons[ageId - 1].HideDungeon();
					this.ConstructDungeon();
					SetWorldTex(()=> {
						SetMoveCam (worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id));
						Vector3	pos = worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id);
						pos.y += 170.0f;
						this.selectDungeonArrow.transform.localPosition = pos;
						this.worldDungeons[ageId - 1].DungeonCheckAnim(mainlandId, progress.dungeon_id);
					});
				}
				else {
					SetMoveCam (worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id));
					Vector3	pos = worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id);
					pos.y += 170.0f;
					this.selectDungeonArrow.transform.localPosition = pos;
					this.worldDungeons[ageId - 1].DungeonCheckAnim(mainlandId, progress.dungeon_id);
				}
			});
		}
		else {

			if(isShowMainland) {
				GoToProgressMainland (progress.mainland_id);
				time = 0;
				startPos = Vector3.zero;
				this.isOnBtn = false;
			}
			else if (mainlandId != progress.mainland_id) {
				ShowNewMainlandToNewDungeonEvent(progress.mainland_id, false);
				time = 0;
				startPos = Vector3.zero;
				this.isOnBtn = false;
			}
			else {
				// Start and end points for AutoMoveCam; the start is the current view, stored
				// negated like SetMoveCam.
				target = worldDungeons[ageId - 1].GetDungeonPos(mainlandId, progress.dungeon_id);
				targetX = -worldScroll.transform.localPosition.x;
				targetY = -worldScroll.transform.localPosition.y;
				isAutoMove = true;
				time = 0;
				startPos = Vector3.zero;
				SetTexWorldDrag(false);
				this.isOnBtn = false;
				this.isPlayCheckAnim = true;
				this.progressDungeonId = progress.dungeon_id;
			}
		}
	}

	/// <summary>
	/// After the fade-out, a quest with no story starts solo at once. Otherwise the Story scene
	/// loads with isFromWorldBattleStory set, and its end callback reloads this scene, where Start
	/// launches the battle.
	/// </summary>
	public void OnChallengeQuest () {
		if(isOnBtn) {
			return;
		}
		isOnBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		fade.FadeOut(0.5f, () => {
			if(gdm.storyStartId == 0){
				gdm.isFromWorld = false;
				QuestActionSoro();
			}
			else {
				gdm.isFromWorldBattleStory = true;
				gdm.storyEndCallback = () => {
					gdm.storyStartId	= 0;
					gdm.scenarioName	= string.Empty;

					SceneControl.Load(SceneType.World, true);
				};
				var	master = SingletonMonoBehaviour<MasterDataManager>.Instance.GetScenarioData(gdm.storyStartId);
				if(master != null) {
					gdm.scenarioName	= master.scenario_name;
				}
				SceneControl.Load(SceneType.Story, true);
			}
		});
	}

	/// <summary>
	/// Marks the return so the quest window reopens after the battle. It needs the offline mode set
	/// in Start; when online it logs and stops.
	/// </summary>
	void QuestActionSoro () {
		gdm.isFromWorldBattle = true;
		if(PhotonNetwork.offlineMode == false) {
			Debug.Log("<color=red>PhotonNetwork.offlineMode : true 想定外</color>");
			return;
		}
		this.isMulti = false;
		BattleSetting();
	}

	int			isRoomOpen;

	public void OnOpenRoomButton() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// The room type is stored as an int and later written to the room properties.
		this.isRoomOpen = (int)GameCore.RoomType.Open;
		NextMultiRoomCreate();
	}
	
	public void OnFriendRoomButton() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.isRoomOpen = (int)GameCore.RoomType.Friend;
		NextMultiRoomCreate();
	}
	
	public void OnCloseRoomButton() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.isRoomOpen = (int)GameCore.RoomType.Close;
		NextMultiRoomCreate();
	}
	
	int multi_room_id;
	/// <summary>
	/// Registers a room with the server and keeps its room_id, then fades out and starts the Photon
	/// setup. On error nothing happens, and the retry hook posts again.
	/// </summary>
	void NextMultiRoomCreate() {
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResRoomCreate>("room/create/", ()=> {
			var req = new ReqRoomCreate();
			req.user_id = gdm.UserId;
			
			return JsonUtility.ToJson(req);
		}, (res)=> {
			multi_room_id = res.room_id;
			
			fade.FadeOut(0.5f, () => {
				isMulti = true;
				gdm.isFromWorld = false;
				BattleSetting();
			});
		}, (_error)=> {
		}, ()=> {
			NextMultiRoomCreate();
		});
	}
	
	bool isCreateRoomStart;
	int _waitCount = 0;
	int _wait = 0;

	bool isMulti;
	/// <summary>
	/// Multiplayer reconnects to Photon online, and room creation continues in OnJoinedLobby. Solo
	/// creates a room in offline mode, which leads to OnJoinedRoom.
	/// </summary>
	void BattleSetting(){

		Debug.Log("++ BattleSetting");

		if(isMulti == true) {
			PhotonNetwork.Disconnect();
			PhotonNetwork.offlineMode = false;
			PhotonNetwork.ConnectUsingSettings("v0.2");
			SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
		}
		else {
			// ソロの場合
			PhotonNetwork.CreateRoom("Soro_Room_" + gdm.UserId.ToString());
		}
	}

	/// <summary>
	/// A non-empty "GoJoinMultiRoomStart" preference makes this and the other Photon callbacks here
	/// do nothing.
	/// </summary>
	void OnJoinedLobby() {

		var go = PlayerPrefs.GetString("GoJoinMultiRoomStart");
		if(!string.IsNullOrEmpty(go)) {	// 抜けの動作に
			return;
		}

		Debug.Log("<color=lime>OnJoinedLobby</color>");
		if(isMulti == true) {
			// 待機数で回っているループ服止める
			this._waitCount = 0;

			// The retry count resets, so each lobby join gets its own ten attempts.
			isCreateRoomStart = true;
			StartCoroutine(IE_CreateRoom());
		}
	}

	void OnLeftLobby() {

		var go = PlayerPrefs.GetString("GoJoinMultiRoomStart");
		if(!string.IsNullOrEmpty(go)) {	// 抜けの動作に
			return;
		}
		
		Debug.Log("<color=red>OnLeftLobby</color>");
		
		if(this.isCreateRoomStart) {
			this.isCreateRoomStart = false;
		}
	}
	
	/// <summary>
	/// After 0.5 s, looks for a listed room whose userId property matches this user, skipping names
	/// that start with "Arena". If none is found, it creates a room for up to 4 players with TTLs
	/// from gdm; otherwise it waits and retries.
	/// </summary>
	IEnumerator IE_CreateRoom() {

		yield return new WaitForSeconds(0.5f);

		bool	isMyRoom = false;

		var rooms = PhotonNetwork.GetRoomList();
		if(rooms.Length > 0) {
			foreach(var room in rooms) {
				if(room.name.Substring(0, 5) == "Arena") {
					continue;
				}

				var properties = room.customProperties;
				if(properties != null) {
					if(properties["userId"].ToString() == SingletonMonoBehaviour<GameDataManager>.Instance.UserId.ToString()) {
						isMyRoom = true;
						break;
					}
				}
			}
		}

		if(!isMyRoom) {
			SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			PhotonNetwork.autoCleanUpPlayerObjects = false;
			RoomOptions	ro = new RoomOptions();
			ro.isOpen	= true;
			ro.isVisible = true;
			ro.maxPlayers = 4;
			ro.PlayerTtl = gdm.multiPlayerTTL;
			ro.EmptyRoomTtl = gdm.multiEmptyTTL;

			Debug.Log("gdm.multiPlayerTTL : " + gdm.multiPlayerTTL + " | gdm.multiEmptyTTL : " + gdm.multiEmptyTTL);
			Debug.Log("PlayerTtl : " + ro.PlayerTtl + " | EmptyRoomTtl : " + ro.EmptyRoomTtl);

			gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
			var	unitFormation	= gdm.unitFormation.GetFormation();

			ro.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { 
				{"userId", gdm.UserId.ToString()},
				{"mainUnitId", unitFormation[0].unit_id.ToString()},
				{"userName", gdm.user.data.nickname.ToString()},
				{"userLevel", gdm.user.data.level.ToString()},
				{"eventId", gdm.selectQuest.event_id.ToString()},
				{"worldId", gdm.selectQuest.world_id.ToString()},
				{"dungeonId", gdm.selectQuest.dungeon_id.ToString()},
				{"questId", gdm.selectQuest.quest_id.ToString()},
				{"dungeonName", (gdm.selectDungeon != null) ? gdm.selectDungeon.name : string.Empty},
				{"isOpenRoom", this.isRoomOpen.ToString()},
				{"roomId", multi_room_id.ToString()},
				{"isRoomActive", "1"}
			};
			// These keys are published to the lobby room list, so other clients can read them
			// without joining.
			ro.customRoomPropertiesForLobby = new string[]{
				"userId",
				"mainUnitId",
				"userName",
				"userLevel",
				"eventId",
				"worldId",
				"dungeonId",
				"questId",
				"dungeonName",
				"isOpenRoom",
				"roomId",
				"isRoomActive"
			};
			// Room id and type are kept in gdm for the matching scene.
			gdm.selectRoomId = multi_room_id;
			gdm.selectRoomType = this.isRoomOpen;

			isMulti = true;
			PhotonNetwork.offlineMode = false;
			Debug.Log("<color=lime>PhotonNetwork.CreateRoom</color>");
			
			PhotonNetwork.CreateRoom("Multi_Room_" + gdm.UserId.ToString(), ro, null);
		}
		else {
			_wait = 30;
			StartCoroutine(IE_CheckWait());
		}
	}

	/// <summary>
	/// Waits 30 frames per attempt and gives up after 10: it shows a dialog, returns to offline
	/// mode and fades back in.
	/// </summary>
	IEnumerator IE_CheckWait() {
		while(_wait != 0) {
			_wait--;
			yield return null;
		}
		this._waitCount++;
		if(this._waitCount >= 10) {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("ルームの作成に失敗しました\n時間をおいてから再度作成してください", ()=>{
			});
			PhotonNetwork.Disconnect();
			PhotonNetwork.offlineMode = true;
			
			SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			fade.FadeIn(0.5f, ()=> {
			});
			yield break;
		}
		StartCoroutine(IE_CreateRoom());
	}

	/// <summary>
	/// Multiplayer goes to the matching scene. Solo builds the battle party from the formation,
	/// leaving out slots whose unique_unit_id is 0 or less, adds the friend unit if one is set, and
	/// loads the battle.
	/// </summary>
	void OnJoinedRoom() {

		var go = PlayerPrefs.GetString("GoJoinMultiRoomStart");
		if(!string.IsNullOrEmpty(go)) {	// 抜けの動作に
			return;
		}

		Debug.Log("<color=lime>OnJoinedRoom</color>");
		gdm.loadBtlFriends = null;

		if(isMulti == true) {
			SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
			SceneControl.Load(SceneType.MultiMatching, true);
		}
		else {
			// soloでbattle setting作る
			gdm.battleUnits = new List<UnitData>();
			var		formations = gdm.unitFormation.GetFormation();
			foreach(var item in formations) {
				if(item.unique_unit_id <= 0) {
					continue;
				}
				UnitData	_unit = gdm.userUnit.GetUnitData(item.unique_unit_id);
				gdm.battleUnits.Add(_unit);
			}
			
			if(gdm.battleFriend != null) {
				gdm.battleUnits.Add(gdm.battleFriend);	// フレンドユニット
			}
			
			SingletonMonoBehaviour<GameDataManager>.Instance.battleMode = GameDataManager.BattleMode.Single;
			SceneControl.Load(SceneType.Battle, true);
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
		}
	}

	Action callbackMovieEnd;

	GameObject Dialog;

	/// <summary>
	/// Shows loading while the movie downloads, then starts playback. _callback is stored right
	/// away and invoked by MovieStop.
	/// </summary>
	private void ShowMovieTimetravel(Action _callback) {

		List<string> path = new List<string>();
		path.Add("Movie/timetravel");
		
		SingletonMonoBehaviour<LoadingManager>.Instance.Draw();
		AssetBundleManager.Instance.DownloadMovie(path, null, ()=> {
			SingletonMonoBehaviour<LoadingManager>.Instance.Destroy();
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);

			string	fileName = "timetravel.usm";
			StartCoroutine(IE_MovieStart(fileName));
		});

		this.callbackMovieEnd = _callback;
	}

	IEnumerator IE_MovieStart(string _fileName) {
		
		movieTexture.gameObject.SetActive(true);
		yield return null;
		
		// The file is played from the CriWare install path under "Movie".
		string		path = CriWare.installTargetPath + "/Movie/" + _fileName;
		
		Debug.Log("Movie Start : " + _fileName);
		this.movieFade.SetActive(true);
		movieTexture.player.SetFile(null, path);
		movieTexture.gameObject.GetComponent<UITexture>().alpha = 1f;
		movieTexture.Play();
		
		isMovieStart = true;
		// The cover stays up until the player reports Playing, is stopped or fails, and one more
		// frame passes, so the first movie frame is drawn before the cover is removed.
		while(isMovieStart && movieTexture.player.status != CriMana.Player.Status.Playing) {
			if(movieTexture.player.status == CriMana.Player.Status.Error) {
				MovieStop();
				break;
			}
			yield return null;
		}
		
		yield return null;
		this.movieFade.SetActive(false);
		
		// When the movie stopped before playing, no end watcher starts.
		if(isMovieStart)
			StartCoroutine(IE_MovieEndWait());
		yield return null;
	}
	
	/// <summary>
	/// Polls each frame until the player reports PlayEnd, then stops the movie.
	/// </summary>
	IEnumerator IE_MovieEndWait() {
		
		yield return null;
		
		while(movieTexture.player.status != CriMana.Player.Status.PlayEnd) {
			yield return null;
		}
		
		MovieStop();
	}

	/// <summary>
	/// Runs the stored end callback first, closes an open skip dialog, stops and hides the movie
	/// and restores the header and footer. It is reached from the movie end, a playback error or
	/// the skip confirmation.
	/// </summary>
	void MovieStop() {

		if(this.callbackMovieEnd != null) {
			this.callbackMovieEnd.Invoke();
		}

		if(this.Dialog != null) {
			Destroy(this.Dialog);
			this.Dialog = null;
		}
		
		movieTexture.Stop();
		movieTexture.gameObject.GetComponent<UITexture>().alpha = 0f;
		movieTexture.gameObject.SetActive(false);
		isMovieStart = false;

		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);
	}

	/// <summary>
	/// Asks for confirmation before stopping; choosing no leaves the movie playing.
	/// </summary>
	public void OnMovieSkipButton() {
		if(!isMovieStart) {
			return;
		}
		Dialog = SingletonMonoBehaviour<DialogManager>.Instance.Open("スキップしますか?", ()=>{
			// OK
			MovieStop();
		}, ()=>{
			// No
		});
	}

	/// <summary>
	/// Toggles between the dungeon view and the mainland selection view under a white fade, with
	/// the camera zooming out through IE_CamWorldFade.
	/// </summary>
	public void OnBtnChangeMainland() {
		if(isShowNewDungeon || isShowNewWorld) {
			return;
		}
		if(isOnBtn) {
			return;
		}
		isOnBtn	= true;
		isNotMove = true;
		Debug.Log("++ change mainland");

		fade.SetFadeColor(Color.white);
		fade.FadeOutIn(1f, ()=>{
			if(!isShowMainland) {
				changeMainlandLabel.text = "大陸へ戻る";
				this.ageRingGroup.SetActive(false);
				worldDungeons[ageId - 1].gameObject.SetActive(false);
				selectWorldsGroup.gameObject.SetActive(true);
				isShowMainland = true;
				// Entering the selection view centres on the current mainland and puts the arrow
				// 170 units above it.
				Vector3 pos = selectWorldsGroup.GetWorldPos(mainlandId);
				SetMoveCam(pos);
				pos.y += 170.0f;
				selectDungeonArrow.transform.localPosition = pos;
				selectDungeonArrow.SetActive(true);
			}
			else {
				changeMainlandLabel.text = "ワールドマップへ";
				this.ageRingGroup.SetActive(progressAgeId > 1);
				worldDungeons[ageId - 1].gameObject.SetActive(true);
				selectWorldsGroup.gameObject.SetActive(false);
				isShowMainland = false;
				// Leaving the selection view rebuilds the layout, since it may have changed while
				// the selection view was shown.
				worldDungeons[ageId - 1].HideDungeon();
				this.ConstructDungeon();
				SetTexWorldDrag(true);
			}
			camWorld.orthographicSize = 2f;
		}, ()=>{
			fade.SetFadeColor(Color.black);
			isOnBtn	= false;
			isNotMove = false;
		});
		StartCoroutine(IE_CamWorldFade());
	}

	/// <summary>
	/// True while the mainland selection view is shown instead of dungeons.
	/// </summary>
	bool	isShowMainland;

	/// <summary>
	/// Grows the orthographic size by 0.3 per frame for 25 frames, 7.5 in total.
	/// </summary>
	IEnumerator IE_CamWorldFade() {
		for(int i = 0; i < 25; i++) {
			camWorld.orthographicSize += 0.3f;
			yield return null;
		}
		yield return null;
	}
}

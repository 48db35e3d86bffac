/*
 * Runs the screen after a battle. On start it leaves the Photon session, writes the server's
 * battle result into the cached user, inventory, trophy and trust data, and refreshes the header.
 * The result windows then run as a chain of callbacks: the info window calls EndResultAction,
 * which opens the unit level-up window, and that window's completion goes to GoToFriendWindow.
 * GoToFriendWindow either shows a friend window or ends, and every exit reaches BattleResultEnd,
 * which picks the next scene. nowFriendCap and nowMaxLp keep the values from before the update so
 * another window can compare against them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル終了後の報酬ステート
/// </summary>
public class BattleResultSceneState : MonoBehaviour
{
	public BattleResultInfoWindow infoWindow;               // インフォメーション表示ウインドウ
	public BattleResultUnitLvUpWindow unitLvUpWindow;       // ユニット経験値増加ウインドウ
	public BattleResultAcceLvUpWindow acceLvUpWindow;       // アクセ経験値増加ウインドウ
	public BattleResultFriendWindow friendWindow;           // フレンド表示ウインドウ

	private GameDataManager gdm;                            // ゲームデータマネージャー
	private RespBattleResult resultData;					// リザルRespクラス
	private UIAtlas atlasUnitIcon;							// ユニットアイコンのアトラス

	/// <summary>
	/// Set in UpdateUserData just before max_friend_count is overwritten;
	/// BattleResultUserLvUpWindow shows a friend-cap increase only when the new cap exceeds it. The
	/// tutorial path never calls UpdateUserData, so there it stays 0.
	/// </summary>
	public int nowFriendCap;								// 遷移直前の最大フレンド数
	/// <summary>
	/// Old max stamina, saved in the same way just before max_lp is replaced.
	/// </summary>
	public ushort nowMaxLp;								// 遷移直前の最大スタミナ

	public GameObject accessoryInfo;						// アクセ詳細へのプレハブ

	/// <summary>
	/// 親の開始処理
	/// </summary>
	void Start ()
	{
		gdm = GameDataManager.Instance;
		atlasUnitIcon = gdm.unitListAtlas;
		
		InitResult();
	}

	/// <summary>
	/// 毎フレームごとの内部更新処理
	/// </summary>
	void Update ()
	{
	}

	/// <summary>
	/// アクセサリー詳細を開く
	/// </summary>
	/// <param name="_data"></param>
	public void OpenAcceInfo( AccessoryData _data, System.Action _callback )
	{
		Debug.Log("OpenAcceInfo");
		if( _data == null )
			return;
		
		// A null _data returns before anything is created; otherwise each call instantiates a new
		// detail view from the accessoryInfo prefab at the origin with unit scale.
		GameObject info = (GameObject)Instantiate( accessoryInfo, Vector3.zero, Quaternion.identity );
		info.transform.localScale = Vector3.one;
		AccessoryInfo acceInfo = info.GetComponent<AccessoryInfo>();
		acceInfo.SetFriend( _data );
		// The back button reports through the optional _callback; a null callback is simply not
		// invoked.
		acceInfo.backBtnCallback = () => {
			if( _callback != null )
				_callback();
		};
		acceInfo.gameObject.SetActive( true );
	}

	// バトルリザルト初期化
	void InitResult()
	{
		// The battle's Photon connection is closed and offline mode is enabled before the result
		// is applied, so the result screen runs without a room.
		PhotonNetwork.Disconnect();
		PhotonNetwork.offlineMode = true;

		resultData = SingletonMonoBehaviour<GameDataManager>.Instance.battleResultData;
		infoWindow.Set( resultData, atlasUnitIcon, EndResultAction );

		// Before the tutorial reaches MyPage, only level, gold and experience are written and the
		// header refreshed; the full update, including the saved previous caps, runs only from
		// MyPage onward.
		if( gdm.tutorialProgress < TutorialProgress.MyPage ) {
			// 更新
			gdm.user.data.level			= ( ushort )resultData.user_status.to_level;
			gdm.user.data.gold			= resultData.user_status.sz;
			// Experience is added as a delta, while level and gold are overwritten with the
			// server's absolute values; for example 1200 stored plus give_experience 300 gives
			// 1500.
			gdm.user.data.experience		+= ( uint )resultData.give_experience;

			HeaderFooterManager.Instance.UpdateLv();
			HeaderFooterManager.Instance.UpdateLife();
			HeaderFooterManager.Instance.UpdateGold();
			HeaderFooterManager.Instance.UpdateZeny();

		} else {
			UpdateUserData();
		}
	}

	/// <summary>
	/// ユーザーデータの更新
	/// </summary>
	void UpdateUserData()
	{
		// 更新
		gdm.user.data.level			= ( ushort )resultData.user_status.to_level;
		// nowFriendCap must be read before the next line replaces max_friend_count; in the other
		// order it would hold the new cap, and the level-up window would never see an increase.
		nowFriendCap				= gdm.user.data.max_friend_count;
		gdm.user.data.max_friend_count	= (ushort)resultData.user_status.friend_cap;
		gdm.user.data.gold			= resultData.user_status.sz;

		gdm.user.data.stone_count	= resultData.user_status.sg;
		gdm.user.data.free_stone_count = resultData.user_status.free_sg;

		gdm.user.data.experience	      += ( uint )resultData.give_experience;

		gdm.user.data.current_lp	= ( ushort )resultData.user_status.current_lp;
		nowMaxLp					= gdm.user.data.max_lp;
		gdm.user.data.max_lp		= ( ushort )resultData.user_status.max_lp;

		gdm.arena.status.bp		= resultData.user_status.arena_bp;

		// 結果返却アイテムの更新
		foreach( var item in resultData.battle_item_edit )
		{
			// Each battle item change is applied by its slot number, and the formation list is
			// rebuilt only once, after all changes are in.
			gdm.itemFormation.BattleItemExchangeResult( item.no, ( byte )item.item_id, item.item_count );
		}
		gdm.itemFormation.CreateFormationItemList();

		foreach( var dropItem in resultData.drop_item )
		{
			GetDropItemData( dropItem );
		}

		foreach( var bonus in resultData.trust_bonus_items )
		{
			foreach( var dropItem in bonus.bonus_items )
			{
				GetDropItemData( dropItem );
			}
		}
		// 進捗情報のアップデート
		Debug.Log( "<color=lime>resultData.event_progress_status.is_progress : </color>" + resultData.event_progress_status.is_progress );
		if( resultData.event_progress_status.is_progress == 1 )
		{
			gdm.progress.Update( resultData.event_progress_status.progress_id );
		}

		// トロフィーを獲得したかどうかの確認
		foreach( var trophy in resultData.trophy )
		{
			// For each trophy, the cached progress entries for its event, world, dungeon and quest
			// are searched for the same trophy_id and mission_id. Only clear_type 1 marks a match
			// cleared; any other value leaves it unchanged.
			var list = gdm.trophyProgress.GetTrophyProgressList( trophy.event_id, trophy.world_id, trophy.dungeon_id, trophy.quest_id );
			foreach( var prog in list )
			{
				if( trophy.trophy_id == prog.trophy_id && trophy.mission_id == prog.mission_id )
				{
					// クリアタイプ特殊処理
					if( trophy.clear_type == 1 )
					{
						prog.is_clear = 1;
					}
				}
			}
		}

		// A null trust list skips this step; each entry adds one ability to the ability box.
		if( resultData.trust != null )
		{
			foreach( RespBattleTrustGet get in resultData.trust )
			{
				gdm.abilityBox.AddTrustData( get.unique_id, get.ability_type, get.ability_id );
			}
		}

		HeaderFooterManager.Instance.UpdateLv();
		HeaderFooterManager.Instance.UpdateLife();
		HeaderFooterManager.Instance.UpdateGold();
		HeaderFooterManager.Instance.UpdateZeny();
	}

	/// <summary>
	/// Routes one drop record by item_type: 2 adds accessories, 1 adds units, 10 and 11 add trust
	/// abilities, 12 is ignored, and every other type goes to the item box. For the first four
	/// types, each non-empty comma entry of unique_ids is one instance id, read with int.Parse.
	/// </summary>
	void GetDropItemData( RespResultDropItem item )
	{
		// unique_ids is a comma list; empty entries are skipped, so a trailing comma such as
		// "5,6," adds two records.
		if( item.item_type == 2 )
		{
			string[] accessoryArray = item.unique_ids.Split(',');

			foreach( string str in accessoryArray )
			{
				if( str != string.Empty )
					gdm.userAccessory.AddData( item.item_id, int.Parse( str ), item.is_new == 1 );
			}
		}
		else if( item.item_type == 1 )
		{
			string[] uniqueArray = item.unique_ids.Split(',');
			foreach( string str in uniqueArray )
			{
				if( str != string.Empty )
					gdm.userUnit.AddData( item.item_id, int.Parse( str ), item.is_new == 1 );
			}
		}
		else if( item.item_type == 10 || item.item_type == 11 )
		{
			string[] uniqueArray = item.unique_ids.Split(',');
			foreach( string str in uniqueArray )
			{
				if( str != string.Empty )
				{
					// Type 10 maps to ability type 1 and type 11 to ability type 2; the parsed id
					// goes in the unique-id position and item_id is passed as the ability id.
					int type = ( item.item_type == 10 ? 1 : 2 );
					gdm.abilityBox.AddTrustData( int.Parse( str ), type, item.item_id );
				}
			}
		}
		else if( item.item_type == 12 )
		{
			// 処理なし
		}
		else
		{
			// For the remaining types an empty unique_ids adds nothing, and empty entries inside a
			// non-empty list are skipped.
			if( !string.IsNullOrEmpty( item.unique_ids ) )
			{
				string[] uniqueArray = item.unique_ids.Split(',');
				foreach( string str in uniqueArray )
				{
					if( str != string.Empty )
						gdm.itemBox.AddData( int.Parse( str ), item.item_id, ( byte )item.item_type, item.item_count, item.is_unique );
				}
			}
		}
	}


	/// <summary>
	/// ユニットのUPウインドウ（スルーの場合もあり）に移行
	/// </summary>
	void GoToUnitLvUpWindow()
	{
		unitLvUpWindow.gameObject.SetActive( true );
		unitLvUpWindow.Set( resultData, atlasUnitIcon, EndResultUnitLvUpAction );
	}
	void GoToAcceLvUpWindow()
	{		
	}
	/// <summary>
	/// Asks the server for the friend status of the given co-op players. On failure it goes
	/// straight to BattleResultEnd. On success it builds one detail record per returned player,
	/// drops null records and those with status 2, and opens the friend window only if any remain.
	/// The last argument re-sends the request with the same ids.
	/// </summary>
	void ConnectFriendStatus( List<uint> friend_ids )
	{
		Action<ResStatus> fail = ( ResStatus _res ) => {
			BattleResultEnd();
		};
		
		Action<ResFriendStatus> success = ( ResFriendStatus _res ) => {
			List<FriendDetailData> friends = new List<FriendDetailData>();
			
			foreach( ResFriendStatusValue v in _res.friends )
			{
				FriendDetailData data = ConstructFriend( v );
				if( data != null && data.status != 2 )
					friends.Add( data );
			}
			if( friends.Count <= 0 )
				BattleResultEnd();
			else
			{
				unitLvUpWindow.gameObject.SetActive( false );
				acceLvUpWindow.gameObject.SetActive( false );
				friendWindow.gameObject.SetActive( true );
				friendWindow.SetMulti( friends, atlasUnitIcon, EndResultFriendAction );
			}
		};
		
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResFriendStatus>(
			"friend/status",
			()=>{ 
				return JsonUtility.ToJson( 
				                          new ReqFriendStatus() {
					user_id = gdm.UserId,
					friend_ids = friend_ids
				}); },
			success,
			fail,
			() => { 
				ConnectFriendStatus( friend_ids ); }
			);
	}
	/// <summary>
	/// フレンドウインドウに移行
	/// </summary>
	void GoToFriendWindow()
	{
		// In multiplayer, each distinct other user in battleUnits is collected once; units owned
		// by 5, 7, 7 and self give [5, 7]. Otherwise the friend window opens only when a helper
		// was used and is not already a friend.
		if( gdm.battleMode == GameDataManager.BattleMode.Multi )
		{
			List<uint> friend_ids = new List<uint>();
			foreach( UnitData d in gdm.battleUnits )
			{
				if( d.userId != gdm.UserId && !friend_ids.Contains( d.userId) )
					friend_ids.Add( d.userId );
			}
			ConnectFriendStatus( friend_ids );
		}
		else if( gdm.battleFriendDetail == null )
			BattleResultEnd();
		else if( gdm.battleFriendDetail.status != (int)GameDataEnum.FriendState.FRIENDS )
		{
			unitLvUpWindow.gameObject.SetActive( false );
			acceLvUpWindow.gameObject.SetActive( false );
			friendWindow.gameObject.SetActive( true );
			friendWindow.Set( atlasUnitIcon, EndResultFriendAction );
		}
		else
			BattleResultEnd();
	}

	/// <summary>
	/// バトルリザルトの終了、次のシーンへの移行処理
	/// </summary>
	void BattleResultEnd()
	{
		// During the MyPage tutorial step the next scene is the prologue_2 story. Its end callback
		// restores the tutorial UI and then loads MyPage.
		if( SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress == TutorialProgress.MyPage )
		{
			SingletonMonoBehaviour<GameDataManager>.Instance.scenarioName		= "prologue_2";
			SingletonMonoBehaviour<GameDataManager>.Instance.storyEndCallback	= () => {
				SingletonMonoBehaviour<TutorialManager>.Instance.SetUiRoot( true ); // ここで透明化したUI達を再び透明化解除
				SceneControl.Load( SceneType.MyPage );
			};
			SceneControl.Load( SceneType.Story );
		}
		else
		{
			// マルチプレイヤーのリストをリセット
			gdm.multiPlayerUsersIds = new List<uint>();

			Debug.Log( "gdm.storyEndId " + gdm.storyEndId );
			// storyEndId 0 means no story follows, so multiplayer returns to MyPage and other
			// modes go to World.
			if( gdm.storyEndId == 0 )
			{
				if( SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi )
				{
					SceneControl.Load( SceneType.MyPage );
				}
				else
				{
					SceneControl.Load( SceneType.World );
				}
			}
			else
			{
				// A pending story plays before World. Its end callback clears storyEndId and
				// scenarioName, so the next result goes straight to a scene.
				gdm.storyEndCallback = () => {
					gdm.storyEndId		= 0;
					gdm.scenarioName = string.Empty;
					SceneControl.Load( SceneType.World );
				};
				
				MasterScenario.Param param = MasterDataManager.Instance.GetScenarioData( gdm.storyEndId );
				// If the scenario id is not in master data, scenarioName keeps its previous value
				// and the Story scene still loads.
				if( param != null )
				{
					gdm.scenarioName = param.scenario_name;
				}
				SceneControl.Load( SceneType.Story );
			}
		}
		
	}
	
	/// <summary>
	/// 終了演出アクション
	/// </summary>
	public void EndResultAction()
	{
		GoToUnitLvUpWindow();
		infoWindow.gameObject.SetActive( false );
	}
	/// <summary>
	/// ユニットUPウインドウ終了アクション
	/// </summary>
	public void EndResultUnitLvUpAction()
	{
		GoToFriendWindow();
	}
	/// <summary>
	/// アクセUPウインドウ終了アクション
	/// </summary>
	public void EndResultAcceLvUpAction()
	{
		GoToFriendWindow();
	}
	/// <summary>
	/// フレンドウインドウ終了アクション
	/// </summary>
	public void EndResultFriendAction()
	{
		BattleResultEnd();
	}

	/// <summary>
	/// フレンドの構築作成
	/// </summary>
	/// <param name="_data"></param>
	FriendDetailData ConstructFriend( ResFriendStatusValue _data )
	{
		// Builds a friend record from '@'-separated groups of comma fields, using only the first
		// group of each string. An empty values string yields null, which the caller skips.
		if( _data.values == string.Empty )
			return null;

		List<string[]> listUnit = new List<string[]>();
		List<string[]> listSkill = new List<string[]>();
		List<string[]> listUnitSphere = new List<string[]>();
		List<string[]> listAcceSphere = new List<string[]>();

		// ユニットデータ
		string[] unitArray = _data.values.Split('@');
		// スキルデータ、装飾品データを
		string[] skillArray = _data.options.Split('@');
		// ユニットスフィアデータ
		string[] unitSphereArray = _data.unit_sp.Split('@');
		// アクセサリースフィアデータ
		string[] acceSphereArray = _data.accessory_sp.Split('@');

		// データを,区切りで分けてそれぞれリストに代入
		foreach( string str in unitArray )
		{
			string[] array = str.Split(',');
			listUnit.Add( array );
		}

		foreach( string str in skillArray )
		{
			string[] array = str.Split(',');
			listSkill.Add( array );
		}

		foreach( string str in unitSphereArray )
		{
			string[] array = str.Split(',');
			listUnitSphere.Add( array );
		}

		foreach( string str in acceSphereArray )
		{
			string[] array = str.Split(',');
			listAcceSphere.Add( array );
		}

		// フレンド詳細情報を保持しているクラスを定義
		FriendDetailData data = new FriendDetailData();
		data.name = _data.names;
		data.comment = _data.comments;

		// Unit fields by position are unit id, unit level, user id, user level, play time, status
		// and s_id. Trust at index 7 is optional and defaults to 0 when the group has only seven
		// fields.
		string[] unit = listUnit[ 0 ];
		data.unitId = int.Parse( unit[ 0 ] );
		data.unitLv = int.Parse( unit[ 1 ] );
		data.userId = uint.Parse( unit[ 2 ] );
		data.userLv = int.Parse( unit[ 3 ] );
		data.playtime = long.Parse( unit[ 4 ] );
		data.status = byte.Parse( unit[ 5 ] );
		data.s_id = long.Parse( unit[ 6 ] );
		data.trust = unit.Length > 7 ? float.Parse( unit[ 7 ] ) : 0;
		Debug.Log( "userid " + data.userId + " s_id " + data.s_id );

		// スキルの格納
		string[] skill = listSkill[ 0 ];
		// The options group starts with skillNum. Indexes 1 to 4 each hold a skill type and id
		// joined by U+0001, indexes 5 and 6 hold the accessory id and level, and index 7 holds an
		// optional trust.
		data.skillNum = int.Parse( skill[ 0 ] );
		string[] skill1 = skill[ 1 ].Split( '\u0001' ); // ここを切る記号で強引に切ってます
		data.skillType1 = int.Parse( skill1[ 0 ] );
		data.skillId1 = int.Parse( skill1[ 1 ] );
		string[] skill2 = skill[ 2 ].Split( '\u0001' );
		data.skillType2 = int.Parse( skill2[ 0 ] );
		data.skillId2 = int.Parse( skill2[ 1 ] );
		string[] skill3 = skill[ 3 ].Split( '\u0001' );
		data.skillType3 = int.Parse( skill3[ 0 ] );
		data.skillId3 = int.Parse( skill3[ 1 ] );
		string[] skill4 = skill[ 4 ].Split( '\u0001' );
		data.skillType4 = int.Parse( skill4[ 0 ] );
		data.skillId4 = int.Parse( skill4[ 1 ] );

		// アクセサリ情報の格納
		data.accessoryId = int.Parse( skill[ 5 ] );
		data.accessoryLv = int.Parse( skill[ 6 ] );
		data.accessoryTrust = skill.Length > 7 ? float.Parse( skill[ 7 ] ) : 0;

		// スフィアの格納
		data.unitSphere = new List<int>();
		string[] unitSphere = listUnitSphere[ 0 ];
		// Sphere ids are read in order until the first empty field or 0, so "3,8,0,5" gives [3,
		// 8]; accessory spheres below follow the same rule.
		foreach( string str in unitSphere )
		{
			if( str == string.Empty )
				break;

			int num = int.Parse( str );
			if( num == 0 )
				break;
			data.unitSphere.Add( num );
		}

		data.acceSphere = new List<int>();
		string[] acceSphere = listAcceSphere[ 0 ];
		foreach( string str in acceSphere )
		{
			if( str == string.Empty )
				break;

			int num = int.Parse( str );
			if( num == 0 )
				break;
			data.acceSphere.Add( num );
		}
		return data;
	}
}

/*
 * Runs the loading screen: it checks four sets of asset bundles for updates, downloads them with
 * progress bars when any exist, then loads master data and icon atlases, settles any battle left
 * unfinished, and moves to the MyPage scene. While this runs it shows a carousel of tips built
 * from a master table, moved by flicks, arrows or a five-second timer, and on the first run it
 * plays an opening movie. Network and load steps chain through callbacks. Update polls isLoadEnd
 * and isMovie, so the scene change waits for both the loading work and the movie to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class LoadSceneState : MonoBehaviour
{
	//======================================================
	//----------- Structure local Class ------------
	//======================================================
	private class SlideData
	{
		/// <summary>
		/// Unit id of the tip; SetupDownload also uses it to load the image at Resources path
		/// Loading/Texture/&lt;id&gt;.
		/// </summary>
		public int id;
		public string name;
		public string message;
		/// <summary>
		/// UITexture object under charGrid that the center-on-child scrolls to when this slide
		/// becomes current.
		/// </summary>
		public GameObject charTexture;
		/// <summary>
		/// Page indicator object; SetNowPage moves imglight under the current slide's lamp.
		/// </summary>
		public GameObject lamp;

		/// <summary>
		/// Fills placeholder text such as "name3" and "message3" for id 3; SetupDownload then
		/// overwrites both with the table's title and desc.
		/// </summary>
		public SlideData( int id_ )
		{
			id = id_;
			name = "name" + id.ToString();
			message = "message" + id.ToString();
		}
	}
	//======================================================
	//----------- Constant and readonly ------------
	//======================================================
	private const float DragDiff = 0.2f;
	//======================================================
	//----------- private(property) ------------
	//======================================================
	private List<SlideData> slideDataList = new List<SlideData>();
	/// <summary>
	/// Holds the realtime at the last slide change, not an elapsed time; AutoSlideTips subtracts it
	/// from the current realtime.
	/// </summary>
	private float countStatedSlideTime = 0f;								//自動スライド開始からの経過時間計測用
	private const float limitSlideTime = 5f;								//自動スライド切り替え猶予時間
	//======================================================
	//----------- public(インスペクター上で設定) ------------
	//======================================================
	public Camera thisCamera;
	public GameObject loadUIRoot;
	public GameObject noUIRoot;
	public UILabel lblProgressCnt;
	public UISlider	progressBar;
	public UILabel lblLoading;
	public UISprite imgProgressBar;
	public UISprite imgProgressBarMin;
	public UILabel lblProgressFileCnt;
	public GameObject movieRootGroup;
	public CriManaMovieMaterial manaMovieMaterial;
	public GameObject movieFade;
	public UISprite imgProgressBarMini;
	public UISprite imgProgressBarMiniMin;
	public UILabel lblProgressFileCntMini;
	public Transform imglight;
	/// <summary>
	/// Sum of the four update dictionary counts taken in Start, used as the denominator in
	/// UpdateProgress; it is above zero whenever a download has been started.
	/// </summary>
	int listCnt = 0;
	/// <summary>
	/// Width and height in pixels given to every tip image.
	/// </summary>
	private int textureSize = 512;

	private GameDataManager gdm = default( GameDataManager );
	/// <summary>
	/// Index into slideDataList; OnLeftButton and OnRightButton wrap it at both ends.
	/// </summary>
	private int nowIndex = 0;   //現在のインデックス
	/// <summary>
	/// Touch x positions are world coordinates taken through thisCamera, so DragDiff is measured in
	/// world units.
	/// </summary>
	private float start = 0f;   //タッチした位置
	private float end = 0f;     //終わりの位置
	/// <summary>
	/// True while a slide change is animating; the buttons set it, and CenterCallback or the end of
	/// the text fade clears it. While true, no new slide can start.
	/// </summary>
	private bool isMove = false;
	public GameObject battleRestartDialog;
	public UIGrid lampGrid;
	public GameObject lampOrigin;
	public GameObject charTextureOrigin;
	public UICenterOnChild center;
	public UIGrid charGrid;
	public Animator Arrows;
	public GameObject RightArrowLamp;
	public GameObject LeftArrowLamp;
	public UILabel lblTitle;
	public UILabel lblMessage;
	public GameObject messageGroup;
	//======================================================
	//----------- private ------------
	//======================================================
	bool isMoved = false;
	[SerializeField]
	private bool isLoad = false;
	[SerializeField]
	private bool isLoadEnd = false;
	[SerializeField]
	private bool isMovie = false;
	[SerializeField]
	private bool isTutorialEnd = false;
	private bool isFadeOut = true;
	/// <summary>
	/// Guard so TitleLoad, which Update may call every frame, runs its body once.
	/// </summary>
	private bool isTitleLoad = false;
	/// <summary>
	/// Text of BattleLog.csv read by GetBattleLogToCsv and sent with a normal retire; it stays null
	/// if the file was never found.
	/// </summary>
	private string btlLog;
	//======================================================
	//----------- Unity method ------------
	//======================================================
	void Awake()
	{
		// Cached once; later callbacks read the user id and the flags through it.
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// On the opening run, the movie plays over the loading screen and the loading BGM is held
		// until MovieStop.
		if ( gdm.isOpning )
		{
			isMovie = true;
			isTutorialEnd = true;

			SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf( false );
			SingletonMonoBehaviour<TutorialManager>.Instance.Destroy();

			movieRootGroup.SetActive( true );
			MovieStart( "op.usm" );
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( "system" , "loading" );
		}

		// Starts the auto-slide clock here, so the first automatic slide comes five seconds after
		// Awake.
		countStatedSlideTime = Time.realtimeSinceStartup;
		StartCoroutine( AutoSlideTips() );
	}

	//======================================================
	//----------- Private method ------------
	//======================================================
	void Start()
	{
		// The data is cleared before the four update checks, so the counts below reflect only this
		// check.
		AssetBundleManager.Instance.DataClear();

		AssetBundleManager.Instance.CheckUpdateBundle();
		AssetBundleManager.Instance.CheckUpdateSoundBundle();
		AssetBundleManager.Instance.CheckUpdateVoiceBundle();
		AssetBundleManager.Instance.CheckUpdateMovieBundle();
		// Totals the four update dictionaries, e.g. 3 bundles, 2 sounds, 0 voices and 1 movie give
		// 6.
		listCnt = AssetBundleManager.dicUpdateBundle.Count;													//一つ
		listCnt += AssetBundleManager.dicSoundUpdate.Count;													//二つ
		listCnt += AssetBundleManager.dicVoiceUpdate.Count;													//三つ
		listCnt += AssetBundleManager.dicMovieUpdate.Count;													//四つ


		Debug.Log( "updateBundleList.Count : " + AssetBundleManager.dicUpdateBundle.Count );				//一つ
		Debug.Log( "updateSoundList.Count : " + AssetBundleManager.dicSoundUpdate.Count );					//二つ
		Debug.Log( "updateVoiceList.Count : " + AssetBundleManager.dicVoiceUpdate.Count );					//三つ
		Debug.Log( "dicUpdateMovieBundle.Count : " + AssetBundleManager.dicMovieUpdate.Count );			//四つ

		isMove = false;
		isLoad = listCnt > 0;
		if ( isLoad )
		{
			Debug.Log( "更新あり" );
			SetupDownload();
			loadUIRoot.SetActive( true );
			noUIRoot.SetActive( false );
			// Progress, completion and errors all come back through DownloadProgress.
			AssetBundleManager.Instance.DownLoadAllAssets( DownloadProgress );
		}
		else
		{
			Debug.Log( "更新なし" );
			loadUIRoot.SetActive( false );
			noUIRoot.SetActive( true );
			// With no updates, the download UI is skipped and the flow goes straight to master
			// data and then atlas loading.
			MasterDataManager.Instance.LoadData( () =>
			{
				StartCoroutine( LoadAssetBundleToAtlasIcon() );
				return;
			} );
		}

		DateTime nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime();
		// Drops the time of day; with a 14:30 reading, nextDay becomes the following midnight,
		// stored as Unix seconds cast to int.
		DateTime nowDay = new DateTime( nowTime.Year , nowTime.Month , nowTime.Day );
		DateTime nextDay = nowDay.AddDays( 1 );
		int listTimeStamp = (int)SingletonMonoBehaviour<GameTimeManager>.Instance.DateTimeToUnixTime( nextDay );

		Debug.Log( "PlayerPrefs.SetInt NextDayToTitleTime " + listTimeStamp );
		PlayerPrefs.SetInt( "NextDayToTitleTime" , listTimeStamp );
		PlayerPrefs.Save();

	}


	/// <summary>
	/// タイトルやライブラリのダウンロード準備
	/// </summary>
	private void SetupDownload()
	{
		// Titleのセットアップ
		MasterLoading mit = Resources.Load<MasterLoading>( "Loading/MasterData/master_loading" );
		// Each table row becomes one slide, in table order.
		List<MasterLoading.Param> loadingParamList = mit.param.ToList();

		foreach( MasterLoading.Param param in loadingParamList )
		{
			SlideData sd = new SlideData( param.unit_id );
			sd.id = param.unit_id;
			sd.name = param.title;
			sd.message = param.desc;

			// Lampを生成する.
			GameObject lamp = Instantiate( lampOrigin , Vector3.zero , Quaternion.identity );
			lamp.transform.SetParent( lampGrid.transform );
			lamp.transform.localScale = Vector3.one;
			lamp.SetActive( true );

			sd.lamp = lamp;

			// Textureを生成する.
			UITexture texture = new GameObject( "Unit" + param.unit_id ).AddComponent<UITexture>();
			texture.transform.SetParent( charGrid.transform );
			texture.transform.localScale = Vector3.one;
			texture.width = textureSize;
			texture.height = textureSize;
			texture.gameObject.SetActive( true );

			sd.charTexture = texture.gameObject;

			slideDataList.Add( sd );
		}

		// BundleよりTextureをセットする予定だったがAssetBundleManager周りが整っていなかったのでResourcesに入れて読み込んでます.

		// Unit_idに紐づいた画像をセットする
		for( int i = 0; i < slideDataList.Count; i++ )
		{
			// A missing texture leaves that slide's UITexture without an image rather than
			// failing.
			Texture tex = Resources.Load<Texture>( "Loading/Texture/" + slideDataList[ i ].id.ToString() );
			if (tex != null)
            {
				// Image設定
				slideDataList[ i ].charTexture.GetComponent<UITexture>().mainTexture = tex;
			}

		}

		AssetBundleManager.Instance.ClearBundleDic();
		
		// バッチで情報が更新したタイミングで待たない様にこの記述を入れる.
		lampGrid.repositionNow = true;
		charGrid.repositionNow = true;

		// The spring strength equals the number of slides, so a list of 6 centers with strength 6.
		center.springStrength = slideDataList.Count;

		// デフォルトの情報を書き込む.
		lblTitle.text = slideDataList[ nowIndex ].name;
		lblMessage.text = slideDataList[ nowIndex ].message;

		// 一定間隔でループする.
		Arrows.Play( "ArrowsWait" );

		// isMove is false here, so TextFadeAnim does nothing and the labels keep the text just
		// written.
		SetNowPage();
	}

	void ConnectVersionUpdate( System.Action _callback )
    {
		// Only the value 1 sends the request; any other value runs the callback at once.
		if( gdm.assetVersionUpdate == 1 ) //アセットのバージョン更新あり
        {
			NetworkManager.Instance.PostConnect( "version/update_newest_version/" , () =>
			{
				ReqUpdateVersion req = new ReqUpdateVersion();
				req.user_id = gdm.UserId;
				req.is_asset = gdm.assetVersionUpdate;
				string json = JsonUtility.ToJson( req );

				return json;
			}
			, ( ResStatus _res ) =>
			{
				// The callback runs only on success; the error handler does not call it, so the
				// chain stops there.
				_callback?.Invoke();
			}
			, ( ResStatus _error ) =>
			{
			}
			, () =>
			{
				// The last delegate calls this method again, building and sending the whole
				// request anew.
				ConnectVersionUpdate( _callback );
			}
			);
		}
		else
        {
			_callback?.Invoke();
		}
	}
	void ConnectCheckBattleSession( System.Action<bool> _callback )
    {
		NetworkManager.Instance.PostConnect<ResCheckBattleSession>( "check_battle_session/check/" , () =>
		{
			ReqCheckBattleSession req = new ReqCheckBattleSession();
			req.user_id = gdm.UserId;
			string json = JsonUtility.ToJson( req );

			return json;
		}
		, ( ResCheckBattleSession res ) =>
		{
			// Passes the server's is_battling flag; the error handler below passes false instead,
			// treating failure as no battle.
			_callback( res.is_battling );
		}
		, ( ResStatus _error ) =>
		{
			_callback( false );
		}
		, () =>
		{
			ConnectCheckBattleSession( _callback);
		}
		);
	}

	/// <summary>
	/// バトル中断チェック
	/// </summary>
	private void CheckBattleInterruption()
    {
		Debug.Log( "++ CheckBattleInterruption" );
		ConnectVersionUpdate( () =>
		{
			Debug.Log( "++ VersionUpdate End" );
			// Checks run in this order: arena save, multi save, general save confirmed by the
			// server, then the player's battle_session_type. The first match decides, and only the
			// no-battle and cleared-save paths set isLoadEnd directly.
			if( BattleSaveDataManager.Instance.IsBattleDataToArena() )
			{
				Debug.Log( "アリーナバトルが途中で中断されました" );
				BattleSaveDataManager.Instance.BattleSaveDataClear();
				BattleRestartNo( true );
			}
			else if( BattleSaveDataManager.Instance.IsBattleDataToMulti() )
			{
				Debug.Log( "マルチバトルが途中で中断されました" );
				BattleSaveDataManager.Instance.BattleSaveDataClear();
				BattleRestartNo( false );
			}
			else if( BattleSaveDataManager.Instance.IsBattleSaveData() )
			{
				ConnectCheckBattleSession( ( _isBattling ) =>
				{
					if( _isBattling )
					{
						// Resume is offered only if the local save belongs to this user id;
						// otherwise the save is cleared and loading ends.
						if( BattleSaveDataManager.Instance.IsBattleSaveData( gdm.UserId ) )
						{
							battleRestartDialog.SetActive( true );
						}
						else
						{
							BattleSaveDataManager.Instance.BattleSaveDataClear();
							isLoadEnd = true;
						}
					}
					else
					{
						BattleSaveDataManager.Instance.BattleSaveDataClear();
						isLoadEnd = true;
					}
				}
				);
			}
			else if( gdm.playerInfo.battle_session_type > 0 )
			{
				BattleSaveDataManager.Instance.BattleSaveDataClear();
				// A session type of 3 goes to the arena retire, and any other positive type goes
				// to the normal retire.
				if( gdm.playerInfo.battle_session_type == 3 )
				{
					BattleRestartNo( true );
				}
				else
				{
					BattleRestartNo( false );
				}
			}
			else
			{
				isLoadEnd = true;
			}

			// These flags are reset right after a branch is chosen. Retire calls made inside the
			// branch have already copied them into locals, but a retire started later from the
			// restart dialog reads the reset values.
			PlayerPrefs.SetInt( "MultiBattleLeftRoom" , 0 );
			PlayerPrefs.SetInt( "ArenaBattleLeftRoom" , 0 );
			PlayerPrefs.SetInt( "BattleQuitApplication" , 0 );
			PlayerPrefs.Save();
		}
		);
	}

	void TitleLoad()
    {
		// タイトル読み込みは 'ダウンロード完了(=Complete)テキスト' の後に行われるので
		// ダウンロード完了テキストとエンドカットシーンの再生完了を待ってます
		// 再生終了シーン遷移処理に二重で掛からないようにしておく
		if( isTitleLoad ) return;
		isTitleLoad = true;
		// isTutorialEnd is only set on the opening-movie run, so only that run shows the
		// completion dialog before MyPage.
		if( isTutorialEnd )
        {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "ダウンロードが完了しました。" , () =>
			{
				GoToMyPage();
			}
			);
		}
		else
        {
			GoToMyPage();
		}
	}

	void GoToMyPage()
	{
		BattleSceneManager.isRestart = false;
		// The connecting indicator is shown while gdm.Construction rebuilds the basic data, then
		// removed before the scene load.
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
		// 基本情報の更新
		gdm.Construction();
		SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
		// デフォルトで[MyPage]に遷移
		SceneControl.Load( SceneType.MyPage, true );
	}

	public void BattleRestartYes()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_nomal" );
		gdm.Construction();
		battleRestartDialog.SetActive( false );
		// Marks the battle as a restart before loading the Battle scene, the reverse of
		// GoToMyPage.
		BattleSceneManager.isRestart = true;

		SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
		SceneControl.Load( SceneType.Battle , true );
	}

	private void ConnectRetireBattle()
	{
		// Read now into locals, so the request builder sends the values as they were when this
		// method was called.
		int leftRoom = PlayerPrefs.GetInt( "MultiBattleLeftRoom" , 0 );
		int taskKill = PlayerPrefs.GetInt( "BattleQuitApplication" , 0 );
		GetBattleLogToCsv();
		string apiAddress = "retire_battle/execute/";
		// A missing key yields "0", which is not empty, so GetEvent(0) still runs; only event_type
		// 6 switches the endpoint to raid/retire.
		string eventId = PlayerPrefs.GetString( "BattleEventId" , "0" );
		Debug.Log("eventId " + eventId);

		if( !string.IsNullOrEmpty( eventId ) )
		{
			MasterEvent.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent( int.Parse( eventId ) );

			if( param.event_type == 6 )
			{
				apiAddress = "raid/retire";
			}

		}

		NetworkManager.Instance.PostConnect<RespBattleRetire>( apiAddress , () =>
		{
			ReqBattleRetire req = new ReqBattleRetire();
			req.user_id = gdm.UserId;
			// Tab-joined flags, e.g. left room 1 and quit 0 give "1\t0".
			req.options = leftRoom.ToString() + "\t" + taskKill.ToString();
			req.log = btlLog;
			Debug.Log( "リタイア時のバトルログ " + req.log);

			return JsonUtility.ToJson( req );
		}
		, ( RespBattleRetire res ) =>
		{
			// On success, the local save and the log file are removed, the returned
			// battle_item_edit is kept in gdm, and loading is marked done.
			BattleSaveDataManager.Instance.BattleSaveDataClear();
			DeleteBattleLogToCsv();
			gdm.resBattleItemEdit = res.battle_item_edit;
			isLoadEnd = true;
		}
		, ( ResStatus _error ) =>
		{
		}
		, () =>
		{
			ConnectRetireBattle();
		}
		);
	}

    /// <summary>
    /// Leaves btlLog unchanged when the file does not exist.
    /// </summary>
    public void GetBattleLogToCsv()
    {
		string filePath = Application.persistentDataPath + "/" + "BattleLog.csv";
		if( System.IO.File.Exists( filePath ) )
        {
			string readTxt = System.IO.File.ReadAllText( filePath );
			btlLog = readTxt;
		}
	}

	public void DeleteBattleLogToCsv()
    {
		string filePath = Application.persistentDataPath + "/" + "BattleLog.csv";
		if( System.IO.File.Exists( filePath ) )
		{
			System.IO.File.Delete( filePath );
		}
	}

	private void ConnectPvpRetire()
	{
		// Like ConnectRetireBattle, but the request carries no battle log and no event endpoint
		// switch.
		int leftRoom = PlayerPrefs.GetInt( "ArenaBattleLeftRoom" );
		int taskKill = PlayerPrefs.GetInt( "BattleQuitApplication" );
		NetworkManager.Instance.PostConnect<ResStatus>( "pvp/retire/" , () =>
		{
			ReqBattleRetireArena req = new ReqBattleRetireArena();
			req.user_id = gdm.UserId;
			req.options = leftRoom.ToString() + "\t" + taskKill.ToString();

			string json = JsonUtility.ToJson( req );
			Debug.Log( "GoResltScene json=" + JsonUtility.ToJson( req ) );
			return json;
		}
		, ( ResStatus res ) =>
		{
			BattleSaveDataManager.Instance.BattleSaveDataClear();
			isLoadEnd = true;
		}
		, ( ResStatus _error ) =>
		{
		}
		, () =>
		{
			ConnectPvpRetire();
		}
		);
	}

	public void OnBtnRestartNo()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_back" );
		BattleRestartNo();
	}

	/// <summary>
	/// Closes the dialog and sends the normal retire by default, or the arena retire when asked.
	/// </summary>
	public void BattleRestartNo( bool _isArenaRetire = false )
	{

		battleRestartDialog.SetActive( false );

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		if(!_isArenaRetire)
        {
			ConnectRetireBattle();
        }
        else
        {
			ConnectPvpRetire();
        }
	}
	//======================================================
	//----------- Updateでの処理 ------------
	//======================================================

	void Update ()
	{
		// Touch is handled every frame; the scene change waits until loading has ended and no
		// movie is playing.
		TouchMove();
		if( isLoadEnd && !isMovie )
        {
			TitleLoad();
		}
	}
	//======================================================
	//----------- 外部から(数値が返ったら呼ばれる)読み込まれるメソッド郡(タパタパタパタパタパ) ------------
	//======================================================
	/// <summary>
	/// アセットバンドルダウンロード進捗
	/// </summary>
	/// <param name="_progress"></param>
	/// <param name="_bundleCnt"></param>
	/// <param name="_isComplete"></param>
	/// <param name="_error"></param>
	public void DownloadProgress( float _progress , int _bundleCnt , bool _isComplete , string _error )
	{
		// On error, the dialog's OK restarts the whole download, but this call still goes on to
		// the progress or completion branch below.
		if( !string.IsNullOrEmpty( _error ) )
		{
			Debug.Log( "<color=red>ダウンロードエラー : </color>" + _error );
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "ダウンロードに失敗しました。\n※通信環境の\nいい場所で実行してください。" , () =>
			{
				AssetBundleManager.Instance.DownLoadAllAssets( DownloadProgress );
			}
			);
		}

		if( !_isComplete )
		{
			UpdateProgress( _progress , _bundleCnt );
		}
		else
		{
			Debug.Log( "ダウンロード完了" );
			// gdm is saved before master data loads; the UI roots switch at once, while the atlas
			// load runs after the master data callback.
			gdm.Save();

			lblLoading.text = "COMPLETE";
			MasterDataManager.Instance.LoadData( () =>
			{
				StartCoroutine( LoadAssetBundleToAtlasIcon() );
				return;
			} );
			loadUIRoot.SetActive( false );
			noUIRoot.SetActive( true );
		}

	}

	private IEnumerator LoadAssetBundleToAtlasIcon()
    {
		// Waits one frame before requesting the atlas bundles.
		yield return null;

		// IconAtlasを読み込む.
		string[] bundleNames = new string[]
		{
			"Atlas/uniticon" ,
			"Atlas/accessories" ,
			"Atlas/itemIcon" ,
			"Atlas/skillicon" ,
			"Atlas/banner" ,
			"Atlas/mypagebanner" ,
			"Atlas/gachabanner" ,
		};
		// Seven bundles are requested, and on success atlases from five of them are stored in
		// GameDataManager before the battle check.
		AssetBundleManager.Instance.LoadAssetBundle( bundleNames , ( bool _isSuccess , string _error ) =>
		{
			if( _isSuccess )
			{
				// 各リストに際読み込んだAtltesを設定する.
				SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas = AssetBundleManager.Instance.GetAsset<GameObject>( "Atlas/uniticon" , "UnitIconAtlas.prefab" ).GetComponent<UIAtlas>();
				SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas = AssetBundleManager.Instance.GetAsset<GameObject>( "Atlas/accessories" , "Accessories.prefab" ).GetComponent<UIAtlas>();
				SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas = AssetBundleManager.Instance.GetAsset<GameObject>( "Atlas/itemIcon" , "ItemAtlas.prefab" ).GetComponent<UIAtlas>();
				SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas = AssetBundleManager.Instance.GetAsset<GameObject>( "Atlas/skillicon" , "SkillIconAtlas.prefab" ).GetComponent<UIAtlas>();
				SingletonMonoBehaviour<GameDataManager>.Instance.mypageBannerAtlas = AssetBundleManager.Instance.GetAsset<GameObject>( "Atlas/mypagebanner" , "MypageBanner.prefab" ).GetComponent<UIAtlas>();

				CheckBattleInterruption();

			}
			else
			{
				Debug.Log( "ロード失敗 : " + _error );
				// On failure, OK on the dialog starts this coroutine again from the top.
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "ダウンロードに失敗しました。\n※通信環境の\nいい場所で実行してください。" , () =>
				{
					StartCoroutine( LoadAssetBundleToAtlasIcon() );
				}
				);
			}
		}
		);
	}

	IEnumerator WaitForScene()
	{
		yield return new WaitForSeconds( 1f );
		CheckBattleInterruption();
	}
	//======================================================
	//----------- アセットバンドルのダウンロードが完了したらこの処理が走る(パタパタパタパタパタパタパタ) ------------
	//======================================================

	//====================================================================================
	//  UpdateProgress(現在のダウンロード数 , ダウンロードするファイルの件数)
	//====================================================================================
	public void UpdateProgress( float _progress , int _bundleCnt )
	{
		// Truncated to an integer, so 3 of 8 bundles gives 37.5, shown as 37%.
		int per = (int)( ( (float)_bundleCnt / (float)listCnt ) * 100f );
		lblProgressFileCnt.text = per + "%";
		lblProgressFileCntMini.text = per + "%";

		// Both ratios are clamped to 0..1 because they become x scales of the bars.
		float prog = (float)_bundleCnt / (float)listCnt;
		float progMin = _progress;

		if( prog < 0 )
		{
			prog = 0f;
		}

		if( prog > 1f )
		{
			prog = 1f;
		}

		if( progMin < 0 )
		{
			progMin = 0f;
		}

		if( progMin > 1f )
		{
			progMin = 1f;
		}

		// プログレスバーに反映
		imgProgressBar.transform.localScale = new Vector3( prog , 1 , 1 );
		imgProgressBarMin.transform.localScale = new Vector3( progMin , 1 , 1 );
		imgProgressBarMini.transform.localScale = new Vector3( prog , 1 , 1 );
		imgProgressBarMiniMin.transform.localScale = new Vector3( progMin , 1 , 1 );
	}

	//====================================================================================
	//  TouchMove
	//  トランプ系フリック処理
	//====================================================================================
	private void TouchMove()
	{

		TouchInfo touch = TouchUtil.GetTouch();

		if( touch == TouchInfo.Began )      //タップ開始
		{
			//始まりの位置を取っておく
			end = start = TouchUtil.GetTouchWorldPosition( thisCamera ).x;
			Arrows.speed = 0;
			RightArrowLamp.SetActive( true );
			LeftArrowLamp.SetActive( true );
		}

		if( touch == TouchInfo.Ended )      //タップ終了
		{
			// Releasing clears the positions and isMoved, so the next touch can trigger another
			// slide.
			start = 0f;
			end = 0f;
			isMoved = false;
			Arrows.speed = 1;
			RightArrowLamp.SetActive( false );
			LeftArrowLamp.SetActive( false );
		}

		// While a slide animates or this touch has already slid, drags are ignored, but Began and
		// Ended above still update the arrows.
		if( isMove )    //移動中の処理
		{
			return;
		}
		if( isMoved )
		{
			return;
		}
		if( touch == TouchInfo.Moved ) //移動距離
		{
			end = TouchUtil.GetTouchWorldPosition( thisCamera ).x;
			// Dragging left makes diff positive: start 1.0 and end 0.7 give 0.3, above 0.2, so the
			// next slide is shown; dragging right shows the previous one.
			float diff = start - end;
			if( diff > DragDiff ) //そもそも押している判定
			{
				OnRightButton();
				isMoved = true;
				RightArrowLamp.SetActive( false );
				LeftArrowLamp.SetActive( false );
			}
			if( diff < -DragDiff ) //そもそも押している判定
			{
				OnLeftButton();
				isMoved = true;
				RightArrowLamp.SetActive( false );
				LeftArrowLamp.SetActive( false );
			}
		}
	}
	//====================================================================================
	//  SetNowPage
	//  現在PICKUPページ設定
	//====================================================================================
	private void SetNowPage()
	{
		// Centers the current image; CenterCallback clears isMove once centering ends.
		center.CenterOn( slideDataList[ nowIndex ].charTexture.transform );
		center.onFinished = CenterCallback;

		// Moves the highlight onto the current lamp.
		imglight.SetParent( slideDataList[ nowIndex ].lamp.transform );
		imglight.localPosition = Vector3.zero;

		// 文字を入れ替えてFade演出をかける.
		TextFadeAnim();
	}

	//====================================================================================
	//  TextFadeAnim
	//  現在PICKUPページ文字処理
	//====================================================================================
	private void TextFadeAnim()
	{
		// Only runs during a slide change: fades the message group to 0 over 0.5 s, swaps in the
		// new texts, then fades back to 1.
		if( isMove )
		{
			TweenAlpha ta = TweenAlpha.Begin( messageGroup , 0.5f , 0f , 0f );
			EventDelegate.Set( ta.onFinished , () =>
			{
				lblTitle.text = slideDataList[ nowIndex ].name;
				lblMessage.text = slideDataList[ nowIndex ].message;
				TweenAlpha.Begin( messageGroup , 0.5f , 1.0f , 0f );

				EventDelegate.Set( ta.onFinished , () =>
				{
					Destroy( ta );
					// Clearing isMove here as well as in CenterCallback means whichever finishes
					// first allows the next slide.
					isMove = false;
				}
				);
			}
			);
		}
	}

	//====================================================================================
	//  CenterCallback
	//  画面外に外れた際にカレントPickupUnitを持ってくる処理
	//====================================================================================
	public void CenterCallback()
	{
		// Called by the center-on-child when centering finishes.
		isMove = false;
	}

	//====================================================================================
	//  AutoSlideTips
	//  タイマーを計測して一定の時間が経過したらスライドを勝手にする
	//====================================================================================
	private IEnumerator AutoSlideTips()
	{
		while( true )
		{
			float nowTime = Time.realtimeSinceStartup;			//現在の時間を取得
			// OnRightButton resets the clock only when it actually slides; if a slide is still
			// animating or there are no slides, this check fires again next frame.
			if( ( nowTime - countStatedSlideTime ) >= limitSlideTime )	//補足：経過時間が規定値（5秒）を超えたら右スライド
			{
				OnRightButton();
			}
			yield return null;
		}
	}

	//====================================================================================
	//  左処理
	//====================================================================================
	public void OnLeftButton()
	{
		if( slideDataList == null || slideDataList.Count == 0 )
		{
			return;
		}

		if( isMove )
		{
			return;
		}
		isMove = true;
		nowIndex--;
		// Wraps from the first slide to the last, e.g. index 0 in a list of 6 becomes 5.
		if( nowIndex < 0 )
		{
			nowIndex = slideDataList.Count - 1;
		}

		SetNowPage();

		// 計測開始
		countStatedSlideTime = Time.realtimeSinceStartup;
	}

	//====================================================================================
	//  右処理
	//====================================================================================
	public void OnRightButton()
	{
		if( slideDataList == null || slideDataList.Count == 0 )
		{
			return;
		}

		if( isMove )
		{
			return;
		}
		isMove = true;
		nowIndex++;
		// Wraps from the last slide back to 0.
		if( nowIndex >= slideDataList.Count )
		{
			nowIndex = 0;
		}

		SetNowPage();

		// 計測開始
		countStatedSlideTime = Time.realtimeSinceStartup;
	}

	// 全体フェードアニメーション関数
	private void FadeAll( float _duration , float _alpha , System.Action _callback = null )
	{
		// Tweens movieFade's alpha to _alpha over _duration seconds, then runs the callback and
		// removes the tween component.
		TweenAlpha ta = TweenAlpha.Begin( movieFade , _duration , _alpha , 0f );
		EventDelegate.Set( ta.onFinished , () =>
		{
			if( _callback != null )
			{
				_callback.Invoke();
			}
			Destroy( ta );
		} );
	}

	public void MovieStart( string moviePath )
	{
		// 関数名は適当につけてます
		StartCoroutine( IE_MovieStart( moviePath ) );
	}

	private IEnumerator IE_MovieStart( string movieName )
	{
		// The movie file is read from the Movie folder under CriWare.installTargetPath.
		string path = CriWare.installTargetPath + "/Movie/" + movieName;
		Debug.Log( "Movie Start : " + path );
		movieFade.SetActive( true );
		manaMovieMaterial.player.SetFile( null , path );
		manaMovieMaterial.gameObject.GetComponent<UITexture>().alpha = 1.0f;
		manaMovieMaterial.Play();
		// プレイヤーステータスを見ます。（アップデートの更新タイミング知ってるの内部関数だけなのでpollingです）
		while( manaMovieMaterial.player.status != CriMana.Player.Status.Playing && manaMovieMaterial.player.status != CriMana.Player.Status.Error )
		{
			// Polls each frame until the player is Playing or has failed; Error also ends the
			// wait.
			yield return null;
		}

		yield return null;

		SingletonMonoBehaviour<SoundManager>.Instance.StopBGMFade();
		// After the BGM fades, the overlay fades to 0 over one second to show the movie, and only
		// then the end-wait starts.
		FadeAll( 1,0, ()=> { StartCoroutine( IE_MovieEndWait() ); });
		yield return null;
	}

	private IEnumerator IE_MovieEndWait()
    {
		yield return null;
		// Polls until playback ends or fails, so an error also leads to MovieStop.
		while( manaMovieMaterial.player.status != CriMana.Player.Status.PlayEnd && manaMovieMaterial.player.status != CriMana.Player.Status.Error )
		{
			yield return null;
		}
		MovieStop();
	}

	private void MovieStop()
    {
		Debug.Log( "Movie End" );
		// Clearing the opening flag means a later Awake of this scene takes the normal path
		// without the movie.
		gdm.isOpning = false;
		manaMovieMaterial.Stop();
		// Fades the overlay back in over one second before hiding the movie group.
		FadeAll( 1,1, () => 
		{
			// Clearing isMovie lets Update call TitleLoad if loading has already ended.
			isMovie = false;
			movieRootGroup.SetActive( false );
			// The loading BGM resumes only if loading is still running.
			if( !isLoadEnd )
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( "system" , "loading" );
			}
		});
	}
}

/*
 * Builds and drives the gacha selection screen. SetupGachaData merges the master gacha table with
 * the server's list of open gacha ids into per-group entries split across two lists, which
 * GachaListView shows as banners. Tapping a banner fades out and instantiates a GachaView for that
 * group over the hidden list; the view's back callbacks or the header back button destroy it and
 * show the list again. Start can jump straight to a preselected gacha; otherwise it first loads
 * the pickup asset bundles and may then open a preselected group. The isBtn flag is shared by
 * banner taps and the back button so input is dropped while a transition runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaSceneState : MonoBehaviour {

	/// <summary> ガチャのタブ </summary>
	public enum GachaTabType {
		Rare = 0,				//!< レアガチャ
		Zeny,					//!< ゼニーガチャ
	}

	/// <summary> サーバーから返ってくるガチャの報酬の判定条件 </summary>
	public enum GachaAmountType {
		None = 0,
		Free = 1,			//!< 無課金ガチャ
		TollStone = 2,		//!< 課金石
		FreeStone = 3,		//!< 無課金石
		TollAndFree = 4,	//!< 課金石 + 無課金石
		FriendPoint = 5,	//!< フレンドポイント
		SkyZeny = 6,		//!< 青天の霹靂
		Ticket = 7			//!< チケット
	}

	/// <summary> 排出制限 </summary>
	public enum GachaDischargeItemType {
		None		= 0,
		UnitOnly	= 1,	//!< ユニットの排出のみ対象
		MaguOnly	= 2,	//!< まぐの排出のみ対象
		MaterialOnly= 3,	//!< 素材の排出のみ対象
		UnitMagu	= 4,	//!< ユニット+まぐの排出対象
		MaguMaterial= 5,	//!< まぐ+素材の排出対象
		UnitMaterial= 6,	//!< ユニット+素材の排出対象
		All			= 7,	//!< 全ての種類のアイテムの排出対象
	}


	/// <summary> ガチャ実行回数制限 </summary>
	public enum GachaLimitType {
		None		= 0,	//!< 実行回数制限なし
		Free		= 1,	//!< 無料
		Time		= 2,	//!< 時間制限
		DayOnce		= 3,	//!< 1日1回実行可能
		Stepup		= 4,	//!< 全てのガチャ毎にステップアップ回数制限
		OnceStepup	= 5,	//!< ガチャ毎にステップアップ回数制限
		Ticket		= 6		//!< チケット
	}

	public Fade						fade;						//!< フェードイン・アウト
	public GachaListView			gachaListView;				//!< ガチャリストビュー
	public GameObject				uiRoot;						//!< ルートUI
	/// <summary>
	/// Prefab cloned by ShowGachaView for each opened gacha; the live clone is tracked in
	/// showGachaView.
	/// </summary>
	public GameObject				gachaViewOrigin;			//!< ガチャビューのオリジナルプレハブ
	private GameObject				showGachaView;				//!< 選択時のガチャビュー
	public GameObject				sgButton;	//!< 1枚限定の新所持ガチャ

	/// <summary>
	/// Key 0 holds the groups that are not SkyZeny, and key 1 holds the SkyZeny groups; these keys
	/// match the numeric values of GachaTabType.Rare and Zeny. SetupGachaData replaces this
	/// dictionary each time it runs.
	/// </summary>
	private Dictionary<int, List<GachaListData>>	dicGacha = new Dictionary<int, List<GachaListData>>();	//!< ガチャリスト
	private GameDataManager			gdm;						//!< データマネージャー
	private byte					gachaId;					//!< ガチャID
	private GachaConfirmation		gachaConf;					//!< ガチャ確認画面
	private bool					isConfWindow	= false;	//!< ウィンドウ表示
	/// <summary>
	/// Unique pickup banner ids gathered by SetupGachaData; Start turns each one into a bundle path
	/// to load.
	/// </summary>
	private List<int>				gachaPickupIds	= new List<int>();			//!< ガチャのピックアップ
	private Dictionary<int, List<string>> dicBundle;					//!< 特定のガチャ以内で使用しているバンドル情報
	private GachaExecuteTime		gachaExecuteTimeZeny;		//!< ゼニー青天の霹靂ガチャ用実行情報
	private GachaExecuteTime		gachaExecuteTimeZenyMagu;	//!< ゼニーまぐガチャ用実行情報
	private bool					isShowFreeTime	= false;

	private Coroutine				gachaFreeTimerCoroutine;
	public bool						isAssetLoadSuccess	= false;	//!< バンドル

	/// <summary>
	/// True while a GachaView instance is shown; BackButton uses it to choose between closing that
	/// view and leaving the scene.
	/// </summary>
	private bool					isShowGacha		= false;
	/// <summary>
	/// Input lock, set by OnBannerClick and BackButton. It is cleared when ShowGachaView finishes
	/// or bails out, and when BackButton closes a view; while it is true, both entry points return
	/// at once.
	/// </summary>
	public bool				isBtn	=false;


	public Dictionary<int, List<GachaListData>> DicGacha { get { return dicGacha; } }

	//--------------------------------------------------------------
	/// <summary>unity message.</summary>
	private void Awake() {
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Gacha);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight(FooterType.Gacha);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(false);

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
		// Cached here because Start, SetupGachaData and the view callbacks all read it.
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}

	/// <summary>unity message.</summary>
	void Start () {
		this.SetupGachaData();
		// Must follow SetupGachaData so the list view receives the freshly built dictionary;
		// OnBannerClick becomes the banner tap handler.
		this.gachaListView.Setup(this.dicGacha, this.OnBannerClick, this.gdm.selectGachaType);

		// A preselected gacha bypasses the list. A ticket gacha opens only if at least one of its
		// ticket is held; otherwise the selection is dropped and the normal list flow continues,
		// while any other type opens directly. Opening directly returns before the pickup bundles
		// are requested, so isAssetLoadSuccess stays false on that path.
		if (this.gdm.selectGacha != null) {
			if (this.gdm.selectGacha.amount_type == (int)GachaAmountType.Ticket) {
				ItemData ticketData = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetItemData((int)ItemBoxDefine.ItemType.Ticket, this.gdm.selectGacha.ticket_id);
				if (ticketData != null && ticketData.count > 0) {
					ShowGachaView (this.gdm.selectGacha);
					this.gdm.selectGacha = null;
					return;
				} else {
					this.gdm.selectGacha = null;
				}
			} else {
				ShowGachaView (this.gdm.selectGacha);
				this.gdm.selectGacha = null;
				return;
			}
		}
			
		// ローディング開始
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

		// アセットバンドルのパスを作る
		List<string> assetBundles = new List<string>();
		// Builds one path per pickup id; for example, id 12 gives GachaPickup/gacha_pickup_12. The
		// Contains check keeps the array free of duplicates.
		foreach ( int id in this.gachaPickupIds ) {
			string assetName = "gacha_pickup_" + id;
			string assetPath = "GachaPickup/" + assetName;
			if ( !assetBundles.Contains( assetPath ) ) {
				assetBundles.Add( assetPath );
			}
		}

		// アセットバンドルのロード
		AssetBundleManager.Instance.LoadAssetBundle( assetBundles.ToArray(),
			( bool _isSuccess, string _error ) => {
				if ( _isSuccess ) {
					// ロード成功
					this.isAssetLoadSuccess	= true;

					// Once the bundles are ready, a preselected group id opens the matching entry
					// from whichever list holds it, then is reset to 0 so it is used only once.
					if(this.gdm.selectGachaGroupId > 0){

						foreach( GachaListData data in this.dicGacha[0] ){
							if( data.group_id == this.gdm.selectGachaGroupId){
								ShowGachaView(data);	
								break;
							}
						}
						foreach( GachaListData data in this.dicGacha[1] ){
							if( data.group_id == this.gdm.selectGachaGroupId){
								ShowGachaView(data);	
								break;
							}
						}
						this.gdm.selectGachaGroupId = 0;
					}

				}
				else {
					// ロード失敗
					Debug.Log( "<color=red>bundle load error : </color>" + _error );
				}
				// ローディング終了
				SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			} );

	}

	// Update is called once per frame
	void Update () {
	
	}



	/// <summary>
	/// ガチャリスト作成.
	/// </summary>
	public void SetupGachaData() {
		// ガチャのデータをサーバーから受け取った情報とマスターデータで作成.
		this.dicGacha = new Dictionary<int, List<GachaListData>>();
		// Reset so that pickup ids from an earlier build are not requested again.
		this.gachaPickupIds = new List<int>();

		List<GachaListData> gachaList = new List<GachaListData>();
		List<GachaListData> zenyGachaList = new List<GachaListData>();

		// Both keys are always added, even when their lists stay empty, so Start can index
		// dicGacha[0] and dicGacha[1] without checks.
		this.dicGacha.Add( 0, gachaList );
		this.dicGacha.Add( 1, zenyGachaList );

		// 現在のUnixタイムスタンプ
		long nowUnixTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();

		// サーバーから受け取った開催中のガチャ情報リストの取得.
		List<byte> dataOpenGacha = this.gdm.openGacha;

		// マスターデータからすべてのガチャを取得
		List<MasterGacha.Param> masterGachaList = SingletonMonoBehaviour<MasterDataManager>.Instance.master_gacha.param;

		// カテゴリ作成.
		Dictionary<int, GachaListData> categoryGomi = new Dictionary<int, GachaListData>();

		// マスターと取得したデータの整理.
		foreach ( MasterGacha.Param m_data in masterGachaList ) {
			// 時間での有効判定.
			if ( m_data.start_time <=  nowUnixTime && m_data.end_time >= nowUnixTime ) {
				// Only master rows whose time window includes now reach here, with both ends
				// inclusive. A group's first such row creates its entry and fixes its type, cost
				// and limit fields; later rows of the same group only add to gachaDatas.
				int tmpGroupId = m_data.gacha_group_id;

				// カテゴリの作成.
				if (categoryGomi.ContainsKey(tmpGroupId)) {
					GachaListData category = categoryGomi[tmpGroupId];
					// A row is added only if its gacha_id appears in the server's open list. The
					// break stops at the first match, so a repeated id does not add the row twice.
					foreach(byte oId in dataOpenGacha){
						if( oId == m_data.gacha_id ){
							category.gachaDatas.Add(m_data);
							break;
						}
					}
					continue;
				}

				GachaListData cdata = new GachaListData();
				// Set to 1 for SkyZeny and 0 otherwise, the same split used when filling dicGacha
				// below.
				cdata.gacha_type		= m_data.amount_type == (int)GachaAmountType.SkyZeny ? 1:0;
				cdata.group_id			= tmpGroupId;
				cdata.amount_type		= m_data.amount_type;
				cdata.currency_type		= m_data.currency_type;
				cdata.ticket_id			= m_data.ticket_id;
				cdata.discharge_item_type	= m_data.discharge_item_type;
				cdata.discharge_count_type	= m_data.discharge_count_type;
				cdata.limit_type		= m_data.limit_type;
				cdata.start_time		= m_data.start_time;
				cdata.end_time			= m_data.end_time;
				
				// このタブ毎のガチャID一覧を作る
				cdata.gachaDatas = new List<MasterGacha.Param>();
				// The creating row goes through the same open-list check, so a group can exist
				// with an empty gachaDatas when none of its rows are open.
				foreach(byte oId in dataOpenGacha){
					if( oId == m_data.gacha_id ){
						cdata.gachaDatas.Add(m_data);
						break;
					}
				}

				// このタブのピックアップを取得
				cdata.pickup_banner_ids  = new List<int>();
				// Pickups are looked up by group id once per group, because this code runs only
				// for a group's first in-window row.
				List<MasterGachaPickup.Param> pickupList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaPickup(tmpGroupId);
				foreach ( MasterGachaPickup.Param pickup in pickupList ) {
					cdata.pickup_banner_ids.Add( pickup.pickup_banner_id );

					// ピックアップの画像をダウンロードする用に保存.
					if (!this.gachaPickupIds.Contains(pickup.pickup_banner_id)) {
						this.gachaPickupIds.Add( pickup.pickup_banner_id );
					}
				}

				// バナーデータ
				MasterGachaBannerList.Param bannerData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaBanner(tmpGroupId);
				// Without a banner row, banner_id, limitDisp and sort_priority keep their default
				// of 0.
				if (bannerData != null) {
					cdata.banner_id = bannerData.banner_id;
					cdata.limitDisp = bannerData.is_limit_disp;
					cdata.sort_priority = bannerData.sort_priority;
				}
				categoryGomi.Add( tmpGroupId ,cdata );
			}
		}

		// 辞書にデータを入れる
		foreach ( int id in categoryGomi.Keys ) {
			GachaListData data = categoryGomi[id];
			// Groups are split by the amount_type of the row that created them; for example, a
			// group whose first row has amount_type 6 goes to list 1.
			if ( data.amount_type == (int)GachaAmountType.SkyZeny ) {
				this.dicGacha[1].Add( data );
			}
			else {
				this.dicGacha[0].Add( data );
			}
		}
	}

	/// <summary>
	/// バナーをクリックした際の処理.
	/// </summary>
	/// <param name="_listData">List data.</param>
	public void OnBannerClick( GachaListData _listData ) {
		// Ignores taps while a transition is in progress. The lock is released by ShowGachaView,
		// which runs from the fade callback.
		if (this.isBtn) {
			return;
		}
		isBtn = true;

		fade.FadeOutIn( 0.4f, () => {
			ShowGachaView(_listData);				
		}, null);

	}

	private void ShowGachaView(GachaListData _listData){
		// Ticket draws with no ticket return early and clear isBtn, so banner taps and the
		// back button keep responding.
		if (_listData.amount_type == (int)GachaAmountType.Ticket) {
			ItemData ticketData = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetItemData((int)ItemBoxDefine.ItemType.Ticket, _listData.ticket_id);
			if (ticketData == null || (ticketData != null && ticketData.count <= 0)) {
				isBtn = false;
				return;
			}
		}

		// ガチャリストビューを非表示.
		this.gachaListView.gameObject.SetActive(false);
		
		// ガチャビューのインスタンス.
		GameObject gachaView = (GameObject)Instantiate( this.gachaViewOrigin, Vector3.zero, Quaternion.identity );
		// Assigning transform.parent keeps the world transform, so the scale is reset to one after
		// parenting under uiRoot.
		gachaView.transform.parent		= this.uiRoot.transform;
		gachaView.transform.localScale	= Vector3.one;
		gachaView.SetActive( true );

		// ガチャビューのセットアップ
		GachaView gachaViewCom = gachaView.GetComponent<GachaView>();
		gachaViewCom.Setup( _listData );
		// ガチャリストへ戻る.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.hf.oneTimeCallback = () => {
			this.gdm.selectGacha = null;
			if ( this.gachaListView != null ) {
				this.gachaListView.gameObject.SetActive( true );
				Destroy( this.showGachaView );
			}
			this.isShowGacha = false;
		};

		gachaViewCom.callbackBack = () => {
			this.gdm.selectGacha = null;
			if ( this.gachaListView != null ) {
				this.gachaListView.gameObject.SetActive( true );
				Destroy( this.showGachaView );
			}
			this.isShowGacha = false;
		};

		// singletonだとオブジェクトが残るので名前空間で持っておく.
		showGachaView = gachaView;

		// isBtn is cleared last, so a banner tap or back press is accepted only after the view is
		// fully set up.
		this.isShowGacha = true;
		isBtn=false;
	}

	/// <summary>
	/// 戻るボタンを押した際の処理
	/// </summary>
	public void BackButton() {

		// Leaving the scene keeps isBtn true, so further presses are ignored while MyPage loads;
		// closing a view clears it again.
		if(this.isBtn){
			return;
		}
		isBtn=true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_back" );
		// ガチャ詳細表示中なら戻る処理を1段階目の処理に戻す(アイテム一覧を閉じるようなもの)
		if ( isShowGacha ) {
			// When a gacha view is open, back only closes it and restores the list. This matches
			// the view's own back callbacks, except that gdm.selectGacha is left as it is.
			this.isShowGacha = false;
			this.isBtn = false;
			Destroy( this.showGachaView );
			this.gachaListView.gameObject.SetActive( true );
			return;
		}

		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight( FooterType.MyPage );
		SceneControl.Load( SceneType.MyPage, true );
	}
}

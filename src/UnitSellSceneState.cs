/*
 * Runs the unit selling screen. It lists owned units using the saved sell sort and filter, lets
 * the player tap units into a numbered selection of at most 50, and totals their sale gold.
 * Confirming queues the selection in the shared request on GameDataManager, hides those units,
 * credits the gold locally and hands ConnectSellUnits to SceneControl.callback; a long tap also
 * sends any pending request before the detail window opens. One isBtn flag blocks overlapping
 * back, sort, filter, sell and long-tap actions until the active dialog or window releases it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 魔者売却ステートマネージャ
/// </summary>
public class UnitSellSceneState : MonoBehaviour
{
	// サブ画面表示UI------------------------------------------------
	public GameObject uiRoot;			    // 全体UI

	public GameObject resetButton;			// リセットボタン
	public UILabel lblCnt;					// 現在選択中数
	public UILabel lblSellGold;				// 売却ゼニー数
	public FreeScrollGrid grid;				// 魔者一覧用グリッド
	
	[Header("----- ソート関連 -----")]
		public GameObject prefabUnitSortDialog;	// 「魔者ソートダイアログ」プレハブ
		public UILabel lblSort;					// ソート選択中アイテム
		public UISprite imgOrderType;			// ソート昇順・降順

	[Header("----- フィルター関連 -----")]
		public GameObject prefabUnitFilterDialog;	// 「魔者フィルターダイアログ」プレハブ
		public UISprite btnFilter;					// フィルター分け用アイコン

	public GameObject unitInfoWindow;		// 魔者詳細画面


	private GameDataManager gdm;			// GameDataManager

	private string[] sortName = new string[]	// ソートメニューの文字列
	{
		"No",
		"LV",
		"レアリティ",
		"コスト",
		"HP",
		"SP",
		"攻撃力",
		"防御力",
		"魔力",
		"速さ",
		"運",
		"入手",
	};

	/// <summary>
	/// Unique IDs of the current selection in tap order; each ID's position plus one becomes its
	/// cell's selectIndex. saleUnitData holds the matching UnitData in the same order.
	/// </summary>
	private List<int>		saleUnitList	= new List<int>();		// 売却する魔者のユニークIDリスト(追加)
	/// <summary>
	/// IDs already queued by AddReqSellUnit; IE_UpdateAllUnitList leaves them out when it rebuilds
	/// the list.
	/// </summary>
	private List<int>		compSaleUnitList = new List<int>();		// 売却が完了した魔者のユニークIDリスト
								
	private List<UnitData>	saleUnitData	= new List<UnitData>();	// 売却する魔者の情報リスト
	
	/// <summary>
	/// Cell data behind the grid; each entry's unitListIndex is its position here and is passed to
	/// the detail window.
	/// </summary>
	private List<UnitListData> unitList		= new List<UnitListData>();	// 魔者リスト情報

	/// <summary>
	/// Gold for the current selection; UpdateSaleInfo recomputes it, and AddReqSellUnit adds it to
	/// the user's gold.
	/// </summary>
	private int getGold = 0;						// 売却で手に入れ使用するゼニー数
	/// <summary>
	/// Gold captured in Awake and refreshed after each accepted sale. A rejected or failed sale
	/// request writes this value back, undoing the local credits not yet accepted.
	/// </summary>
	private long nowZeny;		// 現在のゼニー

	/// <summary>
	/// Once the selection holds this many units, taps no longer add, but deselecting still works.
	/// </summary>
	private readonly int sellLimitNum = 50;			// 売却できる最大個数

	private UIAtlas atlas;

	public Fade fade;							// フェードスクリプト
	public UIWidget widgetViewGroup;			// 売却画面
	public TweenAlpha taWidgetView;				// 魔者リスト情報の表示のtween
	public Transform listGroup;					// 魔者リスト部分
	public TweenPosition tpListGroup;

	/// <summary>
	/// Set by the guarded actions and cleared by their dialog or window callbacks.
	/// </summary>
	bool isBtn;

	// ステートマネージャ起動。
	void Awake()
	{
		// ヘッダー初期化
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.UnitSell);
		// 通常ヘッダー表示
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);

		// GameDataManager
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Read before any sale on this screen, so a failure on the first request restores the gold
		// the screen opened with.
		nowZeny = gdm.user.data.gold;
	}

	// 初期処理
	void Start()
	{
		grid.SetupItemCallback(UpdateSellInfo);
		grid.SetupItemCallbackLongTap(OnListItemLongTap);
		grid.InitData();

		InitNormalType();

		// Nothing is selected yet, so the clear button starts disabled.
		SetClearButton(0);

		// Returning from the Unit scene skips the fade-in and shows the screen fully visible at
		// once.
		if (SceneControl.OldScene != SceneType.Unit)
		{
			fade.FadeIn(0.35f);
		}
		else
		{
			fade.SetFadeAlpha(0.0f);
		}
	}

	// 更新処理
	void Update()
	{

	}

	void SetClearButton(int num)
	{
		// The button is enabled and opaque with at least one selection, and otherwise disabled at
		// half alpha.
		if (num > 0)
		{
			resetButton.GetComponent<UIButton>().enabled = true;
			resetButton.GetComponent<UISprite>().alpha = 1.0f;
		}
		else
		{
			resetButton.GetComponent<UIButton>().enabled = false;
			resetButton.GetComponent<UISprite>().alpha = 0.5f;
		}
	}

	// 通常売却画面の初期化
	void InitNormalType()
	{
		StartCoroutine(IE_CreateAllUnitList(gdm.sortFilter.SortTypeUnitSell));
	}

	// 魔者一覧リストを作る
	private IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
	{
		// ソート選択中アイテム
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		// フィルター状態
		btnFilter.spriteName = (gdm.sortFilter.FilterUnitSell.CheckFlagOn() == false) ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// 所持ユニットを取得する
		List<UnitData>	userUnitList = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);

		// フィルター処理
		userUnitList = gdm.userUnit.GetUnitListWithFilter(userUnitList, gdm.sortFilter.FilterUnitSell);

		// Unlike IE_UpdateAllUnitList, this neither clears the grid nor skips queued units; only
		// InitNormalType starts it.
		unitList.Clear();

		// 全ての魔者リストを作る
		foreach (var unit in userUnitList)
		{
			UnitListData uld = new UnitListData();
			uld.unitData = unit;
			uld.listType = UnitListData.UnitListType.UnitSell;
			uld.price = unit.GetSalePrice();
			uld.unitListIndex = unitList.Count;
			uld.sortData = _sortData;
			uld.isUpdate = true;
			unitList.Add(uld);
		}

		// ユニット一覧作成
		foreach (var ul in unitList)
		{
			grid.AddItem(ul);
		}

		grid.UpdateAllCellData();

		yield return new WaitForSeconds(0.05f);

		taWidgetView.PlayForward();
		tpListGroup.PlayForward();
	}

	// ユニットリスト更新(ソート同条件)
	private IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
	{
		// ソート選択中アイテム
		lblSort.text = _sortData.GetSortName();
		imgOrderType.spriteName = _sortData.GetOrderSpriteName();

		// フィルター状態
		btnFilter.spriteName = (gdm.sortFilter.FilterUnitSell.CheckFlagOn() == false) ? "filter_base" : "filter_base_active";
		btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

		// 所持ユニットを取得する
		List<UnitData>	userUnitList = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);

		// フィルター処理
		userUnitList = gdm.userUnit.GetUnitListWithFilter(userUnitList,  gdm.sortFilter.FilterUnitSell);

		unitList.Clear();

		// 売却済みのものを除く
		foreach (var unit in userUnitList)
		{
			// Find returns 0 when nothing matches, so the test below keeps a unit only if its ID
			// is not queued; this relies on unique IDs being above zero.
			int findFlag = compSaleUnitList.Find(p =>
			{
				return (p == unit.uniqueId) ? true : false;
			});

			if (findFlag <= 0)
			{
				UnitListData uld = new UnitListData();
				uld.unitData = unit;
				uld.listType = UnitListData.UnitListType.UnitSell;
				uld.price = unit.GetSalePrice();
				uld.unitListIndex = unitList.Count;
				uld.sortData = _sortData;
				uld.isUpdate = true;
				unitList.Add(uld);
			}
		}

		// Restores selection numbers on the rebuilt cells, e.g. selection [12, 40] gives unit 12
		// index 1 and unit 40 index 2; a selected unit hidden by the filter stays selected but has
		// no cell.
		int cntSale = 0;
		foreach (var saleId in saleUnitList)
		{
			cntSale++;
			foreach (var unit in unitList)
			{
				if (unit.unitData.uniqueId == saleId)
				{
					unit.selectIndex = cntSale;
					break;
				}
			}
		}

		// Removes the old cells first so the rebuilt list does not duplicate entries.
		grid.ClearItem();

		foreach (var ul in unitList)
		{
			grid.AddItem(ul);
		}

		grid.UpdateAllCellData( );

		yield return null;
	}

	// 魔者選択処理
	public void UpdateSellInfo(FreeCellData _data)
	{
		UnitListData ulItem = _data as UnitListData;
		if (ulItem == null)
		{
			return;
		}

		// A tap on a selected unit removes it; a tap on any other unit adds it unless the limit
		// has been reached.
		bool addCheck = true;
		foreach (var unit_uniqueId in saleUnitList)
		{
			if (unit_uniqueId == ulItem.unitData.uniqueId)
			{
				addCheck = false;
				saleUnitData.Remove(ulItem.unitData);
				// The break right after removal is required because the list is being enumerated;
				// continuing would make List<T> throw.
				saleUnitList.Remove(unit_uniqueId);

				// 表示データでもあれば更新
				UnitListData uld = unitList.Find(p =>
				{
					return (p.unitData.uniqueId == unit_uniqueId) ? true : false;
				});
				if (uld != null)
				{
					uld.selectIndex = 0;
					uld.isUpdate = true;
				}

				// Renumbers the remaining units, e.g. A=1, B=2, C=3 becomes A=1, C=2 after B is
				// removed.
				SetSaleNumber();
				UpdateSaleInfo();

				break;
			}
		}

		// With 50 selected, a new tap returns here before adding and before the grid refresh; a
		// deselection above has already dropped the count to 49, so it carries on.
		if (saleUnitList.Count >= sellLimitNum)
		{
			return;
		}

		if (addCheck == true)
		{
			// 売却する魔者リストに追加
			saleUnitData.Add(ulItem.unitData);
			saleUnitList.Add(ulItem.unitData.uniqueId);

			SetSaleNumber();
			UpdateSaleInfo();
		}

		grid.UpdateAllCellData( );
	}

	/// <summary>
	/// 魔者長押し処理
	/// </summary>
	/// <param name="_data">対象データ</param>
	public void OnListItemLongTap(FreeCellData _data)
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		UnitListData ulItem = _data as UnitListData;
		if (ulItem == null)
		{
			return;
		}

		// 詳細画面へ
		if ( gdm.reqSellUnits != null &&
			 gdm.reqSellUnits.units != null &&
			 gdm.reqSellUnits.units.Count > 0)
		{
			// A sale still queued in gdm.reqSellUnits is posted before the detail window opens.
			ConnectSellUnits( ()=>
			{
				ShowUnitInfo( ulItem );
			});
		}
		else
		{
			ShowUnitInfo(ulItem);
		}
	}

	/// <summary>
	/// 魔者の詳細表示
	/// </summary>
	/// <param name="ulItem"></param>
	private void ShowUnitInfo( UnitListData ulItem )
	{
		fade.FadeOutIn( 0.35f, ()=>
		{
			// Hides the list and moves it off to the right while the fade covers the screen;
			// IE_WaitToShowAnim brings it back later.
			widgetViewGroup.alpha = 0.0f;
			listGroup.transform.localPosition = new Vector3(700.0f, 0.0f, 0.0f);

			// プレハブUnitのインスタンスを作成する
			GameObject prefab = Instantiate<GameObject>(unitInfoWindow, Vector3.zero, Quaternion.identity);
			prefab.transform.localScale = Vector3.one;

			// インスタンス化したプレハブの頭に付いているUnitスクリプトを取得する
			UnitInfoWindow window = prefab.GetComponent<UnitInfoWindow>();
			window.Set(ulItem.unitData, unitList, ulItem.unitListIndex);
			window.isNonDestroy = true;
			window.backBtnCallback = () =>
			{
				isBtn = false;

				// プレイヤー情報を更新してデータを再計算しておく
				gdm.SetUpdateData();

				// The detail window may have locked a selected unit, so any locked unit is dropped
				// from the selection and the numbers and gold are recomputed.
				foreach (UnitListData cg in unitList)
				{
					// ロック不整合がある場合は情報を元に戻す。
					if (cg.unitData.isLock == true)
					{
						foreach (var unit_uniqueId in saleUnitList)
						{
							if (unit_uniqueId == cg.unitData.uniqueId)
							{
								saleUnitData.Remove(cg.unitData);
								// Breaks right after removal because saleUnitList is being
								// enumerated.
								saleUnitList.Remove(unit_uniqueId);

								cg.selectIndex = 0;
								cg.isUpdate = true;

								SetSaleNumber();
								UpdateSaleInfo();

								break;
							}
						}
					}

					cg.isUpdate = true;
				}

				grid.UpdateAllCellData( );

				fade.FadeOutIn(0.35f,
					()=>
					{
						Destroy(window.gameObject);
					},
					()=>
					{
						// 0.05秒待ってからアニメーション開始
						StartCoroutine( IE_WaitToShowAnim() );
					}
				);
			};
		});
	}

	private IEnumerator IE_WaitToShowAnim()
	{
		yield return new WaitForSeconds(0.05f);

		// Rewinds both tweens so they replay from the start: the list slides in over 0.3 s and the
		// view fades in over 0.6 s.
		tpListGroup.ResetToBeginning();
		tpListGroup.duration = 0.3f;
		tpListGroup.PlayForward();
		taWidgetView.ResetToBeginning();
		taWidgetView.duration = 0.6f;
		taWidgetView.PlayForward();
	}

	// 売却対象番号付け直し
	private void  SetSaleNumber()
	{
		// Numbers selected cells from 1 in saleUnitList order and flags them for redraw; callers
		// must reset deselected cells themselves.
		int cntSale = 0;
		foreach (var saleId in saleUnitList)
		{
			cntSale ++;
			foreach (var unit in unitList)
			{
				if (unit.unitData.uniqueId == saleId)
				{
					unit.selectIndex = cntSale;
					unit.isUpdate = true;
					break;
				}
			}
		}

		SetClearButton(saleUnitList.Count);
	}

	// ゼニー変動
	private void UpdateSaleInfo()
	{
		lblCnt.text = saleUnitList.Count.ToString();

		getGold  = 0;
		int unitSalePrice;
		foreach (var saleId in saleUnitList)
		{
			UnitData	unitd = gdm.userUnit.GetUnitData(saleId);

			// Price is GetSalePrice × level × the evolution modifier for the unit's type, rounded
			// up: e.g. 101 × 3 × 1.25 = 378.75 becomes 379.
			float unitSaleEvoMod = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitSaleEvoMod(unitd.unitType);
			unitSalePrice = Mathf.CeilToInt(unitd.GetSalePrice() * unitd.lv * unitSaleEvoMod);
			
			int saleGkBaseValue = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSaleGkBaseValue(unitd.unitId);
			// A nonzero base value from master data replaces the computed price for that unit ID.
			if(0 != saleGkBaseValue){unitSalePrice = saleGkBaseValue;}
					
			getGold += unitSalePrice;
		}
		lblSellGold.text = getGold.ToString();
	}

	/// <summary>
	/// 電脳魔者売却用の情報をセット
	/// </summary>
	public void AddReqSellUnit()
	{
		// 電脳魔者売却リクエスト作成
		if (gdm.reqSellUnits == null)
		{
			// Creates the shared request only when none is pending; otherwise new units are
			// appended, so several confirmations are posted together.
			gdm.reqSellUnits = new ReqSellUnit();
		}
		if (gdm.reqSellUnits.units == null)
		{
			gdm.reqSellUnits.units = new List<SellUnit>();
		}
		gdm.reqSellUnits.user_id = gdm.UserId;

		foreach (var unit in saleUnitData)
		{
			SellUnit su = new SellUnit();
			su.unique_unit_id = unit.uniqueId;
			su.unit_id = unit.unitId;
			su.level = unit.lv;
			gdm.reqSellUnits.units.Add(su);
		}

		// 売却が完了した魔者を画面から削除
		{
			// Queued units are recorded and removed from the grid, so later sort or filter
			// rebuilds keep them hidden.
			foreach (var unit_uniqueId in saleUnitList)
			{
				// 変動を承認したことを記録しておく
				compSaleUnitList.Add( unit_uniqueId );

				// リストから削除
				UnitListData ul = unitList.Find(p =>
				{
					return (p.unitData.uniqueId == unit_uniqueId) ? true : false;
				});

				if (ul != null)
				{
					grid.RemoveItem(ul);
				}
			}
		}

		grid.UpdateAllCellData();

		// Credits the gold locally before the server answers; ConnectSellUnits then either keeps
		// it by updating nowZeny or restores it.
		gdm.user.data.gold += getGold;

		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

		// 一時保存データをクリアしておく
		getGold = 0;
		// With the selection cleared, the refresh below shows a count and gold of 0 and disables
		// the clear button.
		saleUnitData.Clear();
		saleUnitList.Clear();

		SetSaleNumber();
		UpdateSaleInfo();

		if (gdm.reqSellUnits.units.Count > 0)
		{
			// With units pending, SceneControl is given ConnectSellUnits to run; with none, any
			// earlier callback is removed.
			SceneControl.callback = ConnectSellUnits;
		}
		else
		{
			SceneControl.callback = null;
		}
	}

	private void ConnectSellUnits(Action _callback)
	{
		// Sends the unit lock changes first and posts the sell request only from their completion
		// callback.
		SingletonMonoBehaviour<GameDataManager>.Instance.ConnectUpdateUnitLock(
			() =>
			{
				SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect(
					"sell_unit/sell/",
					() => { return JsonUtility.ToJson(gdm.reqSellUnits); },
					(ResStatus _res) =>
					{
						NetworkErrorCheck.StatusCode code = (NetworkErrorCheck.StatusCode)_res.status;
						// The sale-restriction bit means the sale was refused: the dialog opens
						// and the local gold credit is undone, while the units stay in the user's
						// data.
						if ((code & NetworkErrorCheck.StatusCode.UnitSaleStint) != 0)
						{
							Debug.Log("statusCode = 魔者売却制限");
							SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者売却制限",()=>{});

							gdm.user.data.gold = nowZeny;
							SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
						}
						else
						{
							// On acceptance, the sold units are removed from the user's units, and
							// the current gold, credits included, becomes the new rollback point.
							foreach (var p in gdm.reqSellUnits.units)
							{
								gdm.userUnit.RemoveUnitData(p.unique_unit_id);
							}

							SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.UnitSale);
							nowZeny = gdm.user.data.gold;
						}

						// After either outcome, the request and the SceneControl callback are
						// cleared before the caller's continuation runs.
						gdm.reqSellUnits.units.Clear();
						gdm.reqSellUnits = null;
						SceneControl.callback = null;

						_callback();
					},
					(ResStatus _error) =>
					{
						// On this path only the gold is restored; the request, the SceneControl
						// callback and the continuation are left in place.
						gdm.user.data.gold = nowZeny;
						SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
					},
					() =>
					{
						// Calls this method again with the same continuation, repeating both the
						// lock update and the post.
						ConnectSellUnits(_callback);
					}
				);
			}
		);
	}
	// ソートダイアログの作成
	public void CreateUnitSortDialog()
	{
		// プレハブUnitのインスタンスを作成する
		GameObject prefab = Instantiate<GameObject>(prefabUnitSortDialog, Vector3.zero, Quaternion.identity);
		prefab.transform.localScale = Vector3.one;

		// インスタンス化したプレハブの頭に付いているUnitスクリプトを取得する
		ListSortData sort = gdm.sortFilter.SortTypeUnitSell;

		AllSortDialog ads = prefab.GetComponent<AllSortDialog>();
		ads.Set(sort, AllSortDialog.AllSortType.SortUnit);
		ads.callback = ( _sortData ) =>
		{
			isBtn = false;

			// 前回条件と変わったかをチェックして変更あればサーバ書き込み
			if (gdm.sortFilter.SortTypeUnitSell.CheckChangeData(_sortData) == true)
			{
				// Only a changed sort is stored and triggers a rebuild; an unchanged choice just
				// releases isBtn.
				gdm.sortFilter.SortTypeUnitSell = _sortData;
				StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitSell));
			}
		};
		ads.callbackCancel = () =>
		{
			isBtn = false;
		};

		// ダイアログを表示する
		prefab.SetActive(true);
	}

	// フィルターダイアログの作成
	void CreateUnitFilterDialog()
	{
		// プレハブUnitのインスタンスを作成する
		GameObject prefab = Instantiate<GameObject>(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity);
		prefab.transform.localScale = Vector3.one;

		// インスタンス化したプレハブの頭に付いているUnitスクリプトを取得する
		ListFilterData filter = gdm.sortFilter.FilterUnitSell;

		// 各フィルタ状態にフラグを立てておく。
		AllFilterDialog ads = prefab.GetComponent<AllFilterDialog>();
		ads.Set(filter, AllFilterDialog.FilterType.FilterUnit);
		ads.callback = ( _filter ) =>
		{
			isBtn = false;

			// フィルタリング状態に変更があったかを確認し、あったら更新する
			if (gdm.sortFilter.FilterUnitSell.CheckChangeFlags(_filter) == true)
			{
				// Same rule as the sort dialog: a changed filter is stored and the list is rebuilt
				// with the current sort.
				gdm.sortFilter.FilterUnitSell = _filter;
				StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitSell));
			}
		};
		ads.callbackCancel = () =>
		{
			isBtn = false;
		};

		// ダイアログを表示する
		prefab.SetActive(true);
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void BackButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		if ( SingletonMonoBehaviour<GameDataManager>.Instance.IsDirectUnitList == true )
		{
			fade.FadeOut( 0.35f, ()=>
			{
				SceneControl.Load( SceneType.UnitList,true );
			});
		}
		else
		{
			SceneControl.Load( SceneType.Unit,true );
		}
	}

	/// <summary>
	/// 売却OKボタン
	/// </summary>
	public void OnSaleOkBtn()
	{
		if (isBtn == true)
		{
			return;
		}

		// isBtn stays set through the confirm dialog and is cleared only by the empty-selection
		// notice, the cancel path or the final result dialog.
		isBtn = true;

		// 魔者が選択されているかチェック
		if (saleUnitList.Count <= 0)
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("売却する魔者が選択されていません。",
				()=>
				{
					isBtn = false;
				}
			);
			return;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		string msg = "売却してよろしいですか?";

		// 星3以上の魔者があるかチェック
		if (CheckSellUnitRank() == true)
		{
			msg = "星3以上の魔者が\n選択されています。\n\n売却してもよろしいですか?";
		}

		SingletonMonoBehaviour<DialogManager>.Instance.Open( msg,
			()=>
			{
				// Only queues the sale; ConnectSellUnits sends it to the server later.
				AddReqSellUnit();

				// ダイアログ
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("売却しました。",
					()=>
					{
						isBtn = false;
					}
				);
			},
			()=>
			{
				isBtn = false;
			}
		);
	}

	/// <summary>
	/// 売却対象の魔者の中に星3以上のものが。いるかチェック
	/// </summary>
	private bool CheckSellUnitRank()
	{
		foreach (var unit_uniqueId in saleUnitList)
		{
			var unit = gdm.userUnit.GetUnitData( unit_uniqueId );
			// Returns true at the first unit with rarity 3 or more; an empty selection returns
			// false.
			if ( unit.rare >= 3 )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 売却リストをクリア
	/// </summary>
	public void OnClearBtn()
	{
		// 売却対象魔者がなければ何もしない
		if (saleUnitList.Count <= 0)
		{
			return;
		}

		// Unlike the other buttons, this one does not check isBtn; the cells are reset before the
		// lists are cleared because the loop needs the IDs.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");

		// 表示データでも更新
		foreach (var unit_uniqueId in saleUnitList)
		{
			// 表示データでもあれば更新
			UnitListData uld = unitList.Find(p =>
			{
				return (p.unitData.uniqueId == unit_uniqueId) ? true : false;
			});

			if (uld != null)
			{
				uld.selectIndex = 0;
				uld.isUpdate = true;
			}
		}

		grid.UpdateAllCellData();


		// 売却対象魔者リストのクリア
		saleUnitList.Clear();
		saleUnitData.Clear();
				
		UpdateSaleInfo();
		
		SetClearButton(0);
	}

	// ソートダイアログ呼び出しボタン
	public void OnSortButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// ソートダイアログの作成
		CreateUnitSortDialog();
	}
	// フィルターダイアログの呼び出しボタン
	public void OnFilterButton()
	{
		if (isBtn == true)
		{
			return;
		}

		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// フィルターダイアログの作成
		CreateUnitFilterDialog();
	}
}

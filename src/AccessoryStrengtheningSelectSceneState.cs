/*
 * Lists the player's accessories as candidates for strengthening and lets the player sort, filter,
 * open one for strengthening, or long-tap one for details. Start prepares the grid and runs
 * IE_CreateAllAcceList once with the sort and filter settings stored in
 * GameDataManager.sortFilter. The sort and filter dialogs write their results back to those
 * settings and rebuild the list with IE_UpdateAllAcceList. The shared isBtn flag blocks a second
 * button or cell action until the current one's dialog or window hands control back, or until a
 * scene load ends the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccessoryStrengtheningSelectSceneState : MonoBehaviour 
{
	public GameObject uiRoot;

	public UILabel lblCnt;
	public FreeScrollGrid grid;

	[Header("----- ソート関連 -----")]
	public GameObject prefabAcceSortDialog;
	public UILabel lblSort;
	public UISprite imgOrderType;

	[Header("----- フィルター関連 -----")]
	public GameObject prefabAcceFilterDialog;
	public UISprite btnFilter;

	public GameObject accessoryInfoWindow;

	private GameDataManager gdm;
	private List<AcceListData> acceList = new List<AcceListData>();
	public Fade fade;

	public UIWidget widgetViewGroup;
	public TweenAlpha taWidgetView;
	public Transform listGroup;
	public TweenPosition tpListGroup;

	//! 連打防止用のフラグ.
	private bool isBtn = false;

	void Awake()
	{
		// Registers OnBackButton as the header's back handler, so the header back button follows
		// the same isBtn guard as the on-screen buttons.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create (OnBackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo (HeaderFooterManager.HeaderTickerType.AcceStrength);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader (false);
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		this.gdm.SetUpdateDataWithTown ();
	}

	void Start () 
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf (true);
		this.grid.SetupItemCallback (this.ClickAcceInfo);
		this.grid.SetupItemCallbackLongTap (this.OnListItemLongTap);
		// The grid is emptied here, so the first build can append items without clearing them
		// first.
		this.grid.InitData (null);
		this.InitNormalType ();
	}

	void Update () 
	{

	}

	private void InitNormalType ()
	{
		this.StartCoroutine (this.IE_CreateAllAcceList(gdm.sortFilter.SortTypeAcceStrength));
	}

	/// <summary>
	/// Builds the list for first display. It reads the saved sort and filter, fills acceList,
	/// appends every entry to the grid, then plays the fade and slide-in tweens. It never clears
	/// the grid, so it relies on Start having emptied it.
	/// </summary>
	private IEnumerator IE_CreateAllAcceList (ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName ();

		// フィルターボタンの見た目を変更する.
		this.btnFilter.spriteName = this.gdm.sortFilter.FilterAcceStrengthSelect.CheckFlagOn () ? "filter_base_active" : "filter_base";
		// Copies the chosen sprite into the parent button's normalSprite, because UIButton
		// restores that sprite when its state changes and would otherwise drop the active look.
		this.btnFilter.GetComponentInParent<UIButton> ().normalSprite = this.btnFilter.spriteName;

		// 装備一覧のリストを作成.
		List<AccessoryData> sortList = this.gdm.userAccessory.GetAcceList (_sortData.sortType, _sortData.orderType);
		// Filtering runs on the already sorted list, so the counter below shows only accessories
		// that pass the filter, for example "12/200" against max_accessory_count.
		sortList = this.gdm.userAccessory.GetListWithFilter (sortList, this.gdm.sortFilter.FilterAcceStrengthSelect);

		// 所持数を更新する.
		this.lblCnt.text = sortList.Count.ToString () + "/" + this.gdm.user.data.max_accessory_count.ToString();

		this.acceList.Clear ();
		foreach (AccessoryData acceData in sortList) 
		{
			// 装備一覧に渡すデータを作成.
			AcceListData listData = new AcceListData();
			listData.acceData = acceData;
			listData.listType = AcceListData.AcceListType.AcceStrengthSelect;
			// listIndex is read before the Add, so entries are numbered 0, 1, 2… and each one
			// matches its own position in acceList, which the long-tap info window needs.
			listData.listIndex = this.acceList.Count;
			listData.sortData = _sortData;
			this.acceList.Add (listData);
		}

		foreach (AcceListData listData in this.acceList) 
		{
			this.grid.AddItem (listData);
		}
		this.grid.UpdateAllCellData();

		//ソートの並び変えとリストの生成を見せないために、少し待機してからアニメーションさせる.
		yield return new WaitForSeconds (0.05f);
		this.taWidgetView.PlayForward ();
		this.tpListGroup.PlayForward ();
	}

	/// <summary>
	/// Rebuilds the list after the sort or filter changes. It matches the first build, except that
	/// it clears the grid first and plays no entrance animation, because the list is already on
	/// screen.
	/// </summary>
	private IEnumerator IE_UpdateAllAcceList (ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName ();

		// フィルターボタンの見た目を変更する.
		this.btnFilter.spriteName = gdm.sortFilter.FilterAcceStrengthSelect.CheckFlagOn () ? "filter_base_active" : "filter_base";
		this.btnFilter.GetComponentInParent<UIButton> ().normalSprite = this.btnFilter.spriteName;

		// 装備一覧のリストを作成.
		List<AccessoryData> sortList = this.gdm.userAccessory.GetAcceList (_sortData.sortType, _sortData.orderType);
		sortList = this.gdm.userAccessory.GetListWithFilter (sortList, this.gdm.sortFilter.FilterAcceStrengthSelect);

		// 所持数を更新する.
		this.lblCnt.text = sortList.Count.ToString () + "/" + this.gdm.user.data.max_accessory_count.ToString();

		this.acceList.Clear ();
		foreach (AccessoryData acceData in sortList) 
		{
			// 装備一覧に渡すデータを作成.
			AcceListData listData = new AcceListData();
			listData.acceData = acceData;
			listData.listType = AcceListData.AcceListType.AcceStrengthSelect;
			listData.listIndex = this.acceList.Count;
			listData.sortData = _sortData;
			this.acceList.Add (listData);
		}

		this.grid.ClearItem ();
		foreach (AcceListData listData in this.acceList) 
		{
			this.grid.AddItem (listData);
		}
		this.grid.UpdateAllCellData ();
		yield return null;
	}

	public void CreateAcceSortDialog ()
	{
		// The dialog is created at the origin with unit scale. Both its callbacks clear isBtn,
		// which releases the lock OnSortButton set before calling here.
		GameObject cg = GameObject.Instantiate(this.prefabAcceSortDialog, Vector3.zero, Quaternion.identity);
		cg.transform.localScale = Vector3.one;
		ListSortData data = this.gdm.sortFilter.SortTypeAcceStrength;
		AllSortDialog aSort = cg.GetComponent<AllSortDialog> ();
		aSort.Set (data, AllSortDialog.AllSortType.SortAcce);
		aSort.callback = (ListSortData _sortData) => 
		{
			this.isBtn = false;
			// The list is rebuilt only when the dialog returns a different sort, so confirming
			// without changes costs nothing.
			if (this.gdm.sortFilter.SortTypeAcceStrength.CheckChangeData (_sortData)) 
			{
				this.gdm.sortFilter.SortTypeAcceStrength = _sortData;
				this.StartCoroutine (this.IE_UpdateAllAcceList (this.gdm.sortFilter.SortTypeAcceStrength));
			}
		};
		aSort.callbackCancel = () => 
		{
			this.isBtn = false;
		};
		cg.SetActive (true);
	}

	private void CreateAcceFilterDialog ()
	{
		GameObject cg = GameObject.Instantiate(this.prefabAcceFilterDialog, Vector3.zero, Quaternion.identity);
		cg.transform.localScale = Vector3.one;
		ListFilterData data = this.gdm.sortFilter.FilterAcceStrengthSelect;
		AllFilterDialog aFilter = cg.GetComponent<AllFilterDialog> ();
		aFilter.Set (data,AllFilterDialog.FilterType.FilterAcce);
		aFilter.callback = (ListFilterData _filter) =>
		{
			this.isBtn = false;
			if (this.gdm.sortFilter.FilterAcceStrengthSelect.CheckChangeFlags(_filter))
			{
				this.gdm.sortFilter.FilterAcceStrengthSelect = _filter;
				// A filter change keeps the current sort; only the filter flags are swapped before
				// the rebuild.
				this.StartCoroutine(this.IE_UpdateAllAcceList(this.gdm.sortFilter.SortTypeAcceStrength));
			}
		};
		aFilter.callbackCancel = () => 
		{
			this.isBtn = false;
		};
		cg.SetActive (true);
	}

	/// <summary>
	/// Grid tap handler. It locks input, fades out, and then loads the strengthening scene with the
	/// tapped accessory.
	/// </summary>
	public void ClickAcceInfo (FreeCellData _data)
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		AcceListData listData = _data as AcceListData;
		if (listData == null) {
			return;
		}
		this.fade.FadeOut(0.35f, () => 
		{
			// The chosen accessory is handed on through GameDataManager.SelectAcce, set inside the
			// fade callback just before the scene load.
			this.gdm.SelectAcce = listData.acceData;
			SceneControl.Load(SceneType.AccessoryStrengthening);
		});
	}

	public void OnListItemLongTap (FreeCellData _data)
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		AcceListData listData = _data as AcceListData;
		if (listData == null) 
		{
			return;
		}
		this.fade.FadeOutIn (0.35f, () => 
		{
			// While the screen is faded, the list is hidden (alpha 0) and moved 700 units to the
			// right, so that IE_WaitToShowAnim can later slide and fade it back in.
			this.widgetViewGroup.alpha = 0f;
			this.listGroup.transform.localPosition = new Vector3(700f,0f,0f);
			GameObject window = Instantiate (this.accessoryInfoWindow, Vector3.zero, Quaternion.identity);
			window.transform.localScale = Vector3.one;
			AccessoryInfo info = window.GetComponent<AccessoryInfo>();
			// The window gets the whole acceList and the tapped index, so it can page through the
			// same filtered, sorted order.
			info.Set (listData.acceData,this.acceList,listData.listIndex);
			info.isNonDestroy = true;
			info.backBtnCallback = () =>
			{
				this.isBtn = false;
				// After the info window closes, every entry is flagged isUpdate and the grid is
				// redrawn, so each cell refreshes its display.
				this.gdm.SetUpdateDataWithTown();
				foreach (AcceListData _acceData in acceList)
				{
					_acceData.isUpdate = true;
				}
				this.grid.UpdateAllCellData();
				this.fade.FadeOutIn(0.35f, () => 
				{
					Destroy(info.gameObject);
				},() =>
				{
					// The entrance animation starts only after the fade back in finishes and the
					// info window has been destroyed.
					this.StartCoroutine(IE_WaitToShowAnim());
				});
			};
		});
	}

	/// <summary>
	/// Replays the list entrance after the info window: the slide runs over 0.3 s and the fade over
	/// 0.6 s, each restarted from its beginning.
	/// </summary>
	private IEnumerator IE_WaitToShowAnim ()
	{
		//1Frame後に発動させたいので0.05秒待機する.
		yield return new WaitForSeconds(0.05f);
		this.tpListGroup.ResetToBeginning ();
		this.tpListGroup.duration = 0.3f;
		this.tpListGroup.PlayForward ();
		this.taWidgetView.ResetToBeginning ();
		this.taWidgetView.duration = 0.6f;
		this.taWidgetView.PlayForward ();
	}

	/// <summary>
	/// isBtn is never cleared here, because loading ItemMenu replaces this screen.
	/// </summary>
	public void OnBackButton()
	{
        if (this.isBtn)
        {
            return;
        }
        this.isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");
		SceneControl.Load (SceneType.ItemMenu);
	}

	/// <summary>
	/// Sets the lock before opening the dialog; the dialog's confirm or cancel callback releases
	/// it.
	/// </summary>
	public void OnSortButton ()
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		this.CreateAcceSortDialog ();
	}

	public void OnFilterButton ()
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		this.CreateAcceFilterDialog ();
	}
}

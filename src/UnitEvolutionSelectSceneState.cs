/*
 * Shows the player's units in a scrolling grid so that one can be picked for evolution. The list
 * is built with the sort and filter settings kept in GameDataManager.sortFilter. The sort and
 * filter dialogs write those settings back and rebuild the grid only when something changed. A tap
 * stores the unit as SelectUnit and loads the evolution scene. A long tap hides the list and opens
 * a unit info window, and closing that window refreshes the cells and replays the list's entrance
 * tweens. One isBtn flag keeps a second button or cell action from starting while another is open.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UnitEvolutionSelectSceneState : MonoBehaviour
{
	public GameObject         uiRoot;
    public FreeScrollGrid     grid;
    public UILabel            lblUnitCnt;

    [Header("----- ソート関連 -----")]
    public GameObject         prefabUnitSortDialog;
    public UILabel            lblSort;
    public UISprite           imgOrderType;

    [Header("----- フィルター関連 -----")]
    public GameObject         prefabUnitFilterDialog;
    public UISprite           btnFilter;

    public GameObject         unitInfoWindow;

	private GameDataManager gdm;
    public Fade             fade;
    public UIWidget         widgetViewGroup;
    public TweenAlpha       taWidgetView;
    public Transform        listGroup;
    public TweenPosition    tpListGroup;

    private string[] sortName = new string[]{"No" , "LV" , "レアリティ" , "コスト" , "HP" , "SP" , "攻撃力" , "防御力" , "魔力" , "速さ" , "運" , "入手"};
    private List<UnitListData> unitList = new List<UnitListData>();
    /// <summary>
    /// One-shot callback: OnInitShowEnd invokes it once and then clears it.
    /// </summary>
    public System.Action inCallback;

	/// <summary>
	/// Input lock shared by the back, sort and filter buttons and by taps and long taps on cells;
	/// dialog callbacks and the info window's back callback clear it.
	/// </summary>
	private bool                    isBtn;

	void Awake()
    {
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.UnitEvolution);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }

	void Start ()
	{
        grid.SetupItemCallback(ClickUnitInfo);
        grid.SetupItemCallbackLongTap(OnListItemLongTap);
        grid.InitData();
        InitNormalType();
	}

	void Update ()
	{

	}

    public void OnInitShowEnd()
    {
        if(inCallback != null)
        {
            inCallback();
            inCallback = null;
        }
    }

    #region イニシャライズ
    private void InitNormalType()
    {
        // Uses the saved evolution-screen sort, so the order is the same as on the previous visit.
        StartCoroutine(IE_CreateAllUnitList(gdm.sortFilter.SortTypeUnitEvolution));
    }

    private IEnumerator IE_CreateAllUnitList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        // The filter button shows its active sprite whenever any filter flag is on, and the
        // button's normal sprite is set to match so hover or press states do not revert it.
        btnFilter.spriteName = gdm.sortFilter.FilterUnitEvolution.CheckFlagOn() ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        // Sorting happens first, and the filter is applied to the sorted list, so the order is
        // kept. The count label shows filtered units against the player's unit capacity.
        List<UnitData> unitDatas = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
        unitDatas = gdm.userUnit.GetUnitListWithFilter(unitDatas, gdm.sortFilter.FilterUnitEvolution);

        lblUnitCnt.text = unitDatas.Count + "/" + gdm.user.data.max_unit_count;

        unitList.Clear();
        foreach (UnitData u in unitDatas)
        {
            UnitListData data = new UnitListData();
            data.unitData = u;
            data.listType = UnitListData.UnitListType.UnitEvolutionSelect;
            // Each entry records its position in unitList; the info window uses it to know which
            // unit in the list is open.
            data.unitListIndex = unitList.Count;
            data.sortData = _sortData;

            unitList.Add(data);
        }

        foreach (UnitListData data in unitList)
        {
            grid.AddItem(data, false);
        }

        grid.UpdateAllCellData();

        // Waits briefly after filling the grid, then plays the fade and slide-in tweens of the
        // first display.
        yield return new WaitForSeconds(0.05f);

        taWidgetView.PlayForward();
        tpListGroup.PlayForward();
    }

    /// <summary>
    /// Same build as IE_CreateAllUnitList, but it clears the existing grid items first and plays no
    /// entrance tweens; it is used after a sort or filter change.
    /// </summary>
    private IEnumerator IE_UpdateAllUnitList(ListSortData _sortData)
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        btnFilter.spriteName = gdm.sortFilter.FilterUnitEvolution.CheckFlagOn() ? "filter_base_active" : "filter_base";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        List<UnitData> unitDatas = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);
        unitDatas = gdm.userUnit.GetUnitListWithFilter(unitDatas, gdm.sortFilter.FilterUnitEvolution);

        lblUnitCnt.text = unitDatas.Count + "/" + gdm.user.data.max_unit_count;

        unitList.Clear();
        foreach (UnitData u in unitDatas)
        {
            UnitListData data = new UnitListData();
            data.unitData = u;
            data.listType = UnitListData.UnitListType.UnitEvolutionSelect;
            data.unitListIndex = unitList.Count;
            data.sortData = _sortData;

            unitList.Add(data);
        }

        grid.ClearItem(false);

        foreach (UnitListData data in unitList)
        {
            grid.AddItem(data, false);
        }

        grid.UpdateAllCellData();

        yield return null;
    }
    #endregion

    public void CreateUnitSortDialog()
    {
        GameObject obj = (GameObject)Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity);
        obj.transform.localScale = Vector3.one;

        ListSortData data = gdm.sortFilter.SortTypeUnitEvolution;

        AllSortDialog dialog = obj.GetComponent<AllSortDialog>();
        dialog.Set(data , AllSortDialog.AllSortType.SortUnit);
        // Both callbacks release the lock. The list is rebuilt only when CheckChangeData reports a
        // difference, and the new sort is saved to sortFilter first so the rebuild and later
        // visits use it.
        dialog.callback = (_sortData) =>
        {
            isBtn = false;
            if(gdm.sortFilter.SortTypeUnitEvolution.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeUnitEvolution = _sortData;
                StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitEvolution));
            }
        };
        dialog.callbackCancel = () =>
        {
            isBtn = false;
        };
        obj.SetActive(true);
    }

    private void CreateUnitFilterDialog()
    {
        GameObject obj = (GameObject)Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity);
        obj.transform.localScale = Vector3.one;

        ListFilterData data = gdm.sortFilter.FilterUnitEvolution;

        AllFilterDialog dialog = obj.GetComponent<AllFilterDialog>();
        dialog.Set(data , AllFilterDialog.FilterType.FilterUnit);
        // A filter change is saved and the list is rebuilt with the current saved sort.
        dialog.callback = (_filter) =>
        {
            isBtn = false;
            if(gdm.sortFilter.FilterUnitEvolution.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterUnitEvolution = _filter;
                StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitEvolution));
            }
        };

        dialog.callbackCancel = () =>
        {
            isBtn = false;
        };
        obj.SetActive(true);
    }

    public void ClickUnitInfo(FreeCellData _data)
    {
        if (isBtn)
        {
            return;
        }
        isBtn = true;
        UnitListData uld = _data as UnitListData;
        if (uld == null)
        {
            return;
        }
        // The selected unit is stored only after the fade completes, just before the evolution
        // scene loads and reads it.
        fade.FadeOut(0.35f, () =>
        {
            gdm.SelectUnit = uld.unitData;
            SceneControl.Load(SceneType.UnitEvolution);
        });
    }

    public void OnListItemLongTap(FreeCellData _data)
    {
        if(isBtn)
        {
            return;
        }
        isBtn = true;

        UnitListData unitData = _data as UnitListData;
        if (unitData == null)
        {
            return;
        }

        // Under the fade the list is hidden: alpha 0 and shifted to x 700. The info window is
        // created over it and gets the whole list and index so it can move through neighbouring
        // units.
        fade.FadeOutIn(0.35f, () =>
        {
            widgetViewGroup.alpha = 0f;
            listGroup.transform.localPosition = new Vector3(700f , 0f , 0f);

            GameObject obj = (GameObject)Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity);
            obj.transform.localScale = Vector3.one;

            UnitInfoWindow window = obj.GetComponent<UnitInfoWindow>();
            window.Set(unitData.unitData, unitList, unitData.unitListIndex);
            window.isNonDestroy = true;
            // On close, GameDataManager is told to update. Every entry is flagged isUpdate so
            // UpdateAllCellData redraws all cells, since unit data may have changed in the window.
            window.backBtnCallback = () =>
            {
                isBtn = false;

                gdm.SetUpdateData();

                foreach (UnitListData data in unitList)
                {
                    data.isUpdate = true;
                }

                grid.UpdateAllCellData();

                // The window is destroyed while the screen is covered, and the list tweens play
                // after the fade back in.
                fade.FadeOutIn(0.35f, () =>
                {
                    Destroy(window.gameObject);
                },
                () =>
                {
                    StartCoroutine(IE_WaitToShowAnim());
                });
            };
        }, null);
    }

    private IEnumerator IE_WaitToShowAnim()
    {
        yield return new WaitForSeconds(0.05f);

        // Rewinds both tweens to their start (the hidden, offset state) and replays them over 0.3
        // seconds.
        tpListGroup.ResetToBeginning();
        tpListGroup.duration = 0.3f;
        tpListGroup.PlayForward();

        taWidgetView.ResetToBeginning();
        taWidgetView.duration = 0.3f;
        taWidgetView.PlayForward();
    }

    public void BackButton()
    {
		if (isBtn)
		{
			return;
		}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		// Goes straight to the unit scene, with no fade.
		SceneControl.Load(SceneType.Unit);
    }

    public void OnSortButton()
    {
		if (isBtn)
		{
			return;
		}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateUnitSortDialog();
    }

    public void OnFilterButton()
    {
		if (isBtn)
		{
			return;
		}
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateUnitFilterDialog();
    }
}

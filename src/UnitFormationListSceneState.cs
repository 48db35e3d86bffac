/*
 * Lists the player's units so one can be picked for the formation slot being changed, in the main
 * or the arena formation depending on gdm.isArenaFormation. Start decides whether a remove row
 * comes first, builds the sorted and filtered rows into the FreeScrollGrid, and plays the entry
 * tweens. A tap assigns the unit or removes the slot and loads the World, ArenaTop or Unit scene.
 * A long tap opens a detail window, and the sort and filter dialogs rebuild the list. The isBtn
 * flag is one input lock shared by every handler: each handler sets it, and only dialog callbacks,
 * the detail window's back callback or an early rejection clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitFormationListSceneState : MonoBehaviour
{
  public GameObject uiRoot;
  public UILabel lblUnitCnt;

  public GameObject listItemOrigin;
  public GameObject removeListItemOrigin;
  public FreeScrollGrid grid;

  [Header("----- ソート関連 -----")]
  public GameObject prefabUnitSortDialog;
  private string[] sortName = {
    "No", "LV", "レアリティ", "コスト", "HP", "SP", "攻撃力", "防御力", "魔力", "速さ", "運", "入手"
  };
  public UILabel lblSort;
  public UISprite imgOrderType;
  
  [Header("----- フィルター関連 -----")]
  public GameObject prefabUnitFilterDialog;
  public UISprite btnFilter;

  public GameObject unitInfoWindow;

  private GameDataManager gdm;

  public Fade fade;
  public UIWidget widgetViewGroup;
  public TweenAlpha taWidgetView;

  public Transform listGroup;
  public TweenPosition tpListGroup;

  /// <summary>
  /// Set only in InitNormalType. When true, the list starts with a remove row at index 0.
  /// </summary>
  private bool isDispRemoveBtn;

  /// <summary>
  /// Blocks a second tap or button until the current action's callback clears it.
  /// </summary>
  private bool isBtn;

  /// <summary>
  /// Caches gdm here so it is ready before Start and the list-building coroutines use it.
  /// </summary>
  void Awake ()
  {
    gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
  }
  
  /// <summary>
  /// Rows in grid order. Each row's unitListIndex equals its position in this list, which lets
  /// UnitInfoWindow page through the same list.
  /// </summary>
  List<UnitListData> unitList = new List<UnitListData> ();

  // Use this for initialization
  void Start ()
  {
    grid.SetupItemCallback(ClickUnitInfo);
    grid.SetupItemCallbackLongTap(OnListItemLongTap);
    grid.InitData(null);

    InitNormalType();

    // Remembers whether the scene was entered from World, so choosing a unit, going back or
    // removing returns there.
    if (SceneControl.OldScene == SceneType.World) {
      gdm.isFromWorld = true;
    }
    else {
      gdm.isFromWorld = false;
    }

    fade.FadeIn(0.35f, null);
  }

  // Update is called once per frame
  void Update ()
  {
  }

  /// <summary>
  /// The remove row shows only when the slot being changed holds a unit (id not 0), the
  /// formation-count check passes and that unit is not the leader.
  /// </summary>
  private void InitNormalType ()
  {
    if (gdm.isArenaFormation) {
      int arenaUniqueId = gdm.unitFormation.GetArenaFormationChangeData().unique_unit_id;
      if (arenaUniqueId != 0 && gdm.unitFormation.CheckArenaFormationNum() && !gdm.unitFormation.CheckArenaFormationLeaderUnit(arenaUniqueId)) {
        isDispRemoveBtn = true;
      }
    }
    else {
      int uniqueId = gdm.unitFormation.GetFormationChangeData().unique_unit_id;
      if (uniqueId != 0 && gdm.unitFormation.CheckFormationNum() && !gdm.unitFormation.CheckFormationLeaderUnit(uniqueId)) {
        isDispRemoveBtn = true;
      }
    }
    StartCoroutine(IE_CreateAllUnitList(gdm.sortFilter.SortTypeUnitFormation));
  }

  /// <summary>
  /// Builds the first list: it updates the sort label, the order icon and the filter button, takes
  /// the sorted units, drops excluded ones, applies the user filter, fills the grid, then plays the
  /// fade and slide tweens.
  /// </summary>
  IEnumerator IE_CreateAllUnitList (ListSortData _sortData)
  {
    lblSort.text = _sortData.GetSortName();
    imgOrderType.spriteName = _sortData.GetOrderSpriteName();
    btnFilter.spriteName = gdm.sortFilter.FilterUnitFormationList.CheckFlagOn() ? "filter_base_active" : "filter_base";
    // The button's normalSprite is given the same name, so the button shows the right filter
    // sprite again when it returns to its normal state.
    btnFilter.transform.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

    List<FormationData> formation = null;

    FormationData formationData = null;
    if (gdm.isArenaFormation) {
      formation = gdm.unitFormation.GetArenaFormation();
      formationData = gdm.unitFormation.GetArenaFormationChangeData();
    }
    else {
      formation = gdm.unitFormation.GetFormation();
      formationData = gdm.unitFormation.GetFormationChangeData();
    }

    var list = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);

    if (gdm.isArenaFormation) {
      // Since && binds tighter than ||, an empty slot (id 0) keeps every unit except the arena
      // leader, and a slot holding unit 57 keeps every unit except 57 itself. A negative id keeps
      // none.
      list = list.FindAll(p => formationData.unique_unit_id == 0 && !gdm.unitFormation.CheckArenaFormationLeaderUnit(p.uniqueId) || formationData.unique_unit_id > 0 && p.uniqueId != formationData.unique_unit_id);
    }
    else {
      list = list.FindAll(p => formationData.unique_unit_id == 0 && !gdm.unitFormation.CheckMainFormationLeaderUnit(p.uniqueId) || formationData.unique_unit_id > 0 && p.uniqueId != formationData.unique_unit_id);
    }

    list = gdm.userUnit.GetUnitListWithFilter(list, gdm.sortFilter.FilterUnitFormationList);

    // The count is taken after filtering, so 35 matching units with a limit of 100 shows "35/100".
    lblUnitCnt.text = list.Count.ToString() + "/" + gdm.user.data.max_unit_count;

    unitList.Clear();

    if (isDispRemoveBtn) {
      UnitListData removedata = new UnitListData();
      removedata.isRemove = true;
      removedata.unitListIndex = unitList.Count;
      unitList.Add(removedata);
    }

    foreach (var unit in list) {
      UnitListData data = new UnitListData();
      data.unitData = unit;
      data.listType = UnitListData.UnitListType.UnitFormationList;
      // With a remove row, the first unit gets index 1. Without one, it gets index 0.
      data.unitListIndex = unitList.Count;
      data.sortData = _sortData;
      unitList.Add(data);
    }

    foreach (var unit in unitList) {
      grid.AddItem(unit, false);
    }

    grid.UpdateAllCellData();

    // Waits a short delay after the grid is filled before the list fades and slides in.
    yield return new WaitForSeconds(0.05f);

    taWidgetView.PlayForward();
    tpListGroup.PlayForward();
  }

  /// <summary>
  /// Same rebuild, used after a sort or filter change, but it clears the grid first and does not
  /// replay the entry tweens.
  /// </summary>
  IEnumerator IE_UpdateAllUnitList (ListSortData _sortData)
  {
    
    lblSort.text = _sortData.GetSortName();
    imgOrderType.spriteName = _sortData.GetOrderSpriteName();
    btnFilter.spriteName = gdm.sortFilter.FilterUnitFormationList.CheckFlagOn() ? "filter_base_active" : "filter_base";
    btnFilter.transform.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

    List<FormationData> formation = null;

    FormationData formationData = null;
    if (gdm.isArenaFormation) {
      formation = gdm.unitFormation.GetArenaFormation();
      formationData = gdm.unitFormation.GetArenaFormationChangeData();
    }
    else {
      formation = gdm.unitFormation.GetFormation();
      formationData = gdm.unitFormation.GetFormationChangeData();
    }

    var list = gdm.userUnit.GetUnitList(_sortData.sortType, _sortData.orderType);

    if (gdm.isArenaFormation) {
      list = list.FindAll(p => formationData.unique_unit_id == 0 && !gdm.unitFormation.CheckArenaFormationLeaderUnit(p.uniqueId) || formationData.unique_unit_id > 0 && p.uniqueId != formationData.unique_unit_id);
    }
    else {
      list = list.FindAll(p => formationData.unique_unit_id == 0 && !gdm.unitFormation.CheckMainFormationLeaderUnit(p.uniqueId) || formationData.unique_unit_id > 0 && p.uniqueId != formationData.unique_unit_id);
    }

    list = gdm.userUnit.GetUnitListWithFilter(list, gdm.sortFilter.FilterUnitFormationList);

    lblUnitCnt.text = list.Count.ToString() + "/" + gdm.user.data.max_unit_count;

    unitList.Clear();

    if (isDispRemoveBtn) {
      UnitListData removedata = new UnitListData();
      removedata.isRemove = true;
      removedata.unitListIndex = unitList.Count;
      unitList.Add(removedata);
    }

    foreach (var unit in list) {
      UnitListData data = new UnitListData();
      data.unitData = unit;
      data.listType = UnitListData.UnitListType.UnitFormationList;
      data.unitListIndex = unitList.Count;
      data.sortData = _sortData;
      unitList.Add(data);
    }

    // Removes the old rows so the new rows replace them rather than being added after them.
    grid.ClearItem(false);

    foreach (var unit in unitList) {
      grid.AddItem(unit, false);
    }

    grid.UpdateAllCellData();

    yield return null;
  }

  public void CreateUnitSortDialog ()
  {
    GameObject obj = Instantiate(prefabUnitSortDialog, Vector3.zero, Quaternion.identity) as GameObject;
    obj.transform.localScale = Vector3.one;

    ListSortData sortData = gdm.sortFilter.SortTypeUnitFormation;

    var dialog = obj.GetComponent<AllSortDialog>();
    dialog.Set(sortData, AllSortDialog.AllSortType.SortUnit);
    // Choosing a sort releases the lock. The setting is stored and the list rebuilt only when
    // CheckChangeData returns true for the new data.
    dialog.callback = delegate(ListSortData _sortData) {
      isBtn = false;

      if (gdm.sortFilter.SortTypeUnitFormation.CheckChangeData(_sortData)) {
        gdm.sortFilter.SortTypeUnitFormation = _sortData;
        StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitFormation));
      }
    };
    // Cancel must also release the lock, or every later tap and button would return at once.
    dialog.callbackCancel = delegate() {
      isBtn = false;
    };

    obj.SetActive(true);
  }

  void CreateUnitFilterDialog ()
  {
    GameObject obj = Instantiate(prefabUnitFilterDialog, Vector3.zero, Quaternion.identity) as GameObject;
    obj.transform.localScale = Vector3.one;

    ListFilterData filterData = gdm.sortFilter.FilterUnitFormationList;

    var dialog = obj.GetComponent<AllFilterDialog>();
    dialog.Set(filterData, AllFilterDialog.FilterType.FilterUnit);
    // Works like the sort callback: it stores the filter and rebuilds only when CheckChangeFlags
    // returns true, and it keeps the current sort setting.
    dialog.callback = delegate(ListFilterData _filter) {
      isBtn = false;
      if (gdm.sortFilter.FilterUnitFormationList.CheckChangeFlags(_filter)) {
        gdm.sortFilter.FilterUnitFormationList = _filter;
        StartCoroutine(IE_UpdateAllUnitList(gdm.sortFilter.SortTypeUnitFormation));
      }
    };
    dialog.callbackCancel = delegate() {
      isBtn = false;
    };

    obj.SetActive(true);
  }

  public void ClickUnitInfo (FreeCellData _data)
  {
    if (isBtn) {
      return;
    }

    isBtn = true;

    var data = _data as UnitListData;
    if (data == null) {
      return;
    }

    // The lock is cleared before OnRemoveFormation because that method checks and sets isBtn
    // itself.
    if (data.isRemove) {
      isBtn = false;
      OnRemoveFormation();
      return;
    }

    if (gdm.isArenaFormation) {
      FormationData formationData = gdm.unitFormation.GetArenaFormationChangeData();

      // GetInt returns 0 for a missing key, so the duplicate check below runs unless this
      // preference holds a nonzero value.
      int debugArenaPartyLogicFlag = PlayerPrefs.GetInt("DebugArenaPartyLogicFlag");

      foreach (FormationData formData in gdm.unitFormation.GetArenaFormation()) {
        // Rejects the pick when another slot (a different no) already has the same unit_id,
        // meaning the same kind of unit and not the same instance. It shows a dialog and releases
        // the lock.
        if (formationData.no != formData.no && formData.unit_id == data.unitData.unitId && debugArenaPartyLogicFlag == 0) {
          SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("1パーティーに同じ魔者を2体以上編成することはできません。", delegate() {
          });
          isBtn = false;
          return;
        }
      }

      gdm.unitFormation.ChangeArenaFormation(data.unitData);
    }
    else {
      gdm.unitFormation.ChangeFormation(data.unitData);
    }

    // The destination is chosen in this order: World with a fade, then ArenaTop with a fade,
    // otherwise Unit loaded directly.
    if (gdm.isFromWorld) {
      fade.FadeOut(0.35f, delegate() {
        SceneControl.exclusionScenes.Add(SceneType.World);
        SceneControl.Load(SceneType.World, true);
      });
    }
    else if (gdm.isArenaFormation) {
      fade.FadeOut(0.35f, delegate() {
        SceneControl.exclusionScenes.Add(SceneType.ArenaTop);
        SceneControl.Load(SceneType.ArenaTop, true);
        });
    }
    else {
      SceneControl.exclusionScenes.Add(SceneType.Unit);
      SceneControl.Load(SceneType.Unit, true);
    }
  }

  /// <summary>
  /// A long tap fades out, hides the list (alpha 0, list moved to x 700) and opens UnitInfoWindow
  /// on the tapped row, with the whole unitList for paging.
  /// </summary>
  public void OnListItemLongTap(FreeCellData _data)
  {
    if (isBtn) {
      return;
    }

    isBtn = true;

    var data = _data as UnitListData;
    if (data == null) {
      return;
    }

    fade.FadeOutIn(0.35f, delegate () {
      widgetViewGroup.alpha = 0.0f;
      listGroup.transform.localPosition = new Vector3(700.0f, 0.0f, 0.0f);

      GameObject obj = Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
      obj.transform.localScale = Vector3.one;

      var window = obj.GetComponent<UnitInfoWindow>();
      window.Set(data.unitData, unitList, data.unitListIndex);
      window.isNonDestroy = true;

      // Back from the window releases the lock, refreshes data and marks every row isUpdate, so
      // UpdateAllCellData redraws them all. The window is destroyed during the fade, and the list
      // tweens replay when it ends.
      window.backBtnCallback = delegate() {
        isBtn = false;

        gdm.SetUpdateData();
        foreach (var listData in unitList) {
          listData.isUpdate = true;
        }
        grid.UpdateAllCellData();

        fade.FadeOutIn(0.35f, delegate () {
          Destroy(window.gameObject);
        }, delegate() {
          StartCoroutine(IE_WaitToShowAnim());
        });
      };
    }, null);
  }

  /// <summary>
  /// Resets both tweens so they replay from their start values: the list slides back in 0.3 s and
  /// the view fades in over 0.6 s.
  /// </summary>
  IEnumerator IE_WaitToShowAnim ()
  {
    yield return new WaitForSeconds(0.05f);

    tpListGroup.ResetToBeginning();
    tpListGroup.duration = 0.3f;
    tpListGroup.PlayForward();

    taWidgetView.ResetToBeginning();
    taWidgetView.duration = 0.6f;
    taWidgetView.PlayForward();
  }

  public void OnBackButton ()
  {
    if (isBtn) {
      return;
    }

    isBtn = true;

    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");

    // Uses the same destination rule as picking a unit: only the Unit scene loads without a fade.
    SceneType type = SceneType.Unit;
    if (gdm.isFromWorld) {
      type = SceneType.World;
    }
    else if (gdm.isArenaFormation) {
      type = SceneType.ArenaTop;
    }
    else {
      type = SceneType.Unit;
    }

    if (type == SceneType.Unit) {
      SceneControl.exclusionScenes.Add(type);
      SceneControl.Load(type, true);
    }
    else {
      fade.FadeOut(0.35f, delegate() {
        SceneControl.exclusionScenes.Add(type);
        SceneControl.Load(type, true);
      });
    }
  }

  /// <summary>
  /// Removes the unit from the slot being changed, in the arena or main formation, then leaves the
  /// scene by the same destination rule as the back button.
  /// </summary>
  public void OnRemoveFormation ()
  {
    if (isBtn) {
      return;
    }

    isBtn = true;

    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("dialog_ng");

    if (gdm.isArenaFormation) {
      gdm.unitFormation.RemoveArenaFormation();
    }
    else {
      gdm.unitFormation.RemoveFormation();
    }

    SceneType type = SceneType.Unit;
    if (gdm.isFromWorld) {
      type = SceneType.World;
    }
    else if (gdm.isArenaFormation) {
      type = SceneType.ArenaTop;
    }
    else {
      type = SceneType.Unit;
    }

    if (type == SceneType.Unit) {
      SceneControl.exclusionScenes.Add(type);
      SceneControl.Load(type, true);
    }
    else {
      fade.FadeOut(0.35f, delegate() {
        SceneControl.exclusionScenes.Add(type);
        SceneControl.Load(type, true);
      });
    }
  }

  public void OnSortButton ()
  {
    if (isBtn) {
      return;
    }

    // The lock stays set until the sort dialog's callback or cancel clears it.
    isBtn = true;

    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
    CreateUnitSortDialog();
  }

  public void OnFilterButton ()
  {
    if (isBtn) {
      return;
    }

    // The lock stays set until the filter dialog's callback or cancel clears it.
    isBtn = true;

    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
    CreateUnitFilterDialog();
  }
}

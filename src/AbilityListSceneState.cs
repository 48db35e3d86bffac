/*
 * Full-screen list of every ability in the box, sorted by SortTypeSkill and filtered by
 * FilterAbilityList from GameDataManager. Awake builds the header and footer with OnBackButton as
 * its back handler and caches gdm. Start wires the grid and builds the rows. The sort and filter
 * dialogs store new settings on gdm and rebuild the grid. Clicking a row opens a library popup for
 * that skill, and back loads the item menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityListSceneState : MonoBehaviour
{
	/// <summary>
	/// Shows the number of abilities left after filtering.
	/// </summary>
	public UILabel lblCnt;

	public FreeScrollGrid grid;

	[Header("----- ソート関連 -----")]
	public GameObject prefabDialogSkillSort;

	public UILabel lblSort;

	public UISprite imgOrderType;

	[Header("----- フィルター関連 -----")]
	public GameObject prefabDialogSkillFilter;

	public UISprite btnFilter;

	private GameDataManager gdm;

	private List<AbilityListData> abilityList = new List<AbilityListData>();

	private Action<AbilityData> callback;

	private bool isDispRemoveBtn;

	public Fade fade;

	public UIWidget widgetViewGroup;

	public TweenAlpha taWidgetView;

	public Transform listGroup;

	public TweenPosition tpListGroup;

	/// <summary>
	/// Set on back so that repeated presses do nothing while the next scene loads. It is never
	/// cleared here.
	/// </summary>
	private bool isBtn;

	/// <summary>
	/// The header's back action is OnBackButton, so it shares the same lock and scene change.
	/// </summary>
	private void Awake()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(new Action(this.OnBackButton));
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.SkillList);
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}

	/// <summary>
	/// The grid is wired and emptied before InitNormalType builds the list.
	/// </summary>
	private void Start()
	{
		this.grid.SetupItemCallback(new Action<FreeCellData>(this.ClickSkillInfo));
		this.grid.InitData(null);
		this.InitNormalType();
	}

	private void Update()
	{
	}

	private void InitNormalType()
	{
		base.StartCoroutine(this.IE_CreateAllList(this.gdm.sortFilter.SortTypeSkill));
	}

	/// <summary>
	/// Follows the same pipeline as the equip window without the equip checks, so every filtered
	/// ability gets a row. The tweens play after 0.05s.
	/// </summary>
	private IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		this.btnFilter.spriteName = ((!this.gdm.sortFilter.FilterAbilityList.CheckFlagOn()) ? "filter_base" : "filter_base_active");
		this.btnFilter.GetComponentInParent<UIButton>().normalSprite = this.btnFilter.spriteName;
		List<AbilityData> allList = this.gdm.abilityBox.GetAbilityList(_sortData.sortType, _sortData.orderType);
		allList = this.gdm.abilityBox.GetAbilityListWithFilter(allList, this.gdm.sortFilter.FilterAbilityList);
		this.lblCnt.text = allList.Count.ToString();
		this.abilityList.Clear();
		if (this.isDispRemoveBtn)
		{
			AbilityListData rmData = new AbilityListData();
			rmData.isRemove = true;
			this.abilityList.Add(rmData);
		}
		foreach (AbilityData abilityData in allList)
		{
			bool isDisp = true;
			if (isDisp)
			{
				AbilityListData data = new AbilityListData();
				data.abilityData = abilityData;
				data.listType = AbilityListData.AbilityListType.AbilityList;
				this.abilityList.Add(data);
			}
		}
		foreach (AbilityListData data2 in this.abilityList)
		{
			this.grid.AddItem(data2, false);
		}
		this.grid.UpdateAllCellData();
		yield return new WaitForSeconds(0.05f);
		this.taWidgetView.PlayForward();
		this.tpListGroup.PlayForward();
		yield break;
	}

	/// <summary>
	/// Rebuilds after a sort or filter change. It clears the grid first and plays no tweens.
	/// </summary>
	private IEnumerator IE_UpdateAllList(ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		this.btnFilter.spriteName = ((!this.gdm.sortFilter.FilterAbilityList.CheckFlagOn()) ? "filter_base" : "filter_base_active");
		this.btnFilter.GetComponentInParent<UIButton>().normalSprite = this.btnFilter.spriteName;
		List<AbilityData> allList = this.gdm.abilityBox.GetAbilityList(_sortData.sortType, _sortData.orderType);
		allList = this.gdm.abilityBox.GetAbilityListWithFilter(allList, this.gdm.sortFilter.FilterAbilityList);
		this.lblCnt.text = allList.Count.ToString();
		this.abilityList.Clear();
		if (this.isDispRemoveBtn)
		{
			AbilityListData rmData = new AbilityListData();
			rmData.isRemove = true;
			this.abilityList.Add(rmData);
		}
		foreach (AbilityData abilityData in allList)
		{
			bool isDisp = true;
			if (isDisp)
			{
				AbilityListData data = new AbilityListData();
				data.abilityData = abilityData;
				data.listType = AbilityListData.AbilityListType.AbilityList;
				this.abilityList.Add(data);
			}
		}
		this.grid.ClearItem(false);
		foreach (AbilityListData data2 in this.abilityList)
		{
			this.grid.AddItem(data2, false);
		}
		this.grid.UpdateAllCellData();
		yield return null;
	}

	/// <summary>
	/// Opens the sort dialog with the current SortTypeSkill. A result is stored on gdm and the list
	/// rebuilt only when CheckChangeData reports a change.
	/// </summary>
	public void CreateSkillSortDialog()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabDialogSkillSort, Vector3.zero, Quaternion.identity);
		gameObject.transform.localScale = Vector3.one;
		ListSortData sortData = this.gdm.sortFilter.SortTypeSkill;
		AllSortDialog component = gameObject.GetComponent<AllSortDialog>();
		component.Set(sortData, AllSortDialog.AllSortType.SortSkill);
		component.callback = delegate(ListSortData _sortData)
		{
			if (this.gdm.sortFilter.SortTypeSkill.CheckChangeData(_sortData))
			{
				this.gdm.sortFilter.SortTypeSkill = _sortData;
				base.StartCoroutine(this.IE_UpdateAllList(this.gdm.sortFilter.SortTypeSkill));
			}
		};
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the filter dialog. A changed filter is stored on gdm and the list is rebuilt using the
	/// stored SortTypeSkill.
	/// </summary>
	private void CreateSkillFilterDialog()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabDialogSkillFilter, Vector3.zero, Quaternion.identity);
		gameObject.transform.localScale = Vector3.one;
		ListFilterData filter = this.gdm.sortFilter.FilterAbilityList;
		AllFilterDialog component = gameObject.GetComponent<AllFilterDialog>();
		component.Set(filter, AllFilterDialog.FilterType.FilterSkill);
		component.callback = delegate(ListFilterData _filter)
		{
			if (this.gdm.sortFilter.FilterAbilityList.CheckChangeFlags(_filter))
			{
				this.gdm.sortFilter.FilterAbilityList = _filter;
				base.StartCoroutine(this.IE_UpdateAllList(this.gdm.sortFilter.SortTypeSkill));
			}
		};
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Ignores cells that are not AbilityListData. Example: type 1 opens the popup with library
	/// type 10, and any other type, such as 10, opens it with 11, always passing the skillId.
	/// </summary>
	public void ClickSkillInfo(FreeCellData _data)
	{
		AbilityListData abilityListData = _data as AbilityListData;
		if (abilityListData == null)
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		int libraryType = 0;
		if (abilityListData.abilityData.type == 1)
		{
			libraryType = 10;
		}
		else
		{
			libraryType = 11;
		}
		SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup(libraryType, abilityListData.abilityData.skillId, null, 0);
	}

	/// <summary>
	/// Locks input before loading the item menu scene.
	/// </summary>
	public void OnBackButton()
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SceneControl.Load(SceneType.ItemMenu, true);
	}

	public void OnSortButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.CreateSkillSortDialog();
	}

	public void OnFilterButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.CreateSkillFilterDialog();
	}
}

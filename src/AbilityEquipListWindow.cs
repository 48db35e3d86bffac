/*
 * Shows the ability box as a scrollable grid for one unit, so that an ability can be equipped into
 * the slot held in GameDataManager.equipAbilityIndex or that slot can be cleared. Set stores the
 * unit, wires the grid and builds the list. Start fades the window in. Rows come from
 * gdm.abilityBox, sorted by the shared SortTypeSkillEquip and filtered by FilterAbilityEquip. The
 * sort and filter dialogs write their new settings back to gdm and rebuild the grid. Clicks go
 * through ClickSkillInfo to either the remove row or the callback chosen in InitNormalType.
 * Equipping, removing or going back fades out, runs a callback and destroys this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityEquipListWindow : MonoBehaviour
{
	/// <summary>
	/// Shows allList.Count after filtering. Abilities later hidden because the unit already equips
	/// them still count, and the remove row does not.
	/// </summary>
	public UILabel lblCnt;

	public UnitSkillChangeWindow skillChangeWindow;

	public FreeScrollGrid grid;

	[Header("----- ソート関連 -----")]
	public GameObject prefabDialogSkillSort;

	public UILabel lblSort;

	public UISprite imgOrderType;

	[Header("----- フィルター関連 -----")]
	public GameObject prefabDialogSkillFilter;

	public UISprite btnFilter;

	/// <summary>
	/// Runs inside the fade-out completion of OnBackButton, just before the window destroys itself.
	/// </summary>
	public Action backBtnCallback;
	/// <summary>
	/// Runs after an equip or a removal, inside the fade-out completion and just before Destroy.
	/// </summary>
	public Action selectCallback;

	private GameDataManager gdm;

	private List<AbilityListData> abilityList = new List<AbilityListData>();

	/// <summary>
	/// Chosen once in InitNormalType and called with the AbilityData of any clicked row that is not
	/// the remove row.
	/// </summary>
	private Action<AbilityData> callback;

	/// <summary>
	/// Set when the targeted slot already holds a non-zero uniqueId. It puts a remove row at the
	/// head of the list, and nothing in this class resets it.
	/// </summary>
	private bool isDispRemoveBtn;

	private UnitData selectUnitData;

	public Fade fade;

	public UIWidget widgetViewGroup;

	public TweenAlpha taWidgetView;

	public Transform listGroup;

	public TweenPosition tpListGroup;

	public bool isNoDestroy;

	/// <summary>
	/// Input lock shared by ListItemEquipCallback and OnBackButton. Only
	/// skillChangeWindow.closeCallback clears it.
	/// </summary>
	private bool isBtn;

	private void Awake()
	{
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
	}

	private void Start()
	{
		base.StartCoroutine(this.IE_WaitToShowStartAnimAlpha());
	}

	private void Update()
	{
	}

	/// <summary>
	/// Sets the fade alpha to 1, waits 0.05s, then fades in over 0.35s.
	/// </summary>
	private IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		this.fade.SetFadeAlpha(1f);
		yield return new WaitForSeconds(0.05f);
		this.fade.FadeIn(0.35f, null);
		yield break;
	}

	/// <summary>
	/// Registers the click handler and empties the grid before InitNormalType builds rows, so the
	/// unit must be given here before any list exists.
	/// </summary>
	public void Set(UnitData _data)
	{
		this.selectUnitData = _data;
		this.grid.SetupItemCallback(new Action<FreeCellData>(this.ClickSkillInfo));
		this.grid.InitData(null);
		this.InitNormalType();
	}

	/// <summary>
	/// An index of -1 means no slot is targeted, so clicks go to ListItemCallback. For example,
	/// with index 2, a non-zero equipAbilityUniqueIds[2] (or the arena array in the arena scene)
	/// adds the remove row.
	/// </summary>
	private void InitNormalType()
	{
		if (this.gdm.equipAbilityIndex > -1)
		{
			this.callback = new Action<AbilityData>(this.ListItemEquipCallback);
			if (this.gdm.isArenaScene)
			{
				if (this.selectUnitData.equipArenaAbilityUniqueIds[this.gdm.equipAbilityIndex] != 0)
				{
					this.isDispRemoveBtn = true;
				}
			}
			else if (this.selectUnitData.equipAbilityUniqueIds[this.gdm.equipAbilityIndex] != 0)
			{
				this.isDispRemoveBtn = true;
			}
		}
		else
		{
			this.callback = new Action<AbilityData>(this.ListItemCallback);
		}
		base.StartCoroutine(this.IE_CreateAllList(this.gdm.sortFilter.SortTypeSkillEquip));
	}

	/// <summary>
	/// Refreshes the sort label, order icon and filter icon, fetches the sorted list, filters it
	/// and builds the rows. After 0.05s it plays the view alpha tween and the list position tween.
	/// </summary>
	private IEnumerator IE_CreateAllList(ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		// Uses the active sprite when CheckFlagOn reports any filter flag set.
		this.btnFilter.spriteName = ((!this.gdm.sortFilter.FilterAbilityEquip.CheckFlagOn()) ? "filter_base" : "filter_base_active");
		// Copies the sprite into the button's normalSprite so that button state changes keep the
		// chosen look.
		this.btnFilter.GetComponentInParent<UIButton>().normalSprite = this.btnFilter.spriteName;
		List<AbilityData> allList = this.gdm.abilityBox.GetAbilityList(_sortData.sortType, _sortData.orderType);
		allList = this.gdm.abilityBox.GetAbilityListWithFilter(allList, this.gdm.sortFilter.FilterAbilityEquip);
		this.lblCnt.text = allList.Count.ToString();
		this.abilityList.Clear();
		// Added before the loop, so the remove row always sits first in the grid.
		if (this.isDispRemoveBtn)
		{
			AbilityListData rmData = new AbilityListData();
			rmData.isRemove = true;
			this.abilityList.Add(rmData);
		}
		foreach (AbilityData abilityData in allList)
		{
			bool isDisp = true;
			bool isEquip = false;
			// Applies only when a slot is targeted. Example: the unit equips uniqueId 55 (skillId
			// 7, type 1) and the box also holds uniqueId 60 (skillId 7, type 1). Row 55 is hidden
			// and row 60 is shown with isEquip true.
			if (this.gdm.equipAbilityIndex > -1)
			{
				if (this.gdm.isArenaScene)
				{
					// Checks the ability against every slot, the targeted one included, so an
					// ability this unit already equips never appears.
					int[] equipArenaAbilityUniqueIds = this.selectUnitData.equipArenaAbilityUniqueIds.ToArray();
					int i = 0;
					while (i < equipArenaAbilityUniqueIds.Length)
					{
						if (equipArenaAbilityUniqueIds[i] == abilityData.uniqueId)
						{
							isDisp = false;
							break;
						}
						else
						{
							i++;
						}
					}
					if (abilityData.type == 10 || abilityData.type == 1)
					{
						// Entries that are null are skipped. A match needs both the same skillId
						// and the same type as an ability already equipped.
						foreach (int idx in this.selectUnitData.equipArenaAbilityDatas.Keys)
						{
							AbilityData equipSkill = this.selectUnitData.equipArenaAbilityDatas[idx];
							if (equipSkill != null && equipSkill.skillId == abilityData.skillId && equipSkill.type == abilityData.type)
							{
								isEquip = true;
								break;
							}
						}
					}
				}
				else
				{
					int[] equipAbilityUniqueIds = this.selectUnitData.equipAbilityUniqueIds.ToArray();
					int i = 0;
					while (i < equipAbilityUniqueIds.Length)
					{
						if (equipAbilityUniqueIds[i] == abilityData.uniqueId)
						{
							isDisp = false;
							break;
						}
						else
						{
							i++;
						}
					}
					if (abilityData.type == 10 || abilityData.type == 1)
					{
						foreach (int idx2 in this.selectUnitData.equipAbilityDatas.Keys)
						{
							AbilityData equipSkill2 = this.selectUnitData.equipAbilityDatas[idx2];
							if (equipSkill2 != null && equipSkill2.skillId == abilityData.skillId && equipSkill2.type == abilityData.type)
							{
								isEquip = true;
								break;
							}
						}
					}
				}
			}
			// Hidden abilities are dropped here but still counted in lblCnt.
			if (isDisp)
			{
				AbilityListData data = new AbilityListData();
				data.abilityData = abilityData;
				data.isEquip = isEquip;
				data.listType = AbilityListData.AbilityListType.AbilityList;
				this.abilityList.Add(data);
			}
		}
		// Adds rows in list order, then refreshes the grid once.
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
	/// Rebuilds after a sort or filter change. It clears the grid first and plays no tweens. Here
	/// isEquip comes from matching skillId against the unit's id arrays, with no type comparison.
	/// </summary>
	private IEnumerator IE_UpdateAllList(ListSortData _sortData)
	{
		this.lblSort.text = _sortData.GetSortName();
		this.imgOrderType.spriteName = _sortData.GetOrderSpriteName();
		this.btnFilter.spriteName = ((!this.gdm.sortFilter.FilterAbilityEquip.CheckFlagOn()) ? "filter_base" : "filter_base_active");
		this.btnFilter.GetComponentInParent<UIButton>().normalSprite = this.btnFilter.spriteName;
		List<AbilityData> allList = this.gdm.abilityBox.GetAbilityList(_sortData.sortType, _sortData.orderType);
		allList = this.gdm.abilityBox.GetAbilityListWithFilter(allList, this.gdm.sortFilter.FilterAbilityEquip);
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
			bool isEquip = false;
			if (this.gdm.equipAbilityIndex > -1)
			{
				if (this.gdm.isArenaScene)
				{
					int[] equipArenaAbilityUniqueIds = this.selectUnitData.equipArenaAbilityUniqueIds.ToArray();
					int i = 0;
					while (i < equipArenaAbilityUniqueIds.Length)
					{
						if (equipArenaAbilityUniqueIds[i] == abilityData.uniqueId)
						{
							isDisp = false;
							break;
						}
						else
						{
							i++;
						}
					}
					if (abilityData.type == 10 || abilityData.type == 1)
					{
						int[] equipArenaAbilityIds = this.selectUnitData.equipArenaAbilityIds.ToArray();
						int j = 0;
						while (j < equipArenaAbilityIds.Length)
						{
							int id = equipArenaAbilityIds[j];
							if (id == abilityData.skillId)
							{
								isEquip = true;
								break;
							}
							else
							{
								j++;
							}
						}
					}
				}
				else
				{
					int[] equipAbilityUniqueIds = this.selectUnitData.equipAbilityUniqueIds.ToArray();
					int i = 0;
					while (i < equipAbilityUniqueIds.Length)
					{
						if (equipAbilityUniqueIds[i] == abilityData.uniqueId)
						{
							isDisp = false;
							break;
						}
						else
						{
							i++;
						}
					}
					if (abilityData.type == 10 || abilityData.type == 1)
					{
						int[] equipAbilityIds = this.selectUnitData.equipAbilityIds.ToArray();
						int j = 0;
						while (j < equipAbilityIds.Length)
						{
							int id = equipAbilityIds[j];
							if (id == abilityData.skillId)
							{
								isEquip = true;
								break;
							}
							else
							{
								j++;
							}
						}
					}
				}
			}
			if (isDisp)
			{
				AbilityListData data = new AbilityListData();
				data.abilityData = abilityData;
				data.isEquip = isEquip;
				data.listType = AbilityListData.AbilityListType.AbilityList;
				this.abilityList.Add(data);
			}
		}
		// Without this, the previous rows would stay ahead of the new ones.
		this.grid.ClearItem(false);
		foreach (AbilityListData data2 in this.abilityList)
		{
			this.grid.AddItem(data2, false);
		}
		this.grid.UpdateAllCellData();
		yield return null;
	}

	/// <summary>
	/// Opens the sort dialog at the origin with the current SortTypeSkillEquip. The callback
	/// applies a result only when CheckChangeData reports a difference, and otherwise nothing is
	/// rebuilt.
	/// </summary>
	public void CreateSkillSortDialog()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabDialogSkillSort, Vector3.zero, Quaternion.identity);
		gameObject.transform.localScale = Vector3.one;
		ListSortData sortData = this.gdm.sortFilter.SortTypeSkillEquip;
		AllSortDialog component = gameObject.GetComponent<AllSortDialog>();
		component.Set(sortData, AllSortDialog.AllSortType.SortSkill);
		component.callback = delegate(ListSortData _sortData)
		{
			if (this.gdm.sortFilter.SortTypeSkillEquip.CheckChangeData(_sortData))
			{
				// Stored on gdm, so InitNormalType of a later window starts with this sort.
				this.gdm.sortFilter.SortTypeSkillEquip = _sortData;
				base.StartCoroutine(this.IE_UpdateAllList(this.gdm.sortFilter.SortTypeSkillEquip));
			}
		};
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the filter dialog with the current FilterAbilityEquip. A changed filter is stored on
	/// gdm and the list is rebuilt with the stored sort.
	/// </summary>
	private void CreateSkillFilterDialog()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabDialogSkillFilter, Vector3.zero, Quaternion.identity);
		gameObject.transform.localScale = Vector3.one;
		ListFilterData filter = this.gdm.sortFilter.FilterAbilityEquip;
		AllFilterDialog component = gameObject.GetComponent<AllFilterDialog>();
		component.Set(filter, AllFilterDialog.FilterType.FilterSkill);
		component.callback = delegate(ListFilterData _filter)
		{
			if (this.gdm.sortFilter.FilterAbilityEquip.CheckChangeFlags(_filter))
			{
				this.gdm.sortFilter.FilterAbilityEquip = _filter;
				base.StartCoroutine(this.IE_UpdateAllList(this.gdm.sortFilter.SortTypeSkillEquip));
			}
		};
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Cells that are not AbilityListData are ignored. The remove row clears the unit's equip for
	/// the arena or normal loadout, then fades out, notifies and destroys the window.
	/// </summary>
	public void ClickSkillInfo(FreeCellData _data)
	{
		AbilityListData abilityListData = _data as AbilityListData;
		if (abilityListData == null)
		{
			return;
		}
		if (abilityListData.isRemove)
		{
			if (this.gdm.isArenaScene)
			{
				this.selectUnitData.RemoveEquipAbilityArena();
			}
			else
			{
				this.selectUnitData.RemoveEquipAbility();
			}
			this.fade.FadeOut(0.35f, delegate
			{
				if (this.selectCallback != null)
				{
					this.selectCallback();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}
		else
		{
			this.callback(abilityListData.abilityData);
		}
	}

	private void ListItemCallback(AbilityData _data)
	{
	}

	/// <summary>
	/// A second click is ignored while isBtn is set. The change window is loaded with the unit and
	/// the chosen ability, and its okCallback and closeCallback are then replaced.
	/// </summary>
	private void ListItemEquipCallback(AbilityData _data)
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.skillChangeWindow.Set(this.selectUnitData, _data);
		this.skillChangeWindow.okCallback = delegate
		{
			// Holds the uniqueId of the unit that holds this ability in the current loadout. A
			// value of 0 means no unit holds it, so the ability is equipped with no prompt.
			int num = (!this.gdm.isArenaScene) ? _data.equipUnitUniqueId : _data.equipArenaUnitUniqueId;
			if (num == 0)
			{
				if (this.gdm.isArenaScene)
				{
					this.selectUnitData.EquipAbilityArena(_data);
				}
				else
				{
					this.selectUnitData.EquipAbility(_data);
				}
				this.fade.FadeOut(0.35f, delegate
				{
					if (this.selectCallback != null)
					{
						this.selectCallback();
					}
					UnityEngine.Object.Destroy(base.gameObject);
				});
			}
			else
			{
				// The first delegate equips and closes the window. The second only re-enables
				// skillChangeWindow's buttons and leaves this window open.
				SingletonMonoBehaviour<DialogManager>.Instance.Open("この技は、\n他の魔者が装備しています。\n付け替えますか?", delegate
				{
					if (this.gdm.isArenaScene)
					{
						this.selectUnitData.EquipAbilityArena(_data);
					}
					else
					{
						this.selectUnitData.EquipAbility(_data);
					}
					this.fade.FadeOut(0.35f, delegate
					{
						if (this.selectCallback != null)
						{
							this.selectCallback();
						}
						UnityEngine.Object.Destroy(base.gameObject);
					});
				}, delegate
				{
					this.skillChangeWindow.isBtn = false;
				});
			}
		};
		// Releases the lock so another row can be picked after the change window closes.
		this.skillChangeWindow.closeCallback = delegate
		{
			this.isBtn = false;
		};
	}

	/// <summary>
	/// Locks input, then fades out and runs backBtnCallback. It resets equipAbilityIndex to -1 so
	/// that the next window opens in browse mode unless a slot is set again, then destroys itself.
	/// </summary>
	public void OnBackButton()
	{
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		this.fade.FadeOut(0.35f, delegate
		{
			if (this.backBtnCallback != null)
			{
				this.backBtnCallback();
			}
			this.gdm.equipAbilityIndex = -1;
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// Plays the button sound, then opens the sort dialog.
	/// </summary>
	public void OnSortButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.CreateSkillSortDialog();
	}

	/// <summary>
	/// Plays the button sound, then opens the filter dialog.
	/// </summary>
	public void OnFilterButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.CreateSkillFilterDialog();
	}
}

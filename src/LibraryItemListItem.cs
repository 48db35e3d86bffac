/*
 * Renders one general item entry of a library list as a reusable scroll-view cell. UpdateData
 * passes the cell's guide data to Set, which shows a lock placeholder when is_taking is -1.
 * Otherwise Set resolves the item through RewardItemData to fill in the icon, padded number and
 * rarity stars. OnButton forwards taps on unlocked entries to the base-class m_callback and then
 * to the optional callback with the item type and id.
 */
using System;
using UnityEngine;

public class LibraryItemListItem : FreeScrollViewCell
{
	public UILabel lblNo;

	public UISprite imgItem;

	public GameObject itemGroup;

	public GameObject lockGroup;

	public UIGrid rankGrid;

	public GameObject[] imgRankStars;

	public LibraryUnitListData listData;

	private Action<int, int> callback;

	private int is_taking;

	private GuideData data;

	public UIButton mainButton;

	private void Start()
	{
		this.imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
	}

	public override void UpdateData(FreeCellData CellData)
	{
		LibraryUnitListData libraryUnitListData = CellData as LibraryUnitListData;
		if (libraryUnitListData == null)
		{
			return;
		}
		// Data with the same reference is already on screen, so rebuilding is skipped.
		if (this.listData == libraryUnitListData)
		{
			return;
		}
		this.listData = libraryUnitListData;
		this.Set(libraryUnitListData.guideData, null);
	}

	public void Set(GuideData _data, Action<int, int> _callback)
	{
		this.data = _data;
		this.is_taking = _data.is_taking;
		this.callback = _callback;
		if (this.is_taking == -1)
		{
			this.itemGroup.SetActive(false);
			this.lockGroup.SetActive(true);
			return;
		}
		this.itemGroup.SetActive(true);
		this.lockGroup.SetActive(false);
		RewardItemData rewardItemData = new RewardItemData();
		rewardItemData.Set(_data.item_type, _data.item_id, 0);
		// The sprite name comes from the resolved item's file_name, looked up in the item atlas
		// that Start sets.
		this.imgItem.spriteName = rewardItemData.file_name;
		this.lblNo.text = "No." + rewardItemData.id.ToString().PadLeft(3, '0');
		// All stars are reset before the first rare ones are lit, so a recycled cell shows exactly
		// the current count.
		GameObject[] array = this.imgRankStars;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			gameObject.SetActive(false);
		}
		for (int j = 0; j < rewardItemData.rare; j++)
		{
			GameObject gameObject2 = this.imgRankStars[j];
			gameObject2.SetActive(true);
		}
		this.rankGrid.repositionNow = true;
	}

	public void OnButton()
	{
		if (this.is_taking == -1)
		{
			return;
		}
		if (this.m_callback != null)
		{
			this.m_callback(this.listData);
		}
		if (this.callback != null)
		{
			this.callback(this.data.item_type, this.data.item_id);
		}
	}
}

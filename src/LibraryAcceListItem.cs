/*
 * Renders one accessory entry of a library list and can be reused as a scroll-view cell.
 * UpdateData passes the cell's guide data to Set. When is_taking is -1, Set shows a lock
 * placeholder; otherwise it looks up the accessory master record and fills in the icon, number and
 * rarity stars. The list's current sort type decides what the trailing value label shows. OnButton
 * ignores locked entries and forwards taps to the base-class m_callback and then to the optional
 * per-item callback.
 */
using System;
using UnityEngine;

public class LibraryAcceListItem : FreeScrollViewCell
{
	public UILabel lblNo;

	public UISprite imgItem;

	public GameObject acceGroup;

	public GameObject lockGroup;

	public UIGrid rankGrid;

	public GameObject[] imgRankStars;

	public UILabel lblSortValue;

	public LibraryUnitListData listData;

	private MasterAccessory.Param data;

	private Action<MasterAccessory.Param> callback;

	private int is_taking;

	public UIButton mainButton;

	private void Start()
	{
		this.imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
	}

	public override void UpdateData(FreeCellData CellData)
	{
		LibraryUnitListData libraryUnitListData = CellData as LibraryUnitListData;
		if (libraryUnitListData == null)
		{
			return;
		}
		// Recycled cells are handed the same data again and again while scrolling, so an identical
		// reference skips rebuilding the view.
		if (this.listData == libraryUnitListData)
		{
			return;
		}
		this.listData = libraryUnitListData;
		this.Set(libraryUnitListData.guideData, null);
	}

	public void Set(GuideData _data, Action<MasterAccessory.Param> _callback)
	{
		this.is_taking = _data.is_taking;
		if (this.is_taking == -1)
		{
			this.acceGroup.SetActive(false);
			this.lockGroup.SetActive(true);
			return;
		}
		this.acceGroup.SetActive(true);
		this.lockGroup.SetActive(false);
		this.data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(_data.item_id);
		// Item id 7 becomes sprite "mg_007", looked up in the accessory atlas that Start assigns.
		this.imgItem.spriteName = "mg_" + _data.item_id.ToString("D3");
		this.lblNo.text = "No." + _data.no.ToString().PadLeft(3, '0');
		GameObject[] array = this.imgRankStars;
		// Every star is hidden first so a recycled cell never keeps stars from a rarer accessory,
		// and then a rarity of 3 lights stars 0 to 2.
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			gameObject.SetActive(false);
		}
		for (int j = 0; j < this.data.rarity; j++)
		{
			GameObject gameObject2 = this.imgRankStars[j];
			gameObject2.SetActive(true);
		}
		this.rankGrid.repositionNow = true;
		// This relies on listData already being set, which UpdateData does before it calls Set.
		this.SetSortValue(this.listData.sortData.sortType);
		this.callback = _callback;
	}

	private void SetSortValue(SortType _sortType)
	{
		// The value label is the default, and only the No, Lv, Rare and Get sorts switch back to
		// the star grid.
		this.rankGrid.gameObject.SetActive(false);
		this.lblSortValue.gameObject.SetActive(true);
		this.lblSortValue.fontSize = 0x12;
		switch (_sortType)
		{
			case SortType.No: case SortType.Lv: case SortType.Rare: case SortType.Get:
			{
				this.rankGrid.gameObject.SetActive(true);
				this.lblSortValue.gameObject.SetActive(false);
				break;
			}
			case SortType.Hp:
			{
				this.lblSortValue.text = this.data.min_hp.ToString();
				break;
			}
			case SortType.Sp:
			{
				this.lblSortValue.text = this.data.min_sp.ToString();
				break;
			}
			case SortType.Atk:
			{
				this.lblSortValue.text = this.data.min_power.ToString();
				break;
			}
			case SortType.Def:
			{
				this.lblSortValue.text = this.data.min_defence.ToString();
				break;
			}
			case SortType.Int:
			{
				this.lblSortValue.text = this.data.min_intelligence.ToString();
				break;
			}
			case SortType.Spd:
			{
				this.lblSortValue.text = this.data.min_speed.ToString();
				break;
			}
			case SortType.Name:
			{
				this.lblSortValue.text = this.data.name;
				// Names get a smaller font than the numeric stats set in the other cases.
				this.lblSortValue.fontSize = 0x10;
				break;
			}
		}
	}

	public void OnButton()
	{
		// Locked entries never loaded any accessory data, so taps on them are ignored.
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
			this.callback(this.data);
		}
	}
}

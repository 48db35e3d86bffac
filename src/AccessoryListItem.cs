/*
 * Draws one accessory row of a free scroll list and handles taps on it. UpdateData receives an
 * AcceListData cell and skips the redraw unless the data object changed or is flagged isUpdate.
 * Set then fills in the icon, level, stars, lock, equip and selection badge. After that, the list
 * type decides whether the row is masked as disabled or labelled for evolution or a trust rise.
 * Set clears isDisable and the mask, so every disable check has to run after it. Taps go through
 * OnButton and OnLongTap, which do nothing while the row is disabled and otherwise call the
 * list-level callback with the cell data and the per-item callback with the accessory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AccessoryListItem : FreeScrollViewCell
{
    public UIButtonLongTapComponent longTap;

	public AcceListData acceListData;

    public AccessoryData acceData;

	public bool isDisable = false;

    /// <summary>
    /// Per-item tap handler passed to Set; UpdateData calls Set without one, so a redraw through
    /// the list sets it to null.
    /// </summary>
    private Action<AccessoryData> callback = null;
    /// <summary>
    /// Gate checked by OnLongTap; UpdateData sets it false for rows of the AcceList type.
    /// </summary>
    private bool isLongTap = true;

    /////////// UI参照用 ///////////
    public UISprite imgIcon;
    public UIGrid starGrid;
    public UISprite[] imgStars;
    public UILabel lblEquip;
    public UISprite imgLock;
    public GameObject imgNew;

    public UISprite[] imgLevels;
    public UILabel lblLv;
    public GameObject lvGroup;
    public GameObject lvMax;

    public UIButton mainButton;

    public GameObject imgMask;

    public UILabel lblEvolution;
    public UISprite imgEvo;

    public UILabel lblSortValue;

    /// <summary>
    /// Copies of the accessory's id and uniqueId, refreshed on every Set.
    /// </summary>
    public int acceId;

    public int acceUniqueId;

    [Header("----- 選択表示要素 -----")]
    public UIWidget selectGroup;
    public UILabel lblSelectNum;

    private void Start()
    {
        if (longTap != null)
        {
            // Wires the long-press component to OnLongTap; with no component assigned, nothing
            // here ever triggers OnLongTap.
            longTap.OnLongTap = this.OnLongTap;
        }
    }

	public override void UpdateData(FreeCellData CellData)
	{
		AcceListData data = CellData as AcceListData;
		if (data == null) { return; }

		// Called before the early return, so it runs on every update, including updates that skip
		// the redraw.
		GetComponent<SynchroSpriteColor>().OnRelease ();

		// The same object without isUpdate means the row already shows this data; the list scene
		// sets isUpdate on every row to force a redraw after the data is reloaded.
		if ((acceListData == data) && (!data.isUpdate)) { return; }

		data.isUpdate = false;

		acceListData = data;

        Set(data.acceData);

		if (data.sortData != null)
		{
			// With sort data present, the star row may be replaced by the sorted value; see
			// SetSortValue.
			SetSortValue(data.sortData.sortType);
		}

		// リストタイプによって変更
		if (data.listType == AcceListData.AcceListType.AcceList)
		{
			isLongTap = false;
		}

		if (data.listType == AcceListData.AcceListType.AcceEquip &&
			data.isDisable)
		{
			SetDisable();
		}

		if (data.listType == AcceListData.AcceListType.AcceSale)
		{
			if (data.acceData.isLock ||
				data.acceData.equipUnitId != 0 ||
				data.acceData.equipArenaUnitId != 0)
			{
				SetDisable();
			}
		}

		if (data.listType == AcceListData.AcceListType.AcceStrengthSelect)
		{
			// A strength target is masked once it is at max level and its trust has reached 100,
			// e.g. lv 50 of maxLv 50 with trust 100.0.
			if ((data.acceData.lv == data.acceData.maxLv) && 
				(data.acceData.trust >= 100f))
			{
				SetDisable();
			}
		}

		if (data.listType == AcceListData.AcceListType.AcceExpSelect)
		{
			// Locked rows and rows equipped in either a normal or an arena slot are masked.
			if (data.acceData.isLock ||
				data.acceData.equipUnitId != 0 ||
				data.acceData.equipArenaUnitId != 0)
			{
				SetDisable();
			}

			if (data.isDisable)
			{
				SetDisable();
			}

			// The trust-rise label appears only when the row has the same accessoryId as
			// GameDataManager's SelectAcce and both that row and SelectAcce are below 100 trust.
			if ((data.acceData.accessoryId == SingletonMonoBehaviour<GameDataManager>.Instance.SelectAcce.accessoryId) &&
				data.acceData.trust < 100 &&
				SingletonMonoBehaviour<GameDataManager>.Instance.SelectAcce.trust < 100)
			{
				DrawTrustUpImg();
			}
		}

		if (data.listType == AcceListData.AcceListType.AcceEvoSelect)
		{
			// Rows already marked isEvo are masked; other rows get the evolution label only when
			// IsEvoCheck passes.
			if (data.acceData.isEvo)
			{
				SetDisable();
			}
			else
			{
				// 進化判定
				bool isPossible = this.IsEvoCheck(data.acceData);
				if (isPossible)
				{
					DrawEvolutionImg();
				}
			}
		}
	}

	/// <summary>
	/// Returns true only when the accessory is at max level and every material in the master
	/// evolution list is held in at least its item_count. For example, a material needing 3 with 2
	/// held sets false and stops the loop. An empty material list leaves the result to the level
	/// check alone.
	/// </summary>
	private bool IsEvoCheck (AccessoryData _data)
	{
		// 進化チェック
		bool canEvo = true;
		if (_data.lv != _data.maxLv)
		{
			canEvo = false;
		}

		// コスト
		List<MasterEvolutionAccessoryMaterialMap.Param> costList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceEvoMaterialList (_data.accessoryId);

		foreach (MasterEvolutionAccessoryMaterialMap.Param material in costList)
		{
			int hasCnt = GetEvoMaterialHasCount (material);

			if (material.item_count > hasCnt)
			{
				canEvo = false;
				break;
			}
		}

		return canEvo;
	}

	private int GetEvoMaterialHasCount(MasterEvolutionAccessoryMaterialMap.Param _material)
	{
		int cnt = 0;

		// Type 2 is counted with userAccessory.GetCountNonEquip, so only non-equipped accessories
		// are counted; any other type is looked up in the item box, and an item that isn't found
		// counts as 0.
		if (_material.item_type == 2)
		{
			cnt = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetCountNonEquip(_material.item_id);
		}
		else
		{
			ItemData item = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetEvoMaterial(_material.item_type, _material.item_id);
			if (item != null)
			{
				cnt = item.count;
			}
		}

		return cnt;
	}

    /// <summary>
    /// Resets and redraws every visual element from _data. It sets isDisable false and hides the
    /// mask, so list-type masking has to be applied after this call. _callback replaces any earlier
    /// handler, null included.
    /// </summary>
    public void Set(AccessoryData _data, Action<AccessoryData> _callback = null)
    {
        acceData = _data;

        acceId = _data.accessoryId;
        acceUniqueId = _data.uniqueId;

        isDisable = false;

        imgMask.SetActive(false);

        imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
        // The sprite name is the id padded to three digits, e.g. id 7 gives "mg_007" and id 123
        // gives "mg_123".
        imgIcon.spriteName = "mg_" + acceData.accessoryId.ToString("D3");

        if (acceData.lv == acceData.maxLv)
        {
            lvGroup.SetActive(false);
            lvMax.SetActive(true);
        }
        else
        {
            lvGroup.SetActive(true);
            lvMax.SetActive(false);

            lblLv.text = acceData.lv.ToString();
        }

        if (imgNew != null)
        {
            imgNew.SetActive(acceData.isNewGet);
        }

        imgLock.alpha = (acceData.isLock) ? 1 : 0;

        if (SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene)
        {
            lblEquip.alpha = (acceData.equipArenaUnitId != 0) ? 1 : 0;
        }
        else
        {
            lblEquip.alpha = (acceData.equipUnitId != 0) ? 1 : 0;
        }
        
        if(imgEvo != null)
            imgEvo.alpha = (acceData.isEvo) ? 1 : 0;

        //星描画
        for (int i = 0; i < acceData.rare; i++)
        {
            imgStars[i].gameObject.SetActive(true);
        }
        for (int i = acceData.rare; i < imgStars.Length; i++)
        {
            imgStars[i].gameObject.SetActive(false);
        }
        starGrid.repositionNow = true;

        lblEvolution.alpha = 0f;

		this.gameObject.SetActive(true);

		// 選択番号
		if (acceListData != null)
		{
			if (acceListData.selectIndex > 0)
			{
				selectGroup.alpha = 1f;
				lblSelectNum.text = acceListData.selectIndex.ToString();
			}
			else
			{
				selectGroup.alpha = 0f;
				lblSelectNum.text = string.Empty;
			}
		}
		else
		{
			selectGroup.alpha = 0f;
			lblSelectNum.text = string.Empty;
		}

        callback = _callback;
    }

    /// <summary>
    /// Joins every positive bonus as label, plus sign and value, each followed by a space. A line
    /// break follows an entry only when it is the third and is attack, defence or magic. E.g. hp
    /// 10, sp 5, power 3, defence 2 gives "HP+10 SP+5 攻+3 \n防+2 ".
    /// </summary>
    private string GetStatusDesc()
    {
        string desc = string.Empty;

        int flg = 0;

        if (acceData.hp > 0)
        {
            desc += "HP+" + acceData.hp + " ";
            flg++;
        }

        if (acceData.sp > 0)
        {
            desc += "SP+" + acceData.sp + " ";
            flg++;
        }

        if (acceData.power > 0)
        {
            desc += "攻+" + acceData.power + " ";
            flg++;

            if (flg == 3)
            {
                desc += "\n";
            }
        }

        if (acceData.defence > 0)
        {
            desc += "防+" + acceData.defence + " ";
            flg++;

            if (flg == 3)
            {
                desc += "\n";
            }
        }

        if (acceData.intelligence > 0)
        {
            desc += "魔+" + acceData.intelligence + " ";
            flg++;

            if (flg == 3)
            {
                desc += "\n";
            }
        }

        if (acceData.speed > 0)
        {
            desc += "速+" + acceData.speed + " ";
            flg++;
        }


        return desc;
    }

    public void DrawEvolution()
    {
        lblEvolution.alpha = 1f;
        lblEvolution.text = "進化可能";
    }

	public void DrawTrustUpImg()
	{
		lblEvolution.alpha = 1f;
		lblEvolution.text = "覚醒上昇";
	}

	/// <summary>
	/// OnButton and OnLongTap return early while isDisable is set; a later Set undoes both the flag
	/// and the mask.
	/// </summary>
	public void SetDisable()
	{
		isDisable = true;
		imgMask.SetActive(true);
	}

	/// <summary>
	/// Applies the same badge rule as Set; OnButton calls it after the callbacks, so a selectIndex
	/// they changed is shown.
	/// </summary>
	private void SelectGoupBadge(AcceListData _data)
	{
		if (_data == null) { return; }

		if (_data.selectIndex > 0)
		{
			selectGroup.alpha = 1f;
			lblSelectNum.text = _data.selectIndex.ToString();
		}
		else
		{
			selectGroup.alpha = 0f;
			lblSelectNum.text = string.Empty;
		}
	}

	public void DrawEvolutionImg()
	{
		lblEvolution.alpha = 1f;
		lblEvolution.text = "進化可能";
	}

    /// <summary>
    /// First shows the value label at size 18 in place of the star grid. No, Lv, Rare and Get
    /// switch back to the stars, stat sorts write the stat, and Name writes the name at size 16.
    /// </summary>
    private void SetSortValue(SortType _sortType)
    {
        this.starGrid.gameObject.SetActive(false);
        this.lblSortValue.gameObject.SetActive(true);
        this.lblSortValue.fontSize = 18;

        switch (_sortType)
        {
            case SortType.No:
            case SortType.Lv:
            case SortType.Rare:
            case SortType.Get:
                this.starGrid.gameObject.SetActive(true);
                this.lblSortValue.gameObject.SetActive(false);
                break;

            case SortType.Hp:
                this.lblSortValue.text = this.acceData.Hp.ToString();
                break;
            case SortType.Sp:
                this.lblSortValue.text = this.acceData.Sp.ToString();
                break;
            case SortType.Atk:
                this.lblSortValue.text = this.acceData.Power.ToString();
                break;
            case SortType.Def:
                this.lblSortValue.text = this.acceData.Defence.ToString();
                break;
            case SortType.Int:
                this.lblSortValue.text = this.acceData.Intelligence.ToString();
                break;
            case SortType.Spd:
                this.lblSortValue.text = this.acceData.Speed.ToString();
                break;
            case SortType.Trust:
                // Trust is written with one decimal, e.g. 55 becomes "55.0%".
                this.lblSortValue.text = this.acceData.trust.ToString("F1") + "%";
                break;

            case SortType.Name:
                this.lblSortValue.text = this.acceData.name;
                this.lblSortValue.fontSize = 16;
                break;
        }
    }

    /// <summary>
    /// Disabled rows ignore the tap with no sound. Otherwise the inherited m_callback receives the
    /// cell data, then the per-item callback receives the accessory, and finally the badge is
    /// redrawn.
    /// </summary>
    public void OnButton()
    {
        if (isDisable) { return; }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        if (GetComponent<SynchroSpriteColor>() != null)
        {
            GetComponent<SynchroSpriteColor>().OnRelease();
        }

        if (m_callback != null)
        {
            m_callback(acceListData);
        }

        if (callback != null)
        {
            callback(acceData);
        }

		SelectGoupBadge (acceListData);
    }

    /// <summary>
    /// Also requires isLongTap. Unlike OnButton, it leaves the selection badge as it is and calls
    /// OnRelease without first checking that the component exists.
    /// </summary>
    public void OnLongTap()
    {
        if (isDisable) { return; }
        if (!isLongTap) { return; }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        GetComponent<SynchroSpriteColor>().OnRelease();

        if (m_callback_long_tap != null)
        {
            m_callback_long_tap(acceListData);
        }

        if (callback != null)
        {
            callback(acceData);
        }
    }
}

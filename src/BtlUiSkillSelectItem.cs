/*
 * One row in the battle skill list. UpdateData receives the row's BtlUiSkillSelectViewCell, draws
 * its skill through Set, and marks it prohibited for SP, silence or sickness. It also shows the
 * mask, select order and highlight. A press-and-hold timer runs in Update. OnTapItem ignores a tap
 * that ends a hold longer than half a second and plays an error sound for a prohibited or disabled
 * row. Otherwise it lights the row and passes the cell to the callback.
 */
using System;
using UnityEngine;

public class BtlUiSkillSelectItem : FreeScrollViewCell
{
	public UILabel lblNeedSp;
	public UILabel lblSkillName;
	public UILabel lblDesc;
	public UISprite imgBg;
	public UISprite imgSkillIcon;
	public GameObject objProhibited;
	public TweenAlpha taSelectLight;
	public GameObject objSelectLight;
	public GameObject imgMask;
	public GameObject selectIndexGroup;
	public UILabel lblSelectIndex;

	private BtlSelectSkillData skillStatus;
    private BtlUiSkillSelectViewCell skillViewCell;
    /// <summary>
    /// now is true while held, count is the running hold time, and countEmp keeps the last hold
    /// time after release.
    /// </summary>
    bool now;
    float count;
    float countEmp;
    bool isNonSelect = false;

	private float viewTime = 0.5f;

	public UIButton iconBtn;



	//詳細
	private void Update()
	{
		LongTap();
	}

	public override void UpdateData (FreeCellData CellData)
	{
        var data = CellData as BtlUiSkillSelectViewCell;
        if (data == null) { return; }
        // Skips the redraw for the same cell unless its isUpdate flag asks for one; the flag is
        // cleared here.
        if ( this.skillViewCell == data && !data.isUpdate) { return; }
        data.isUpdate = false;

		this.skillViewCell = data;
		this.Set(data.skill);
        // Must follow Set, which stores skillStatus and resets isNonSelect before this check can
        // set it.
        CheckSkillProhibited(data.player);

        imgMask.SetActive(data.isDisable);


        // A value of zero or less hides the select-order badge.
        if(data.selectIndex > 0)
        {
            selectIndexGroup.SetActive(true);
            lblSelectIndex.text = data.selectIndex.ToString() ;
        }
        else
        {
            selectIndexGroup.SetActive(false);
        }

        SetSelectLight(data.isSelect);
	}

	/// <summary>
	/// 情報を指定した際に呼び出されます。
	/// (データのセットなど)
	/// </summary>
	/// <param name="_data">Data.</param>
	public void Set(BtlSelectSkillData _data, System.Action<BtlSelectSkillData> _callback = null)
	{
		this.skillStatus = _data;

		this.imgSkillIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		// The icon id is formatted to two digits, e.g. 7 becomes "07".
		this.imgSkillIcon.spriteName = _data.skill.icon_id.ToString ("D2");

        if (this.iconBtn != null)
        {
            // Every button state uses the skill icon, so the icon looks the same whether pressed
            // or not.
            this.iconBtn.normalSprite = this.imgSkillIcon.spriteName;
            this.iconBtn.hoverSprite = this.imgSkillIcon.spriteName;
            this.iconBtn.pressedSprite = this.imgSkillIcon.spriteName;
            this.iconBtn.disabledSprite = this.imgSkillIcon.spriteName;
        }
        

		this.lblSkillName.text = _data.skill.name;
		this.lblNeedSp.text = "SP" + _data.skill.need_sp;

		this.lblDesc.text = _data.skill.short_desc;

        this.isNonSelect = false;
        this.objSelectLight.SetActive(false);

    }

    /// <summary>
    /// タッチした際に呼ばれます。
    /// </summary>
    public void OnTapItem()
	{
		// A hold longer than viewTime (0.5 s) counts as a long press, not a tap.
		if (this.countEmp > viewTime) {
			return;
		}

        if (this.skillViewCell == null)
        {
            return;
        }

        if(this.isNonSelect || this.skillViewCell.isDisable)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ng");
            return;
        }


        this.SetSelectLight(true);

        if (this.m_callback != null)
        {
            this.m_callback(this.skillViewCell);
        }

    }

	//長押し処理
	void LongTap()
	{
		if (!now)	return;
		this.count += Time.deltaTime;	
		this.countEmp = this.count;
	}
	/// <summary>
	/// The first press starts the hold timer; a second call while held stops it, as CloseDetail
	/// does.
	/// </summary>
	public void OnPress()
	{
		//押されていないとき
		if (!now) {
			now = true;
		//押されている時
		} else {
			CloseDetail();
		}

	}

	/// <summary>
	/// HoldButtonが離された時にイベント(-->OnRelease)(UIButtonのClickNotificationを何でもにしていれば起動)
	/// </summary>
	public void CloseDetail()
	{
		now = false;
		this.count = 0;
	}

    public void CheckSkillProhibited(BtlUnitControl unit)
    {
        // Prohibited when the view reports too little SP or the unit is silenced, or when a sick
        // unit has a magic skill. Otherwise the marker is hidden, but isNonSelect keeps its value.
        if (!skillViewCell.view.IsSpCheck(skillStatus.skill.need_sp) || unit.status.now.HasStatusEffect(BtlStatusEffect.Kind.Silence))
        {
            this.objProhibited.SetActive(true);
            this.isNonSelect = true;
            return;
        }
        if (unit.status.now.HasStatusEffect(BtlStatusEffect.Kind.Sick) && skillStatus.skill.type == (int)BtlSkillData.Type.Mag)
        {
            this.objProhibited.SetActive(true);
            this.isNonSelect = true;
            return;
        }
        this.objProhibited.SetActive(false);
    }

    private void SetSelectLight(bool _isSelect)
    {
        if (_isSelect)
        {
            if (this.taSelectLight != null)
            {
                this.taSelectLight.ResetToBeginning();
                this.taSelectLight.PlayForward();
            }

            this.objSelectLight.SetActive(true);
        }
        else
        {
            this.objSelectLight.SetActive(false);
        }
    }

}

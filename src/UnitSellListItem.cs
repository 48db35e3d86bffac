/*
 * A unit cell for the sale list. A tap hands the cell and its unit to saleCallback, except when
 * the cell is marked not-for-sale. The sale badge and price are set from outside through SetSale
 * and DisableSale.
 */
using UnityEngine;

public class UnitSellListItem : UnitListItem {

    public bool isChoice;

    public System.Action reMoveCallback;
    public System.Action<UnitSellListItem, UnitData> saleCallback;
    public int price;

    public bool isNotSell = false;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetNotSell(bool isAdd)
    {
        // Locked units can never be sold. isAdd adds any other reason from the caller, and both
        // cases show the mask and block taps.
        isNotSell = unitData.isLock || isAdd;
        imgMask.gameObject.SetActive(isNotSell);
    }


    public void SetSale(int _cnt)
    {
        // Stores the unit's sale price and shows _cnt as the badge number.
        price = unitData.GetSalePrice();

        selectGroup.alpha = 1;
        lblNum.text = _cnt.ToString();

    }

    public void DisableSale()
    {
        selectGroup.alpha = 0;
        lblNum.text = string.Empty;

    }

    public override void OnButton()
    {
        // Only isNotSell blocks a tap here; the base isDisable flag is not checked.
        if(isNotSell) return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        if (saleCallback != null) saleCallback(this, unitData);
    }
}

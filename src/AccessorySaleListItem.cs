/*
 * Sale-screen row: SetSale stores the accessory's sale price and shows the given number in the
 * badge, DisableSale hides it, and OnButtonSaleItem passes itself and its accessory to
 * saleCallback unless disabled.
 */
using System;

public class AccessorySaleListItem : AccessoryListItem
{
    public Action<AccessorySaleListItem, AccessoryData> saleCallback;

    public int price;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetSale(int _cnt)
    {
        this.price = acceData.GetSalePrice();

        selectGroup.alpha = 1f;
        lblSelectNum.text = _cnt.ToString();
    }

    public void DisableSale()
    {
        selectGroup.alpha = 0f;
        lblSelectNum.text = string.Empty;
    }

    public void OnButtonSaleItem()
    {
        if (isDisable) { return; }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        if (saleCallback != null)
        {
            saleCallback(this, acceData);
        }
    }
}

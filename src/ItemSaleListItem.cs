/*
 * List cell for the item sale screen, extending ItemListItem with a queued sale count and its
 * total price. SetSaleInfo records how many of the item are queued and shows the count;
 * UpdateItemData later subtracts that count from the owned item and drops the item from the item
 * box when none remain. Tapping the cell passes the cell and its item to saleCallback.
 */
using UnityEngine;

public class ItemSaleListItem : ItemListItem {

    //売却数表示
    public GameObject saleGroup;
    public UILabel lblSaleCnt;
    public System.Action<ItemSaleListItem, ItemData> saleCallback;
    public int saleCnt;

    public int price=0;

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    
    }

    public void SetSaleInfo(int _cnt)
    {
        // Total is unit sale price times count, e.g. 30 per unit with 4 queued gives 120.
        price= SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemSalePrice(itemData.itemType,itemData.itemId)*_cnt;
        saleCnt = _cnt;
        lblSaleCnt.text = saleCnt.ToString();
        saleGroup.SetActive(true);
    }

    public void DisableSaleInfo()
    {
        lblSaleCnt.text = "0";
        saleGroup.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the count reaches zero or below and the item was removed from the
    /// box, so the caller can drop this cell; otherwise the cell shows the remaining count and
    /// hides its sale display.
    /// </summary>
    public bool UpdateItemData()
    {
        var gdm = GameDataManager.Instance;
        itemData.count -= saleCnt;
        if (itemData.count >0)
        {
            lblCnt.text = itemData.count.ToString();
            DisableSaleInfo();
        }
        else
        {
            gdm.itemBox.items.Remove(itemData);
            return true;
        }
        return false;

    }

    public void OnButtonSaleItem()
    {
        SoundManager.Instance.PlaySE("button_nomal");
        if (saleCallback != null)
            saleCallback(this,itemData);
    }

}

/*
 * Holder pairing an item with a list index, a count and a price for a pending sale.
 */
using UnityEngine;

public class SaleItemData
{
    public ItemData item;
    public int index;
    public int cnt;
    public int price;

}

/*
 * Response to a sale request, carrying a status code, the sell price and the item box as a string.
 */
using UnityEngine;

[System.Serializable]
public class ResSaleItem {

    public int status;
    public int sell_price;
    public string item_box;
    
 }

/*
 * Serializable request types send a user id with a list of item exchanges, each a slot number,
 * item id and count; ResItemFormation receives a status and the item-box list as one string.
 */
using System.Collections.Generic;
using UnityEngine;


//--------------------------------
//ここから情報を送るときの型
//--------------------------------

[System.Serializable]
public class ReqItemFormation
{
    public uint user_id;
    public List<ReqItemExchange> exchange;
}

[System.Serializable]
public class ReqItemExchange
{
    public byte no;
    public int item_id;
    public int item_count;
}

//--------------------------------
//ここから情報を受け取る時の型
//--------------------------------
public class ResItemFormation
{
    public int status;
    public string itembox_list;
}

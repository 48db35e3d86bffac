/*
 * Request body for selling items: the user's id plus one SellItem per item stack sold, each
 * carrying its display index, unique item id and quantity.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReqSallItem {

    public uint user_id;

    public List<SellItem> items = new List<SellItem>();
    [System.Serializable]
    public class SellItem
    {
        /// <summary>
        /// 画面表示用インデックス
        /// </summary>
        public int index;

        /// <summary>
        /// システム管理用インデックス
        /// </summary>
        public int unique_item_id;

        /// <summary>
        /// 売却数
        /// </summary>
        public int count;
    }
}

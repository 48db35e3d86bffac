/*
 * Plain data holders. ProductSaveData carries the transaction, product, receipt and package keys
 * of a finished purchase, and PurchaseProduct holds one product's ID and its per-store registered
 * names.
 */
using System;



    /// <summary>
    /// 課金が完了した際に受け取るオブジェクト基本情報
    /// </summary>
    public class ProductSaveData
    {
        public string transactionId;
        public string productId;
        public string receipt;

        public string packageType;
        public int packageId;
    }
[System.Serializable]
public class PurchaseProduct
{
    //品名
	public string UnityProductId;
	//エディタ用の登録品名
	public string UnityEditorName;
    /// <summary>
    /// 各コントロールパネルの登録品名
    /// </summary>
    
    //Appleの登録品名
	public string AppleName;

    //Googleの登録品名
    public string GooglePlayName;

}

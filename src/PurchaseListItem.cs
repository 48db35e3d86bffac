/*
 * One row of the purchase list. Set fills the labels from a package master record and stores the
 * record with a callback, and OnButton passes that same record back when the row is tapped.
 */
using UnityEngine;


public class PurchaseListItem : MonoBehaviour
{
	//----------------------------
	public UISprite imgItem;					
	public UILabel lblName;							//商品名
	public UILabel lblStoneNum;						//石の数
	public UILabel lblPrice;						//課金額
	public GameObject imgSale;						//販売中、販売中とかならここに入れる

	public GameObject normalBtn;
	public GameObject onlyBtn;

	MasterPackageDeal.Param data;					//タップしたマスター情報
	private System.Action<MasterPackageDeal.Param> callback = null;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	//引数:商品マスタ
	public void Set(MasterPackageDeal.Param _info, System.Action<MasterPackageDeal.Param> _callback)
	{
		//情報があれば入れる
		data = _info;

		lblName.text = data.package_name;
		lblStoneNum.text = data.short_desc;
		lblPrice.text = "￥" + (data.price).ToString();

		
        // The one-time button and sale image show only when is_buy_limit and buy_limit_count both
        // equal 1. Any other pair shows the normal button.
        if (_info.is_buy_limit == 1 && _info.buy_limit_count == 1)
        {
			normalBtn.SetActive(false);
			onlyBtn.SetActive(true);
			imgSale.SetActive(true);
		}
        else
        {
			normalBtn.SetActive (true);
			onlyBtn.SetActive (false);
			imgSale.SetActive(false);
		}
		
		callback = _callback;
	}

	//ボタンを押したら渡してあげる
	public void OnButton()
	{
		if( callback != null )
		{
			callback(data);
		}
	}
}

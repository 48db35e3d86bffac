/*
 * A dialog for choosing how many of one item to sell, showing the unit price and the total. Set
 * must run first: it stores the item, starts the sale count at the full stack and fills the
 * labels. The slider and the arrow buttons keep saleCnt between 1 and the stack count and refresh
 * the total. OK passes the item and count to okCallback, Cancel calls cancelCallback, and both
 * destroy the window.
 */
using System;
using UnityEngine;

public class ItemSaleDetailWindow : MonoBehaviour
{
	public UISprite	imgItem;
	public UILabel	lblName;
	public UILabel	lblPrice;
	public UILabel	lblMinCnt;
	public UILabel	lblMaxCnt;
	public UILabel	lblSaleCnt;
	public UILabel	lblTotalZeny;

	public UISlider slider;

	private	int	saleCnt;
	private int	price;
	private ItemData itemData;

	private GameDataManager	gdm;

	/// <summary>
	/// Setting slider.value from an arrow handler can fire OnSlider. This flag stops OnSlider from
	/// recomputing saleCnt from the float and overwriting the exact step.
	/// </summary>
	private	bool	isArrowBtn;

	public Action<ItemData,int>	okCallback;
	public Action				cancelCallback;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void Set(ItemData _data)
	{
		itemData = _data;
		saleCnt = itemData.count;
		price = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItemSalePrice(itemData.itemType, itemData.itemId);

		string spriteType = GameDataManager.GetItemSpriteType(itemData.itemType);
		imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
		imgItem.spriteName = spriteType + itemData.itemId;
		lblName.text = itemData.name;
		lblPrice.text = price.ToString();
		lblMinCnt.text = "1";
		lblMaxCnt.text = itemData.count.ToString();
		lblSaleCnt.text = saleCnt.ToString();
		// Total = unit price × count; for example, 50 × 12 = 600.
		lblTotalZeny.text = ( price * saleCnt ).ToString();

		gameObject.SetActive(true);
	}

	public void OnSlider()
	{
		if ( isArrowBtn )	return; //	ボタンを押してるときはスライダーの処理をしない

		// The slider's 0 to 1 range maps to the stack count and is truncated. For count 10, a
		// value of 0.35 gives 3, and 0 is raised to 1.
		saleCnt = (int)( itemData.count * slider.value );
		if ( saleCnt <= 0 ) {
			saleCnt = 1;
		}
		lblSaleCnt.text = saleCnt + "個";
		lblTotalZeny.text = ( price * saleCnt ).ToString();
	}

	public void OnBtnRight()
	{
		if ( isArrowBtn )	return;

		isArrowBtn = true;
		saleCnt++;
		// The count is capped at the stack size. The slider moves to saleCnt / count, for example
		// 4 / 10 = 0.4.
		if ( saleCnt > itemData.count )
		{
			saleCnt = itemData.count;
		}
		float per = ( float)saleCnt / itemData.count;
		slider.value = per;
		lblSaleCnt.text = saleCnt + "個";
		lblTotalZeny.text = ( price * saleCnt ).ToString();
		isArrowBtn = false;
	}

	public void OnBtnLeft()
	{
		if ( isArrowBtn )	return;

		isArrowBtn = true;
		--saleCnt;
		// The count never drops below 1.
		if ( saleCnt <= 0 )
		{
			saleCnt = 1;
		}
		float per = ( float)saleCnt / itemData.count;
		slider.value = per;
		lblSaleCnt.text = saleCnt + "個";
		lblTotalZeny.text = ( price * saleCnt ).ToString();
		isArrowBtn = false;
	}

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");

		if ( okCallback != null )	okCallback( itemData, saleCnt );

		Destroy(gameObject);
	}

	public void OnCancelButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");

		if ( cancelCallback != null )	cancelCallback();

		Destroy(gameObject);
	}
}

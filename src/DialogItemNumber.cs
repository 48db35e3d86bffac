/*
 * Item quantity dialog, separate from DialogCommon. Set opens it with a scale tween. It presets
 * the selected count to the item's set limit, capped by the owned count, and shows the item's
 * name, text and sprite. OnOkButton passes the selected count to endCallback and then closes.
 * OnCancelButton closes without calling endCallback.
 */
using UnityEngine;

/// <summary>
/// ダイアログ・アイテム選択
/// </summary>
public class DialogItemNumber : MonoBehaviour 
{
	// 売買が1の時
	private const int Single = 1;
	
	public GameObject dialogObj;

	// DialogWindowImage -
	public UISprite imgWindow;

	// ItemImage --------
	public UISprite imgItem;

	// 各ラベル -----
	public UILabel lblTitle;
	public UILabel lblItemName;
	public UILabel lblItemText;
	public UILabel lblMaxNumText;
	public UILabel lblSelectCnt;

	public GameObject bottomGroup;
	public GameObject selectGroup;

	// 矢印押してるとき
	private bool isArrowBtn;
	private int setItemCount = 1;
	private int maxCnt = 0;

	// ---- コールバック -----
	private System.Action upDateCallback;
	public System.Action<int> endCallback;

	// Use this for initialization
	private void Start()
	{

	}
	
	// Update is called once per frame
	private void Update()
	{
	}

	// _isSale 売る場合はtrue
	public void Set(ItemData _item, bool _isSale = false)
	{
		dialogObj.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, delegate (){
			Destroy(ts);
		});

		// Example: set_limit_num 10 with count 3 gives 3, and set_limit_num 2 with count 5 gives
		// 2. The selection starts at this maximum, not at one.
		int resultcnt = _item.set_limit_num;

		Debug.Log("++ _maxCnt : " + resultcnt);
		if(resultcnt > _item.count)
		{
			resultcnt = _item.count;
		}

		setItemCount = resultcnt;
		maxCnt = resultcnt;
		
		// The label shows the raw set limit, not the capped maxCnt.
		lblMaxNumText.text = "最大設定可能数：" + _item.set_limit_num + "個";
		lblSelectCnt.text = setItemCount.ToString();

		lblItemName.text = _item.name;
		lblItemText.text = _item.desc;

		imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
		// The sprite name is the type prefix from GameDataManager followed by the numeric item id.
		imgItem.spriteName = GameDataManager.GetItemSpriteType(_item.itemType) + _item.itemId;
	}

	public void OnOkButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");

		// 引数で返す
		if(endCallback != null)
		{
			// The callback runs before the closing tween starts, so the caller gets the count
			// while the dialog is still on screen.
			endCallback(setItemCount);
		}

		// The object is destroyed only once the 0.1 second close tween finishes.
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1.0f, 0.0f, 1.0f));
		EventDelegate.Set(ts.onFinished, delegate (){
			Destroy(this.gameObject);
		});
	}

	public void OnCancelButton()
	{
		SoundManager.Instance.PlaySE("button_back");
		
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1.0f, 0.0f, 1.0f));
		EventDelegate.Set(ts.onFinished, delegate (){
			Destroy(this.gameObject);
		});
	}
}

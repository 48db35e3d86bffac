/*
 * Draws one item cell in a scrolling list from UnitExpMaterialItemData: icon, name, description,
 * stars, selection number and a disabled mask. UpdateData is the grid's entry point; it calls Set
 * for the item and then applies the selection badge and disabled state. OnButton sends the cell
 * data to the base grid callback and, only when the cell is enabled, passes the item to the
 * callback given to Set.
 */
using UnityEngine;
using System;

public class UnitExpMaterialItemListItem : FreeScrollViewCell
{
    public UISprite imgIcon;
    public UILabel  lblCnt;
    public UILabel  lblName;
    public UILabel lblDescription;
    public GameObject selectNum;
    public UILabel lblSelectNum;
    public GameObject imgMask;
	public UIGrid starGrid;
	public GameObject[] stars;
    public TweenPosition tpShow;

	protected System.Action<ItemData> callback;
    public ItemData itemData;
    private UnitExpMaterialItemData itemListData;
    protected bool isDisable = false;
    public int itemIndex;

    void Start()
    {
    }

    void Update()
    {

    }

	public override void UpdateData(FreeCellData CellData)
	{
        UnitExpMaterialItemData ld = CellData as UnitExpMaterialItemData;
		if (ld == null)
		{
			return;
		}

        itemListData = ld;
        Set(ld.itemData);
        itemIndex = itemListData.itemIndex;
        // A selectIndex above zero shows that number as the badge; zero or below hides it.
        if(ld.selectIndex > 0)
        {
            SetSelectNnm(ld.selectIndex);
        }
        else
        {
            DisableSelectNnm();
        }
        // Runs after Set, because Set always clears isDisable.
        SetDisable(ld.isDisable);
	}

	public void Set(ItemData _item, System.Action<ItemData> _callback = null, int index = 0)
    {
		itemData = _item;

		string sprType = GameDataManager.GetItemSpriteType(itemData.itemType);
		imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
		imgIcon.spriteName = sprType + itemData.itemId.ToString();
		lblCnt.text = "x" + itemData.count;
		// The count text is set but drawn fully transparent.
		lblCnt.alpha = 0f;
        if(lblName != null)
        {
            lblName.text = itemData.name;
        }
        if(lblDescription != null)
        {
            lblDescription.text = itemData.desc;
        }
        // All stars are hidden first, then the first rarity count are shown; e.g. rarity 3 shows
        // stars 0-2. stars must hold at least rarity objects.
        if(stars.Length > 0)
        {
            foreach(GameObject s in stars)
            {
                s.SetActive(false);
            }
            for(int i = 0; i < itemData.rarity; i++)
            {
                GameObject st = stars[i];
                st.SetActive(true);
            }
            starGrid.repositionNow = true;
        }

        gameObject.SetActive(true);
		isDisable = false;
		callback = _callback;
    }

    public void SetSelectNnm(int _num)
    {
        lblSelectNum.text = _num.ToString();
        selectNum.SetActive(true);
    }

    public void DisableSelectNnm()
    {
        selectNum.SetActive(false);
        lblSelectNum.text = string.Empty;
    }

	/// <summary>
	/// A true argument disables the cell and shows the mask, despite the parameter name; with no
	/// argument the cell is disabled.
	/// </summary>
	public void SetDisable(bool _isEnable = true)
	{
		isDisable = _isEnable;
        if(imgMask != null)
        {
            imgMask.SetActive(_isEnable);
        }
    }

    public void UpdateInfo()
    {
        lblCnt.text = "x" + itemData.count;
    }

    public void ShowStart()
    {
        Vector3 pos = gameObject.transform.localPosition;
        pos.y = 0f;

        // Slides the cell to y 0 over 0.1 seconds and removes the tween component once it
        // finishes.
        TweenPosition tp = TweenPosition.Begin(gameObject , 0.1f , pos);
        EventDelegate.Set(tp.onFinished , () => 
            {
                Destroy(tp);
            });
    }

    public void OnButton()
    {
        Debug.Log ("OnButton");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // The base-class callback fires before the disabled check, so it still receives the cell
        // data when the cell is disabled.
        if (m_callback != null)
        {
            m_callback(itemListData);
        }
        if(isDisable)
        {
            return;
        }

		if (callback != null)
		{
			callback(itemData);
		}
    }
}

/*
 * Draws one alchemy recipe cell in a FreeScrollGrid: icon, name, description, held count and
 * rarity stars. UpdateData receives the cell's AlchemyListData and redraws only when the data
 * object changed or its isUpdate flag is set. Both buttons report the same listData through
 * m_callback, and isShowInfo tells the receiver which button was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlchemyListItem : FreeScrollViewCell
{
	public GameObject itemGroup;
	public UISprite imgItem;
	public UISprite imgSkill;
	public UILabel lblName;
	public UILabel lblDescription;
	public UILabel lblPossessionCnt;
	public GameObject infoButton;
	public UIGrid starGrid;
	public GameObject[] stars;
	public GameObject imgSelect;

	public AlchemyItemData recipe;
	public AlchemyListData listData;
	private const string ItemName = "item_";
    private ItemData hasItem;

	void Start ()
	{
		
	}

	void Update ()
	{

	}

	/// <summary>
	/// Skips redrawing when the cell already shows this exact data object and nothing flagged a
	/// change; otherwise it clears the flag and redraws everything, including the selection mark.
	/// </summary>
	public override void UpdateData (FreeCellData CellData)
	{
		AlchemyListData data = CellData as AlchemyListData;
		if (data == null) 
		{
			return;
		}

		if (this.listData == data && !data.isUpdate) 
		{
			return;
		}

		data.isUpdate = false;
		this.listData = data;

		this.Set (data.itemData);
		this.imgSelect.SetActive (this.listData.isSelect);
	}

	/// <summary>
	/// Chooses the layout by item type. Accessories show an item icon and an info button, abilities
	/// show a skill icon instead, and other items show an item icon with its description.
	/// </summary>
	public void Set (AlchemyItemData _recipe)
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager> .Instance;
		this.recipe = _recipe;
		if (this.recipe.item_type == TableCommon.ItemType.ACCESSORY) 
		{
			this.imgItem.atlas = gdm.acceListAtlas;
			this.imgItem.spriteName = "mg_" + this.recipe.item_id.ToString ("D3");
			this.lblDescription.text = string.Empty;
			this.infoButton.SetActive (true);
			this.itemGroup.SetActive (true);
			this.imgSkill.gameObject.SetActive (false);
			int cnt = gdm.userAccessory.GetCount (this.recipe.item_id);
			this.lblPossessionCnt.text = cnt.ToString ();
		} 
		else if (this.recipe.item_type == TableCommon.ItemType.ABILITY_RETHINK || this.recipe.item_type == TableCommon.ItemType.ABILITY_SEALED) 
		{
			this.imgSkill.atlas = SingletonMonoBehaviour<GameDataManager> .Instance.skillListAtlas;
			this.imgSkill.spriteName = this.recipe.icon_id.ToString ();
			this.lblDescription.text = this.recipe.short_desc;
			this.infoButton.SetActive (false);
			this.itemGroup.SetActive (false);
			this.imgSkill.gameObject.SetActive (true);
			int cnt = gdm.abilityBox.GetCount (this.recipe.item_id,this.recipe.item_type);
			this.lblPossessionCnt.text = cnt.ToString ();
		}
        else 
		{
			this.imgItem.atlas = gdm.itemListAtlas;
			// The sprite name is the type-dependent prefix followed by the raw id, with no
			// padding.
			this.imgItem.spriteName = GameDataManager.GetItemSpriteType (this.recipe.item_type) + this.recipe.item_id;
			this.lblDescription.text = this.recipe.short_desc;
			this.infoButton.SetActive (false);
			this.itemGroup.SetActive (true);
			this.imgSkill.gameObject.SetActive (false);
			var item = gdm.itemBox.GetItemData (this.recipe.item_type, this.recipe.item_id);
			if (item != null) 
			{
				this.lblPossessionCnt.text = item.count.ToString ();
			} 
			else 
			{
				this.lblPossessionCnt.text = "0";
			}
		}
		this.lblName.text = this.recipe.name;
		foreach (GameObject go in this.stars) 
		{
			go.SetActive (false);
		}
		// One star is shown per rarity point, so rarity must not exceed the stars array length.
		for (int ix = 0; ix < this.recipe.rarity; ix++) 
		{
			GameObject star = this.stars [ix];
			star.SetActive (true);
		}
		// Asks the UIGrid to lay out again, so the visible stars close up after others are hidden.
		this.starGrid.repositionNow = true;
	}

	/// <summary>
	/// Plain row tap: isShowInfo is cleared, so the receiver treats the tap as a selection.
	/// </summary>
	public void OnListBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		this.listData.isShowInfo = false;
		if(this.m_callback != null)
		{
			this.m_callback(this.listData);
		}
	}

	public void SelectListItem ()
	{
		this.imgSelect.SetActive(true);
	}

	public void DisableListItem ()
	{
		this.imgSelect.SetActive(false);
	}

	/// <summary>
	/// Info button tap: isShowInfo is set, so the receiver opens details rather than selecting.
	/// </summary>
	public void OnBtnAcceInfo ()
	{
		this.listData.isShowInfo = true;
		if (this.m_callback != null)
		{
			this.m_callback(this.listData);
		}
	}
}

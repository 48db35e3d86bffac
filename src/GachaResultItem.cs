/*
 * Shows one item result. Set builds the sprite name from a type prefix plus the item id and fills
 * the count label and the new badge.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultItem : MonoBehaviour
{
	// -------------------------------------------------- // 変数

	public List<GameObject>		stars = new List<GameObject>();

	public UISprite			imgItem;
    public UILabel lblCnt;
    public GameObject imgNew;
    public GameObject starOrigin;
    public UIGrid StarGrid;

    // -------------------------------------------------- // 初期化

    void Start()
	{
	}

    void Update()
    {
    }

	// -------------------------------------------------- // パブリック関数

	public void Set( GachaItem _data )
	{
		imgItem.spriteName = GetItemName(_data.itemType) + _data.itemId;
        lblCnt.text ="x"+_data.cnt;
        imgNew.SetActive( _data.isNew );
    }

	
	/// <summary>
	/// Unlisted types return an empty prefix, so the sprite name is just the id. For example, type
	/// 6 with id 14 gives item_14, but type 2 with id 14 gives 14.
	/// </summary>
	string GetItemName(int _type)
	{
		switch (_type)
		{
			case 3:		return "evo_u";
			case 4:		return "evo_a";
			case 5:		return "exp_u";
			case 6:		return "item_";
			case 7:		return "pre_";
			case 8:		return "rune_u";
			case 9:		return "rune_a";
			default:	return string.Empty;
		}
	}
}

/*
 * Dialog shown after alchemy, reporting the crafted item, how many were made, and how many the
 * player now holds. Set picks the icon atlas and the held count by item type, then enables
 * tap-outside closing. Start opens the dialog, and a 0.5 s timer keeps the OK button inert until
 * isShow becomes true.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class AlchemyCompleteDialog : DialogCommon
{
	public UISprite imgItemIcon;
	public UILabel lblItemName;
	public UILabel lblCreateCount;
	public UILabel lblHaveCount;
	public System.Action callback;

	private bool isBtn;

	void Awake ()
	{
		// Tap-outside is disabled until Set assigns OnOkButton, so the dialog cannot close before
		// it has content.
		this.outFrameMethod = null;
	}

	void Start ()
	{
		this.StartCoroutine (this.IE_Wait ());
		//入った瞬間は押せなくしておく
		this.Open(()=>{});
	}

	/// <summary>
	/// isShow turns true 0.5 s after Start; OnOkButton ignores taps until then.
	/// </summary>
	private IEnumerator IE_Wait ()
	{
		yield return new WaitForSeconds (0.5f);
		this.isShow = true;
	}

	public void Set (AlchemyItemData _recipe,int createCnt)
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager> .Instance;
		if (_recipe.item_type == TableCommon.ItemType.ACCESSORY) 
		{
			this.imgItemIcon.atlas = gdm.acceListAtlas;
			// "D3" pads the id to three digits, for example id 7 becomes "mg_007".
			this.imgItemIcon.spriteName = "mg_" + _recipe.item_id.ToString ("D3");
			int cnt = gdm.userAccessory.GetCount (_recipe.item_id);
			this.lblHaveCount.text = cnt.ToString ();
		} 
		else if (_recipe.item_type == TableCommon.ItemType.ABILITY_RETHINK || _recipe.item_type == TableCommon.ItemType.ABILITY_SEALED) 
		{
			this.imgItemIcon.atlas = SingletonMonoBehaviour<GameDataManager> .Instance.skillListAtlas;
			this.imgItemIcon.spriteName = _recipe.icon_id.ToString ();
			int cnt = gdm.abilityBox.GetCount (_recipe.item_id,_recipe.item_type);
			this.lblHaveCount.text = cnt.ToString ();
		}
		else 
		{
			this.imgItemIcon.atlas = gdm.itemListAtlas;
			this.imgItemIcon.spriteName = GameDataManager.GetItemSpriteType (_recipe.item_type) + _recipe.item_id;
			var item = gdm.itemBox.GetItemData (_recipe.item_type, _recipe.item_id);
			if (item != null) 
			{
				this.lblHaveCount.text = item.count.ToString ();
			} 
			else 
			{
				// An item missing from itemBox is shown as held 0.
				this.lblHaveCount.text = "0";
			}
		}
		this.lblItemName.text = _recipe.name;
		this.lblCreateCount.text = createCnt.ToString ();

		this.outFrameMethod = OnOkButton;
	}

	/// <summary>
	/// After the 0.5 s delay, every tap plays the sound, but isBtn lets the callback and End run
	/// only on the first tap.
	/// </summary>
	public void OnOkButton ()
	{
		Debug.Log("isShow : " + this.isShow + ", isBtn : " + this.isBtn);
		if (!this.isShow)
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		if (this.isBtn)
		{
			return;
		}
		this.isBtn = true;
		if (this.callback != null)
		{
			this.callback ();
		}
		this.End ();
	}
}

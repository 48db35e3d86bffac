/*
 * Shows one slot of an item formation. An empty slot (itemId 0 or less) hides the item info and
 * shows the empty marker. A filled slot shows the sprite and the count against its limit. Tapping
 * the slot sets the item list mode to Formation and passes index to the callback given in Set.
 */
using UnityEngine;

public class ItemEquipInfo : MonoBehaviour {

	public int index;
	public UISprite	imgItem;
	public UILabel	lblCnt;
	public GameObject	imgSelectIcon;
	public GameObject	infoSet;
	public GameObject	infoEmpty;
	public GameObject	imgSet;
	public GameObject	imgWait;

	/// <summary>
	/// Stored by Set; until Set has run, OnButton invokes nothing.
	/// </summary>
	private System.Action<int> callback;

	void Start () {
	}
	
	void Update () {
	}

	public void Set(ItemData _item, System.Action<int> _callback)
	{
		callback = _callback;

		if(_item.itemId <= 0){
			lblCnt.text = string.Empty;
			imgItem.spriteName = string.Empty;
			infoSet.SetActive(false);

			if(infoEmpty != null){
				infoEmpty.SetActive(true);
			}
			if(imgSelectIcon != null)
			{
				imgSelectIcon.SetActive(false);
			}
			// In an empty slot, imgSet shows when the slot's userId matches the current user, and
			// imgWait shows otherwise.
			if(imgSet != null)
			{
				if(_item.userId != SingletonMonoBehaviour<GameDataManager>.Instance.UserId)
				{
					imgSet.SetActive(false);
					imgWait.SetActive(true);
				}else{
					imgSet.SetActive(true);
					imgWait.SetActive(false);
				}
			}

			return;
		}

		infoSet.SetActive(true);
		if(infoEmpty != null){
			infoEmpty.SetActive(false);
		}

		imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
		imgItem.spriteName = GameDataManager.GetItemSpriteType(_item.itemType) + _item.itemId;

		// For example, count 3 with set_limit_num 5 shows "3/5".
		lblCnt.text = _item.count + "/" + _item.set_limit_num;
		if(imgSelectIcon != null)
		{
			imgSelectIcon.SetActive(false);
		}
	}

	public void OnButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		gdm.ItemListType = ItemListType.Formation;

		if(callback != null)callback(index);
	}

	public void SelectImage()
	{
		if(imgSelectIcon != null)
		{
			imgSelectIcon.SetActive(true);
		}
	}

	public void NonSelectImage()
	{
		if(imgSelectIcon != null)
		{
			imgSelectIcon.SetActive(false);
		}
	}
}

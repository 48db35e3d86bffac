/*
 * Lets the player assign battle items to formation slots on the multiplayer matching page. Set
 * binds each entry of gdm.itemFormation.formation to an ItemEquipInfo slot. It also builds one
 * ItemListItem per owned item under the grid and keys them by itemId in battleItems. Tapping a
 * slot stores it as selectIndex and changeIndex, disables items held by other slots, drops the
 * list items in and animates the dialog open. Picking a list item either calls RemoveItemFormation
 * or opens a count dialog. In both cases the slots are then rebound, the data is saved through
 * SetUpdateData and the dialog closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiMutchingPageItemFormation : MonoBehaviour {

	public ItemEquipInfo[] itemEquips;
	public GameObject listItemOrigin;
	public UIGrid grid;
	public GameObject selectNumWindow;
	public GameObject itemSettingDialog;
	public Animation startAnim;
	public MultiMatchingCtrl mmc;

	/// <summary>
	/// Holds the slot being edited. It is -1 after the dialog closes, so SelectOffFormationButton
	/// then resets every slot.
	/// </summary>
	private int selectIndex;
	/// <summary>
	/// Maps itemId to its list item. Dictionary.Add throws on a repeated key, so every itemId in
	/// itemList must be unique.
	/// </summary>
	private Dictionary<int, ItemListItem> battleItems;
	public GameObject mask;
	public GameObject BackSpace;

	/// <summary>
	/// Builds the slots and list before Start, and hides the back-space blocker until a dialog
	/// opens.
	/// </summary>
	void Awake() {
		Set ();
		if (BackSpace != null) {
			BackSpace.SetActive (false);
		}
	}

	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}
	private void ShowSetItemDialog() {
		itemSettingDialog.SetActive (true);
		Vector3 pos = itemSettingDialog.transform.localPosition;
		// The dialog starts at y = -35 when the start animation plays. After 0.02 seconds
		// IE_ShowItemDialog moves it to -35.1 and sets the panel alpha to 0.1.
		pos.y = -35.0f;
		itemSettingDialog.transform.localPosition = pos;
		startAnim.Play ("SetItemDialogStart");

		StartCoroutine (IE_ShowItemDialog ());
		if (BackSpace != null) {
			BackSpace.SetActive (true);
		}
	}
	private IEnumerator IE_ShowItemDialog() {

		yield return new WaitForSeconds (0.02f);
		Vector3 pos = itemSettingDialog.transform.localPosition;
		pos.y = -35.1f;
		itemSettingDialog.transform.localPosition = pos;
		itemSettingDialog.GetComponent<UIPanel> ().alpha = 0.1f;

	}
	public void Set() {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		List<ItemData> list = gdm.itemFormation.formation;

		// Slots are filled in formation order. A formation longer than itemEquips makes the array
		// index throw.
		int index = 0;
		foreach (var item in list) {
			itemEquips [index].Set (item, 
				(int _index) => {
					if (startAnim.IsPlaying("SetItemDialogEnd") ||
						startAnim.IsPlaying("SetItemDialogStart")) {
						return;
					}
				
					itemEquips[_index].SelectImage();
					gdm.itemFormation.changeIndex = _index;
					selectIndex = _index;
					SelectOffFormationButton(); //他のボタンのimgを透明に
					DesableBattleItems();
					mask.SetActive(true);
					ShowBattleItems();
					ShowSetItemDialog();
				});

			index++;
		}

		List<ItemData> itemList = gdm.itemFormation.itemList;

		battleItems = new Dictionary<int, ItemListItem> ();
		foreach (var item in itemList) {
			GameObject obj = GameObject.Instantiate (listItemOrigin,Vector3.zero , Quaternion.identity) as GameObject;
			obj.transform.SetParent (grid.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;

			ItemListItem il = obj.GetComponent<ItemListItem> ();
			// OnListItem becomes the tap handler of every list item.
			il.Set (item, OnListItem, 0);
			battleItems.Add (item.itemId,il);
		}
		// Asks the NGUI grid to lay out the newly parented children.
		grid.repositionNow = true;
	}
	private void ShowBattleItems() {
		foreach (var index in battleItems.Keys) {
			ItemListItem il = battleItems [index];
			GameObject obj = il.gameObject;
			Vector3 pos = obj.transform.localPosition;
			// Every list item is first set to y = 170. After 0.7 seconds IE_ShowBattleItems calls
			// FallMoveStart on each item in turn, 0.1 seconds apart. With 5 items, the last one
			// starts 1.1 seconds after the tap.
			pos.y = 170.0f;
			obj.transform.localPosition = pos;
		}

		StartCoroutine (IE_ShowBattleItems ());
	}
	private IEnumerator IE_ShowBattleItems() {
		yield return new WaitForSeconds (0.7f);
		 
		foreach (var index in battleItems.Keys) {
			ItemListItem item = battleItems [index];
			GameObject obj = item.gameObject;
			item.FallMoveStart ();
			yield return new WaitForSeconds (0.1f);
		}
	}
	private void SelectOffFormationButton() {
		for (int i = 0; i < itemEquips.Length; i++) {
			// Every slot except the selected one gets its unselected image. With selectIndex = -1
			// no index matches, so all slots are reset.
			if (i != selectIndex) {
				itemEquips[i].NonSelectImage();
			}
		}
	}
	private void DesableBattleItems() {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		List<ItemData> itemFormationStatus = gdm.itemFormation.formation;
		List<ItemData> itemList = gdm.itemFormation.itemList;

		ItemData current = itemFormationStatus [selectIndex];
		
		// Every list item is enabled first, and then each item placed in another slot is disabled.
		// An item therefore cannot sit in two slots, while the selected slot's own item stays
		// choosable. Example: slots hold items 3, 7, 3 and slot 1 is selected, so only item 3 is
		// disabled.
		foreach (ItemData item in itemList) {
			battleItems[item.itemId].SetDisable(false);
		}

		for (int i = 0;i < itemFormationStatus.Count;i ++) {
			if (selectIndex == i) {
				continue;
			}
			
			foreach (ItemData itemData in itemList) {
				if (itemFormationStatus[i].itemId == itemData.itemId) {
					battleItems[itemData.itemId].SetDisable(true);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Rebinds the slots to the current formation with the same tap handler as Set, but does not
	/// rebuild the list items. It is called after each formation change.
	/// </summary>
	public void UpDateItemFormation() {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		List<ItemData> list = gdm.itemFormation.formation;
		
		int index = 0;
		foreach (var item in list) {
			itemEquips [index].Set (item, 
			                              (int _index) => {
				if (startAnim.IsPlaying("SetItemDialogEnd") ||
				    startAnim.IsPlaying("SetItemDialogStart")) {
					return;
				}
				
				itemEquips[_index].SelectImage();
				gdm.itemFormation.changeIndex = _index;
				selectIndex = _index;
				SelectOffFormationButton(); //他のボタンのimgを透明に
				DesableBattleItems();
				mask.SetActive(true);
				ShowBattleItems();
				ShowSetItemDialog();
			});
			
			index++;
		}
	}

	public void OnListItem(ItemData _data) {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// If the tapped item is in any slot, no count is asked. RemoveItemFormation is called, the
		// slots are rebound, the data is saved and the dialog closes.
		ItemData findData = gdm.itemFormation.formation.Find (p => p.itemId == _data.itemId);
		if (findData != null) {
			gdm.itemFormation.RemoveItemFormation();
			UpDateItemFormation();
			gdm.SetUpdateData();

			OnSelectDialogClose ();

			return;
		}

		GameObject selectWindow = GameObject.Instantiate (selectNumWindow,Vector3.zero , Quaternion.identity) as GameObject;
		selectWindow.transform.localPosition = Vector3.zero;
		selectWindow.transform.localScale = Vector3.one;

		DialogItemNumber din = selectWindow.GetComponent<DialogItemNumber> ();
		din.Set (_data, false);

		// When the count dialog returns a count, the item is placed with that count. The slots and
		// this list item then refresh, the data is saved and the selection dialog closes.
		din.endCallback = (int _cnt) => {
			gdm.itemFormation.SetItemFormation (_data, _cnt, false);
			UpDateItemFormation();
			battleItems[_data.itemId].UpdateInfo();
			gdm.SetUpdateData();
			OnSelectDialogClose();
		};
		
		selectWindow.SetActive (true);


	}

	public void OnSelectDialogClose() {
		// selectIndex is cleared before SelectOffFormationButton runs, so every slot is reset.
		selectIndex = -1;

		SelectOffFormationButton();

		startAnim.Play("SetItemDialogEnd");

		mask.SetActive (false);
		if (BackSpace != null) {
			BackSpace.SetActive (false);
		}
	}
	public void TapOutFrame () {
		OnSelectDialogClose ();
	}

}

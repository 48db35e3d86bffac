/*
 * Manages the item slots for up to four players on a multiplayer matching screen, and an item
 * picker for the local player's slot. Awake sizes the per-slot lists to four entries.
 * SetupEquipItem records each slot's user, unit and item and binds the slot tap. For the local
 * user's main-formation leader, that tap rebuilds the grid from gdm.itemFormation and plays the
 * open animation, and then the first cells drop in. Picking the equipped item removes it; picking
 * another opens a count dialog and then sets it. Both paths re-run SetupEquipItem for the selected
 * slot, close the picker and report through selectCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiMatchingItem : MonoBehaviour
{
	public	ItemEquipInfo[]		itemEquips;

	/// <summary>
	/// The slot whose picker is open; OnSelectDialogClose sets it to -1.
	/// </summary>
	private	int				selectIndex;

	private int				setupIndex;

	public	FreeScrollGrid		grid;

	public GameObject			itemSettingDialog;

	public Animation			startAnim;

	public	GameObject			selectNumWindow;

	Dictionary<int,ItemListData>	battleItems;

	public GameObject	mask;

	public GameObject	BackSpace;

	private GameDataManager	gdm;

	public Action			inCallback;
	public Action			outCallback;

	private List<ItemData>		setItemData;

	public Action<ItemData>	selectCallback;

	private int	multiNumber;

	private List<uint> multiUserId;
	private List<int> multiUnitUniqueId;

	string[] sortName =
	{
		"No",
		"アイテム名",
		"レアリティ"
	};

	List<ItemListData> itemListData = new List<ItemListData>();

	// Use this for initialization
	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Four entries let SetupEquipItem assign slots 0 to 3 by index; a larger index is out of
		// range.
		setItemData = new List<ItemData>();
		setItemData.Add( new ItemData() );
		setItemData.Add( new ItemData() );
		setItemData.Add( new ItemData() );
		setItemData.Add( new ItemData() );

		multiUserId = new List<uint>();
		multiUserId.Add(0);
		multiUserId.Add(0);
		multiUserId.Add(0);
		multiUserId.Add(0);

		multiUnitUniqueId = new List<int>();
		multiUnitUniqueId.Add(0);
		multiUnitUniqueId.Add(0);
		multiUnitUniqueId.Add(0);
		multiUnitUniqueId.Add(0);
	}

	void Start()
	{
		grid.SetupItemCallback(this.OnListItem);

		grid.InitData();
		
		if ( BackSpace != null )	BackSpace.SetActive(false);
	}

	public void SetupMultiNumber( int number )
	{
		this.multiNumber = number;
	}

	public void SetupEquipItem( uint _userId, int _unitUniqueId, int index, ItemData _itemData, Action<ItemData> _callback=null )
	{
		// Each call replaces selectCallback, so the most recent caller's callback is the one used.
		selectCallback = _callback;
		this.setItemData[index] = _itemData;

		this.setupIndex = index;
		this.multiUserId[index] = _userId;
		this.multiUnitUniqueId[index] = _unitUniqueId;
		this.itemEquips[index].Set(
			_itemData,
			(int _index)=>
			{
				// Taps on slots of other users, or of units that are not the main formation
				// leader, do nothing.
				if(	this.multiUserId[_index] != this.gdm.UserId
				   || !this.gdm.unitFormation.CheckMainFormationLeaderUnit(this.multiUnitUniqueId[_index]))
				{
					return;
				}

				// Taps are ignored while the open or close animation is playing.
				if ( this.startAnim.IsPlaying("SetItemDialogEnd") || startAnim.IsPlaying("SetItemDialogStart") )
				{
					return;
				}

				itemEquips[_index].SelectImage();

				this.gdm.itemFormation.changeIndex = 0;

				// Takes the index captured when this slot was set up.
				this.selectIndex = index;
				SelectOffFormationButton();

				InitNormalType();

				mask.SetActive(true);

				ShowSetItemDialog();
			}
			);
	}

	private void SelectOffFormationButton()
	{
		for ( int i=0; i<itemEquips.Length; ++i )
		{
			//	もしもののためのチェック
			if ( i != this.selectIndex )
			{
				itemEquips[i].NonSelectImage();
			}
		}
	}

	private void InitNormalType()
	{
		StartCoroutine( IE_CreateAllList() );
	}

	//---------------------------------------------------

	private IEnumerator IE_CreateAllList()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// 装備しているアイテムのidリスト作成
		List<int> equipItemIds = new List<int>();
		List<ItemData> formation = gdm.itemFormation.formation;
		// GFに合わせ、1つのみ
		equipItemIds.Add( formation[0].itemId );


		//------
		List<ItemData> itemList = gdm.itemFormation.itemList;

		itemListData.Clear();
		foreach ( var item in itemList )
		{
			ItemListData data = new ItemListData();
			data.itemData = item;
			data.listType = ItemListData.ItemListType.ItemFormationMulti;
			data.isShowStart = true;
			// isFormation drives the mask in ItemListItem for the ItemFormationMulti list type.
			if( equipItemIds.Contains(item.itemId) )
			{
				data.isFormation = true;
			}
			else
			{
				data.isFormation = false;
			}
			itemListData.Add(data);
		}
		grid.ClearItem(false);

		foreach ( var item in this.itemListData )
		{
			grid.AddItem(item, false);
		}

		// このメソッドは、アイテムリストが増えたタイミングだけ呼びだすように。（アイテムリストを再構築するとき）
		grid.UpdateAllCellData();
		
		grid.m_ReuseScrollView.ResetPosition();
		
		yield return null;
	}

	public void BackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		SceneControl.Load( SceneType.World ,true);
	}

	private void ShowSetItemDialog()
	{
		 grid.m_ReuseScrollView.ResetPosition();

		// ダイアログの表示
		itemSettingDialog.SetActive(true);		
		Vector3 pos = itemSettingDialog.transform.localPosition;
		pos.y = -35;
		itemSettingDialog.transform.localPosition = pos;

		// ダイアログ表示アニメーション
		startAnim.Play("SetItemDialogStart");

		StartCoroutine( IE_ShowItemDialog() );

		if ( BackSpace != null )	BackSpace.SetActive(true);
	}

	private IEnumerator IE_ShowItemDialog()
	{
		//	一フレームごと表示しないと表示が乱れる
		yield return new WaitForSeconds(0.02f);

		Vector3 pos = itemSettingDialog.transform.localPosition;
		pos.y = -35.1f;	//	スクロールされるため微妙に変更
		itemSettingDialog.transform.localPosition = pos;
		itemSettingDialog.GetComponent<UIPanel>().alpha = 0.1f;

		// After the open animation, cells already linked through receiveItem run FallMove.
		// inCallback fires after those drops have started.
		yield return new WaitForSeconds(.4f);


		// アイテム落ちてくるやつ
		foreach ( var item in itemListData )
		{
			if ( item.receiveItem != null )	item.receiveItem.FallMove();
		}
		if ( inCallback != null )	inCallback();
	}

	public void OnListItem(FreeCellData data)
	{
		// リストの選択
		ItemListData _data = data as ItemListData;
		if ( data == null )	return;

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// setData is the formation[0] reference read before the change. It is shown in the slot
		// and passed to selectCallback.
		ItemData setData = gdm.itemFormation.formation[0];
		int	itemId = SingletonMonoBehaviour<GameDataManager>.Instance.itemFormation.formation[0].itemId;
		// Tapping the item that is already equipped unequips it instead of opening the count
		// dialog.
		if ( itemId == _data.itemData.itemId )
		{
			// 除外
			gdm.itemFormation.RemoveItemFormation();

			gdm.itemFormation.UpdateFormationItemList();
			gdm.SetUpdateData();

			//	常に自分のプレイヤーだけなのでここで登録
			setData.userId = gdm.UserId;
			// Re-running SetupEquipItem refreshes the slot's display and rebinds its tap handler.
			SetupEquipItem(multiUserId[selectIndex], multiUnitUniqueId[selectIndex], selectIndex, setData, selectCallback);
			OnSelectDialogClose();

			if ( this.selectCallback != null )
			{
				this.selectCallback(setData);
			}
			return;
		}

		GameObject go = GameObject.Instantiate(
			selectNumWindow,
			Vector3.zero,
			Quaternion.identity
			) as GameObject;
		
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		DialogItemNumber com = go.GetComponent<DialogItemNumber>();
		
		com.Set( _data.itemData, false );

		// The chosen count is applied only when the count dialog ends through endCallback.
		com.endCallback = delegate(int _cnt)
		{
			gdm.itemFormation.SetItemFormation( _data.itemData, _cnt, false );
			
			gdm.itemFormation.UpdateFormationItemList();
			gdm.SetUpdateData();

			//	常に自分のプレイヤーだけなのでここで登録
			setData.userId = gdm.UserId;
			SetupEquipItem(multiUserId[selectIndex], multiUnitUniqueId[selectIndex], selectIndex, setData, selectCallback);
			OnSelectDialogClose();
			
			if ( this.selectCallback != null )
			{
				this.selectCallback(setData);
			}
		};
		
		go.SetActive(true);
	}
	
	public void OnSelectDialogClose()
	{
		// ダイアログ非表示
		selectIndex = -1;
		SelectOffFormationButton();
		
		startAnim.Play("SetItemDialogEnd");

		mask.SetActive(false);

		if ( BackSpace != null )	BackSpace.SetActive(false);

		if( outCallback != null ) outCallback();
	}

	public void TapOutFrame()
	{
		// A tap outside the dialog closes it the same way a selection does.
		OnSelectDialogClose();
	}
}

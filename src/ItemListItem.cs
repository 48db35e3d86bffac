/*
 * Shows one item as a cell in a scrolling list: its icon, stack count and rarity stars, plus a
 * selection number or a mask depending on the list type. UpdateData gets an ItemListData from the
 * grid and either shows the remove placeholder or fills the cell through Set. It then stores the
 * cell in data.receiveItem so the list owner can reach the live cell later. FallMove uses that
 * link to play a staggered drop-in. OnButton ignores taps while the cell is disabled and otherwise
 * calls the registered callbacks.
 */
using System;
using UnityEngine;

public class ItemListItem : FreeScrollViewCell
{
	public UISprite	imgIcon;
	public UILabel	lblCnt;

	public GameObject	selectNum;
	public UILabel		lblSelectNum;

	public GameObject	imgMask;

	public UIGrid		starGrid;
	public GameObject[]	stars;

	public GameObject	itemGroup;
	public GameObject	removeGroup;

	public TweenPosition	tpShow;

	/// <summary>
	/// Set by Set and called by OnButton with the shown ItemData.
	/// </summary>
	protected Action<ItemData>	callback;

	public ItemListData itemListData;
	public ItemData		itemData;
	public int	itemType;
	public int	itemId;
	public int	itemUniqueId;

	/// <summary>
	/// Set by SetDisable; while true, OnButton returns before the sound or any callback.
	/// </summary>
	protected bool	isDisable = false;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public override void UpdateData( FreeCellData CellData )
	{
		ItemListData data = CellData as ItemListData;
		if ( data == null )	return;
		itemListData = data;

		// Removed entries skip Set, so itemData keeps its previous values and receiveItem is not
		// assigned.
		if ( data.isRemove )
		{
			itemGroup.SetActive(false);
			if ( removeGroup != null )
				removeGroup.SetActive(true);
			return;
		}

		itemGroup.SetActive(true);
		if ( removeGroup != null )
			removeGroup.SetActive(false);

		// Passing the item's own index keeps itemData.index unchanged. The null callback clears
		// any earlier item callback.
		Set(data.itemData,null,data.itemData.index);

		if ( data.listType == ItemListData.ItemListType.ItemFormation )
		{
			SetDisable(data.isFormation);
		}
		else
		if ( data.listType == ItemListData.ItemListType.ItemFormationMulti )
		{
			if ( imgMask != null )	imgMask.SetActive(data.isFormation);
		}
		else
		if ( data.selectIndex > 0 )
		{
			SetSelectNnm(data.selectIndex);
		}
		else
		{
			DisableSelectNnm();
		}

		data.receiveItem = this;

		if ( data.isShowStart )
		{
			data.isShowStart = false;
		}
	}

	public void Set( ItemData _item, Action<ItemData> _callback=null, int index=0 )
	{
		itemData = _item;
		itemData.index = index;
		itemType = _item.itemType;
		itemId = _item.itemId;
		itemUniqueId = _item.uniqueId;
		
		string spriteType = GameDataManager.GetItemSpriteType(itemData.itemType);
		imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;

		// アイテムチケットのアイコンを読み込むように
		if (itemData.ticket_icon_id != 0)
		{
			imgIcon.spriteName = spriteType + itemData.ticket_icon_id;
		}
		else
		{
			imgIcon.spriteName = spriteType + itemData.itemId;
		}

		lblCnt.text = "x" + itemData.count;

		// All stars are hidden first, then the first rarity stars are shown; rarity 3 turns on
		// stars[0] to stars[2]. repositionNow re-lays out the grid.
		if ( stars.Length > 0 )
		{
			foreach ( var tmpStar in stars )
			{
				tmpStar.SetActive(false);
			}
			for ( int i=0; i<itemData.rarity; ++i )
			{
				GameObject star = stars[i];
				star.SetActive(true);
			}
			starGrid.repositionNow = true;
		}

		gameObject.SetActive(true);

		if ( callback != null )
		{
			UnityEngine.Debug.Log("callback is null");
		}
		callback = _callback;
	}

	public void SetSelectNnm( int _num )
	{
		lblSelectNum.text = _num.ToString();
		selectNum.SetActive(true);
	}

	public void DisableSelectNnm()
	{
		selectNum.SetActive(false);
		lblSelectNum.text = string.Empty;
	}

	public void SetDisable( bool _isEnable=true )
	{
		isDisable = _isEnable;
		if ( imgMask != null )	imgMask.SetActive(_isEnable);
	}

	public void UpdateInfo()
	{
		lblCnt.text = "x" + itemData.count;
	}

	public void FallMove()
	{
		int moveBound = 5;
		// Only rows with Index 0 to 4 animate. Each one waits Index × 0.2 s, so Index 3 starts
		// after 0.6 s.
		if( itemListData.Index < moveBound  )
		{
			StartCoroutine(WaitFallMoveStart(itemListData.Index));
		}
	}

	private System.Collections.IEnumerator WaitFallMoveStart(int index)
	{
		const float waitValue = 0.2f;
		yield return new WaitForSeconds( index * waitValue );

		FallMoveStart();
	}

	/// <summary>
	/// The target is the current x and z with y 0. The cell jumps 50 units up and tweens back in
	/// 0.1 s. The tween component is destroyed when it finishes.
	/// </summary>
	public void FallMoveStart()
	{
		Vector3 pos = gameObject.transform.localPosition;
		pos = new Vector3( pos.x, 0, pos.z );

		TweenPosition tp = GetComponent<TweenPosition>();
		if ( this.GetComponent<TweenPosition>() == null )
		{
			gameObject.AddComponent<TweenPosition>();
			tp = GetComponent<TweenPosition>();
		}
		this.gameObject.transform.localPosition = new Vector3( pos.x, pos.y+50, pos.z );
		tp = TweenPosition.Begin( this.gameObject, 0.1f, pos );
		EventDelegate.Set( tp.onFinished,
			delegate()
			{
				GameObject.Destroy(tp);
			}
		);
	}

	public void OnButton()
	{
		if ( isDisable )		return;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if ( m_callback != null )
		{
			m_callback( itemListData );
		}

		if ( callback != null )
		{
			callback( itemData );
		}
	}
}

/*
 * Represents one row of the battle item-selection list. Set fills the row from an item's data,
 * decides whether the item can be used, and stores the callback. OnSelectedItem passes the item's
 * battle status to that callback and highlights the row. UpdateView re-checks revive items against
 * the party state. isDisable is the state shared by all three.
 */
using UnityEngine;

// アイテム選択画面・アイテム情報
public class BtlUiItemSelectItem : MonoBehaviour
{
	public UISprite imgItemIcon;
	public UILabel lblItemCount;
	public UILabel lblName;
	public UILabel lblDesc;

	public GameObject imgZero;              // 個数が０の場合
	public GameObject imgSelect;        // 選択された場合

	public TweenAlpha taSelect;
	public BtlUiItemSelectDetail itemDetailView;

	bool tapFlag;
	int longCount;

	ItemData itemData;
	BtlItemStatus itemStatus;
	System.Action<BtlItemStatus> callback;

	bool isDisable;


	void Start()
	{

	}

	void Update()
	{
	}

	void OnPress()
	{

	}

	/// <summary>
	/// The checks apply in order, and a later one can disable a row an earlier one enabled. A blank
	/// entry (itemId 0 or below) has no status. An item with count 0 is disabled. In multiplayer,
	/// any item owned by another user is disabled last of all.
	/// </summary>
	public void Set(int _index, ItemData _data, System.Action<BtlItemStatus> _callback)
	{
		itemData = _data;
		Debug.Log("BtlUiItemSelectItem.Set() " + _data.name);

		if (_data.itemId <= 0)
		{
			// ブランクアイテムの場合
			itemStatus = null;
			imgItemIcon.spriteName = string.Empty;
			lblItemCount.text = string.Empty;
			imgZero.SetActive(true);
			isDisable = true;
		}
		else
		{
			MasterBattleItem.Param master = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(_data.itemId);

			itemStatus = BtlItemStatus.GetItemStatus(_index, master);
			string str = "item_" + _data.itemId;
			imgItemIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
			imgItemIcon.spriteName = str;
			lblItemCount.text = "x" + itemData.count;

			lblName.text = master.name;
			lblDesc.text = master.short_desc;

			//個数が０の場合
			if (_data.count <= 0)
			{
				Debug.Log("個数が０の場合 ");
				imgZero.SetActive(true);
				isDisable = true;
			}
			else
			{
				Debug.Log("個数がある ");
				imgZero.SetActive(false);
				isDisable = false;
			}
		}

		// マルチプレイ時、該当プレイヤーのアイテム以外使用不可
		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi
						&& _data.userId != SingletonMonoBehaviour<GameDataManager>.Instance.UserId)
		{
			imgZero.SetActive(true);
			isDisable = true;
		}

		callback = _callback;
	}

	// タップして選んだ
	public void OnSelectedItem()
	{
		if (isDisable)
		{
			return;
		}

		if (callback != null)
		{
			// The highlight is shown only when a callback exists.
			callback(itemStatus);
			SetSelect(true);
		}
	}

	/// <summary>
	/// Only revive items with stock are re-evaluated. Enabling one resets isDisable to false, so
	/// the multiplayer owner check must run again after it.
	/// </summary>
	public void UpdateView()
	{
		if (itemStatus == null)
		{
			return;
		}
		if (itemData.count <= 0)
		{
			return;
		}

		if (itemStatus.effectType == BtlItemStatus.ItemEffType.Resuscitation)
		{
			// 死亡キャラを復活可能かどうか
			if (BattleUnitManager.Instance.CheckPlayerGroupDeathOne() == false)
			{
				imgZero.SetActive(true);
				isDisable = true;
			}
			else
			{
				imgZero.SetActive(false);
				isDisable = false;

				// マルチプレイ時、該当プレイヤーのアイテム以外使用不可
				if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi
								&& itemData.userId != SingletonMonoBehaviour<GameDataManager>.Instance.UserId)
				{
					imgZero.SetActive(true);
					isDisable = true;
				}
			}
		}
	}

	// 選択された際の枠表示切り替え
	public void SetSelect(bool _isSelect)
	{
		Debug.Log("選択フレームの表示切り替え");
		if (_isSelect)
		{
			Debug.Log("表示");
			taSelect.ResetToBeginning();
			taSelect.PlayForward();
			imgSelect.SetActive(true);
		}
		else
		{
			imgSelect.SetActive(false);
		}
	}
}

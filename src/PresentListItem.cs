/*
 * Fills one row of a scrollable present list from a PresentData record and handles the row's claim
 * button. UpdateData takes a FreeCellData and, when it is a PresentListData, stores it and calls
 * Set. Set switches on itemType to look up master data, choose an atlas and sprite, derive
 * presentName and show one of five icon panels. It then builds the title, message, count and
 * deadline labels from that name and the record. SetRarity drives the star row, and OnButton
 * forwards presses to m_callback and to the callback given to Set, unless the present was already
 * received.
 */
using System;
using UnityEngine;
/// <summary>
/// Present list item.
/// </summary>
public class PresentListItem : FreeScrollViewCell
{
	public UILabel lblTitle;
	public UILabel lblDescription;
	/// <summary>
	/// Shows the quantity as "x" plus the count; Set hides it only for the itemType 12 entry whose
	/// itemId is 4.
	/// </summary>
	public UILabel lblCount;
	public UILabel lblTime;
	/// <summary>
	/// Five icon panels: every handled itemType turns exactly one of them on and the rest off,
	/// while an unhandled type leaves them as the previous Set call left them.
	/// </summary>
	public GameObject presentItem;
	public GameObject presentUnit;
	public GameObject presentAcce;
	public GameObject presentOther;
	public GameObject presentSkill;
	
	/// <summary>
	/// imgItem is shared by the material, item, recipe, ticket and recovery cases, so each of those
	/// branches reassigns its atlas rather than relying on an earlier one.
	/// </summary>
	public UISprite imgItem;
	public UISprite imgUnit;
	public UISprite imgElement;
	public UISprite imgAcce;
	public UISprite imgOther;
	public UISprite imgSkill;
	public GameObject imgRecipe;
	
	public GameObject getBtn;
	public GameObject isGetBtn;
	/// <summary>
	/// Set fills this name, and it becomes the first format argument of the present message; only
	/// branches that assign it change it, so a reused cell can keep an older name.
	/// </summary>
	public string presentName;
	/// <summary>
	/// Stored at the end of Set; UpdateData passes null, so rows filled through UpdateData notify
	/// only through m_callback when pressed.
	/// </summary>
	private Action<PresentListItem, GameObject> callback;
	public PresentListData listData;
	public PresentData data;
	
	public GameObject rankObj;
	public UIGrid rankGrid;
	/// <summary>
	/// Star objects in display order; SetRarity indexes them directly, so the rarity it receives
	/// must lie between zero and the array length.
	/// </summary>
	public GameObject[] imgRankStars;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// Input that is not a PresentListData is ignored, so the cell keeps showing its previous
	/// content.
	/// </summary>
	public override void UpdateData (FreeCellData CellData)
	{
		PresentListData ListData = CellData as PresentListData;
		if (ListData == null) {
			return;
		}
		this.listData = ListData;
		this.Set (ListData.presentData, null);
	}
	
	/// <summary>
	/// Expects a non-null _info, and every master lookup except the recipe case is dereferenced
	/// directly, so each itemId must exist in the matching master table.
	/// </summary>
	public void Set (PresentData _info, Action<PresentListItem,GameObject> _callback)
	{
		data = _info;
		
		switch (_info.itemType)
		{
		// ユニット
		case 1:
		{
				MasterUnit.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit (_info.itemId);
				imgUnit.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
				// The unit sprite is named by the unit id alone, and the element badge by
				// "element_" plus the elements value.
				imgUnit.spriteName = _param.unit_id.ToString ();
				presentName = _param.name;
				imgElement.spriteName =  "element_" + _param.elements.ToString();
				presentUnit.SetActive(true);
				presentAcce.SetActive(false);
				presentItem.SetActive(false);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		// アクセサリ
		case 2:
		{
				MasterAccessory.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory (_info.itemId);
				presentName = _param.name;
				imgAcce.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
				// Accessory ids are zero-padded to three digits, e.g. accessory_id 7 gives
				// "mg_007".
				imgAcce.spriteName = "mg_" + _param.accessory_id.ToString ("D3");
				presentUnit.SetActive(false);
				presentAcce.SetActive(true);
				presentItem.SetActive(false);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
			// 進化素材
		case 3:
			// 進化素材（汎用）
		case 4:
		{
				// Types 3 and 4 share this branch, and the lookup takes itemType as well as
				// itemId, so the type also selects the record.
				MasterEvolutionMaterial.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvoMaterial (_info.itemType,_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				// The sprite name is the prefix GetItemSpriteType returns for the type, followed
				// directly by the present's itemId.
				imgItem.spriteName = GameDataManager.GetItemSpriteType (_info.itemType) + _info.itemId;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 5:
		{
				MasterExperienceMaterial.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExpMaterial(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _info.itemId;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 6:
		{
				MasterBattleItem.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType (_info.itemType) + _info.itemId;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 7:
		{
				MasterPreparationMaterial.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompoundingMaterial(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				// Here the numeric part comes from the master record's item_id rather than
				// _info.itemId; types 8, 9 and 16 do the same, and type 15 uses icon_id.
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _param.item_id;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}

			break;
		case 8:
		case 9:
		{
				MasterRuneMaterial.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRuneMaterial(_info.itemType, _info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _param.item_id;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 10:
		{
				MasterSkill.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_info.itemId);
				presentName = _param.name;
				imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
				// Skill icons are padded to two digits, e.g. icon_id 5 gives "05".
				imgSkill.spriteName = _param.icon_id.ToString("D2");
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(false);
				presentOther.SetActive(false);
				presentSkill.SetActive(true);
				lblCount.gameObject.SetActive(true);
				// Skills feed skill_level into the star row in place of a rarity.
				SetRarity(_param.skill_level);
				imgRecipe.SetActive(false);
		}
			break;
		case 11:
		{
				MasterPassiveAbility.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_info.itemId);
				presentName = _param.name;
				imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
				imgSkill.spriteName = _param.icon_id.ToString("D2");
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(false);
				presentOther.SetActive(false);
				presentSkill.SetActive(true);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 12:
		{
				// Type 12 needs no master lookup: itemId 4 and 2 pick fixed names and sprites, and
				// every other id takes the last branch.
				if (_info.itemId == 4)
				{
					presentName = "スタミナ回復";
					imgOther.spriteName = "icon_stamina_up";
					lblCount.gameObject.SetActive(false);
				}
				else if (_info.itemId == 2)
				{
					presentName = "スカイゼニー";
					imgOther.spriteName = "zeny";
					lblCount.gameObject.SetActive(true);
				}
				else
				{
					presentName = "スカイゴールド";
					imgOther.spriteName = "gold";
					lblCount.gameObject.SetActive(true);
				}
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(false);
				presentOther.SetActive(true);
				
				presentSkill.SetActive(false);
				// This is the only case that hides the star row; SetRarity turns it back on for
				// the other cases.
				rankObj.SetActive(false);
		}
			break;
		case 14:
		{
				// A recipe shows the icon of what it produces: item_type picks the table to read
				// and the atlas to load into imgItem, while the visible panel is presentItem for
				// every recipe.
				MasterPreparationRecipe.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPreparationRecipe(_info.itemId);
				// If no recipe is found, only the panel toggles below run, so presentName, the
				// stars and imgItem keep what an earlier Set left.
				if (_param != null) {
					// アクセサリ
					if (_param.item_type == 2) {
						MasterAccessory.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory (_param.item_id);
						if (param != null) {
							imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
							imgItem.spriteName = "mg_" + _param.item_id.ToString ("D3");
						}
						imgRecipe.SetActive(true);
					}
					// スキル
					else if (_param.item_type == 10) {
						MasterSkill.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill (_param.item_id);
						if (param != null) {
							imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
							imgItem.spriteName = param.icon_id.ToString();
						}
						imgRecipe.SetActive(false);
					}
					// 魔法スキル
					else if (_param.item_type == 11) {
						MasterPassiveAbility.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility (_param.item_id);
						if (param != null) {
							imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
							imgItem.spriteName = param.icon_id.ToString();
						}
						imgRecipe.SetActive(false);
					}
					// アイテム
					else {
						MasterBattleItem.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetItem(_param.item_id);
						if (param != null) {
							imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
							imgItem.spriteName = GameDataManager.GetItemSpriteType (_param.item_type) + param.item_id;
						}
						imgRecipe.SetActive(true);
					}
					// The name is the recipe's own name plus a fixed suffix, set after the icon
					// branch.
					presentName = _param.name+"のレシピ";
					SetRarity(_param.rarity);
				}
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				
				presentOther.SetActive(false);
				
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
		}
			break;
		case 15:
		{
				MasterTicket.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _param.icon_id;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 16:
		{
				MasterRecoveryItem.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecoveryItem(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _param.item_id;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 17:
		{
				MasterAccessoryExperienceMaterial.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceExpMaterial(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _info.itemId;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		case 18:
		{
				MasterUpgradedTrustItemForUnit.Param _param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(_info.itemId);
				presentName = _param.name;
				imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgItem.spriteName = GameDataManager.GetItemSpriteType(_info.itemType) + _info.itemId;
				presentUnit.SetActive(false);
				presentAcce.SetActive(false);
				presentItem.SetActive(true);
				presentOther.SetActive(false);
				
				presentSkill.SetActive(false);
				lblCount.gameObject.SetActive(true);
				SetRarity(_param.rarity);
				imgRecipe.SetActive(false);
		}
			break;
		default:
			break;
		}

		string strTitle = string.Empty;
		string strDesc = string.Empty;
		// Message lookup is independent of itemType; without a match, both title and description
		// are cleared.
		MasterPresentMessage.Param messageParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPresentMessage (_info.messageType, _info.messageId);
		if (messageParam != null) {
			// 個数表記付き
			if (messageParam.message_type == 1) {
				// For message_type 1 the message is a format string with {0} as presentName and
				// {1} as the count, e.g. "{0} x{1}" with name A and count 3 yields "A x3".
				strDesc = string.Format (messageParam.message, presentName,_info.count.ToString());
			}
			else {
				strDesc = messageParam.message;
			}
			strTitle = messageParam.title;
		}
		lblTitle.text = strTitle;
		lblDescription.text = strDesc;
		
		// e.g. count 3 shows "x3"; this runs even when the label itself is hidden.
		lblCount.text = "x" + _info.count;
		
		// getFlag 1 marks a received present: the label counts down to getItemTime and the
		// received button replaces the claim button.
		if (_info.getFlag == 1) {
			// 受け取り済み
			long serverDateTime = _info.getItemTime;
			DateTime dtGetDateTimeSpan = SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime(serverDateTime);
			DateTime dtServerDateTimeSpan = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime();
			// The span is target minus current time, so a future target is positive; TimeSpan.Days
			// truncates toward zero, so 2 days 20 hours shows 2 and 5 hours past shows 0.
			TimeSpan diffTime = dtGetDateTimeSpan - dtServerDateTimeSpan;
			
			lblTime.text = "保存期限:あと" + diffTime.Days.ToString() + "日";
			
			getBtn.SetActive(false);
			isGetBtn.SetActive(true);
			
		} else {
			// 受け取り前
			
			if(_info.timeLimit > 0){
				long serverDateTime = _info.timeLimit;
				DateTime dtGetDateTimeSpan = SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime(serverDateTime);
				DateTime dtServerDateTimeSpan = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime();
				TimeSpan diffTime = dtGetDateTimeSpan - dtServerDateTimeSpan;
				
				lblTime.text = "受け取り期限:あと" + diffTime.Days.ToString() + "日";
			} else {
				lblTime.text = "受け取り期限:無期限";
			}
			
			getBtn.SetActive(true);
			isGetBtn.SetActive(false);
		}
		
		// Replaced on every call, so a cell refilled through UpdateData drops any callback set
		// earlier.
		this.callback = _callback;
		
	}
	
	/// <summary>
	/// Sets the rarity.
	/// </summary>
	/// <param name='rarity'>
	/// Rarity.
	/// </param>
	void SetRarity (int rarity)
	{
		// ★レアリティ
		rankObj.SetActive(true);
		// Stars before index rarity are shown and the rest hidden, e.g. rarity 3 with five stars
		// shows indices 0 to 2 and hides 3 and 4.
		for (int i = 0; i < rarity; i++) {
			GameObject star = this.imgRankStars [i];
			star.SetActive (true);
		}
		for (int i = rarity; i < imgRankStars.Length; i++) {
			GameObject star = this.imgRankStars [i];
			star.SetActive (false);
		}
		// The set of active stars changed, so the grid is flagged to lay out its children again.
		this.rankGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Bound to the row's claim button, as its name suggests; the checks below decide whether
	/// anything happens.
	/// </summary>
	public void OnButton ()
	{
		// Received presents ignore the press entirely, including the sound.
		if (this.data.getFlag == 1) {
			return;
		}
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		// m_callback gets the stored list data and runs before the callback from Set, which gets
		// this cell and its GameObject.
		if (this.m_callback != null) {
			this.m_callback (this.listData);
		}
		if (callback != null) {
			callback (this, this.gameObject);
		}
	}
}

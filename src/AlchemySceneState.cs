using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 召喚 (crafting): the player's recipes in a list; a recipe opens the crafting window, and
/// crafting asks the server ("preparation/create/", ReqItemCreate), which answers with the item
/// box after the materials are used and the accessories and abilities made; the recipe's price is
/// paid in gold. It starts the crafting tutorial.
/// </summary>
public class AlchemySceneState : MonoBehaviour
{
	public Fade fade;
	public FreeScrollGrid grid;
	public AlchemyResultWindow resultWindow;

	GameDataManager gdm;
	bool isBtn;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(BackButton);
		hfm.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Item);
		hfm.SetFooterLight(FooterType.ItemMenu);
		hfm.ChangeHeader(false, false);
		hfm.DisplayBackButton(true);
	}

	void Start()
	{
		resultWindow.gameObject.SetActive(false);
		grid.SetupItemCallback(OnListItem);
		CreateList();
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
		if (gdm.tutorialProgress == TutorialProgress.Alchemy) {
			SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.Alchemy);
		}
	}

	void CreateList()
	{
		grid.InitData();
		foreach (int id in gdm.alchemyRecipe.recipeIds) {
			MasterPreparationRecipe.Param recipe = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPreparationRecipe(id);
			if (recipe == null) { continue; }
			AlchemyItemData item = new AlchemyItemData {
				id = recipe.id, item_id = recipe.item_id, item_type = recipe.item_type, need_money = recipe.need_money,
				name = recipe.name, short_desc = recipe.description, long_desc = recipe.description, rarity = recipe.rarity,
			};
			grid.AddItem(new AlchemyListData { itemData = item, isUpdate = true });
		}
		grid.UpdateAllCellData();
	}

	void OnListItem(FreeCellData _data)
	{
		AlchemyListData data = _data as AlchemyListData;
		if (data == null || data.isShowInfo || isBtn) { return; }
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		resultWindow.Set(data.itemData, ExecAlchemy);
	}

	void ExecAlchemy(AlchemyItemData _item, int _count)
	{
		isBtn = true;
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResItemCreate>("preparation/create/",
			() => JsonUtility.ToJson(new ReqItemCreate { user_id = gdm.UserId.ToString(), items = new List<ReqCreateRecipe> { new ReqCreateRecipe { recipe_id = _item.id, count = _count } } }),
			(ResItemCreate _res) => {
				gdm.itemBox.UpdateItemData(_res.item_box);
				gdm.userAccessory.AddData(_res.user_accessory ?? string.Empty, true);
				gdm.abilityBox.AddData(_res.ability_box ?? string.Empty, true);
				gdm.user.data.gold -= _item.need_money * _count;
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
				OpenCompleteDialog(_item, _count);
			},
			(ResStatus _error) => { isBtn = false; },
			() => ExecAlchemy(_item, _count));
	}

	void OpenCompleteDialog(AlchemyItemData _item, int _count)
	{
		GameObject obj = Instantiate(Resources.Load("Dialog/DialogAlchemyComplete"), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.localScale = Vector3.one;
		AlchemyCompleteDialog dialog = obj.GetComponent<AlchemyCompleteDialog>();
		dialog.callback = () => {
			isBtn = false;
			RefreshCounts();
		};
		dialog.Set(_item, _count);
		obj.SetActive(true);
	}

	/// <summary>
	/// 召喚ウィンドウを閉じる
	/// </summary>
	public void CloseAlchemyResultWindow()
	{
		resultWindow.gameObject.SetActive(false);
	}

	/// <summary>
	/// チュートリアルの召喚 (made by the tutorial itself, without the server): the window closes
	/// and the list shows the counts again.
	/// </summary>
	public void AlchemyTutorial()
	{
		CloseAlchemyResultWindow();
		RefreshCounts();
	}

	/// <summary>The list cells show the owned counts again.</summary>
	void RefreshCounts()
	{
		for (int i = 0; i < grid.MaxCellData; i++) {
			AlchemyListData data = grid.GetCellData(i) as AlchemyListData;
			if (data != null) { data.isUpdate = true; }
		}
		grid.UpdateAllCellData();
	}

	public void BackButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		fade.FadeOut(0.35f, () => SceneControl.Load(SceneType.ItemMenu));
	}
}

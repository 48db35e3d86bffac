using UnityEngine;

/// <summary>
/// 図鑑リスト: the one list scene of the library's unit, monster, accessory, item and skill
/// sections (gdm.libraryType). It shows the section's list of the player's guide; a tapped entry
/// opens its detail, which closes itself. The header's back button returns to the scene the list
/// was opened from (Library or Menu).
/// </summary>
public class LibraryListSceneState : MonoBehaviour
{
	public Fade fade;

	#region ---- リスト ----
	[HeaderAttribute("----- リスト -----")]
	public LibraryListUnitView unitView;
	public LibraryListMonsterView monsterView;
	public LibraryListAcceView acceView;
	public LibraryListItemView itemView;
	/// <summary>
	/// スキルのリスト (LibrarySkillListItem cells)
	/// </summary>
	public FreeScrollGrid skillGrid;
	#endregion

	#region ---- 詳細 ----
	[HeaderAttribute("----- 詳細 -----")]
	public GameObject unitDetailOrigin;
	public GameObject monsterDetailOrigin;
	public GameObject itemDetailOrigin;
	public GameObject skillDetailOrigin;
	#endregion

	GameDataManager gdm;
	bool isBtn;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(OnBackButton);
		hfm.DisplayBackButton(true);
	}

	void Start()
	{
		LibraryType type = gdm.libraryType;
		unitView.gameObject.SetActive(type == LibraryType.Unit);
		monsterView.gameObject.SetActive(type == LibraryType.Monster);
		acceView.gameObject.SetActive(type == LibraryType.Acce);
		itemView.gameObject.SetActive(type == LibraryType.Item);
		skillGrid.gameObject.SetActive(type == LibraryType.Skill);
		switch (type) {
		case LibraryType.Unit:
			unitView.CreateListView(OpenUnitDetail);
			break;
		case LibraryType.Monster:
			monsterView.CreateListView(OpenMonsterDetail);
			break;
		case LibraryType.Acce:
			// An accessory's detail is the item detail of item type 2.
			acceView.CreateListView((MasterAccessory.Param _acce) => OpenItemDetail(2, _acce.accessory_id));
			break;
		case LibraryType.Item:
			// The item view opens the item popup itself.
			itemView.CreateListView(OpenItemDetail);
			break;
		case LibraryType.Skill:
			CreateSkillList();
			break;
		}
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
	}

	void CreateSkillList()
	{
		skillGrid.SetupItemCallback(OpenSkillDetail);
		skillGrid.InitData();
		foreach (GuideData guide in gdm.userGuide.skillGuide) {
			skillGrid.AddItem(new LibraryUnitListData { guideData = guide });
		}
		skillGrid.UpdateAllCellData();
	}

	/// <summary>
	/// 詳細を開く: a copy of the origin, which destroys itself on its back button.
	/// </summary>
	T OpenDetail<T>(GameObject _origin) where T : Component
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		GameObject obj = Instantiate(_origin, Vector3.zero, Quaternion.identity);
		obj.transform.localScale = Vector3.one;
		obj.SetActive(true);
		return obj.GetComponent<T>();
	}

	void OpenUnitDetail(MasterUnit.Param _unit)
	{
		OpenDetail<LibraryUnitDetail>(unitDetailOrigin).Set(_unit);
	}

	void OpenMonsterDetail(MasterUnit.Param _unit, GuideData _guide)
	{
		OpenDetail<LibraryMonsterDetail>(monsterDetailOrigin).Set(_unit, _guide);
	}

	void OpenItemDetail(int _itemType, int _itemId)
	{
		OpenDetail<LibraryItemDetail>(itemDetailOrigin).Set(_itemType, _itemId);
	}

	void OpenSkillDetail(FreeCellData _data)
	{
		LibraryUnitListData data = _data as LibraryUnitListData;
		if (data == null) { return; }
		OpenDetail<LibrarySkillDetail>(skillDetailOrigin).Set(data.guideData);
	}

	/// <summary>
	/// ヘッダーの戻るボタン
	/// </summary>
	public void OnBackButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		fade.FadeOut(0.35f, () => SceneControl.Load(SceneControl.OldScene, true));
	}
}

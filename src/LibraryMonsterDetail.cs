/*
 * Fills a unit detail screen for one guide entry and switches between its description and voice
 * panels. Set takes the master unit and its guide entry. It builds a basic UnitData, loads the
 * unit image through the base class, fills the status, voice and description content, then shows
 * the description tab. The back button runs back_callback and destroys the screen unless
 * isNoDestroy is set.
 */
using UnityEngine;

public class LibraryMonsterDetail : UnitDetailCommon
{
	public enum LibraryMonsterInfoType
	{
		Status,
		Info,
		Voice,
	}

	[HeaderAttribute("----- ユニット情報 -----")]
	public UILabel lblNumber;
	public UILabel lblName;
	public UISprite imgElement;
	public UIGrid starGrid;
	public GameObject[] stars;
	public UILabel lblUnitType;

	string[] typeSpriteNames = 
	{
		"header_btn_txt_chibi",
		"header_btn_txt_maju",
		"header_btn_txt_majin",
	};
	/// <summary>
	/// Indexed by unit_type - 1, so unit_type must be 1 to 3; unit_type 2 selects the second entry.
	/// </summary>
	string[] typeNames = 
	{
		"ちび",
		"魔獣",
		"魔人",
	};

	[HeaderAttribute("----- ステータス -----")]


	[HeaderAttribute("----- ユニット詳細 -----")]
	public GameObject unitDetail;
	public UILabel lblDescription;

	[HeaderAttribute("----- ボイス一覧 -----")]
	public GameObject voiceGroup;
	public UIScrollView voiceScrollView;
	public UIGrid voiceGrid;
	public GameObject voiceItemOrigin;

	LibraryMonsterInfoType infoType;

	public UnitEvoRootItem[] rootUnits;


	GameDataManager gdm;
	UnitData unitData;
	GuideData guideData;

	[HeaderAttribute("----- スイッチタブ -----")]
	public SwitchTabSetting infoTab;
	public SwitchTabSetting voiceTab;
	public SwitchTabSetting modelTab;

	public System.Action back_callback;

	/// <summary>
	/// When true, OnBackButton plays the sound and runs the callback but keeps the object.
	/// </summary>
	public bool isNoDestroy = false;
	
	// Use this for initialization
	void Awake()
	{

	}

	void Start ()
	{
	
	}

	public void Set(MasterUnit.Param _data, GuideData _guide)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		var unit = new UnitData();
		unit.ConstructSimpleData(_data.unit_id);
		
		unitData = unit;
		guideData = _guide;

		this.InitUnitImage (_data.unit_id);

		SetStatusInfo(_data);
		SetVoiceInfo(_data);
		SetUnitInfo(_data);

		ActiveInfo(LibraryMonsterInfoType.Info);
	}

	void SetStatusInfo(MasterUnit.Param _data)
	{
		var unit_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(_data.unit_id);
		// guideData must already be set, which Set does before this call. PadLeft gives at least
		// three digits: no 7 shows as No.007, and 1234 stays No.1234.
		lblNumber.text = "No." + guideData.no.ToString().PadLeft(3, '0');
		lblName.text = _data.name;
		imgElement.spriteName = "element_" + _data.elements;
		foreach (GameObject star in stars) {
			star.SetActive (false);
		}
		// All stars are hidden first, then the first rarity stars are shown, so rarity must not
		// exceed stars.Length. repositionNow makes the UIGrid lay out the visible stars again.
		for (int i = 0; i < _data.rarity; ++i) {
			GameObject star = stars [i];
			star.SetActive (true);
		}
		starGrid.repositionNow = true;
		lblUnitType.text = typeNames[_data.unit_type-1];
	}

	void SetVoiceInfo(MasterUnit.Param _data)
	{
		var voiceGuide = SingletonMonoBehaviour<MasterDataManager>.Instance.master_voice_guide.param;
		
		// Creates one item for each voice guide entry in the master data, all bound to this unit
		// id. Existing items are not removed, so each call adds another full set.
		foreach(var guide in voiceGuide)
		{
			GameObject item = (GameObject)GameObject.Instantiate(voiceItemOrigin, Vector3.zero, Quaternion.identity);
			
			item.transform.SetParent(voiceGrid.transform);
			item.transform.localScale = Vector3.one;
			
			item.SetActive(true);
			
			LibraryUnitVoiceItem baseItem = item.GetComponent<LibraryUnitVoiceItem>();
			baseItem.Set(_data.unit_id, guide);
		}
		voiceScrollView.UpdatePosition();
	}

	void SetUnitInfo(MasterUnit.Param _data)
	{
		var bossData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitBoss(_data.unit_id);
		// With no boss record, the description label keeps whatever text it had.
		if(bossData != null)
		{
			lblDescription.text = bossData.long_desc;


		}
	}
	
	void SetElementLabel(UILabel label, float resist)
	{
		// Zero hides the label. Otherwise the text is an NGUI color tag followed by the value,
		// with a plus sign added for positive values: 5 gives +5 and -3 gives -3, each after its
		// own tag.
		if(resist == 0.0f)
		{
			label.gameObject.SetActive(false);
			return;
		}

		string message = "[F0FF00FF]";
		if(resist > 0.0f)
		{
			message =  "[F0FF00FF]+";
		}
		else
		{
			message =  "[FF0000FF]";
		}

		label.text = message + resist.ToString();
	}

	void ActiveInfo(LibraryMonsterInfoType _type)
	{
		// Both tabs are switched off first, so at most one ends up highlighted. Status has no
		// case, so it leaves both panels as they were and lights no tab.
		infoTab.Set(false);
		voiceTab.Set(false);
		
		switch(_type)
		{
		case LibraryMonsterInfoType.Info:
			unitDetail.SetActive(true);
			voiceGroup.SetActive(false);
			infoTab.Set(true);
			break;
		case LibraryMonsterInfoType.Voice:
			unitDetail.SetActive(false);
			voiceGroup.SetActive(true);
			voiceTab.Set(true);
			break;
		}
	}

	///////// UI シグナル /////////////
	public void OnBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		if(back_callback != null)
		{
			back_callback();
		}
		if(!isNoDestroy)
		{
			Destroy(this.gameObject);
		}
	}

	///// tab
	public void OnInfoBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ActiveInfo(LibraryMonsterInfoType.Info);
	}

	public void OnVoiceBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ActiveInfo(LibraryMonsterInfoType.Voice);
	}

	void SetEvoUnit(int num)
	{

	}

	public override void OnModelChgBtn ()
	{
		base.OnModelChgBtn ();
		// After the base handler runs, the model tab highlight follows isModel3D.
		if(isModel3D == false)
		{
			modelTab.Set(false);
		}
		else
		{
			modelTab.Set(true);
		}
	}
}

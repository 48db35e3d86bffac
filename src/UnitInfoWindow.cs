/*
 * Shows one unit's details, including its stats and stat changes, its resistances, its trust
 * skill, the equipped accessory and skill slots, and a list of its skills. Set, SetFriend and
 * SetGacha store the unit and the mode flags, then call DisplaySetting and ActiveInfo.
 * DisplaySetting starts the image bundle loads and fills the slots, the trust block and the status
 * labels. ActiveInfo switches between the Status, Skill and Info groups. Button handlers share the
 * isBtn guard, and sub-windows open after a fade-out; their callbacks clear the flags and refresh
 * the display. Update drives swiping through unitList, and each swipe calls Set again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット情報ウインドウ
/// </summary>
public class UnitInfoWindow : UnitDetailCommon
{
	/**** 項目 ****/
	[Header("----- ユニット情報 -----")]
	public UITexture texAcce;
	/// <summary>
	/// Shown when no accessory is equipped; equipAcceBg is always switched the opposite way.
	/// </summary>
	public GameObject equipAcceBgSet;
	public GameObject equipAcceBg;
	/// <summary>
	/// DisplaySetting fills the first abilityFrameCnt slots (at most four) and locks the remaining
	/// slots.
	/// </summary>
	public UnitEquipSkillItem[] equipSkill;
	public UILabel lblName;
	public UILabel lblNo;
	public UISprite imgElement;
	public UISprite imgType;
	public UILabel lblType;
	public UISprite imgLock;
	public UIGrid starGrid;
	/// <summary>
	/// The first max_rarity entries are shown, and the rest are hidden. A shown entry uses the
	/// filled sprite when its index is below rare.
	/// </summary>
	public List<GameObject> stars;

	[Header("----- ステータス -----")]
	public UILabel lblLv;
	public UILabel lblMaxLv;
	public UILabel lblHp;
	public UILabel lblSp;
	public UILabel lblPow;
	public UILabel lblDef;
	public UILabel lblInt;
	public UILabel lblSpd;
	public UILabel lblExp;
	/// <summary>
	/// Its x scale is set to the level progress ratio, clamped to 0..1.
	/// </summary>
	public Transform expGauge;

	[Header("----- ステータス上昇分 -----")]
	public GameObject upHpGroup;
	public UILabel lblUpHp;
	public GameObject upSpGroup;
	public UILabel lblUpSp;
	public GameObject upPowGroup;
	public UILabel lblUpPow;
	public GameObject upDefGroup;
	public UILabel lblUpDef;
	public GameObject upIntGroup;
	public UILabel lblUpInt;
	public GameObject upSpdGroup;
	public UILabel lblUpSpd;

	[Header("----- ステータス減少分 -----")]
	public GameObject downHpGroup;
	public UILabel lblDownHp;
	public GameObject downSpGroup;
	public UILabel lblDownSp;
	public GameObject downPowGroup;
	public UILabel lblDownPow;
	public GameObject downDefGroup;
	public UILabel lblDownDef;
	public GameObject downIntGroup;
	public UILabel lblDownInt;
	public GameObject downSpdGroup;
	public UILabel lblDownSpd;

	[Header("----- トラスト -----")]
	public UISprite imgTrust;
	public UILabel lblTrustName;
	public UILabel lblTrust;
	/// <summary>
	/// The number of active stars equals the trust skill's skill_level or the passive's rarity.
	/// Either value must not exceed the length of this array.
	/// </summary>
	public UISprite[] imgTrustStars;

	[Header("----- 属性耐性 -----")]
	public UISprite imgFire;
	public UILabel lblFire;
	public UISprite imgWater;
	public UILabel lblWater;
	public UISprite imgWind;
	public UILabel lblWind;
	public UISprite imgEarth;
	public UILabel lblEarth;
	public UISprite imgLight;
	public UILabel lblLight;
	public UISprite imgDark;
	public UILabel lblDark;

	[Header("----- 状態異常耐性 -----")]
	public UISprite imgPoison;
	public UILabel lblPoison;
	public UISprite imgParalyze;
	public UILabel lblParalyze;
	public UISprite imgDarkness;
	public UILabel lblDarkness;
	public UISprite imgSilence;
	public UILabel lblSilence;
	public UISprite imgFog;
	public UILabel lblFog;
	public UISprite imgSleep;
	public UILabel lblSleep;

	[Header("----- その他 -----")]
	public GameObject texBg;						//本当は根本から設定される
	public GameObject gachaBg;
	public GameObject titleGroup;
	public GameObject nameGroup;
	public GameObject unitImageGroup;
	public GameObject equipGroup;
	public GameObject tabBottonGroup;
	public GameObject statusGroup;
	public GameObject skillGroup;
	public GameObject unitDetail;
	public GameObject detailTab;
	public GameObject gearTab;
	public SwitchTabSetting statusTab;
	public SwitchTabSetting skillTab;
	public SwitchTabSetting infoTab;
	public UISprite img3dModelString;
	public UILabel lbl3dModelString;
	public GameObject img3dBtnOff;
	public GameObject img3dBtnOn;
	/// <summary>
	/// Sprite names swapped onto img3dModelString by modelChgCallback: the first while the 2D view
	/// is shown, the active one while the 3D model is shown.
	/// </summary>
	private string view3dModelString = "btn_common_txt04";							//3Dモデル画面のラベル
	private string view3dModelStringActive = "btn_common_txt04_active";
	public GameObject skillItemOrigin;
	public UIGrid grid;
	public UIScrollView scrollView;

	/// <summary>
	/// Both arrays are indexed by unitType - 1, so unitType must be 1..3. For example, unitType 2
	/// selects index 1 in each array.
	/// </summary>
	private string[] typeSpriteNames = { "header_btn_txt_chibi", "header_btn_txt_maju", "header_btn_txt_majin" };
	private string[] typeNames = { "ちび", "魔獣", "魔人" };

	private UnitData unitData;
	private GameDataManager gdm;
	public UnitDetail detail;                           //ユニット詳細パーツ
	private UnitInfoType infoType;
	private SkillInfo changeSkill;
	public GameObject accessoryEquipList;					//アクセサリの交換画面
	public GameObject skillEquipList;						//スキルの交換画面
	public UnitInfoAbnormalInfo abnormalInfo;
	/// <summary>
	/// BackButton invokes this, always in friend mode and otherwise together with backCallback.
	/// </summary>
	public System.Action backBtnCallback;                   //戻るボタンのコールバック
	public GameObject btnInfo;
	public GameObject btnGear;
	public GameObject btnModel;
	public GameObject btnLock;
	public GameObject accessoryInfoWindow;
	public GameObject equipButton;
	public UIButtonLongTapComponent longTapEquip;
	public List<UIButtonLongTapComponent> longTapEquipSkills;
	/// <summary>
	/// Local copy of the lock state. SetLockInfo compares against it, and OnLockButton toggles it.
	/// </summary>
	private bool isUnitLock;

	/// <summary>
	/// Position in unitList that swiping moves from. It is only updated when Set receives a list.
	/// </summary>
	private int selectUnitIndex;					//現在選択中のユニットindex
	/// <summary>
	/// Reset by DisplaySetting so that the skill list is rebuilt the next time the Skill tab is
	/// activated.
	/// </summary>
	private bool initCreateSkillList;
	private List<SkillListData> skillListData;   //スキルリストの表示内容データ

	/// <summary>
	/// Set only by SetFriend, and nothing in this class clears it. It switches slot filling, the
	/// skill list source and several button handlers.
	/// </summary>
	private bool isFriendDetail;			//フレンド詳細として動いているか
	private bool isGachaDetail;             //ガチャ、抽選から動いているか
	public bool isNonDestroy = false;
	private MasterTrustUnit.Param trustData;

	/// <summary>
	/// Bundle paths already requested for this unit. The accessory refresh after an equip change
	/// checks this list before loading a bundle again.
	/// </summary>
	private List<string> dirLoadAsset = new List<string>();
	/// <summary>
	/// Copy of the list passed to Set. While it is empty, swiping does nothing.
	/// </summary>
	private List<UnitListData> unitList = new List<UnitListData>();

	public Fade fade;
	/// <summary>
	/// When true, BackButton fades out before running the callbacks and destroying the window.
	/// </summary>
	public bool isShowEndAlpha;

	/// <summary>
	/// The four isEquip* flags stay set while an accessory or skill window or popup is open, and
	/// any of them disables swiping.
	/// </summary>
	private bool isEquipAcceInfo;
	private bool isEquipAccessory;
	private bool isEquipSkill;
	private bool isEquipSkillInfo;
	/// <summary>
	/// Shared re-entry guard for buttons. Each handler sets it and returns if it is already set;
	/// sub-window callbacks clear it.
	/// </summary>
	private bool isBtn;

	public System.Action backCallback;

	/// <summary>
	/// Swipe state: isStart marks a touch that began while swiping was allowed, and start and end
	/// hold the touch x positions at the start and end of the touch.
	/// </summary>
	private bool isStart;
	public bool isAutoMove = false;
	private float start;
	private float end;
	private float startPanelPos;
	/// <summary>
	/// Minimum horizontal distance, in TouchUtil position units, for a touch to count as a swipe.
	/// </summary>
	private const float DragDiff = 100.0f;

	void Awake()
	{

	}

	void Start()
	{
		this.statusTab.Set(true);
		//------------------------------------------
		//3Dモデルを見るボタンが押された時の制御
		//------------------------------------------
		this.modelChgCallback = (isModel3D) =>
		{
			bool activeState = !isModel3D;

			// Gacha mode keeps the equip group hidden even when returning from the 3D view.
			if (!this.isGachaDetail)
				this.equipGroup.SetActive(activeState);

			//Modelのアクティブ状態を切り替える
			if (!isModel3D)
			{
				this.img3dModelString.spriteName = this.view3dModelString;
				this.img3dBtnOff.SetActive(true);
				this.img3dBtnOn.SetActive(false);
				Color _color = GameUtility.GetBtnStringColor(isModel3D);
				lbl3dModelString.color = _color;
			}
			else
			{
				this.img3dModelString.spriteName = this.view3dModelStringActive;
				this.img3dBtnOff.SetActive(false);
				this.img3dBtnOn.SetActive(true);
				Color _color = GameUtility.GetBtnStringColor(isModel3D);
				lbl3dModelString.color = _color;
			}
		};

		// longTapEquipSkills needs at least four entries, and entry n opens the popup for skill
		// slot n.
		this.longTapEquip.OnLongTap = OnLongTapEquip;
		this.longTapEquipSkills[0].OnLongTap = OnLongTapEquipSkill1;
		this.longTapEquipSkills[1].OnLongTap = OnLongTapEquipSkill2;
		this.longTapEquipSkills[2].OnLongTap = OnLongTapEquipSkill3;
		this.longTapEquipSkills[3].OnLongTap = OnLongTapEquipSkill4;
	}

    void Update()
    {
        UpdateSwipeSelectUnit();
    }

	/// <summary>
	/// 設定
	/// </summary>
	public void Set(UnitData _data, List<UnitListData> _list = null, int _selectIndex = 0)
	{
		gdm = GameDataManager.Instance;
		this.unitData = _data;
		if (_data == null)
		{
			this.unitData = gdm.SelectUnit;
		}
		//new表示を落とす（nullも想定している）
		this.unitData.isNewGet = false;
		this.DisplaySetting();
		this.detail.Set(this.unitData);
		this.ActiveInfo(gdm.UiType);
		this.TabImgColorReset();
		this.statusTab.Set(true);

		// Records the scene that was active when this unit was shown.
		gdm.unitInfoOldSceneType = SceneControl.NowScene;

		if (_list != null) {
			this.unitList = new List<UnitListData>(_list);
			this.selectUnitIndex = _selectIndex;
		}
	}

	/// <summary>
	/// フレンド　設定
	/// </summary>
	public void SetFriend(UnitData _data)
	{
		gdm = GameDataManager.Instance;
		this.isFriendDetail = true;
		this.unitData = _data;
		this.DisplaySetting();
		this.detail.Set(this.unitData);
		this.ActiveInfo(gdm.UiType);
		this.TabImgColorReset();
		this.statusTab.Set(true);

		this.btnInfo.SetActive(false);
		this.btnGear.SetActive(false);
		this.btnModel.SetActive(false);
		this.btnLock.SetActive(false);
	}

	/// <summary>
	/// ガチャ、抽選から呼ばれると設定
	/// </summary>
	public void SetGacha(UnitData _data)
	{
		gdm = GameDataManager.Instance;
		this.unitData = _data;
		this.isGachaDetail = true;

		this.DisplaySetting();
		this.detail.Set(this.unitData);
		this.ActiveInfo(gdm.UiType);
		this.TabImgColorReset();
		this.statusTab.Set (true);

		this.equipGroup.SetActive(false);
		this.btnInfo.SetActive(false);
		this.btnGear.SetActive(false);
		this.btnModel.SetActive(false);
		this.btnLock.SetActive(false);
		this.texBg.SetActive(false);
		this.gachaBg.SetActive(true);
		this.unitImageGroup.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// 表示設定
	/// </summary>
	private void DisplaySetting()
	{
		// Index 0 always holds the unit bundle, and index 1 holds the accessory bundle only when
		// one is equipped. The load callback reads dir[0] and dir[1] by these positions.
		List<string> dir = new List<string> ();
		dir.Add(AssetBundlePath.GetUnitPath(this.unitData.unitId));			//unit
		if (!this.isFriendDetail) {
			// Friend units skip MathUpStatus and show their values as received.
			this.unitData.MathUpStatus(true);
		}

		//アクセサリがついているかどうか
		int acceId = gdm.isArenaScene ? this.unitData.equipArenaAcceId : this.unitData.equipAcceId;
		if (acceId != 0){
			this.equipAcceBgSet.SetActive(false);
			this.equipAcceBg.SetActive(true);
			this.texAcce.gameObject.SetActive(false);
			this.texAcce.mainTexture = null;
			this.texAcce.color = new Color (0, 0, 0, 0);
			// acceId 7 gives the path "Images/Accessory/mg_007". The asset inside the bundle has
			// the same "mg_007" name.
			dir.Add("Images/Accessory/mg_" + acceId.ToString("D3"));				//アクセサリ
		}else{
			this.equipAcceBgSet.SetActive(true);
			this.equipAcceBg.SetActive(false);
			this.texAcce.gameObject.SetActive(false);
			this.texAcce.mainTexture = null;
			this.texAcce.color = new Color (0, 0, 0, 0);
		}
		// The load completes later. Until then, texAcce stays hidden and fully transparent, and
		// the unit texture is not set.
		AssetBundleManager.Instance.LoadAssetBundle (dir.ToArray (), (_isSuccess, _error) => {
			//success
			if (_isSuccess == true) {
				InitUnitImage(this.unitData.unitId, dir[0]);
				texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture> (dir[0], "image_full");
				this.texAcce.color = new Color(0, 0, 0, 1f);
				this.texAcce.gameObject.SetActive(true);
				if (acceId != 0){
					this.equipAcceBgSet.SetActive(false);
					this.equipAcceBg.SetActive(true);
					this.texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture> (dir[1], "mg_" + acceId.ToString("D3"));
				}
			}
			else {
				Debug.Log ("LoadAssetBundle error : " + _error);
			}
		});
		// The path list is stored before the load completes, so a later accessory change treats
		// these paths as already loaded.
		this.dirLoadAsset = dir;

        // The count is capped at four. For example, abilityFrameCnt 3 fills slots 0–2 and locks
        // slot 3, and any value of 5 or more fills all four slots.
        int count = this.unitData.abilityFrameCnt;
        if (count >= 5)
        {
            count = 4;
        }
        for (int i = 0; i < count; i++)
        {
			if(this.isFriendDetail == true)
				this.equipSkill[i].SetFriend(this.unitData, this.EquipSkillCallback);
			else
            	this.equipSkill[i].Set(this.unitData, this.EquipSkillCallback);
        }

        for (int i = count; i < equipSkill.Length; i++)
        {
            this.equipSkill[i].Lock();
        }

        // Trust ability types 1 and 10 are active skills, and 2 and 11 are passives. Any other
        // type leaves the trust name, icon and stars empty.
        this.trustData = MasterDataManager.Instance.GetUnitTrustData(this.unitData.unitId);
        // The name, icon and stars are cleared first, so a missing trust entry or an unmatched
        // type leaves them blank instead of showing the previous unit's values.
        this.lblTrustName.text = "";
        this.imgTrust.spriteName = "";
        this.imgTrust.GetComponent<UIButton>().normalSprite = this.imgTrust.spriteName;
        foreach (var star in this.imgTrustStars)
        {
            star.gameObject.SetActive(false);
        }
        if (this.trustData != null)
        {

            this.imgTrust.atlas = GameDataManager.Instance.skillListAtlas;
            if (this.trustData.ability_type == 1 || this.trustData.ability_type == 10)
            {
                MasterSkill.Param _skillParam = MasterDataManager.Instance.GetSkill(this.trustData.ability_id);
                if (_skillParam != null)
                {
                    this.lblTrustName.text = _skillParam.name;
                    // Icon sprite names are the id padded to two digits, so icon_id 5 becomes
                    // "05". The button's normal sprite is kept equal to it.
                    this.imgTrust.spriteName = _skillParam.icon_id.ToString("D2");
                    this.imgTrust.GetComponent<UIButton>().normalSprite = this.imgTrust.spriteName;
                    for (int i = 0; i < _skillParam.skill_level; i++)
                    {
                        this.imgTrustStars[i].gameObject.SetActive(true);
                    }

                    for (int i = _skillParam.skill_level; i < this.imgTrustStars.Length; i++)
                    {
                        this.imgTrustStars[i].gameObject.SetActive(false);
                    }
                }
            }
            else if (this.trustData.ability_type == 2 || this.trustData.ability_type == 11)
            {
                MasterPassiveAbility.Param _skillParam = MasterDataManager.Instance.GetPassiveAbility(this.trustData.ability_id);
                if (_skillParam != null)
                {
                    this.lblTrustName.text = _skillParam.name;
                    this.imgTrust.spriteName = _skillParam.icon_id.ToString("D2");
                    this.imgTrust.GetComponent<UIButton>().normalSprite = this.imgTrust.spriteName;
                    for (int i = 0; i < _skillParam.rarity; i++)
                    {
                        this.imgTrustStars[i].gameObject.SetActive(true);
                    }

                    for (int i = _skillParam.rarity; i < this.imgTrustStars.Length; i++)
                    {
                        this.imgTrustStars[i].gameObject.SetActive(false);
                    }
                }
            }

        }
        // The status labels are filled after the slots and the trust block. Clearing
        // initCreateSkillList then forces a rebuild of the skill list for this unit.
        this.SetStatusInfo();
        this.initCreateSkillList = false;

		// In multi-equip mode, the detail and gear tabs are hidden.
		if( gdm.isMultiEquip )
		{
			detailTab.SetActive(false);
			gearTab.SetActive(false);
		}
	}

	/// <summary>
	/// ステータス情報の設定
	/// </summary>
	private void SetStatusInfo()
	{
		var _unitData = MasterDataManager.Instance.GetUnit (this.unitData.unitId);

        this.lblName.text = this.unitData.name;
		this.imgElement.spriteName = "element_" + this.unitData.element;
		// The guide number is zero-padded to three digits, so 12 becomes "No.012". When the unit
		// has no guide entry, lblNo keeps its previous text.
		var _guide = gdm.userGuide.unitGuide.Find(p => p.item_id == _unitData.unit_id);
		if(_guide != null)
			this.lblNo.text = "No." + _guide.no.ToString().PadLeft(3, '0');

        // For example, max_rarity 5 and rare 3 show filled stars 0–2, back stars 3–4, and hide any
        // stars beyond index 4.
        for (int i = 0; i < this.unitData.max_rarity; i++)
        {
            this.stars[i].SetActive(true);
            if (i < this.unitData.rare)
            {
                this.stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                this.stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }
        for (int i = this.unitData.max_rarity; i < this.stars.Count; i++)
        {
            this.stars[i].SetActive(false);
        }
        this.imgType.spriteName = this.typeSpriteNames[this.unitData.unitType - 1];
        this.lblType.text = this.typeNames[this.unitData.unitType - 1];

        this.lblLv.text = this.unitData.lv.ToString();
        this.lblMaxLv.text = "/" + this.unitData.maxLv;
        this.lblHp.text = this.unitData.Hp.ToString();
        this.lblSp.text = this.unitData.Sp.ToString();
        this.lblPow.text = this.unitData.Power.ToString();
        this.lblDef.text = this.unitData.Defence.ToString();
        this.lblInt.text = this.unitData.Intelligence.ToString();
        this.lblSpd.text = this.unitData.Speed.ToString();
        this.lblExp.text = this.unitData.MathNextLvExp().ToString();
		// Trust is shown with one decimal place, so 52.34 displays as "52.3%".
		this.lblTrust.text = this.unitData.trust.ToString("F1") + "%";

        // A zero change hides both the up group and the down group for that stat.
        this.upHpGroup.SetActive(this.unitData.upHp > 0);
        this.lblUpHp.text = this.unitData.upHp.ToString();
        this.upSpGroup.SetActive(this.unitData.upSp > 0);
        this.lblUpSp.text = this.unitData.upSp.ToString();
        this.upPowGroup.SetActive(this.unitData.upPower > 0);
        this.lblUpPow.text = this.unitData.upPower.ToString();
        this.upDefGroup.SetActive(this.unitData.upDefence > 0);
        this.lblUpDef.text = this.unitData.upDefence.ToString();
        this.upIntGroup.SetActive(this.unitData.upIntelligence > 0);
        this.lblUpInt.text = this.unitData.upIntelligence.ToString();
        this.upSpdGroup.SetActive(this.unitData.upSpeed > 0);
        this.lblUpSpd.text = this.unitData.upSpeed.ToString();

        this.downHpGroup.SetActive(this.unitData.upHp < 0);
        this.lblDownHp.text = this.unitData.upHp.ToString();
        this.downSpGroup.SetActive(this.unitData.upSp < 0);
        this.lblDownSp.text = this.unitData.upSp.ToString();
        this.downPowGroup.SetActive(this.unitData.upPower < 0);
        this.lblDownPow.text = this.unitData.upPower.ToString();
        this.downDefGroup.SetActive(this.unitData.upDefence < 0);
        this.lblDownDef.text = this.unitData.upDefence.ToString();
        this.downIntGroup.SetActive(this.unitData.upIntelligence < 0);
        this.lblDownInt.text = this.unitData.upIntelligence.ToString();
        this.downSpdGroup.SetActive(this.unitData.upSpeed < 0);
        this.lblDownSpd.text = this.unitData.upSpeed.ToString();

        // The progress ratio is clamped before scaling the gauge, so 1.2 draws a full bar and -0.1
        // draws an empty one.
        Vector3 _expScale = this.expGauge.localScale;
        float _per = this.unitData.MathNextLvExpPer(false);
        if (_per < 0.0f)
        {
            _per = 0.0f;
        }

        if (_per > 1.0f)
        {
            _per = 1.0f;
        }
        _expScale.x = _per;
        this.expGauge.localScale = _expScale;

        //耐性
        this.imgFire.spriteName = this.unitData.FireResist == 0.0f ? "element_1_off" : "element_1";
        this.SetElementLabel(this.lblFire, this.unitData.FireResist);
        this.imgWater.spriteName = this.unitData.WaterResist == 0.0f ? "element_2_off" : "element_2";
        this.SetElementLabel(this.lblWater, this.unitData.WaterResist);
        this.imgWind.spriteName = this.unitData.WindResist == 0.0f ? "element_3_off" : "element_3";
        this.SetElementLabel(this.lblWind, this.unitData.WindResist);
        this.imgEarth.spriteName = this.unitData.EarthResist == 0.0f ? "element_4_off" : "element_4";
        this.SetElementLabel(this.lblEarth, this.unitData.EarthResist);
        this.imgLight.spriteName = this.unitData.LightResist == 0.0f ? "element_5_off" : "element_5";
        this.SetElementLabel(this.lblLight, this.unitData.LightResist);
        this.imgDark.spriteName = this.unitData.DarkResist == 0.0f ? "element_6_off" : "element_6";
        this.SetElementLabel(this.lblDark, this.unitData.DarkResist);
        // For status ailments, the "b" variant of each icon marks a zero resistance.
        this.imgPoison.spriteName = this.unitData.PoisonResist == 0.0f ? "33b" : "33";
        this.SetElementLabel(this.lblPoison, this.unitData.PoisonResist);
        this.imgParalyze.spriteName = this.unitData.ParalyzeResist == 0.0f ? "34b" : "34";
        this.SetElementLabel(this.lblParalyze, this.unitData.ParalyzeResist);
        this.imgDarkness.spriteName = this.unitData.DarknessResist == 0.0f ? "35b" : "35";
        this.SetElementLabel(this.lblDarkness, this.unitData.DarknessResist);
        this.imgSilence.spriteName = this.unitData.SilenceResist == 0.0f ? "36b" : "36";
        this.SetElementLabel(this.lblSilence, this.unitData.SilenceResist);
        this.imgFog.spriteName = this.unitData.FogResist == 0.0f ? "37b" : "37";
        this.SetElementLabel(this.lblFog, this.unitData.FogResist);
        this.imgSleep.spriteName = this.unitData.SleepResist == 0.0f ? "38b" : "38";
        this.SetElementLabel(this.lblSleep, this.unitData.SleepResist);

        this.SetLockInfo(this.unitData.isLock);
    }

	private void SetLockInfo(bool enable)
	{
		// Returns early when the stored flag already equals enable, so the sprite and
		// unitData.isLock are written only when the value changes.
		if(isUnitLock == enable)
			return;

		isUnitLock = enable;
		imgLock.spriteName = enable ? "header_btn_txt_lock" : "header_btn_txt_lock_off";
		unitData.isLock = enable;
	}


    /// <summary>
    /// 耐性数値の設定
    /// </summary>
    private void SetElementLabel(UILabel label, float resist)
    {
        // Zero hides the label. Otherwise the label text is an NGUI colour tag followed by the
        // value: 10 becomes "[F0FF00FF]+10" in yellow, and -5 becomes "[FF0000FF]-5" in red.
        if (resist == 0.0f)
        {
            label.gameObject.SetActive(false);
            return;
        }
        label.gameObject.SetActive(true);

        string colorStr = "[F0FF00FF]";
        if (resist > 0.0f)
        {
            colorStr = "[F0FF00FF]+";
        }
        else
        {
            colorStr = "[FF0000FF]";
        }


        label.text = colorStr + resist;
    }

	/// <summary>
	/// スキルリストを作成
	/// </summary>
	public void CreateSkillList()
	{
		// Friend units build their list from the ids stored on the unit. Other units build it from
		// the player's ability box and sphere data.
		if (this.isFriendDetail) {
			this.StartCoroutine(this.IE_CreateSkillListFriend());
		}
		else {
			this.StartCoroutine(this.IE_CreateSkillList());
		}
	}

	private IEnumerator IE_CreateSkillList()
	{
		// The panel stays invisible while the rows are rebuilt. Destroy takes effect at the end of
		// the frame, so the yield lets the old rows disappear before new ones are added.
		this.scrollView.GetComponent<UIPanel>().alpha = 0.0f;
		this.skillListData = new List<SkillListData>();
		foreach (Transform _child in this.grid.transform)
		{
			GameObject.Destroy(_child.gameObject);
		}
		this.grid.repositionNow = true;
		yield return null;
		//装備中のスキルをリストに追加
		if(this.gdm.isArenaScene)
		{
			// Zero ids mark empty slots and are skipped. An id with no ability box entry is also
			// skipped. Equipped entries are built with the fourth argument true.
			foreach (int _uniqueId in this.unitData.equipArenaAbilityUniqueIds)
			{
				if (_uniqueId == 0)
				{
					continue;
				}
				AbilityData _abilityData = GameDataManager.Instance.abilityBox.GetData(_uniqueId);
				if (_abilityData != null)
				{
					SkillListData _skillData = new SkillListData(_abilityData.type, _abilityData.skillId, 1, true, false);
					this.skillListData.Add(_skillData);
				}
			}
		}
		else
		{
			foreach(int _uniqueId in this.unitData.equipAbilityUniqueIds)
			{
				if (_uniqueId == 0)
				{
					continue;
				}
				AbilityData _abilityData = GameDataManager.Instance.abilityBox.GetData(_uniqueId);
				if (_abilityData != null)
				{
					SkillListData _skillData = new SkillListData(_abilityData.type, _abilityData.skillId, 1, true, false);
					this.skillListData.Add(_skillData);
				}
			}
		}
		// Default skills whose type is 3 are left out, as the inline comment says. Every other
		// default skill is added with both flags false.
		foreach (DefaultAbilityInfo _dai in this.unitData.defaultSkillIds) {
			if (_dai.at == 3) {	// パッシブスキルは除外
				continue;
			}
			SkillListData _skillData = new SkillListData(_dai.at, _dai.ai, 1, false, false);
			this.skillListData.Add(_skillData);
		}
        //------------------------------
        //魔法陣を開くので
        //------------------------------
		GameDataManager.Instance.sphereData.AddData(this.unitData.uniqueId);
		List<LearnSphere> _learnSphere = new List<LearnSphere>();
		if(GameDataManager.Instance.sphereData.IsSphereData(this.unitData.uniqueId))
		{
			_learnSphere = GameDataManager.Instance.sphereData.GetList(this.unitData.uniqueId);
		}
		if(_learnSphere != null)
		{
			foreach (LearnSphere _ls in _learnSphere)
			{
				MasterSphere.Param _sphereData = MasterDataManager.Instance.GetSphere(_ls.sphere_id);
				// Only sphere abilities of type 1 or 2 are listed. is_clear is passed as the third
				// argument, so spheres that are not cleared are listed with their own clear value.
				if(_sphereData.ability_type != 1 && _sphereData.ability_type != 2)
				{
					continue;
				}
				SkillListData _skillData = new SkillListData(_sphereData.ability_type, _sphereData.ability_id, (int) _ls.is_clear, false, true);
				this.skillListData.Add(_skillData);
			}
		}

		{
			// A positive passive_skill_id on the equipped accessory adds one type 2 entry.
			int acceUniqueId = this.gdm.isArenaScene ? this.unitData.equipArenaAcceUniqueId : this.unitData.equipAcceUniqueId;
			if (acceUniqueId != 0)
			{
				AccessoryData _data = gdm.userAccessory.GetAccessoryData(acceUniqueId);
				if(_data != null && _data.passive_skill_id > 0)
				{
					SkillListData _skillData = new SkillListData(2, _data.passive_skill_id, 1, true, false);
					this.skillListData.Add(_skillData);
				}

				//アクササリの魔人の印
				List<LearnAcceSphere> _learnAcceSphere = null;

				gdm.accessorySphereData.AddData(acceUniqueId);
				if(gdm.accessorySphereData.IsSphereData(acceUniqueId))
				{
					_learnAcceSphere = gdm.accessorySphereData.GetList(acceUniqueId);
				}
				if(_learnAcceSphere != null)
				{
					foreach (var _ls in _learnAcceSphere)
					{
						// Only cleared accessory spheres are listed, and the sphere whose id
						// equals dSkillSphereId is excluded.
						if(_ls.sphere_id != GameDataManager.Instance.accessorySphereData.dSkillSphereId && _ls.is_clear == 1)
						{
							MasterSphere.Param _sphereData = MasterDataManager.Instance.GetSphere(_ls.sphere_id);
							if(_sphereData.ability_type != 1 && _sphereData.ability_type != 2)
							{
								continue;
							}
							SkillListData _skillData = new SkillListData(_sphereData.ability_type, _sphereData.ability_id, (int) _ls.is_clear, false, true);
							this.skillListData.Add(_skillData);
						}
					}
				}
			}

			// The combined list is sorted first, and one row is then instantiated per entry in
			// that order.
			this.skillListData = SkillSortUtillity.GetSortSkillList(this.skillListData);
			foreach(SkillListData _skillListData in this.skillListData)
			{
				GameObject _obj = GameObject.Instantiate(this.skillItemOrigin, Vector3.zero, Quaternion.identity);
				// SetParent keeps the world transform, so the local scale is reset to one after
				// reparenting.
				_obj.transform.SetParent(this.grid.transform);
				_obj.transform.localScale = Vector3.one;
				_obj.SetActive(true);
				UnitSkillListItem _skillListCon = _obj.GetComponent<UnitSkillListItem>();
				_skillListCon.Set(_skillListData);
			}
			this.grid.repositionNow = true;
			yield return null;
		}
		this.scrollView.GetComponent<UIPanel>().alpha = 1.0f;
	}

	/// <summary>
	/// The friend id lists are read in parallel with the type lists by index, so each types list
	/// must be at least as long as its ids list.
	/// </summary>
	private IEnumerator IE_CreateSkillListFriend()
	{
		this.scrollView.GetComponent<UIPanel>().alpha = 0.0f;
		this.skillListData = new List<SkillListData>();
		foreach (Transform _child in this.grid.transform)
		{
			GameObject.Destroy(_child.gameObject);
		}
		this.grid.repositionNow = true;
		yield return null;
		//装備中のスキルをリストに追加
		if(this.gdm.isArenaScene)
		{
			for (int i = 0; i < this.unitData.equipArenaAbilityIds.Count; i++)
			{
				//スキルのユニークID
				int _uniqueId = this.unitData.equipArenaAbilityIds[i];
				//スキルのタイプ
				int _type = this.unitData.equipArenaAbilityTypes[i];
				//表示リストに追加
				if (_uniqueId > 0)
				{
					SkillListData _skillData = new SkillListData(_type, _uniqueId, 1, true, false);
					this.skillListData.Add(_skillData);
				}
			}
		}
		else
		{
			for (int i = 0; i < this.unitData.equipAbilityIds.Count; i++)
			{
				//スキルのユニークID
				int _uniqueId = this.unitData.equipAbilityIds[i];
				//スキルのタイプ
				int _type = this.unitData.equipAbilityTypes[i];
				//表示リストに追加
				if (_uniqueId > 0)
				{
					SkillListData _skillData = new SkillListData(_type, _uniqueId, 1, true, false);
					this.skillListData.Add(_skillData);
				}
			}
		}
		foreach (DefaultAbilityInfo _dai in this.unitData.defaultSkillIds) {
			if (_dai.at == 3) {	// パッシブスキルは除外
				continue;
			}
			SkillListData _skillData = new SkillListData(_dai.at, _dai.ai, 1, false, false);
			this.skillListData.Add(_skillData);
		}
		//開放済みの魔法陣スキルをリストに追加
		//Master 魔法陣ID
		foreach (int _masterdSkillId in this.unitData.masterdSkillIds)
		{
			MasterSphere.Param _sphere = MasterDataManager.Instance.GetSphere(_masterdSkillId);
			if (_sphere.ability_type == 1 || _sphere.ability_type == 2)
			{
				SkillListData _skillData = new SkillListData(_sphere.ability_type, _sphere.ability_id, 1, false, false);
				this.skillListData.Add(_skillData);
			}
		}

		//アクササリの魔人の印
		foreach (int _masterdSphereId in this.unitData.masterdAcceSkillIds)
		{
			MasterSphere.Param _sphere = MasterDataManager.Instance.GetSphere(_masterdSphereId);
			if (_sphere.ability_type == 1 || _sphere.ability_type == 2)
			{
				SkillListData _skillData = new SkillListData(_sphere.ability_type, _sphere.ability_id, 1, false, false);
				this.skillListData.Add(_skillData);
			}
		}

		//アクセサリのスキル
		{
			// Reads the accessory's passive skill from master data by its id, not from the user's
			// accessory data.
			int acceId = this.gdm.isArenaScene ? this.unitData.equipArenaAcceId : this.unitData.equipAcceId;
			if (acceId != 0)
			{
				MasterAccessory.Param _data = MasterDataManager.Instance.GetAccessory(acceId);
				if(_data != null && _data.passive_skill_id > 0)
				{
					SkillListData _skillData = new SkillListData(2, _data.passive_skill_id, 1, true, false);
					this.skillListData.Add(_skillData);
				}
			}
		}
		//スキルを入れたらソートして並べ替え
		this.skillListData = SkillSortUtillity.GetSortSkillList(this.skillListData);
		foreach(SkillListData _skillListData in this.skillListData)
		{
			GameObject _obj = GameObject.Instantiate(this.skillItemOrigin, Vector3.zero, Quaternion.identity);
			_obj.transform.SetParent(this.grid.transform);
			_obj.transform.localScale = Vector3.one;
			_obj.SetActive(true);
			UnitSkillListItem _skillListCon = _obj.GetComponent<UnitSkillListItem>();
			_skillListCon.Set(_skillListData);
		}
		this.grid.repositionNow = true;
		yield return null;
		this.scrollView.GetComponent<UIPanel>().alpha = 1.0f;
	}

	/// <summary>
	/// Records the tab even for Gear, which changes no groups. The Skill case builds the list only
	/// once per unit.
	/// </summary>
	private void ActiveInfo(UnitInfoType _type)
	{
		this.infoType = _type;
		switch (_type)
		{
		case UnitInfoType.Status:
			this.titleGroup.SetActive(true);
			this.nameGroup.SetActive(true);
			this.ChangeModel();
			this.tabBottonGroup.SetActive(true);
			this.statusGroup.SetActive(true);
			this.skillGroup.SetActive(false);
			this.unitDetail.SetActive(false);
			break;
		case UnitInfoType.Skill:
			this.titleGroup.SetActive(true);
			this.nameGroup.SetActive(true);
			this.ChangeModel();
			this.tabBottonGroup.SetActive(true);
			this.statusGroup.SetActive(false);
			this.skillGroup.SetActive(true);
			this.unitDetail.SetActive(false);
			if (this.initCreateSkillList == false)
			{
				this.initCreateSkillList = true;
				this.CreateSkillList();
			}
			break;
		case UnitInfoType.Info:
            this.titleGroup.SetActive(true);
            this.nameGroup.SetActive(true);
            this.ChangeModel();
            this.tabBottonGroup.SetActive(true);
            this.statusGroup.SetActive(false);
            this.skillGroup.SetActive(false);
            this.unitDetail.SetActive(true);
            break;
        case UnitInfoType.Gear:
            break;
		}
	}
		
	/// <summary>
	/// アクセサリのボタンが押された
	/// </summary>
	public void OnEquipButton()
	{
		// Friend mode ignores taps. isBtn stays set until the accessory window calls back.
		if (isFriendDetail)
			return;
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ViewAccessoryEquipList();
	}

	/// <summary>
	/// LongTapしたとき
	/// </summary>
	public void OnLongTapEquip()
	{
		if (isBtn)
			return;
		isBtn = true;
		// A friend unit always uses equipAcceId. Other units use the arena or normal id, as
		// elsewhere in this class. While the flag is true, swiping is blocked.
		isEquipAcceInfo = (this.isFriendDetail ? this.unitData.equipAcceId : (this.gdm.isArenaScene ? this.unitData.equipArenaAcceId : this.unitData.equipAcceId)) != 0;

		if(this.isFriendDetail == true)
		{
			if(this.unitData.equipAcceId != 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
				AccessoryData acce = unitData.equipAcceData;

				//フェードアウト開始
				fade.FadeOut(0.35f, () =>
				{
					var _parent = this.accessoryInfoWindow;
					GameObject _obj = GameObject.Instantiate(_parent, Vector3.zero, Quaternion.identity);
					_obj.transform.localScale = Vector3.one;
					var window = _obj.GetComponent<AccessoryInfo>();
					window.isShowAlphaAnim = true;
					window.SetFriend(acce);

					window.isNonDestroy = true;

					window.backBtnCallback = ()=> 
					{
						isEquipAcceInfo = false;
						isBtn = false;

						GameObject.Destroy(_obj);
						//フェードインさせる
						this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
						fade.FadeIn(0.35f, () =>
						{
							this.equipButton.GetComponent<SynchroSpriteColor>().OnRelease();
						});
					};

					//自身を非表示にする
					this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
				});
			}
			// isBtn is cleared as soon as the fade has been started, so only isEquipAcceInfo keeps
			// swiping blocked until the info window closes.
			isBtn = false;
		}
		else
		{
			int acceId = this.gdm.isArenaScene ? this.unitData.equipArenaAcceId : this.unitData.equipAcceId;
			int uniqueAcceId = this.gdm.isArenaScene ? this.unitData.equipArenaAcceUniqueId : this.unitData.equipAcceUniqueId;
			if(acceId != 0)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
				// The player's own accessory record is looked up by its unique id, not by its
				// master id.
				AccessoryData acce = this.gdm.userAccessory.GetAccessoryData(uniqueAcceId);

				//フェードアウト開始
				fade.FadeOut(0.35f, () =>
				{
					var _parent = this.accessoryInfoWindow;
					GameObject _obj = GameObject.Instantiate(_parent, Vector3.zero, Quaternion.identity);
					_obj.transform.localScale = Vector3.one;
					var window = _obj.GetComponent<AccessoryInfo>();
					window.isShowAlphaAnim = true;

					window.Set(acce, null, 0);
					window.isNonDestroy = true;

					window.backBtnCallback = ()=> 
					{
						isEquipAcceInfo = false;
						isBtn = false;
						GameObject.Destroy(_obj);
						//フェードインさせる
						this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
						fade.FadeIn(0.35f, () =>
						{
							this.equipButton.GetComponent<SynchroSpriteColor>().OnRelease();
						});
					};

					//自身を非表示にする
					this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
				});
			
			}
			isBtn = false;
		}
	}

	/// <summary>
	/// アクセサリ選択画面を開く
	/// </summary>
	private void ViewAccessoryEquipList()
	{
		if (this.accessoryEquipList == null)
			return;

		// Swiping stays blocked from this point until the list window's back or select callback
		// runs.
		isEquipAccessory = true;
		
		//フェードアウト開始
		fade.FadeOut(0.35f, () =>
		{
			var _parent = this.accessoryEquipList;
			GameObject _obj = GameObject.Instantiate(_parent, Vector3.zero, Quaternion.identity);
			_obj.transform.localScale = Vector3.one;
			var window = _obj.GetComponent<AcceEquipListWindow>();
			window.Set(this.unitData);
			window.backBtnCallback = () => 
			{
				isEquipAccessory = false;
				isBtn = false;
				//フェードインさせる
				this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
				fade.FadeIn(0.35f, () =>
				{
				});
			};
			// After a selection, the status labels, skill list and accessory image are refreshed
			// once the fade-in completes. isBtn is cleared straight away, without waiting for the
			// fade.
			window.selectCallback = () => 
			{
				isEquipAccessory = false;
				//フェードインさせる
				this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
				fade.FadeIn(0.35f, () =>
				{
				this.SetStatusInfo();
				this.CreateSkillList();

				//反映しているかチェック
				int acceId = this.gdm.isArenaScene ? this.unitData.equipArenaAcceId : this.unitData.equipAcceId;
				if (acceId != 0)
				{
					this.equipAcceBgSet.SetActive(false);
					this.equipAcceBg.SetActive(true);
					this.texAcce.mainTexture = null;
					this.texAcce.color = new Color(0, 0, 0, 0);
					// The path is built the same way as in DisplaySetting, so paths it loaded are
					// found in dirLoadAsset and only read from the bundle manager.
					string _assetbundlePathStr = "Images/Accessory/mg_" + acceId.ToString("D3");
					//すでに画像が読み込み済みであるかチェック
					if (this.dirLoadAsset.Contains(_assetbundlePathStr))
					{
						this.texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(_assetbundlePathStr, "mg_" + acceId.ToString("D3"));
						this.texAcce.gameObject.SetActive(true);
						this.texAcce.color = new Color(0, 0, 0, 1f);
					}
					else
					{
						// The path is recorded before the load completes, so a second equip of the
						// same accessory reads the asset directly.
						this.dirLoadAsset.Add(_assetbundlePathStr);
						AssetBundleManager.Instance.LoadAssetBundle(_assetbundlePathStr, (_isSuccess, _error) =>
						{
							//success
							if (_isSuccess == true)
							{
								this.texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(_assetbundlePathStr, "mg_" + acceId.ToString("D3"));
								this.texAcce.gameObject.SetActive(true);
								this.texAcce.color = new Color(0, 0, 0, 1f);
							}
							else {
								Debug.Log("LoadAssetBundle error : " + _error);
							}
						});
					}
				}
				else
				{
					this.equipAcceBgSet.SetActive(true);
					this.equipAcceBg.SetActive(false);
					this.texAcce.mainTexture = null;
					this.texAcce.gameObject.SetActive(false);
				}
				});
				isBtn = false;
			};

			//自身を非表示にする
			this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
		});
	}

	/// <summary>
	/// スキルをタップした際のコールバック
	/// </summary>
	public void EquipSkillCallback(int _index)
	{
		// Friend mode ignores taps. The tapped slot index is stored in GameDataManager for the
		// skill list window to read.
		if (isFriendDetail)
			return;
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		GameDataManager.Instance.equipAbilityIndex = _index;
		this.ViewSkillEquipList();
		// The window opens only after the fade, so the flag is already set when its callbacks
		// clear it.
		isEquipSkill = true;
	}

	/// <summary>
	/// The four long-tap handlers differ only in the slot index they pass to ShowEquipSkill.
	/// </summary>
	public void OnLongTapEquipSkill1()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ShowEquipSkill(0);
	}

	public void OnLongTapEquipSkill2()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ShowEquipSkill(1);
	}

	public void OnLongTapEquipSkill3()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ShowEquipSkill(2);
	}

	public void OnLongTapEquipSkill4()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		ShowEquipSkill(3);
	}

	/// <summary>
	/// Ability type 1 opens popup type 10, and any other type opens 11, matching the trust icon's
	/// mapping. Friend units build the ability from stored ids and types; other units read it from
	/// the ability box by unique id.
	/// </summary>
	private void ShowEquipSkill(int index)
	{
		isEquipSkillInfo = true;
		// Resets the slot's pressed colour before the popup opens.
		this.longTapEquipSkills[index].GetComponent<SynchroSpriteColor>().OnRelease();
		if(this.isFriendDetail)
		{
			int abilityId = this.gdm.isArenaScene ? this.unitData.equipArenaAbilityIds[index] : this.unitData.equipAbilityIds[index];
			int abilityType = this.gdm.isArenaScene ? this.unitData.equipArenaAbilityTypes[index] : this.unitData.equipAbilityTypes[index];
			AbilityData _data = new AbilityData();
			_data.CreateAbilityData(abilityId, abilityType);

			if (_data != null)
			{
				int type = 0;
				if (_data.type == 1)
					type = 10;
				else
					type = 11;

				// When the popup closes, the info flag and isBtn are cleared after a short delay.
				DialogManager.Instance.OpenLibraryPopup(type, _data.skillId, () =>
				{
					StartCoroutine(IE_WaitEquipSkill());
				});
			}
			else
			{
				StartCoroutine(IE_WaitEquipSkill());
			}
		}
		else
		{
			int uniqueId = this.gdm.isArenaScene ? this.unitData.equipArenaAbilityUniqueIds[index] : this.unitData.equipAbilityUniqueIds[index];
			AbilityData _data = this.gdm.abilityBox.GetData(uniqueId);

			if (_data != null)
			{
				int type = 0;
				if (_data.type == 1)
					type = 10;
				else
					type = 11;

				DialogManager.Instance.OpenLibraryPopup(type, _data.skillId, () =>
				{
					StartCoroutine(IE_WaitEquipSkill());
				});
			}
			else
			{
				StartCoroutine(IE_WaitEquipSkill());
			}
		}
	}

	/// <summary>
	/// The flags stay set for 0.1 seconds after the popup closes, so swiping and the other buttons
	/// stay blocked for that time.
	/// </summary>
	IEnumerator IE_WaitEquipSkill()
	{
		yield return new WaitForSeconds(0.1f);

		isEquipSkillInfo = false;
		isBtn = false;
	}
	/// <summary>
	/// スキル選択画面を開く
	/// </summary>
	private void ViewSkillEquipList()
	{
		if (this.skillEquipList == null)
			return;

		//フェードアウト開始
		fade.FadeOut(0.35f, () =>
		{
			var _parent = this.skillEquipList;
			GameObject _obj = GameObject.Instantiate(_parent, Vector3.zero, Quaternion.identity);
			_obj.transform.localScale = Vector3.one;
			var window = _obj.GetComponent<AbilityEquipListWindow>();
			window.Set(this.unitData);
			// Cancelling only clears the flags and fades back in. Nothing is refreshed.
			window.backBtnCallback = () => {
				isEquipSkill = false;
				isBtn = false;

				//フェードインさせる
				this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
				fade.FadeIn(0.35f, () =>
				{
				});
			};

			window.selectCallback = () =>
			{
				isEquipSkill = false;
				isBtn = false;
				//フェードインさせる
				this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
				fade.FadeIn(0.35f, () =>
				{
					this.SetStatusInfo();
					this.CreateSkillList();
					// Slots are refreshed up to abilityFrameCnt, capped at four, because the picked
					// skill changes what the slots show.
					for (int i = 0; i < this.unitData.abilityFrameCnt && i < 4; i++)
					{
						// Only Set is used here because this window is never opened in friend
						// mode; EquipSkillCallback returns first in that mode.
						this.equipSkill[i].Set(this.unitData, this.EquipSkillCallback);
					}
				});
			};

			//自身を非表示にする
			this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
		});

	}

	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	public void BackButton()
	{
		// Friend mode always runs backBtnCallback and destroys the window. From the Info tab, Back
		// only returns to Status and clears isBtn.
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		if(this.isFriendDetail)
		{
			if (this.backBtnCallback != null)
				this.backBtnCallback();

			GameObject.Destroy(this.gameObject);
			return;
		}

		//情報画面にいるときは戻る
		if (this.infoType == UnitInfoType.Info)
		{
			ActiveInfo(UnitInfoType.Status);
			isBtn = false;
			return;
		}

		// Leaving the window calls SetUpdateData first. backCallback then runs before
		// backBtnCallback, either immediately or after the fade-out. isBtn is not cleared on these
		// paths.
		gdm.SetUpdateData();

		if(isShowEndAlpha == false)
		{
			if (this.backCallback != null)
				this.backCallback();

			if (this.backBtnCallback != null)
				this.backBtnCallback();

			//現在のvisualを除外する場合はここでDestroyしない
			if (!isNonDestroy)
			{
				GameObject.Destroy(this.gameObject);
			}
		}
		else
		{
			//フェードアウト開始
			fade.FadeOut(0.35f, () =>
			{
				if (this.backCallback != null)
					this.backCallback();

				if (this.backBtnCallback != null)
					this.backBtnCallback();

				//現在のvisualを除外する場合はここでDestroyしない
				if (!isNonDestroy)
				{
					GameObject.Destroy(this.gameObject);
				}
			});
		}
	}

	/// <summary>
	/// ステータスボタンが押された
	/// </summary>
	public void OnStatusBtn()
	{
		// Each tab button first clears all three tab highlights, then highlights its own tab
		// before switching groups.
		this.TabImgColorReset();
		this.statusTab.Set(true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.ActiveInfo(UnitInfoType.Status);
	}

	/// <summary>
	/// スキルボタンが押された
	/// </summary>
	public void OnSkillBtn()
	{
		this.TabImgColorReset();
		this.skillTab.Set(true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.ActiveInfo(UnitInfoType.Skill);
	}

	/// <summary>
	/// 詳細ボタンが押された
	/// </summary>
	public void OnInfoBtn()
	{
		this.TabImgColorReset();
		this.infoTab.Set(true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.ActiveInfo(UnitInfoType.Info);
	}

	/// <summary>
	/// 強化画面へ
	/// </summary>
	public void OnGearBtn()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		this.gdm.SetUpdateData();

		//フェードアウト開始
		fade.FadeOut(0.35f, () =>
		{
			// The unit is stored for the SkillBoard scene only after the fade-out, and the scene
			// load then replaces this window.
			gdm.SelectUnitGear = this.unitData;
			SceneControl.Load(SceneType.SkillBoard, true);
		});
	}

	public void OnLockButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// Toggles the lock state. The early-return check in SetLockInfo never blocks this call
		// because the value always differs.
		SetLockInfo(!isUnitLock);
	}

	private void TabImgColorReset()
	{
		this.statusTab.Set(false);
		this.skillTab.Set(false);
		this.infoTab.Set(false);
	}

	private void UpdateSwipeSelectUnit()
	{
		// Swiping is disabled while the 3D model is shown: the Info tab uses the detail part's 3D
		// state, and the other tabs use this window's own state.
		if (this.infoType == UnitInfoType.Info && this.detail.isModel3D)
		{
			isStart = false;
			return;
		}
		if (this.infoType != UnitInfoType.Info && this.isModel3D)
		{
			isStart = false;
			return;
		}

		// Swiping is also disabled while any equip window or popup is open, and when no list was
		// given to Set.
		if (isEquipAccessory || isEquipSkill || isEquipAcceInfo || isEquipSkillInfo)
			return;

		if (unitList.Count == 0)
			return;
		TouchInfo touchInfo = TouchUtil.GetTouch();
		if (touchInfo == TouchInfo.Began)
		{
			isStart = true;
			start = TouchUtil.GetTouchPosition().x;
		}

		// end is read only when start is nonzero; otherwise it stays 0 and diff is 0. For example,
		// a start of 500 and an end of 350 give a diff of 150, which exceeds DragDiff and moves to
		// the next unit.
		if (touchInfo == TouchInfo.Ended)
		{
			if (start != 0)
			{
				end = TouchUtil.GetTouchPosition().x;
			}
			float diff = start - end; 

			if (isStart)
			{
				if(diff > DragDiff)  //左方向にスワイプ
				{
					//Set
					this.selectUnitIndex++;
					// Moving past the end wraps to index 0. Only one removed entry is skipped:
					// with five units, index 4 becomes 0, and if unit 0 is removed, the index
					// becomes 1.
					if(this.selectUnitIndex >= this.unitList.Count)
					{
						this.selectUnitIndex = 0;
						if(this.unitList[this.selectUnitIndex].isRemove == true)
							this.selectUnitIndex = this.selectUnitIndex + 1;
					}
					else
					{
						if(this.unitList[this.selectUnitIndex].isRemove == true)
							this.selectUnitIndex = this.selectUnitIndex + 1;
						if(this.selectUnitIndex >= this.unitList.Count)
							this.selectUnitIndex = 0;
					}
					// Only the unit is passed, so Set keeps the current unitList and
					// selectUnitIndex.
					this.Set(this.unitList[this.selectUnitIndex].unitData);
				}

				if (diff < -DragDiff)  //右方向にスワイプ
				{
					//Set
					this.selectUnitIndex--;
					// The mirror of the forward case: moving below 0 wraps to the last index, and
					// one removed entry is skipped backwards.
					if(this.selectUnitIndex < 0)
					{
						this.selectUnitIndex = this.unitList.Count -1;
						if(this.unitList[this.selectUnitIndex].isRemove == true)
							this.selectUnitIndex = this.selectUnitIndex - 1;
					}
					else
					{
						if(this.unitList[this.selectUnitIndex].isRemove == true)
							this.selectUnitIndex = this.selectUnitIndex - 1;
						if(this.selectUnitIndex < 0)
							this.selectUnitIndex = this.unitList.Count -1;
					}
						
					this.Set(this.unitList[this.selectUnitIndex].unitData);
				}
			}

			// The swipe state is reset at the end of every touch, whether or not it counted as a
			// swipe.
			isStart = false;
			start = 0;
			end = 0;
		}
	}

	/// <summary>
	/// アビリティ耐性を開く時のコールバック
	/// </summary>
	/// <param name="_level"></param>
	public void OnBtnAbnormalIcon(BtnLevelInfo _level)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// Opens the ailment resistance popup for the level carried by the tapped icon.
		this.abnormalInfo.Set(_level.levelNo);
	}

	/// <summary>
	/// トラストスキルが押された際
	/// </summary>
	public void OnBtnTrustIcon()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// Trust ability types 1 and 10 map to popup type 10, and types 2 and 11 map to 11. These
		// are the same codes ShowEquipSkill uses.
		int _type = 0;
		if (this.trustData != null)
		{
			if (this.trustData.ability_type == 1 || this.trustData.ability_type == 10)
			{
				_type = 10;
			}
			else if (this.trustData.ability_type == 2 || this.trustData.ability_type == 11)
			{
				_type = 11;
			}
		}
		// A null trustData opens no popup. For an unknown type,
		// popup type 0 is passed.
		if (this.trustData != null)
			DialogManager.Instance.OpenLibraryPopup(_type, this.trustData.ability_id);
	}

	
}

/*
 * Shows the library detail screen for one unit, filled from master data lookups. Set is the entry
 * point: it builds a simple UnitData, loads the unit image, fills the status, resistance and trust
 * ability panel, creates the voice rows, passes the description and UnitData to the embedded
 * UnitDetail, fills the evolution row, and opens the Status tab. ActiveInfo switches between the
 * Status, Skill, Info and Voice panels and records the current tab in infoType, which the back
 * button reads. The skill list is built by a coroutine only the first time the Skill tab opens.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LibraryUnitDetail : UnitDetailCommon
{
	public enum LibraryUnitInfoType
	{
		Status = 0,
		Skill,
		Info,
		Gear,
		Voice,
	}
	
	/// <summary>
	/// Indexed by unit_type - 1 in SetStatusInfo, so unit_type must be 1 to 3; a unit_type of 2
	/// picks the second entry.
	/// </summary>
	private string[] typeSpriteNames = new string[]{"ちび", "魔獣", "魔人"};
	
	#region ---- ユニット情報 ----
	[HeaderAttribute("----- ユニット情報 -----")]
	public GameObject titleGroup;
	public GameObject nameGroup;
	public GameObject unitImageGroup;
	
	public UILabel lblNumber;
	public UILabel lblName;
	public UISprite imgElement;
	public UIGrid starGrid;
	public GameObject[] stars;
	
	public UILabel lblUnitType;
	#endregion
	
	#region ---- ステータス ----
	[HeaderAttribute("----- ステータス -----")]
	public GameObject statusGroup;
	
	public UILabel lblLvValue;
	public UILabel lblMaxLvValue;
	
	public UILabel lblHpValue;
	public UILabel lblMaxHpValue;
	
	public UILabel lblSpValue;
	public UILabel lblMaxSpValue;
	
	public UILabel lblAtkValue;
	public UILabel lblMaxAtkValue;
	
	public UILabel lblDefValue;
	public UILabel lblMaxDefValue;
	
	public UILabel lblMgiValue;
	public UILabel lblMaxMgiValue;
	
	public UILabel lblSpdValue;
	public UILabel lblMaxSpdValue;
	#endregion
	
	#region ---- 覚醒報酬 ----
	[HeaderAttribute("----- 覚醒報酬 -----")]
	public UILabel lblTrustName;
	public UISprite imgTrust;
	public GameObject[] imgTrustStars;
	#endregion
	
	#region ---- 攻撃耐性 ----
	[HeaderAttribute("----- 攻撃耐性 -----")]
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
	#endregion
	
	#region ---- 状態異常耐性 ----
	[HeaderAttribute("----- 状態異常耐性 -----")]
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
	#endregion
	
	#region ---- スキル ----
	[HeaderAttribute("----- スキル -----")]
	public GameObject skillGroup;
	public GameObject skillItemOrigin;
	public UIScrollView skillScrollView;
	public UIGrid skillGrid;
	private List<SkillListData> skillListData;
	#endregion
	
	#region ---- ユニット詳細 ----
	[HeaderAttribute("----- ユニット詳細 -----")]
	public GameObject infoGroup;
	public UILabel lblDescription;
	#endregion
	
	#region ---- ボイス一覧 ----
	[HeaderAttribute("----- ボイス一覧 -----")]
	public GameObject voiceGroup;
	public UIScrollView voiceScrollView;
	public UIGrid voiceGrid;
	public GameObject voiceItemOrigin;
	#endregion
	
	/// <summary>
	/// Embedded detail view; it receives unitData in SetUnitInfo and has its 3D model reset when
	/// back is pressed on the Info tab.
	/// </summary>
	public UnitDetail detail;
	
	/// <summary>
	/// Evolution row slots; SetEvoRootInfo fills at most three of them, one per unit in the group,
	/// in list order.
	/// </summary>
	public UnitEvoRootItem[] rootUnits;
	
	/// <summary>
	/// Kept from Set so CreateSkillList can build the skill list later without an argument.
	/// </summary>
	private MasterUnit.Param unitMaster;
	
	#region ---- スイッチタブ ----
	[HeaderAttribute("----- スイッチタブ -----")]
	public GameObject tabBottonGroup;
	public SwitchTabSetting statusTab;
	public SwitchTabSetting skillTab;
	public SwitchTabSetting infoTab;
	public SwitchTabSetting voiceTab;
	public SwitchTabSetting modelTab;
	#endregion
	
	private UnitData unitData;
	
	/// <summary>
	/// Set the first time the Skill tab opens so the skill list coroutine runs only once; later
	/// visits show the rows already built.
	/// </summary>
	private bool initCreateSkillList;
	
	/// <summary>
	/// Current tab, written by ActiveInfo; OnBackButton uses it to choose between returning to
	/// Status and leaving the screen.
	/// </summary>
	private LibraryUnitInfoType infoType;
	
	private List<SkillInfo> skillList = new List<SkillInfo>();
	
	/// <summary>
	/// Trust ability record for the unit, or null if there is none; OnBtnTrustIcon reads it again
	/// to open the popup.
	/// </summary>
	private MasterTrustUnit.Param trustData;

	/// <summary>
	/// Invoked when the back button leaves the screen, before the object is destroyed.
	/// </summary>
	public Action back_callback;
	/// <summary>
	/// When true, leaving through the back button keeps this GameObject alive instead of destroying
	/// it.
	/// </summary>
	public bool isNoDestroy;
	/// <summary>
	/// Guards OnBackButton against repeated presses; it is cleared only on the Info-to-Status path,
	/// so after leaving the screen further presses are ignored.
	/// </summary>
	private bool isBtn;

	void Awake()
	{
	}

    /// <summary>
    /// Order matters: unitMaster and unitData are set first because SetUnitInfo hands unitData to
    /// the detail view and SetEvoRootInfo reads its group id. The image callback is empty, so the
    /// loaded texture is not used here.
    /// </summary>
    public void Set(MasterUnit.Param  _data)
    {
    	this.unitMaster = _data;
    	
    	unitData = new UnitData();
    	unitData.ConstructSimpleData(_data.unit_id);

    	this.InitUnitImage(_data.unit_id, (Texture _tex) => {
		});
    	
    	this.SetStatusInfo(_data);
    	this.SetVoiceInfo(_data);
    	this.SetUnitInfo(_data);
		this.SetEvoRootInfo();

		ActiveInfo(LibraryUnitInfoType.Status);
    }
    
	/// <summary>
	/// Looks the unit up again by unit_id and takes the star limit from the third unit of the same
	/// group, so the group list must hold at least three entries or the index throws.
	/// </summary>
	private void SetStatusInfo(MasterUnit.Param  _data)
	{
    	MasterUnit.Param unitDetail = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(_data.unit_id);
    	List<MasterUnit.Param> unitList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(unitDetail.group_id);
    	int maxRarity = unitList[2].rarity;

		lblNumber.text = "No." + _data.id.ToString().PadLeft(3, '0');
		lblName.text = _data.name;

		imgElement.spriteName = "element_" + _data.elements;

		// Shows maxRarity stars, filled up to the unit's own rarity: with maxRarity 5 and rarity
		// 3, stars 0-2 get the filled sprite, 3-4 the back sprite, and the next loop hides the
		// rest. stars must hold at least maxRarity entries.
		for(int i = 0; i < maxRarity; i++)
		{
			var obj = stars[i];
			obj.SetActive(true);
			
			if(i < unitDetail.rarity)
			{
				obj.GetComponent<UISprite>().spriteName = "chr_rarity_star";
			}
			else
			{
				obj.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
			}
		}

		for(int i = maxRarity; i < stars.Length; i++)
		{
			var obj = stars[i];
			obj.SetActive(false);
		}

		// Asks the grid to lay the stars out again after some were hidden.
		starGrid.repositionNow = true;
		
		lblUnitType.text = typeSpriteNames[_data.unit_type - 1];
		
		// The minimum column always shows level 1 against the unit's max level; the other stats
		// pair the min_ value with the max_ value.
		lblLvValue.text = "1";
		lblMaxLvValue.text = unitDetail.max_level.ToString();
		
		lblHpValue.text = unitDetail.min_hp.ToString();
		lblMaxHpValue.text = unitDetail.max_hp.ToString();
		
		lblSpValue.text = unitDetail.min_sp.ToString();
		lblMaxSpValue.text = unitDetail.max_sp.ToString();
		
		lblAtkValue.text = unitDetail.min_power.ToString();
		lblMaxAtkValue.text = unitDetail.max_power.ToString();
		
		lblDefValue.text = unitDetail.min_defence.ToString();
		lblMaxDefValue.text = unitDetail.max_defence.ToString();
		
		lblMgiValue.text = unitDetail.min_intelligence.ToString();
		lblMaxMgiValue.text = unitDetail.max_intelligence.ToString();
		
		lblSpdValue.text = unitDetail.min_speed.ToString();
		lblMaxSpdValue.text = unitDetail.max_speed.ToString();
		
		// Each resistance icon uses its lit sprite when the value is non-zero and its off sprite
		// when it is zero; SetElementLabel then hides the label for zero.
		imgFire.spriteName = (unitDetail.fire_resistant != 0) ? "element_1" : "element_1_off";
		this.SetElementLabel(lblFire, unitDetail.fire_resistant);
		
		imgWater.spriteName = (unitDetail.water_resistant != 0) ? "element_2" : "element_2_off";
		this.SetElementLabel(lblWater, unitDetail.water_resistant);
		
		imgWind.spriteName = (unitDetail.wind_resistant != 0) ? "element_3" : "element_3_off";
		this.SetElementLabel(lblWind, unitDetail.wind_resistant);
		
		imgEarth.spriteName = (unitDetail.earth_resistant != 0) ? "element_4" : "element_4_off";
		this.SetElementLabel(lblEarth, unitDetail.earth_resistant);
		
		imgLight.spriteName = (unitDetail.light_resistant != 0) ? "element_5" : "element_5_off";
		this.SetElementLabel(lblLight, unitDetail.light_resistant);
		
		imgDark.spriteName = (unitDetail.dark_resistant != 0) ? "element_6" : "element_6_off";
		this.SetElementLabel(lblDark, unitDetail.dark_resistant);
		
		// Status ailment icons follow the same rule, with a "b" suffix on the sprite name for the
		// zero case.
		imgPoison.spriteName = (unitDetail.poison_resistant != 0) ? "33" : "33b";
		this.SetElementLabel(lblPoison, unitDetail.poison_resistant);
		
		imgParalyze.spriteName = (unitDetail.paralyze_resistant != 0) ? "34" : "34b";
		this.SetElementLabel(lblParalyze, unitDetail.paralyze_resistant);
		
		imgDarkness.spriteName = (unitDetail.darkness_resistant != 0) ? "35" : "35b";
		this.SetElementLabel(lblDarkness, unitDetail.darkness_resistant);
		
		imgSilence.spriteName = (unitDetail.silence_resistant != 0) ? "36" : "36b";
		this.SetElementLabel(lblSilence, unitDetail.silence_resistant);
		
		imgFog.spriteName = (unitDetail.fog_resistant != 0) ? "37" : "37b";
		this.SetElementLabel(lblFog, unitDetail.fog_resistant);
		
		imgSleep.spriteName = (unitDetail.sleep_resistant != 0) ? "38" : "38b";
		this.SetElementLabel(lblSleep, unitDetail.sleep_resistant);
    	
    	// ability_type 1 reads a skill and lights skill_level stars; 2 reads a passive ability and
    	// lights rarity stars. Any other type, or a missing record, leaves the name, icon and
    	// stars unchanged.
    	this.trustData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitTrustData(_data.unit_id);
    	if(trustData != null)
    	{
			imgTrust.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
    		if(trustData.ability_type == 1)
    		{
    			MasterSkill.Param tmpSkillData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(trustData.ability_id);
    			if(tmpSkillData != null)
    			{
    				lblTrustName.text = tmpSkillData.name;
    				// Icon sprites are named by the id padded to two digits, so icon_id 7 becomes
    				// "07".
    				imgTrust.spriteName = tmpSkillData.icon_id.ToString("D2");

    				// All stars are hidden first so that a lower count after Set runs again leaves
    				// no extra stars lit; the count must not exceed imgTrustStars.Length.
    				foreach(var starObj in imgTrustStars)
    				{
    					starObj.SetActive(false);
    				}

    				for(int k = 0; k < tmpSkillData.skill_level; k++)
					{
						imgTrustStars[k].SetActive(true);
					}
    			}
    		}
    		else if(trustData.ability_type == 2)
    		{
    			MasterPassiveAbility.Param tmpPassiveData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(trustData.ability_id);
    			if(tmpPassiveData != null)
    			{
    				lblTrustName.text = tmpPassiveData.name;
		            imgTrust.spriteName = tmpPassiveData.icon_id.ToString("D2");

    				foreach(var starObj in imgTrustStars)
    				{
    					starObj.SetActive(false);
    				}

    				for(int k = 0; k < tmpPassiveData.rarity; k++)
					{
						imgTrustStars[k].SetActive(true);
					}
    			}
    		}
    	}
    }
    
    private void SetSkillInfo(MasterUnit.Param _data)
    {
    	this.StartCoroutine(IE_CreateSkillList(_data));
    }
    
    /// <summary>
    /// Builds the list from the unit stored by Set; ActiveInfo calls it the first time the Skill
    /// tab opens.
    /// </summary>
    public void CreateSkillList()
    {
    	this.StartCoroutine(IE_CreateSkillList(this.unitMaster));
    }
    
    /// <summary>
    /// Hides the panel while rebuilding, destroys the old rows and waits a frame, then collects,
    /// sorts and instantiates the skill rows, and shows the panel again after one more frame.
    /// </summary>
    private IEnumerator IE_CreateSkillList(MasterUnit.Param _data)
    {
		skillScrollView.GetComponent<UIPanel>().alpha = 0.0f;
    
		skillListData = new List<SkillListData>();
		
		foreach(Transform child in skillGrid.transform)
		{
			Destroy(child.gameObject);
		}

		skillGrid.repositionNow = true;
		
		// Destroy takes effect at the end of the frame, so waiting one frame lets the old rows
		// disappear before new ones are added and positioned.
		yield return null;
		
		List<DefaultAbilityInfo> defaultSkillIds = new List<DefaultAbilityInfo>();
		// JsonUtility cannot parse a top-level array, so the stored array is wrapped in an object:
		// [{"at":1,"ai":5}] becomes {"abilities":[{"at":1,"ai":5}]}. A null, empty or "{}" value
		// leaves the default list empty.
		if(!string.IsNullOrEmpty(_data.default_abilities) && _data.default_abilities != "{}")
		{
			string jsonAbilities = "{\"abilities\":" + _data.default_abilities + "}";
	    	DefaultAbilities tmpDefaultAbilities = JsonUtility.FromJson<DefaultAbilities>(jsonAbilities);
    		defaultSkillIds = new List<DefaultAbilityInfo>(tmpDefaultAbilities.abilities);
    	}

    	foreach(var defaultSkill in defaultSkillIds)
		{
			// Adviser abilities are skipped here and in the sphere board loop below.
			if(defaultSkill.at == (int)eAbilityType.Adviser) continue;
			SkillListData tmpSkillListData = new SkillListData((int)defaultSkill.at, (int)defaultSkill.ai, 1, false, false);
			skillListData.Add(tmpSkillListData);
		}
		
		{
			// Adds every skill-type sphere on the group's board for its open sphere type; these
			// join the default abilities before the combined list is sorted.
			var sphereBoard = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitSphereBoardList(_data.group_id, _data.open_sphere_type);
			foreach(var boardInfo in sphereBoard)
    		{
				MasterSphere.Param sphereInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere(boardInfo.sphere_id);
				if(sphereInfo.status_type == (int)eSphereStatusType.Skill && sphereInfo.ability_type != (int)eAbilityType.Adviser)
				{
					SkillListData tmpSkillListData = new SkillListData(sphereInfo.ability_type, sphereInfo.ability_id, 1, false, false);
					skillListData.Add(tmpSkillListData);
				}
    		}
    		
    		skillListData = SkillSortUtillity.GetSortSkillList(skillListData, false);
    	
			foreach(var skillData in skillListData)
    		{
				// Each row is cloned from skillItemOrigin, parented under the grid at unit scale
				// and activated, then filled through UnitSkillListItem.
				GameObject tmpObj = Instantiate(skillItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
		    	tmpObj.transform.SetParent(skillGrid.transform);
			    tmpObj.transform.localScale = Vector3.one;
			    tmpObj.gameObject.SetActive(true);
    		
			    UnitSkillListItem skillListItem = tmpObj.GetComponent<UnitSkillListItem>();
			    skillListItem.Set(skillData);
			}
    
		    skillGrid.repositionNow = true;
		    
			// Gives the grid one frame to lay out the new rows before the panel becomes visible.
			yield return null;
		}
		
		skillScrollView.GetComponent<UIPanel>().alpha = 1.0f;
    }
    
    /// <summary>
    /// Creates one row for every entry in the voice guide table, and binds each row to this unit's
    /// id; UpdatePosition refreshes the scroll view once the rows are added.
    /// </summary>
    private void SetVoiceInfo(MasterUnit.Param _data)
    {
    	List<MasterVoiceGuide.Param> tmpList = SingletonMonoBehaviour<MasterDataManager>.Instance.master_voice_guide.param;

    	foreach(var voiceGuide in tmpList)
    	{
    		GameObject tmpObj = Instantiate(voiceItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
	    	tmpObj.transform.SetParent(voiceGrid.transform);
		    tmpObj.transform.localScale = Vector3.one;
		    tmpObj.gameObject.SetActive(true);
    		
		    LibraryUnitVoiceItem voiceItem = tmpObj.GetComponent<LibraryUnitVoiceItem>();
		    voiceItem.Set(_data.unit_id, voiceGuide);
    	}
    	
    	voiceScrollView.UpdatePosition();
    }

    /// <summary>
    /// Besides setting the description text, hands the UnitData built in Set to the embedded
    /// UnitDetail.
    /// </summary>
    private void SetUnitInfo(MasterUnit.Param  _data)
    {
		lblDescription.text = _data.long_desc;
    	
    	this.detail.Set(unitData);
    }

	/// <summary>
	/// Fills rootUnits from the group's units in list order and stops after three; a group with
	/// fewer units leaves the later slots unchanged.
	/// </summary>
	public void SetEvoRootInfo()
	{
		int i = 0;

		List<MasterUnit.Param> unitList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(unitData.groupId);

		// This loop variable hides the field of the same name, so inside the loop unitData is the
		// group entry and not the UnitData built in Set.
		foreach(var unitData in unitList)
		{
			UnitEvoRootItem item = rootUnits[i];
			item.Set(unitData, false);

			i++;
			if(i >= 3)
			{
				break;
			}
		}
	}

    /// <summary>
    /// Zero hides the label. A positive value gets a "+" after the color tag, and a negative value
    /// gets a different color tag, so 10 shows as [F0FF00FF]+10 and -5 as [FF0000FF]-5 in NGUI
    /// color markup.
    /// </summary>
    private void SetElementLabel(UILabel label, float resist)
    {
    	if(resist == 0)
    	{
			label.gameObject.SetActive(false);
			return;
    	}
    	
    	string rankColor = "[F0FF00FF]";
		if(resist > 0)
		{
			rankColor = "[F0FF00FF]+";
		}
		else if(resist < 0)
		{
			rankColor = "[FF0000FF]";
		}

		label.text = rankColor + resist.ToString();
    }
    
	/// <summary>
	/// Clears all four tab highlights, then shows the chosen panel, hides the other three and
	/// highlights its tab. Status, Skill and Voice call ChangeModel; Info forces the 2D view
	/// instead.
	/// </summary>
	private void ActiveInfo(LibraryUnitInfoType _type)
	{
		infoType = _type;
		statusTab.Set(false);
		skillTab.Set(false);
		infoTab.Set(false);
		voiceTab.Set(false);
		
		switch(_type)
		{
			case LibraryUnitInfoType.Status:
				titleGroup.SetActive(true);
				nameGroup.SetActive(true);

				ChangeModel();

				tabBottonGroup.SetActive(true);
				
				statusGroup.SetActive(true);
				skillGroup.SetActive(false);
				infoGroup.SetActive(false);
				voiceGroup.SetActive(false);
				
				statusTab.Set(true);
				break;

			case LibraryUnitInfoType.Skill:
				titleGroup.SetActive(true);
				nameGroup.SetActive(true);

				ChangeModel();

				tabBottonGroup.SetActive(true);
				
				statusGroup.SetActive(false);
				skillGroup.SetActive(true);
				infoGroup.SetActive(false);
				voiceGroup.SetActive(false);
				
				skillTab.Set(true);

				if(!initCreateSkillList)
				{
					initCreateSkillList = true;
					CreateSkillList();
				}
				break;

			case LibraryUnitInfoType.Info:

				// On the Info tab the 3D view is switched off and the model tab cleared; model3D
				// is then hidden even when the view was already 2D.
				if(isModel3D == true)
				{
					isModel3D = !isModel3D;
					ChangeModel();
					modelTab.Set(false);
				}

				titleGroup.SetActive(true);
				nameGroup.SetActive(true);
				model3D.SetActive(false);
				tabBottonGroup.SetActive(true);
				
				statusGroup.SetActive(false);
				skillGroup.SetActive(false);
				infoGroup.SetActive(true);
				voiceGroup.SetActive(false);
				
				infoTab.Set(true);
				break;
			case LibraryUnitInfoType.Voice:
				titleGroup.SetActive(true);
				nameGroup.SetActive(true);

				ChangeModel();

				tabBottonGroup.SetActive(true);
				
				statusGroup.SetActive(false);
				skillGroup.SetActive(false);
				infoGroup.SetActive(false);
				voiceGroup.SetActive(true);
				
				voiceTab.Set(true);
				break;
		}
	}

	/// <summary>
	/// After the base handler runs, the model tab highlight follows isModel3D.
	/// </summary>
	public override void OnModelChgBtn()
	{
		base.OnModelChgBtn();

		if(isModel3D == false)
		{
			modelTab.Set(false);
		}
		else
		{
			modelTab.Set(true);
		}
	}

    /// <summary>
    /// From the Info tab, back returns to Status and resets the detail view's 3D model. From any
    /// other tab it runs back_callback and destroys this object unless isNoDestroy is set.
    /// </summary>
    public void OnBackButton()
    {
		if(isBtn)
			return;
		// Set before the sound plays so that a second press in the same frame returns at the guard
		// above.
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		if(infoType == LibraryUnitInfoType.Info)
		{
			ActiveInfo(LibraryUnitInfoType.Status);
			detail.Reset3dModel();
			isBtn = false;
		}
		else
		{
			if(back_callback != null)
			{
				back_callback();
			}

			if(!isNoDestroy) Destroy(gameObject);
		}
    }
    
    /// <summary>
    /// Each tab button plays the normal click sound and then switches panels through ActiveInfo.
    /// </summary>
    public void OnStatusBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
    	
    	ActiveInfo(LibraryUnitInfoType.Status);
    }
    
    public void OnSkillBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
    	
    	ActiveInfo(LibraryUnitInfoType.Skill);
    }
    
    public void OnInfoBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
    	
    	ActiveInfo(LibraryUnitInfoType.Info);
    }

	public void OnVoiceBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
    	
    	ActiveInfo(LibraryUnitInfoType.Voice);
	}
    
    /// <summary>
    /// Reloads the screen with the group's unit at index num, but only if the user's guide has that
    /// unit; otherwise nothing changes. Set runs again on this same object.
    /// </summary>
    private void SetEvoUnit(int num)
    {
		List<MasterUnit.Param> unitList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(unitData.groupId);
		bool guideOpen = SingletonMonoBehaviour<GameDataManager>.Instance.userGuide.IsUnitGuide(unitList[num].unit_id);
		if(!guideOpen) return;
    	
    	this.Set(unitList[num]);
    }
    
    public void SetEvoUnitOne()
    {
    }
    
    public void SetEvoUnitTwo()
    {
    }
    
    public void SetEvoUnitThree()
    {
    }
    
    /// <summary>
    /// Maps the trust ability type to the popup type: 1 or 10 gives 10, 2 or 11 gives 11, and
    /// anything else gives 0. With no trust data nothing opens, but the click sound still plays.
    /// </summary>
    public void OnBtnTrustIcon()
    {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

    	int typed = 0;
    	if(trustData != null)
    	{
    		if(trustData.ability_type == 1 || trustData.ability_type == 10)
    		{
    			typed = 10;
    		}
    		else if(trustData.ability_type == 2 || trustData.ability_type == 11)
    		{
    			typed = 11;
    		}
    	}
    	if(trustData == null) return;
		SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup(typed, trustData.ability_id, null, 0);
    }
}

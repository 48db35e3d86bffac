/*
 * A recycled scroll-list cell that shows one skill, passive or status ability. It can be filled
 * through several paths: UpdateData from the scroll view with AbilityListData rows, including a
 * "remove" row; Set overloads taking SkillListData, an owned AbilityData or a sphere id; and
 * SetDefault, SetDefaultSkill, SetEquip and SetEquipAccePassive for fixed displays. Each path
 * looks up master data by id and kind, then fills the name, description, icon from the skill-list
 * atlas, SP and rank. OnButton opens a dialog when the row's ability is already equipped, and
 * otherwise passes the row data to the inherited m_callback and the ability to abiCallback.
 * SkillListData fills its display fields from master data when constructed with an id.
 */
using UnityEngine;
using System;

public class UnitSkillListItem : FreeScrollViewCell
{
	public UISprite imgSkill;
	public UISprite imgLock;
	public UISprite imgNowEquip;
	public GameObject gearLock;
	public UILabel lblName;
	public UILabel lblDescription;
	public UILabel lblSp;
	public UIGrid starGrid;
	public GameObject[] stars;
	public UILabel lblRank;
	public GameObject itemGroup;
	public GameObject removeGroup;
	SkillInfo info;
	/// <summary>
	/// This is the row last passed to UpdateData. It is kept across later Set calls, so its isEquip
	/// flag also drives the mask and the dialog in those calls.
	/// </summary>
	AbilityListData abilityData;
	AbilityData ability;
	/// <summary>
	/// Only Set(AbilityData) assigns this. UpdateData passes null, so taps on rows from the scroll
	/// view reach only m_callback.
	/// </summary>
	System.Action<AbilityData> abiCallback;

	public GameObject imgMask;
	protected bool isDisable;
	/// <summary>
	/// When true, OnButton shows the already-equipped dialog instead of firing callbacks.
	/// UpdateData resets it for each recycled row.
	/// </summary>
	bool isNoEquipDialog = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{

	}

	/// <summary>
	/// Data that is not AbilityListData is ignored. A remove row shows only removeGroup and returns
	/// before Set, so ability keeps whatever the previous fill left.
	/// </summary>
	public override void UpdateData(FreeCellData CellData)
	{
		AbilityListData setData = CellData as AbilityListData;
		if (setData == null) {
			return;
		}
		abilityData = setData;
		if(setData.isRemove){
			isNoEquipDialog = false;
			itemGroup.SetActive(false);
			removeGroup.SetActive(true);
			return;
		}else{
			itemGroup.SetActive(true);
			removeGroup.SetActive(false);
		}

		// Cells are reused, so the mask and badge are cleared first. Set turns them back on when
		// the row's isEquip is set.
		if(imgMask != null){
			imgMask.SetActive(false);
		}
		if(imgNowEquip != null){
			imgNowEquip.gameObject.SetActive(false);
		}

		isNoEquipDialog = false;
		Set(setData.abilityData,null);
	}

	/// <summary>
	/// Copies the display fields into a fresh AbilityData so that OnButton can hand it to
	/// abiCallback. isLock 1 shows the icon. Any other value hides it and shows either the gear
	/// lock (which also hides SP) or the plain lock.
	/// </summary>
	public void Set(SkillListData _data){
		ability = new AbilityData();
		ability.name = _data.name;
		ability.rare = _data.rare;
		ability.short_desc = _data.desc;
		ability.skillId = _data.id;
		ability.type = _data.type;

		if(_data.isLock == 1){
			imgSkill.gameObject.SetActive(true);
			imgLock.gameObject.SetActive(false);
		}else{
			imgSkill.gameObject.SetActive(false);
			if(_data.isGear){
				lblSp.gameObject.SetActive(false);
				gearLock.SetActive(true);
			}else{
				imgLock.gameObject.SetActive(true);
			}
		}
		lblName.text = _data.name;
		lblDescription.text = _data.desc;
		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgSkill.spriteName = _data.iconName;
		// SP appears only when the cost is positive and no gear lock is showing. For example, sp 8
		// with gearLock inactive gives "SP8", and sp 0 hides the label.
		if(_data.sp > 0){
			if(gearLock != null){
				if(lblSp != null && !gearLock.activeSelf){
					lblSp.gameObject.SetActive(true);
					lblSp.text = "SP" + _data.sp.ToString();
				}
			}else{
				if(lblSp != null){
					lblSp.gameObject.SetActive(true);
					lblSp.text = "SP" + _data.sp.ToString();
				}
			}

		}else{
			if(lblSp != null){
				lblSp.gameObject.SetActive(false);
			}
		}
		if(lblRank != null){
			lblRank.text = _data.rare.ToString();
		}

		// The badge first follows the item's own isEquip flag. The row's isEquip can then force it
		// on together with the mask.
		imgNowEquip.gameObject.SetActive(_data.isEquip);
		if(abilityData != null && abilityData.isEquip && imgNowEquip != null){
			imgMask.SetActive(true);
			imgNowEquip.gameObject.SetActive(true);
			isNoEquipDialog = true;
		}
	}

	/// <summary>
	/// Fills the cell from an owned ability. If the master record is missing, the labels and icon
	/// keep their earlier values.
	/// </summary>
	public void Set(AbilityData _data, System.Action<AbilityData> _callback = null){
		abiCallback = _callback;
		ability = _data;
		imgSkill.gameObject.SetActive(true);
		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		switch(ability.type){
			case 1:	// スキル
				MasterSkill.Param skillParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(ability.skillId);
				if(skillParam != null){
					
					lblName.text = skillParam.name;
					lblDescription.text = skillParam.short_desc;
					imgSkill.spriteName = skillParam.icon_id.ToString("D2");
					if(lblSp != null){
						lblSp.gameObject.SetActive(true);
						lblSp.text = "SP" + skillParam.need_sp.ToString();
					}
				}
				break;
			case 2:	// パッシブ
				MasterPassiveAbility.Param passiveParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(ability.skillId);
				if(passiveParam != null){
					lblName.text = passiveParam.name;
					lblDescription.text = passiveParam.short_desc;
					imgSkill.spriteName = passiveParam.icon_id.ToString("D2");
					if(lblSp != null){
						lblSp.gameObject.SetActive(false);
					}
				}
				break;
			case 3:	// ステータス
				MasterStatusAbility.Param status = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(ability.skillId);
				if(status != null){
					lblName.text = status.name;
					lblDescription.text = status.short_desc;
					// Status abilities build their sprite name from ability_id, e.g. 7 gives
					// "ability_7".
					imgSkill.spriteName = "ability_" + status.ability_id;
					if(lblSp != null){
						lblSp.gameObject.SetActive(false);
					}
				}
				break;
		}
		if(lblRank != null){
			lblRank.text = _data.rare.ToString();
		}

		// In the arena scene the arena equip id is checked, and elsewhere the regular one. A
		// nonzero id shows the badge.
		if(SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene){
			if(_data.equipArenaUnitUniqueId != 0){
				imgNowEquip.gameObject.SetActive(true);
			}else{
				imgNowEquip.gameObject.SetActive(false);
			}
		}else{
			if(_data.equipUnitUniqueId != 0){
				imgNowEquip.gameObject.SetActive(true);
			}else{
				imgNowEquip.gameObject.SetActive(false);
			}
		}
		if(abilityData != null && abilityData.isEquip && imgNowEquip != null){
			imgMask.SetActive(true);
			imgNowEquip.gameObject.SetActive(true);
			isNoEquipDialog = true;
		}

		// Owned abilities never show the lock sprite.
		if(imgLock != null){
			imgLock.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// _isClear 1 shows the icon. _isClear 0 hides the icon and SP and shows the gear lock.
	/// status_type 1 shows the reward ability by ability_type, and status_type 2 shows a fixed
	/// equip-slot text and the "ability_4" sprite.
	/// </summary>
	public void Set(int _sphere_id,int _isClear, System.Action _callback){
		MasterSphere.Param sphereMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere(_sphere_id);
		imgSkill.gameObject.SetActive((_isClear == 1));
		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgLock.gameObject.SetActive(false);
		if(_isClear == 0){
			lblSp.gameObject.SetActive(false);
			gearLock.SetActive(true);
		}
		imgNowEquip.gameObject.SetActive(false);

		if(sphereMaster.status_type == 1){
			
			if(sphereMaster.ability_type == 1){
				MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(sphereMaster.ability_id);
				if(skill != null){
					imgSkill.spriteName = skill.icon_id.ToString("D2");
					lblName.text = skill.name;
					lblDescription.text = skill.short_desc;
					if(lblRank != null){
						// Skills use skill_level as their rank, while passives and status
						// abilities use rarity.
						lblRank.text = skill.skill_level.ToString();
					}
				}
			}else if(sphereMaster.ability_type == 2){
				MasterPassiveAbility.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(sphereMaster.ability_id);
				if(skill != null){
					lblName.text = skill.name;
					lblDescription.text = skill.short_desc;
					imgSkill.spriteName = skill.icon_id.ToString("D2");
					if(lblRank != null){
						lblRank.text = skill.rarity.ToString();
					}
				}
			}else if(sphereMaster.ability_type == 3){
				MasterStatusAbility.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(sphereMaster.ability_id);
				if(skill != null){
					imgSkill.spriteName = "ability_" + skill.ability_id;

					lblName.text = skill.name;
					lblDescription.text = skill.short_desc;
					if(lblRank != null){
						lblRank.text = skill.rarity.ToString();
					}
				}
			}
		}else if(sphereMaster.status_type == 2){
			lblName.text = "スキル装備枠+";
			lblDescription.text = "スキル装備枠が1つ増える";
			imgSkill.spriteName = "ability_4";
		}
	}

	/// <summary>
	/// If the passive is not found, only the badge is changed (hidden).
	/// </summary>
	public void SetDefaultSkill(int passiveSkillId,System.Action _callback){
		MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(passiveSkillId);

		if(passive != null){
			imgSkill.gameObject.SetActive(true);
			imgLock.gameObject.SetActive(false);
			lblName.text = passive.name;
			lblDescription.text = passive.short_desc;
			imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
			imgSkill.spriteName = passive.icon_id.ToString("D2");
			if(lblRank != null){
				lblRank.text = passive.rarity.ToString();
			}
		}
		imgNowEquip.gameObject.SetActive(false);
	}

	/// <summary>
	/// The equipped badge is turned on only when the passive exists, so a missing id leaves the
	/// cell as it was.
	/// </summary>
	public void SetEquipAccePassive(int _passiveSkillId){
		MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_passiveSkillId);
		if(passive != null){
			imgSkill.gameObject.SetActive(true);
			imgNowEquip.gameObject.SetActive(true);
			imgLock.gameObject.SetActive(false);
			lblName.text = passive.name;
			lblDescription.text = passive.short_desc;
			imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
			imgSkill.spriteName = passive.icon_id.ToString("D2");
			if(lblRank != null){
				lblRank.text = passive.rarity.ToString();
			}
		}
	}

	/// <summary>
	/// Hides every star and the badge, then fills from the skill master. The rank is the skill
	/// level.
	/// </summary>
	public void SetDefault(int _skillId){
		imgSkill.gameObject.SetActive(true);
		imgNowEquip.gameObject.SetActive(false);
		imgLock.gameObject.SetActive(false);
		foreach(GameObject g in stars){
			g.SetActive(false);
		}
		MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_skillId);
		if(skill != null){
			imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
			imgSkill.spriteName = skill.icon_id.ToString("D2");
			lblName.text = skill.name;
			lblDescription.text = skill.short_desc;
			if(lblRank != null){
				lblRank.text = skill.skill_level.ToString();
			}
		}
	}

	/// <summary>
	/// Looks up an owned ability by unique id. If none is found, the method returns before touching
	/// the cell.
	/// </summary>
	public void SetEquip(int _uniqueId){
		AbilityData data = SingletonMonoBehaviour<GameDataManager>.Instance.abilityBox.GetData(_uniqueId);
		if(data == null){return;}

		imgSkill.gameObject.SetActive(true);
		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgNowEquip.gameObject.SetActive(true);
		imgLock.gameObject.SetActive(false);
		foreach(GameObject g in stars){
			g.SetActive(false);
		}
		
		switch(data.type){
		case 1:
			MasterSkill.Param skill = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(data.skillId);
			if(skill != null){
			imgSkill.spriteName = skill.icon_id.ToString("D2");
				lblName.text = skill.name;
				lblDescription.text = skill.short_desc;
				if(lblRank != null){
					lblRank.text = skill.skill_level.ToString();
				}
			}
			break;
		case 2:
			MasterPassiveAbility.Param passive = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(data.skillId);
			if(passive != null){
				imgSkill.spriteName = passive.icon_id.ToString("D2");
				lblName.text = passive.name;
				lblDescription.text = passive.short_desc;
				if(lblRank != null){
					lblRank.text = passive.rarity.ToString();
				}
			}
			break;
		case 3:
			MasterStatusAbility.Param status = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(data.skillId);
			if(status != null){
				imgSkill.spriteName = "ability_" + status.ability_id;

				lblName.text = status.name;
				lblDescription.text = status.short_desc;
				if(lblRank != null){
					lblRank.text = status.rarity.ToString();
				}
			}
			break;
		}
	}


	/// <summary>
	/// The sound plays only for the remove row. The dialog's callback does nothing, so a tap on an
	/// already-equipped row fires no selection.
	/// </summary>
	public void OnButton()
	{
		if(removeGroup != null && removeGroup.activeSelf){
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		}
		if(isNoEquipDialog){
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("同じスキルを装備中です。",()=>{
				return;	
			});
		}else{
			if(m_callback != null){
				m_callback(abilityData);
			}
			if(abiCallback != null){
				abiCallback(ability);
			}
		}
	}


}

/// <summary>
/// Display record for one skill-list entry. type selects which master table SetOtherData reads.
/// </summary>
public class SkillListData{
	public int id;
	public int priority;
	public int type;
	public int isLock;
	public string name;
	public int rare;
	public string desc;
	public int skillType;
	public int element;
	public int sp;
	public string iconName;
	public bool isEquip;
	public bool isGear;

	public SkillListData(){

	}

	/// <summary>
	/// By default the entry is unlocked, not equipped and not gear-locked. The constructor fills
	/// the master-derived fields at once.
	/// </summary>
	public SkillListData(int _type, int _id, int _lock = 1, bool _isEquip = false,bool _isGear = false){
		this.type = _type;
		this.id = _id;
		this.isLock =  _lock;
		this.isEquip = _isEquip;
		this.isGear = _isGear;
		SetOtherData();
	}

	/// <summary>
	/// Types 1 and 10 read the skill master, 2 and 11 the passive master, and any other value the
	/// status master. Only skills set sp, skillType, element and priority, so other kinds keep sp 0
	/// and Set(SkillListData) hides their SP label.
	/// </summary>
	public void SetOtherData(){
		if(type == 1 || type == 10){
			MasterSkill.Param master = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(id);
			this.name = master.name;
			this.rare = master.skill_level;
			this.desc = master.short_desc;
			this.skillType = master.type;
			this.element = master.element_attribute;
			this.sp = master.need_sp;
			this.iconName = master.icon_id.ToString ("D2");
			this.priority = master.priority;
		}else if(type == 2 || type == 11){
			MasterPassiveAbility.Param master = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(id);
			this.name = master.name;
			this.rare = master.rarity;
			this.desc = master.short_desc;
			this.iconName = master.icon_id.ToString ("D2");
		}else{
			MasterStatusAbility.Param master = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(id);
			this.name = master.name;
			this.rare = master.rarity;
			this.desc = master.short_desc;
			this.iconName = "ability_" + master.ability_id;
		}
	}

}

/*
 * Shows one equipped-ability slot of a unit, chosen by index, and passes taps on it to a handler
 * supplied by the caller, together with that index. Set reads the player's own unit through the
 * ability box, using the arena or the normal loadout. SetFriend reads ability ids and types
 * straight from the unit. Both look the ability up as an active skill or a passive, fill the
 * labels and icon or show the empty marker, then unlock the slot. Lock hides the content and makes
 * OnButton ignore taps.
 */
using UnityEngine;
using System;

public class UnitEquipSkillItem : MonoBehaviour {

	/// <summary>
	/// Slot position in the unit's equip lists; it picks the entry and is the value passed to
	/// callback.
	/// </summary>
	public int index;
	public bool isActive;
	public UISprite imgSkill;
	public UILabel lblSkillName;
	public UILabel lblSkillRank;
	public UILabel lblSkillDesc;
	public GameObject imgSet;
	public GameObject imgLock;

	Action<int> callback;

	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void Set(UnitData unit, Action<int> _callback) {

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Arena scenes read the separate arena loadout; in either case index must be within the
		// array.
		int abilityBoxId = gdm.isArenaScene ? unit.equipArenaAbilityUniqueIds[index] : unit.equipAbilityUniqueIds[index];


		// A null result means the slot is empty, so imgSet is shown instead of a skill.
		AbilityData ability = gdm.abilityBox.GetData(abilityBoxId);

		if (ability != null) {
			Debug.Log("ability.type " + ability.type + " ability.skillId " + ability.skillId);

			int iconId = 0;
			string skillName = string.Empty;
			int skillRank = 0;
			string desc = string.Empty;

			// Active and ActiveEx use the skill table with skill_level as the rank; Passive and
			// PassiveEx use the passive table with rarity as the rank. Any other type leaves icon
			// 0 and empty texts.
			if (ability.type == (int)AbilityType.Active || ability.type == (int)AbilityType.ActiveEx) {
				MasterSkill.Param p = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(ability.skillId);
				iconId = p.icon_id;
				skillName = p.name;
				skillRank = p.skill_level;
				desc = p.short_desc;
			} else if (ability.type == (int)AbilityType.Passive || ability.type == (int)AbilityType.PassiveEx) {
				MasterPassiveAbility.Param p = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(ability.skillId);
				iconId = p.icon_id;
				skillName = p.name;
				skillRank = p.rarity;
				desc = p.short_desc;
			}
			lblSkillName.text = skillName;
			lblSkillRank.text = skillRank.ToString();
			lblSkillDesc.text = desc;
			imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
			// Icon sprites are named by a two-digit id: 5 becomes "05", 12 stays "12".
			imgSkill.spriteName = iconId.ToString("D2");
			imgSkill.gameObject.SetActive(true);
			imgSet.SetActive(false);
		} else {
			imgSet.SetActive(true);
			imgSkill.gameObject.SetActive(false);
		}

		this.callback = _callback;
		imgLock.SetActive(false);
		isActive = true;
		// Taps reach OnButton through this collider; Lock leaves it on and gates taps through
		// isActive alone.
		GetComponent<BoxCollider>().enabled = true;
	}



	public void SetFriend(UnitData unit, Action<int> _callback)
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// The slot counts as empty when the friend's list is shorter than index+1;
		// equipAbilityTypes is read at the same index as a parallel list.
		if (unit.equipAbilityIds.Count > 0 && unit.equipAbilityIds.Count > index) {
			int Id = unit.equipAbilityIds[index];
			int type = unit.equipAbilityTypes[index];

			// An id of 0 or below also shows the empty marker.
			if (Id > 0) {

				int iconId = 0;
				string skillName = string.Empty;
				int skillRank = 0;
				string desc = string.Empty;

				if (type == (int)AbilityType.Active || type == (int)AbilityType.ActiveEx) {
					MasterSkill.Param p = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(Id);
					iconId = p.icon_id;
					skillName = p.name;
					skillRank = p.skill_level;
					desc = p.short_desc;
				} else if (type == (int)AbilityType.Passive || type == (int)AbilityType.PassiveEx) {
					MasterPassiveAbility.Param p = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(Id);
					iconId = p.icon_id;
					skillName = p.name;
					skillRank = p.rarity;
					desc = p.short_desc;
				}
				lblSkillName.text = skillName;
				lblSkillRank.text = skillRank.ToString();
				lblSkillDesc.text = desc;
				imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
				imgSkill.spriteName = iconId.ToString("D2");
				imgSkill.gameObject.SetActive(true);
				imgSet.SetActive(false);
			} else {
				imgSet.SetActive(true);
				imgSkill.gameObject.SetActive(false);
			}
		} else {
			imgSet.SetActive(true);
			imgSkill.gameObject.SetActive(false);
		}

		this.callback = _callback;
		imgLock.SetActive(false);
		isActive = true;
		GetComponent<BoxCollider>().enabled = true;
	}


	public void Lock() {
		imgSet.SetActive(false);
		imgSkill.gameObject.SetActive(false);
		imgLock.SetActive(true);
		isActive = false;
	}


	public void OnButton() {
		// callback is set only by Set or SetFriend, so one of them must have run before a tap is
		// accepted.
		if (!this.isActive) {
			return;
		}
		this.callback(this.index);
	}


}

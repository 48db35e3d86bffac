/*
 * Shows the detail screen for one skill guide entry and reads active-skill or passive-ability
 * master data depending on item_type. Both paths fill the name, short description, stars and icon,
 * and clear the info label; only the active path sets the number label. OnBackButton plays a sound
 * and destroys the screen.
 */
using UnityEngine;

public class LibrarySkillDetail : MonoBehaviour
{
	public UILabel lblNumber;
	public UILabel lblName;
	public UISprite imgSkill;
	public UIGrid starGrid;
	public GameObject[] stars;
	public UILabel lblDescription;
	public UILabel lblInfo;

	GameDataManager gdm;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Set(GuideData _data)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// Any item_type other than ActiveSkill is handled as a passive ability.
		if(_data.item_type == (int)GuideData.ItemType.ActiveSkill )
		{
			SetSkill(_data);
		}
		else
		{
			SetPassive(_data);
		}
	}

	void SetSkill(GuideData _data)
	{
		var skill_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_data.item_id);
		
		// Shows the skill_id, not the guide no, padded to three digits, e.g. No.042.
		lblNumber.text = "No." + skill_data.skill_id.ToString().PadLeft(3,'0');
		lblName.text = skill_data.name;
		lblDescription.text = skill_data.short_desc;
		lblInfo.text = string.Empty;

		foreach(GameObject star in stars)
		{
			star.SetActive(false);
		}
		
		for(int i = 0; i < skill_data.skill_level; ++i)
		{
			GameObject star = stars[i];
			star.SetActive(true);
		}
		starGrid.repositionNow = true;

		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		// D2 pads the icon id to at least two digits for the sprite name: 5 becomes 05, and 123
		// stays 123.
		imgSkill.spriteName = skill_data.icon_id.ToString("D2");
	}

	void SetPassive(GuideData _data)
	{
		var skill_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_data.item_id);
		
		lblName.text = skill_data.name;
		lblDescription.text = skill_data.short_desc;
		lblInfo.text = string.Empty;

		foreach(GameObject star in stars)
		{
			star.SetActive(false);
		}
		
		for(int i = 0; i < skill_data.rarity; ++i)
		{
			GameObject star = stars[i];
			star.SetActive(true);
		}
		starGrid.repositionNow = true;
		
		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgSkill.spriteName = skill_data.icon_id.ToString("D2");
	}

	public void OnBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		Destroy(this.gameObject);
	}
}

/*
 * Fills a result panel from a SkillInfo: Set reads master data for an active skill or a passive
 * ability, writes icon, name, description and SP cost, shows that many stars, then activates the
 * panel.
 */
using UnityEngine;

public class GachaResultSkillDetail : MonoBehaviour {
	public UISprite imgSkill;

	public UIGrid starGrid;
	public GameObject[] stars;

	public UILabel lblName;
	public UILabel lblDesc;
	public UILabel lblNeedSp;

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	public void Set(SkillInfo skillParam)
	{
		int iconId = 0;
		string name = string.Empty;
		string shortDesc = string.Empty;
		int needSp = 0;
		int lv = 0;
		// Type 1 reads the skill table; any other type reads the passive ability table, whose
		// rarity becomes the star count.
		if (skillParam.type == 1)
		{
			MasterSkill.Param skillData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(skillParam.id);
			iconId = skillData.icon_id;
			name = skillData.name;	
			shortDesc = skillData.short_desc;
			needSp = skillData.need_sp;
			lv = skillData.skill_level;
		}
		else
		{
			MasterPassiveAbility.Param passiveData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(skillParam.id);
			iconId = passiveData.icon_id;
			name = passiveData.name;	
			shortDesc = passiveData.short_desc;
			// -1 means no SP cost, so the SP label is left empty.
			needSp = -1;
			lv = passiveData.rarity;
		}

		imgSkill.atlas  = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		// Icon ids are zero-padded to two digits, so id 7 gives sprite "07".
		imgSkill.spriteName = iconId.ToString("D2");
		lblName.text = name;
		lblDesc.text = shortDesc;
		lblNeedSp.text = (needSp == -1) ? string.Empty : "消費SP" + needSp;
		
		for (int i = 0; i < lv; ++i)
		{
			stars[i].SetActive(true);
		}
		for (int i = lv; i < stars.Length; ++i)
		{
			stars[i].SetActive(false);
		}
		starGrid.repositionNow = true;
		
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

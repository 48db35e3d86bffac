using UnityEngine;

/// <summary>
/// クエストのミッション: one mission of a quest, its title and whether it is cleared.
/// </summary>
public class QuestMissionItem : MonoBehaviour
{
	public UILabel lblMission;
	public UISprite imgStar;

	public void Set(TrophyProgress _progress)
	{
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		MasterTrophyType.Param type = mdm.GetTrophyType(_progress.condition_type);
		string desc = (type != null) ? type.desc : string.Empty;
		string value = _progress.value.ToString();
		if (type != null && type.type == (int)MissionType.SKILL_USE_COUNT) {
			// スキル使用回数: the value is the ability's id, shown by name.
			if (_progress.ability_type == (int)AbilityType.Skill) {
				MasterSkill.Param p = mdm.GetSkill(_progress.value);
				value = (p != null) ? p.name : value;
			} else if (_progress.ability_type == (int)AbilityType.Status) {
				MasterStatusAbility.Param p = mdm.GetStatusAbility(_progress.value);
				value = (p != null) ? p.name : value;
			} else {
				MasterPassiveAbility.Param p = mdm.GetPassiveAbility(_progress.value);
				value = (p != null) ? p.name : value;
			}
		}
		lblMission.text = desc.Replace("{0}", value);
		bool isClear = _progress.is_clear == ClearFlag.CLEAR;
		lblMission.color = isClear ? Color.green : Color.gray;
		imgStar.color = isClear ? Color.white : Color.black;
	}
}

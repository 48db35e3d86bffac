/*
 * Shows a skill icon; holding it open repeatedly refreshes a detail view, and releasing it hides
 * that view.
 */
using UnityEngine;

public class GachaResultSkillItem : MonoBehaviour
{
	public UISprite imgSkill;
	public GachaResultSkillDetail skillDetail;

	SkillInfo skillParam;
	float intervalAction = 0.2f;
	float nextTime;
	bool pressed;

	void Start()
	{
	}

	void Update()
	{
		if(pressed)
		{
			if(nextTime < Time.realtimeSinceStartup)
			{
				// While held, ShowDetail runs for the first time 0.2 seconds after the press, then
				// every 0.2 seconds.
				nextTime = Time.realtimeSinceStartup + intervalAction;
				ShowDetail();
			}
		}
	}
	void OnPress(bool pressed)
	{
		this.pressed = pressed;

		nextTime = Time.realtimeSinceStartup + intervalAction;
		if (!pressed)
		{
			skillDetail.Hide ();
		}
	}

	/// <summary>
	/// スキル詳細
	/// </summary>
	void ShowDetail()
	{
		skillDetail.Set (skillParam);
	}

	/// <summary>
	/// セット
	/// </summary>
	public void Set(SkillInfo _param)
	{
		skillParam = _param;

		int iconId = 0;
		// Type 1 reads the icon from the skill master and any other type from the passive ability
		// master. An icon id of 7 gives the sprite name "07".
		if (_param.type == 1) {
			MasterSkill.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill (_param.id);
			iconId = param.icon_id;
		} else {
			MasterPassiveAbility.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility (_param.id);
			iconId = param.icon_id;
		}

		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgSkill.spriteName = iconId.ToString("D2");
	}
}

/*
 * Shows one skill row with a press-and-hold detail. Set fills the icon, name and SP cost from a
 * skill or passive ability record. OnPress starts a 0.2 second timer, Update refreshes the detail
 * dialog at each interval while the row is held, and releasing hides the dialog.
 */
using UnityEngine;

public class LibraryUnitSkillItem : MonoBehaviour
{
	public UISprite imgIcon;
	public UILabel lblName;
	public UILabel lblNeedSp;

	public LibraryUnitSkillDetailDialog detailDialog;
	
	private SkillInfo skillParam;
	
    private float nextTime = 0;
    private float intervalAction = 0.2f;

    private bool pressed = false;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The first ShowDetail comes 0.2 s after the press and then repeats every 0.2 s until
		// release.
		if(pressed && nextTime < Time.realtimeSinceStartup)
        {
            nextTime = Time.realtimeSinceStartup + intervalAction;
            ShowDetail();
        }
	}

	private void OnPress(bool pressed)
    {
		this.pressed = pressed;
        nextTime = Time.realtimeSinceStartup + intervalAction;
        if (!pressed)
        {
			detailDialog.Hide();
        }
    }
	
	public void Set(SkillInfo _param)
	{
		skillParam = _param;

		int iconId = 0;
		string name = string.Empty;
		int needSp = 0;
		// type 1 is a skill; any other type is read as a passive ability, which has no SP cost, so
		// needSp -1 empties the label. A skill costing 12 shows "SP12".
		if (_param.type == 1) {
			MasterSkill.Param sParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_param.id);
			iconId = sParam.icon_id;
			name = sParam.name;
			needSp = sParam.need_sp;
		} else {
			MasterPassiveAbility.Param paParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility (_param.id);
			iconId = paParam.icon_id;
			name = paParam.name;
			needSp = -1;
		}
		imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgIcon.spriteName = iconId.ToString ("D2");
		lblName.text = name;
		lblNeedSp.text = needSp == -1 ? string.Empty : "SP" + needSp;
	}

    private void ShowDetail()
    {
		detailDialog.Set(skillParam);
    }
}

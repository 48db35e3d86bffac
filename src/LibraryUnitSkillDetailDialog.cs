/*
 * Shows one skill's icon, name, short description and SP cost in a dialog, which Set fills from
 * master data and activates and Hide deactivates. Type 1 reads active-skill data; any other type
 * reads passive-ability data.
 */
using UnityEngine;

public class LibraryUnitSkillDetailDialog : MonoBehaviour
{
    public UISprite imgIcon;
    public UILabel lblNeedSp;
    public UILabel lblName;
    public UILabel lblDesc;




    public LibraryUnitSkillDetailDialog()
    {
    }




    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// スキル情報を指定して開く
    /// </summary>
    public void Set(SkillInfo skillParam)
    {
        gameObject.SetActive(true);
        int iconId = 0;
        string name = string.Empty;
        string desc = string.Empty;
        int needSp = 0;

        if (skillParam.type == 1) {
            MasterSkill.Param skill = MasterDataManager.Instance.GetSkill (skillParam.id);
            iconId = skill.icon_id;
            name = skill.name;
            desc = skill.short_desc;
            needSp = skill.need_sp;
        } else {
            MasterPassiveAbility.Param pasSkill = MasterDataManager.Instance.GetPassiveAbility (skillParam.id);
            iconId = pasSkill.icon_id;
            name = pasSkill.name;
            desc = pasSkill.short_desc;
            // Passive abilities have no SP cost, so -1 marks that case and leaves the SP label
            // blank.
            needSp = -1;
        }

        imgIcon.atlas = GameDataManager.Instance.skillListAtlas;
        // The "D2" format pads to two digits, so icon 7 becomes sprite "07".
        imgIcon.spriteName = iconId.ToString ("D2");
        lblName.text = name;
        lblDesc.text = desc;
        // A cost of 12 displays as "SP12".
        lblNeedSp.text = needSp == -1 ? string.Empty : "SP" + needSp;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Hide ()
    {
        gameObject.SetActive (false);
    }
}

/*
 * Fills a skill detail panel from one BtlSelectSkillData: name, short description, an SP-cost
 * label, an icon taken from the shared skill atlas, and one active star object per skill level;
 * Set shows the panel and Hide hides it.
 */
using UnityEngine;

public class BtlUiSkillItemDetail : MonoBehaviour
{
    /// <summary>
    /// アイコン
    /// </summary>
    public UISprite imgIcon;

    /// <summary>
    /// スキル名
    /// </summary>
    public UILabel lblName;

    /// <summary>
    /// 説明
    /// </summary>
    public UILabel lblDesc;

    /// <summary>
    /// SP
    /// </summary>
    public UILabel lblSp;


    /// <summary>
    /// 星
    /// </summary>
    public GameObject[] stars;

    public UIGrid starGrid;

    void Start()
    {

    }

    void Update()
    {
    }

    public void Set(BtlSelectSkillData _data)
    {
        lblName.text = _data.skill.name;
        lblDesc.text = _data.skill.short_desc;
        lblSp.text = "消費SP" + _data.skill.need_sp;

        imgIcon.atlas = GameDataManager.Instance.skillListAtlas;
        // The icon sprite name is icon_id padded to two digits, so icon_id 7 looks up sprite "07".
        imgIcon.spriteName = _data.skill.icon_id.ToString("D2");

        // 星
        for (int i = 0; i < _data.skill.skill_level; i++)
        {
            // Precondition: skill_level must not exceed stars.Length, since the first skill_level
            // stars are indexed directly.
            var o = stars[i];
            o.SetActive(true);
        }
        for (int i = _data.skill.skill_level; i < stars.Length; i++)
        {
            var o = stars[i];
            o.SetActive(false);
        }

        // Reposition the grid so the active stars sit packed together after their visibility
        // changes.
        starGrid.repositionNow = true;

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

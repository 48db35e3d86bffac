/*
 * Draws one row of a skill list. Set stores the skill's ids and draws either the locked look or
 * the unlocked look. Unlock later switches to the unlocked look using the stored icon id, so it
 * depends on an earlier Set. The other methods toggle a selection background and play the learn
 * tweens.
 */
using UnityEngine;

public class SphereUnitInfoSkillListItem : MonoBehaviour 
{
	//
	// Inspector設定項目
	public UISprite imgBg;
	public UISprite imgIcon;
	public UILabel lblName;
	public UILabel lblDescription;
	public UILabel lblRank;
	public UILabel lblSp;
	public GameObject imgLock;

	public TweenScale learnAnimation;
	public TweenAlpha learnFlashAnim;
	//
	// プログラム設定変数
	//
	private int skill_id = 0;
	private int skill_type = 0;
	private bool is_lock = false;
	private int icon_id;

	/// <summary>
	/// The unlocked name colour, (119, 255, 187) out of 255.
	/// </summary>
	private Color activeColor = new Color(119f/255f, 1f, 187f/255f);

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// The ids are stored whatever the lock state, so GetSkillId and GetSkillType work on locked
	/// rows as well.
	/// </summary>
	public void Set(bool isLock, int skillId, int skillType, string skillName, int iconId, string desc, int rare, int needSp)
	{
		is_lock = isLock;
		skill_id = skillId;
		skill_type = skillType;
		icon_id = iconId;

		// A locked row hides the icon, shows the lock image and greys out the text.
		if(isLock)
		{
			imgIcon.gameObject.SetActive(false);
			imgLock.SetActive(true);

			lblName.color = Color.gray;
			lblDescription.color = Color.gray;
		}
		else
		{
			imgIcon.gameObject.SetActive(true);
			imgLock.SetActive(false);

			lblName.color = activeColor;
			lblDescription.color = Color.white;

			imgIcon.atlas = GameDataManager.Instance.skillListAtlas;
			// Icon sprites are named by a zero-padded two-digit id, so 7 becomes "07".
			imgIcon.spriteName = iconId.ToString("D2");
		}

		lblName.text = skillName;
		lblDescription.text = desc;
		lblRank.text = rare.ToString();
		lblSp.text = "SP" + needSp.ToString();
		// The SP cost label is shown only when needSp is above zero.
		lblSp.gameObject.SetActive((needSp > 0));

		imgBg.color = Color.black;
	}

	public int GetSkillId(){
		return skill_id;
	}
	public int GetSkillType(){
		return skill_type;
	}

	public void Unlock()
	{
		imgIcon.gameObject.SetActive(true);
		imgLock.SetActive(false);
		
		lblName.color = activeColor;
		lblDescription.color = Color.white;
		
		imgIcon.atlas = GameDataManager.Instance.skillListAtlas;
		imgIcon.spriteName = icon_id.ToString("D2");
	}

	/// <summary>
	/// A white background marks the row as selected; LearnUnselect restores the black from Set.
	/// </summary>
	public void LearnSelect()
	{
		imgBg.color = Color.white;
	}

	public void LearnUnselect()
	{
		imgBg.color = Color.black;
	}

	public void ShowLearnAnim()
	{
		// Both tweens play forward together; nothing here resets them for a second run.
		learnAnimation.PlayForward();
		learnFlashAnim.PlayForward();
	}
}

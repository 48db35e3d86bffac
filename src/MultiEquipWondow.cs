/*
 * Gives a unit equipment window its slots for name, number, element, stars, unit and accessory
 * images, skill icons, level and experience, stats and trust, and plays a button sound for its
 * unit and equip buttons.
 */
using UnityEngine;

public class MultiEquipWondow : MonoBehaviour {

	public UILabel lblName;
	public UILabel lblNo;
	public UISprite imgElement;
	public GameObject starOrigin;
	public UIGrid starGrid;
	public UITexture texUnit;
	public UITexture texAcce;
	public UISprite[] imgSkills;
	
	public UILabel lblLv;
	public UILabel lblLvMax;
	public UILabel lblExp;
	public Transform imgExpGauge;
	public UILabel lblHp;
	public UILabel lblSp;
	public UILabel lblPow;
	public UILabel lblInt;
	public UILabel lblDef;
	public UILabel lblSpd;
	
	public UILabel lblTrustName;
	public UILabel lblTrust;
	public UISprite imgTrust;
	public GameObject trustStarOrigin;
	public UIGrid trustStarGrid;
	
	/// <summary>
	/// Both button handlers share this flag. The first press of either one sets it, and nothing in
	/// this class clears it, so later presses of either button return before any sound.
	/// </summary>
	bool isBtn;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void Set() {
	}
	
	public void OnUnitButton() {
		if (isBtn) { return;}
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");


	}

	public void OnEquipButton() {
		if (isBtn) {return;}
		isBtn = true;
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
	}
}

/*
 * Shows the evolved unit or accessory with its image, number, rarity stars, stats and trust
 * ability. Awake hides the header and footer and fills every label before the first frame,
 * choosing the unit or accessory branch from selectEvolutionType. Start then fades the screen in
 * from fully opaque. OnTouchWindow, accepted only after the labels are filled, fades out and
 * returns to the matching selection scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EvolutionResultSceneState : MonoBehaviour
{
	[Header ("----- ユニット -----")]
	public UITexture	unitTex;
	public UILabel		lblName;
	public UILabel		lblNo;
	public UISprite		imgElement;
	public UIGrid   	rareStarGrid;
    public List<GameObject> rareStars;
	
	[Header ("----- EXP -----")]
	public UILabel lblLv;
	public UILabel lblMaxLv;

	[Header ("----- 現在のステータス -----")]
	public UILabel lblHp;
	public UILabel lblAtk;
	public UILabel lblDef;
	public UILabel lblSp;
	public UILabel lblMgi;
	public UILabel lblSpd;

	[Header ("----- トラスト情報 -----")]
	public UISprite imgTrust;
	public UILabel	lblTrustName;
	public UILabel	lblTrust;
	public List<GameObject>	imgTrustStars;

	GameDataManager gdm;

	/// <summary>
	/// Set to true only at the end of Set; OnTouchWindow ignores touches until then.
	/// </summary>
	bool isAction;
	public Fade fade;

	void Awake ()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf (false);

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// Running in Awake means the data is in place before Start begins the fade-in.
		Set();
	}

	void Start()
	{
		StartCoroutine (IE_WaitToShowStartAnimAlpha());
	}

	// Update is called once per frame
	void Update()
	{
	}

	IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		// Starting at alpha 1 covers the screen; after 0.05 seconds it fades in over 0.35 seconds.
		fade.SetFadeAlpha (1f);

		yield return new WaitForSeconds(0.05f);

		fade.FadeIn (0.35f, null);
	}

	void Set()
	{
		// 0 means unit, any other value accessory; OnTouchWindow uses the same test to pick the
		// return scene.
		if (gdm.selectEvolutionType == 0)
		{
			SetUnit ();
		}
		else
		{
			SetAcce ();
		}
		isAction = true;
	}

	void SetUnit()
	{
		UnitData data = gdm.SelectUnit;
		string strBundlePath = AssetBundlePath.GetUnitPath (data.unitId);
		// The image is read from an asset bundle that is expected to be loaded already; nothing is
		// loaded here.
		unitTex.mainTexture = AssetBundleManager.Instance.GetAsset <Texture>(strBundlePath, "image_full");

		lblName.text = data.name;

		imgElement.spriteName = "element_" + data.element;

		// 個体ではない方の『No』
		GuideData guideData = gdm.userGuide.unitGuide.Find (p => p.item_id == data.unitId);
		// PadLeft fills to three characters, so guide number 7 shows "No.007", while 1234 stays
		// "No.1234".
		lblNo.text = "No." + guideData.no.ToString ().PadLeft (3, '0');

        // Shows max_rarity stars with the first rare filled; for max_rarity 5 and rare 3, stars
        // 0–2 are filled and 3–4 use the back sprite. This requires rareStars to hold at least
        // max_rarity entries.
        for (int i = 0; i < data.max_rarity; ++i)
        {
            rareStars[i].SetActive(true);
            if (i < data.rare)
            {
                rareStars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                rareStars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }

        // 多いのを削除する
        for (int i = data.max_rarity; i < rareStars.Count; ++i)
        {
            rareStars[i].SetActive(false);
        }

        // Tells the NGUI grid to lay out again, so hidden stars leave no gaps.
        rareStarGrid.repositionNow = true;

		// 数値情報
		lblLv.text = data.lv.ToString ();
		lblMaxLv.text = "/" + data.maxLv.ToString ();

		lblHp.text	 = data.hp.ToString ();
		lblAtk.text  = data.power.ToString ();
		lblDef.text  = data.defence.ToString ();
		lblSp.text   = data.sp.ToString ();
		lblMgi.text  = data.intelligence.ToString ();
		lblSpd.text = data.speed.ToString ();

		// Trust is shown as the raw value followed by "%", for example "50%".
		lblTrust.text = data.trust + "%";

		// トラスト
		MasterTrustUnit.Param trust = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitTrustData (data.unitId);
		// With no trust master entry, the trust icon, name and stars keep whatever the scene
		// already shows.
		if (trust != null) {
			imgTrust.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;

			//トラストのタイプによって表示を変える
			if (trust.ability_type == 1 || trust.ability_type == 10) {		// 1,10はアクティブスキル
				MasterSkill.Param skillMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill (trust.ability_id);
				if (skillMaster != null) {
					lblTrustName.text = skillMaster.name;
					// "D2" pads the icon id to two digits, so 5 becomes sprite "05".
					imgTrust.spriteName = skillMaster.icon_id.ToString ("D2");
					for (int i = 0; i < skillMaster.skill_level; ++i) {
						// Requires imgTrustStars to have at least skill_level entries; the next
						// loop hides the rest.
						imgTrustStars [i].gameObject.SetActive (true);
					}
					for (int i = skillMaster.skill_level; i < imgTrustStars.Count; ++i) {
						imgTrustStars [i].gameObject.SetActive (false);
					}
				}
			} else if (trust.ability_type == 2 || trust.ability_type == 11) {	// 2, 11はパッシブスキル
				MasterPassiveAbility.Param passiveMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility (trust.ability_id);
				if (passiveMaster != null) {
					lblTrustName.text = passiveMaster.name;
					imgTrust.spriteName = passiveMaster.icon_id.ToString ("D2");
					for (int i = 0; i < passiveMaster.rarity; ++i) {
						imgTrustStars [i].gameObject.SetActive (true);
					}
					for (int i = passiveMaster.rarity; i < imgTrustStars.Count; ++i) {
						imgTrustStars [i].gameObject.SetActive (false);
					}
				}
			}
		}
	}

	void SetAcce()
	{
		AccessoryData data = gdm.SelectAcce;
		// Same naming as the effect scene: accessory 7 gives bundle "Images/Accessory/mg_007" and
		// asset "mg_007".
		string strBundlePath = "Images/Accessory/" + "mg_" + data.accessoryId.ToString ("D3");
		string fileName = "mg_" + data.accessoryId.ToString ("D3");
		unitTex.mainTexture = AssetBundleManager.Instance.GetAsset <Texture>(strBundlePath, fileName);

		// 属性アイコンを見えなくする
		imgElement.gameObject.SetActive (false);

		// 名前ラベルを横にずらす
		lblName.text = data.name;
		Vector3 namePos = lblName.transform.localPosition;
		// Moves the name to x = -180 in the space left by the hidden element icon.
		namePos.x = -180;
		lblName.transform.localPosition = namePos;

		// 個体ではない方の『No』
		GuideData guideData = gdm.userGuide.accessoryGuide.Find(p => p.item_id == data.accessoryId);
		// When no guide entry exists, the number label keeps its existing text.
		if (guideData != null) {
			lblNo.text = "No." + guideData.no.ToString ().PadLeft (3, '0');
		}

		// レアリティ
		for (int i = 0; i < data.rare; ++i) {
			// Accessories show exactly rare stars with no back-sprite distinction; sprite names
			// are left as they are.
			rareStars[i].SetActive(true);
		}

		for (int i = data.rare; i < rareStars.Count; ++i) {
			rareStars[i].SetActive(false);
		}

		// 再計算
		rareStarGrid.repositionNow = true;

		// 数値情報
		lblLv.text = data.lv.ToString ();
		lblMaxLv.text = "/" + data.maxLv.ToString ();

		lblHp.text	 = data.hp.ToString ();
		lblAtk.text  = data.power.ToString ();
		lblDef.text  = data.defence.ToString ();
		lblSp.text   = data.sp.ToString ();
		lblMgi.text  = data.intelligence.ToString ();
		lblSpd.text = data.speed.ToString ();

		lblTrust.text = data.trust + "%";

		// トラスト
		MasterTrustAccessory.Param trust = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessoryTrustData (data.accessoryId);
		// Same trust display rules as SetUnit, using the accessory trust table.
		if (trust != null) {
			imgTrust.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;

			//トラストのタイプによって表示を変える
			if (trust.ability_type == 1 || trust.ability_type == 10) {		// 1,10はアクティブスキル
				MasterSkill.Param skillMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill (trust.ability_id);
				if (skillMaster != null) {
					lblTrustName.text = skillMaster.name;
					imgTrust.spriteName = skillMaster.icon_id.ToString ("D2");
					for (int i = 0; i < skillMaster.skill_level; ++i) {
						imgTrustStars [i].gameObject.SetActive (true);
					}
					for (int i = skillMaster.skill_level; i < imgTrustStars.Count; ++i) {
						imgTrustStars [i].gameObject.SetActive (false);
					}
				}
			} else if (trust.ability_type == 2 || trust.ability_type == 11) {	// 2, 11はパッシブスキル
				MasterPassiveAbility.Param passiveMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility (trust.ability_id);
				if (passiveMaster != null) {
					lblTrustName.text = passiveMaster.name;
					imgTrust.spriteName = passiveMaster.icon_id.ToString ("D2");
					for (int i = 0; i < passiveMaster.rarity; ++i) {
						imgTrustStars [i].gameObject.SetActive (true);
					}
					for (int i = passiveMaster.rarity; i < imgTrustStars.Count; ++i) {
						imgTrustStars [i].gameObject.SetActive (false);
					}
				}
			}
		}
	}

	public void OnTouchWindow()
	{
		//『もどる』をおして戻る
		if (isAction == false)
			return;
		
		//『もどる』をおしたらシーン遷移開始

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		// The scene changes inside the fade-out callback, so the switch happens once the screen is
		// covered.
		fade.FadeOut (0.35f, () => {
			if (gdm.selectEvolutionType == 0)
			{
				//ユニット進化トップへ遷移
				SceneControl.Load (SceneType.UnitEvolutionSelect, true);
			}
			else
			{
				//進化トップへ遷移
				SceneControl.Load (SceneType.AccessoryEvolutionSelect, true);
			}
		});
	}
}

/*
 * Shows the detail panel for one accessory. Set, SetFriend and SetGacha each store the data, load
 * its texture from an asset bundle, fill the name, stars, stats, trust, resistance and lock
 * widgets through SetStatus, and reset to the status tab. The skill tab's rows are built on first
 * open: from shared sphere data for your own accessories, or from the accessory's own sphere list
 * in the friend view. When Set receives a list, Update watches horizontal swipes and calls Set on
 * the neighbouring entry. Back can fade out first, then runs backBtnCallback and destroys the
 * object unless isNonDestroy is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 魔具情報クラス
/// </summary>
public class AccessoryInfo : MonoBehaviour
{
	
	[Header("----- 魔具情報 -----")]
	public UITexture texAcce = null;
	public UILabel lblName = null;
	public UILabel lblNo = null;
	
	/// <summary>
	/// SetStatus lights the first rare entries and hides the rest, so this array must be at least
	/// as long as the highest rarity.
	/// </summary>
	public GameObject[] stars = null;
	public UIGrid starGrid = null;
	public UISprite imgLock = null;
	public UISprite imgEvo = null;
	
	[Header("----- ステータス -----")]
	public UILabel lblLv = null;
	public UILabel lblMaxLv = null;
	public UILabel lblHp = null;
	public UILabel lblSp = null;
	public UILabel lblPow = null;
	public UILabel lblDef = null;
	public UILabel lblInt = null;
	public UILabel lblSpd = null;
	public UILabel lblExp = null;
	public Transform expGauge = null;

	[Header("----- ステータス上昇分 -----")]
	public GameObject upHpGroup = null;
	public UILabel lblUpHp = null;
	public GameObject upSpGroup = null;
	public UILabel lblUpSp = null;
	public GameObject upPowGroup = null;
	public UILabel lblUpPow = null;
	public GameObject upDefGroup = null;
	public UILabel lblUpDef = null;
	public GameObject upIntGroup = null;
	public UILabel lblUpInt = null;
	public GameObject upSpdGroup = null;
	public UILabel lblUpSpd = null;

	[Header("----- ステータス減少分 -----")]
	public GameObject downHpGroup = null;
	public UILabel lblDownHp = null;
	public GameObject downSpGroup = null;
	public UILabel lblDownSp = null;
	public GameObject downPowGroup = null;
	public UILabel lblDownPow = null;
	public GameObject downDefGroup = null;
	public UILabel lblDownDef = null;
	public GameObject downIntGroup = null;
	public UILabel lblDownInt = null;
	public GameObject downSpdGroup = null;
	public UILabel lblDownSpd = null;

	[Header("----- トラスト -----")]
	public UISprite imgTrust = null;
	public UILabel lblTrustName = null;
	public UILabel lblTrust = null;
	/// <summary>
	/// SetTrustStar lights the first entries up to a skill level or passive rarity, so the array
	/// must cover the largest such value.
	/// </summary>
	public UISprite[] imgTrustStars = null;

	[Header("----- 属性耐性 -----")]
	public UISprite imgFire = null;
	public UILabel lblFire = null;
	public UISprite imgWater = null;
	public UILabel lblWater = null;
	public UISprite imgWind = null;
	public UILabel lblWind = null;
	public UISprite imgEarth = null;
	public UILabel lblEarth = null;
	public UISprite imgLight = null;
	public UILabel lblLight = null;
	public UISprite imgDark = null;
	public UILabel lblDark = null;
	
	[Header("----- 状態異常耐性 -----")]
	public UISprite imgPoison = null;
	public UILabel lblPoison = null;
	public UISprite imgParalyze = null;
	public UILabel lblParalyze = null;
	public UISprite imgDarkness = null;
	public UILabel lblDarkness = null;
	public UISprite imgSilence = null;
	public UILabel lblSilence = null;
	public UISprite imgFog = null;
	public UILabel lblFog = null;
	public UISprite imgSleep = null;
	public UILabel lblSleep = null;
	
	[Header("----- その他 -----")]
	public GameObject texBg = null;
	public GameObject gachaBg = null;
	
	public GameObject tabBottonGroup = null;
	public GameObject btnGear = null;
	public GameObject btnLock = null;
	
	public GameObject statusGroup = null;
	public GameObject skillGroup = null;
	public GameObject skillItemOrigin = null;
	public UIGrid grid = null;
	public UIScrollView scrollView = null;

	public SwitchTabSetting statusTab = null;
	public SwitchTabSetting skillTab = null;
	
	// 魔具データ
	private AccessoryData acceData;
	// ゲームデータマネージャー
	private GameDataManager gdm;
	// ロック状態
	private bool isLock = false;

	// -------------------------------------------------------
	// コールバック

	// 戻るボタン
	public Action backBtnCallback = null;

	// 魔具リスト情報扱い
	private List<AcceListData> acceList = new List<AcceListData>();
	// 選択中の魔具インデックス
	private int selectAcceIndex = 0;
	// スキルボード初期化
	private bool initCreateSkillList = false;

	// 共有のフレンドの詳細かどうか
	private bool isFriendDetail = false;

	/// <summary>
	/// SetStatus switches between these two titles by the master build type; build types other than
	/// 1, 2 or 3 leave both titles as they were.
	/// </summary>
	public GameObject imgElementAtkTitle = null;
	public GameObject imgElementDefTitle = null;

	// 状態異常詳細情報
	public UnitInfoAbnormalInfo abnormalInfo = null;

	// トラストデータ
	private MasterTrustAccessory.Param trustData;
	
	// 残留にする
	public bool isNonDestroy = false;
	// αアニメを表示
	public bool isShowAlphaAnim = false;
	// フェード管理
	public Fade fade = null;

	// ボタン処理中
	private bool isBtn = false;


	private void Awake()
	{

	}

	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// 魔具情報可能になる場合
		UpdateSwipeSelectAcce();
	}
	
	/// <summary>
	/// 情報設定
	/// </summary>
	/// <param name="_data">クラスデータ</param>
	public void Set(AccessoryData _data, List<AcceListData> _list = null, int _selectIndex = 0)
	{
		// Set redraws everything for _data. The swipe handler also calls it with no list, which
		// keeps the current acceList and selectAcceIndex so swiping can go on from the new entry.
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		acceData = _data;

		// テクスチャ
		var bundleName = "Images/Accessory/mg_" + acceData.accessoryId.ToString("D3");
		// For accessoryId 7 the bundle path and file name both end in mg_007. The texture is
		// assigned in the callback, which may run after SetStatus has already filled the labels.
		var fileName = "mg_" + acceData.accessoryId.ToString("D3");
		AssetBundleManager.Instance.LoadAssetBundle(bundleName, (_isSuccess, _error) =>
			{
				if (_isSuccess)
				{
					texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleName, fileName);
				}
				else
				{
					Debug.Log("LoadAssetBundle error : " + _error);
				}
			});

		// ステータス情報
		SetStatus();

		// Cleared so that the next skill tab press rebuilds the rows for this accessory instead of
		// keeping the previous accessory's rows.
		initCreateSkillList = false;
		statusGroup.SetActive(true);
		skillGroup.SetActive(false);
		TabImgColorReset();
		
		statusTab.Set(true);

		// 魔具情報教えうるの配列である場合リストを作る
		if (_list != null)
		{
			// The list itself is copied, so later adds or removes in the caller's list do not
			// affect swiping, but the AcceListData entries are shared.
			acceList = new List<AcceListData>(_list);
			selectAcceIndex = _selectIndex;
		}

		// Set and SetFriend play the fade-in when isShowAlphaAnim is on; SetGacha never does.
		if (isShowAlphaAnim)
		{
			StartCoroutine(IE_WaitToShowStartAnimAlpha());
		}
	}

	/// <summary>
	/// 情報設定(フレンドプロフィール)
	/// </summary>
	/// <param name="_data">クラスデータ</param>
	public void SetFriend(AccessoryData _data)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		acceData = _data;
		
		// テクスチャ
		var bundleName = "Images/Accessory/mg_" + acceData.accessoryId.ToString("D3");
		var fileName = "mg_" + acceData.accessoryId.ToString("D3");
		AssetBundleManager.Instance.LoadAssetBundle(bundleName, (_isSuccess, _error) =>
			{
				if (_isSuccess)
				{
					texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleName, fileName);
				}
				else
				{
					Debug.Log("LoadAssetBundle error : " + _error);
				}
			});
		
		// ステータス情報
		SetStatus();
		
		initCreateSkillList = false;
		// Marks a friend view: OnSkillBtn then builds rows from the accessory's own sphere list,
		// and the gear and lock buttons are hidden below.
		isFriendDetail = true;
		statusGroup.SetActive(true);
		skillGroup.SetActive(false);
		btnGear.SetActive(false);
		btnLock.SetActive(false);
		
		TabImgColorReset();	
		statusTab.Set(true);
		
		if (isShowAlphaAnim)
		{
			StartCoroutine(IE_WaitToShowStartAnimAlpha());
		}
	}
	
	
	// フェードアニメーションの対応
	private System.Collections.IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		// Starts at full fade alpha, waits 0.05 s, then fades in over 0.35 s, the same duration
		// BackButton uses for its fade-out.
		fade.SetFadeAlpha(1f);
		
		yield return new WaitForSeconds(0.05f);
		
		fade.FadeIn(0.35f, null);
	}
	
	
	/// <summary>
	/// 情報設定
	/// </summary>
	/// <param name="_data">クラスデータ</param>
	public void SetGacha(AccessoryData _data)
	{
		// Gacha variant: same texture and status fill, but with no swipe list and no fade, with
		// the gear and lock buttons hidden, and with the gacha background in place of the normal
		// one.
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		acceData = _data;
		
		// テクスチャ
		var bundleName = "Images/Accessory/mg_" + acceData.accessoryId.ToString("D3");
		var fileName = "mg_" + acceData.accessoryId.ToString("D3");
		AssetBundleManager.Instance.LoadAssetBundle(bundleName, (_isSuccess, _error) =>
			{
				if (_isSuccess)
				{
					texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleName, fileName);
				}
				else
				{
					Debug.Log("LoadAssetBundle error : " + _error);
				}
			});
		
		// ステータス情報
		SetStatus();
		
		initCreateSkillList = false;
		statusGroup.SetActive(true);
		skillGroup.SetActive(false);
		TabImgColorReset();
		
		statusTab.Set(true);

		// 背景
		btnGear.SetActive(false);
		btnLock.SetActive(false);

		texBg.SetActive(false);
		gachaBg.SetActive(true);
	}
	
	
	
	
	// -------------------------------------------------------
	// ステータス情報設定

	/// <summary>
	/// ステータス設定
	/// </summary>
	private void SetStatus()
	{
		// The master record supplies the number label and the build type used for the element
		// titles further down. For example, id 42 gives No.042.
		var masterAcce = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory(acceData.accessoryId);
		lblName.text = acceData.name;
		lblNo.text = "No." + masterAcce.id.ToString().PadLeft(3, '0');
		
		// 星
		for (var i = 0; i < acceData.rare; ++i)
		{
			// The first loop lights stars 0 to rare-1 and the second turns off the rest. For
			// example, rare 3 with five stars shows three. rare must not exceed stars.Length.
			stars[i].SetActive(true);
		}
		for (var i = acceData.rare; i < stars.Length; ++i)
		{
			stars[i].SetActive(false);
		}
		starGrid.repositionNow = true;
		
		// ステータス
		lblLv.text = acceData.lv.ToString();
		lblMaxLv.text = "/" + acceData.maxLv;
		lblHp.text = acceData.Hp.ToString();
		lblSp.text = acceData.Sp.ToString();
		lblPow.text = acceData.Power.ToString();
		lblDef.text = acceData.Defence.ToString();
		lblInt.text = acceData.Intelligence.ToString();
		lblSpd.text = acceData.Speed.ToString();
		lblExp.text = acceData.MathNextLvExp().ToString();
		lblTrust.text = acceData.trust.ToString("F1") + "%";
		
		// 上昇分
		upHpGroup.SetActive(acceData.upHp > 0);
		lblUpHp.text = acceData.upHp.ToString();
		upSpGroup.SetActive(acceData.upSp > 0);
		lblUpSp.text = acceData.upSp.ToString();
		upPowGroup.SetActive(acceData.upPower > 0);
		lblUpPow.text = acceData.upPower.ToString();
		upDefGroup.SetActive(acceData.upDefence > 0);
		lblUpDef.text = acceData.upDefence.ToString();
		upIntGroup.SetActive(acceData.upIntelligence > 0);
		lblUpInt.text = acceData.upIntelligence.ToString();
		upSpdGroup.SetActive(acceData.upSpeed > 0);
		lblUpSpd.text = acceData.upSpeed.ToString();
		
		// 減少分
		downHpGroup.SetActive(acceData.upHp < 0);
		lblDownHp.text = acceData.upHp.ToString();
		downSpGroup.SetActive(acceData.upSp < 0);
		lblDownSp.text = acceData.upSp.ToString();
		downPowGroup.SetActive(acceData.upPower < 0);
		lblDownPow.text = acceData.upPower.ToString();
		downDefGroup.SetActive(acceData.upDefence < 0);
		lblDownDef.text = acceData.upDefence.ToString();
		downIntGroup.SetActive(acceData.upIntelligence < 0);
		lblDownInt.text = acceData.upIntelligence.ToString();
		downSpdGroup.SetActive(acceData.upSpeed < 0);
		lblDownSpd.text = acceData.upSpeed.ToString();
		
		// トラスト情報
		trustData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessoryTrustData(acceData.accessoryId);
		// Name, icon and stars are cleared first. Missing trust data, an unmatched ability type,
		// or a missing skill or passive record then leaves them empty instead of showing the
		// previous accessory's trust.
		lblTrustName.text = "";
		imgTrust.spriteName = "";
		// The button's normal sprite is kept equal to the icon name each time the icon changes.
		imgTrust.GetComponent<UIButton>().normalSprite = imgTrust.spriteName;
		SetTrustStar(0);
		if (trustData != null)
		{
			imgTrust.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
			// Types 1 and 10 read from the skill table, 2 and 11 from the passive table; any other
			// type leaves the name, icon and stars empty.
			if (trustData.ability_type == 1 || trustData.ability_type == 10)
			{
				var skillMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(trustData.ability_id);
				if (skillMaster != null)
				{
					lblTrustName.text = skillMaster.name;
					imgTrust.spriteName = skillMaster.icon_id.ToString("D2");
					imgTrust.GetComponent<UIButton>().normalSprite = imgTrust.spriteName;
					
					// 星状態
					SetTrustStar(skillMaster.skill_level);
				}
			}
			else if (trustData.ability_type == 2 || trustData.ability_type == 11)
			{
				var passiveMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(trustData.ability_id);
				if (passiveMaster != null)
				{
					lblTrustName.text = passiveMaster.name;
					imgTrust.spriteName = passiveMaster.icon_id.ToString("D2");
					imgTrust.GetComponent<UIButton>().normalSprite = imgTrust.spriteName;

					// 星状態
					SetTrustStar(passiveMaster.rarity);
				}
			}
		}

		// 経験値バー
		Vector3 scale = expGauge.localScale;
		// The fraction toward the next level is clamped to 0..1 and used as the gauge's x scale.
		// For example, 1.3 becomes 1, a full bar, and -0.2 becomes 0, an empty bar.
		var per = acceData.MathNextLvExpPer(false);
		if (per < 0f)
		{
			per = 0f;
		}
		if (per > 1f)
		{
			per = 1f;
		}
		scale.x = per;
		expGauge.localScale = scale;

		// 各属性耐性値
		imgFire.spriteName = acceData.fireResist != 0 ? "element_1" : "element_1_off";
		SetElementLabel(lblFire, acceData.fireResist);
		
		imgWater.spriteName = acceData.waterResist != 0 ? "element_2" : "element_2_off";
		SetElementLabel(lblWater, acceData.waterResist);

		imgWind.spriteName = acceData.windResist != 0 ? "element_3" : "element_3_off";
		SetElementLabel(lblWind, acceData.windResist);
		
		imgEarth.spriteName = acceData.earthResist != 0 ? "element_4" : "element_4_off";
		SetElementLabel(lblEarth, acceData.earthResist);
		
		imgLight.spriteName = acceData.lightResist != 0 ? "element_5" : "element_5_off";
		SetElementLabel(lblLight, acceData.lightResist);
		
		imgDark.spriteName = acceData.darkResist != 0 ? "element_6" : "element_6_off";
		SetElementLabel(lblDark, acceData.darkResist);
		
		// 状態異常耐性値
		imgPoison.spriteName = acceData.poisonResist != 0 ? "33" : "33b";
		SetElementLabel(lblPoison, acceData.poisonResist);

		imgParalyze.spriteName  = acceData.paralyzeResist != 0 ? "34" : "34b";
		SetElementLabel(lblParalyze, acceData.paralyzeResist);
		
		imgDarkness.spriteName = acceData.darknessResist != 0 ? "35" : "35b";
		SetElementLabel(lblDarkness, acceData.darknessResist);
		
		imgSilence.spriteName = acceData.silenceResist != 0 ? "36" : "36b";
		SetElementLabel(lblSilence, acceData.silenceResist);
		
		imgFog.spriteName = acceData.fogResist != 0 ? "37" : "37b";
		SetElementLabel(lblFog, acceData.fogResist);
		
		imgSleep.spriteName = acceData.sleepResist != 0 ? "38" : "38b";
		SetElementLabel(lblSleep, acceData.sleepResist);

		// This must stay after the SetElementLabel calls: build type 1 hides all six element
		// labels even if they were just shown. Types 2 and 3 only swap the titles and leave the
		// labels as set.
		switch (masterAcce.build_type)
		{
		   case 1:
				imgElementAtkTitle.SetActive(true);
				imgElementDefTitle.SetActive(false);

				lblFire.gameObject.SetActive(false);
				lblWater.gameObject.SetActive(false);
				lblWind.gameObject.SetActive(false);
				lblEarth.gameObject.SetActive(false);
				lblLight.gameObject.SetActive(false);
				lblDark.gameObject.SetActive(false);

				break;
			case 2:
				imgElementAtkTitle.SetActive(false);
				imgElementDefTitle.SetActive(true);
				break;
			
			case 3:
				imgElementAtkTitle.SetActive(false);
				imgElementDefTitle.SetActive(true);
				break;
		}

		// ロック状態
		SetLockInfo(acceData.isLock);
		
		// 突然変異と通常のフラグ設定
		imgEvo.gameObject.SetActive(acceData.isEvo);
		
		// 最終的にNewフラグを削除
		acceData.isNewGet = false;
	}
	
	/// <summary>
	/// トラスト星設定
	/// </summary>
	private void SetTrustStar(int rare)
	{
		// Lights the first rare trust stars and hides the rest; rare must not exceed
		// imgTrustStars.Length. SetStatus calls it with 0 to clear them.
		for(var i = 0; i < rare; ++i)
		{
			imgTrustStars[i].gameObject.SetActive(true);
		}
		for(var i = rare; i < imgTrustStars.Length; ++i)
		{
			imgTrustStars[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 属性ラベル設定
	/// </summary>
	private void SetElementLabel(UILabel label, float resist)
	{
		// Zero hides the label. A positive value gets the first colour tag and a plus sign, and a
		// negative value gets the second tag and keeps its own minus sign: 5 gives [F0FF00FF]+5
		// and -3 gives [FF0000FF]-3.
		if (resist == 0)
		{
			label.gameObject.SetActive(false);
			return;
		}

		var text = "[F0FF00FF]";
		if (resist > 0)
		{
			text = "[F0FF00FF]+";
		}
		else
		{
			text = "[FF0000FF]";
		}

		label.text = text + resist.ToString();
		label.gameObject.SetActive(true);
	}
	
	
	// -------------------------------------------------------
	// スキルボードを生成

	/// <summary>
	/// スキルボード生成
	/// </summary>
	public void CreateSkillList()
	{
		// Runs the build as a coroutine. OnSkillBtn calls it once per shown accessory, guarded by
		// initCreateSkillList.
		StartCoroutine (IE_CreateSkillList());
	}

	/// <summary>
	/// スキルボード生成
	/// </summary>
	public IEnumerator IE_CreateSkillList()
	{
		// The panel stays hidden during the rebuild. Unity's Destroy removes the old rows only at
		// the end of the frame, so old and new rows would otherwise show together until the yield
		// below.
		scrollView.GetComponent<UIPanel>().alpha = 0;

		foreach (Transform item in grid.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		grid.repositionNow = true;
		
		List<SkillInfo> infoList = null;
		if (gdm.masteredAcceSkill.data.ContainsKey (acceData.uniqueId))
		{
			infoList = gdm.masteredAcceSkill.data [acceData.uniqueId];
		}
		// When the accessory has a positive fixed passive skill id, that skill is added as the
		// first row, before any sphere rows.
		if (acceData.passive_skill_id > 0)
		{
			GameObject obj = UnityEngine.Object.Instantiate(skillItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(grid.transform);
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
			var listItem = obj.GetComponent<UnitSkillListItem>();
			listItem.SetDefaultSkill(acceData.passive_skill_id, () => { });
		}
		
		List<LearnAcceSphere> skills = null;
		// Sphere rows come from the shared sphere data keyed by uniqueId. If IsSphereData reports
		// none, skills stays null and only the passive row, if any, is shown.
		gdm.accessorySphereData.AddData (acceData.uniqueId);
		
		if (gdm.accessorySphereData.IsSphereData (acceData.uniqueId)) {
			skills = gdm.accessorySphereData.GetList (acceData.uniqueId);
		}
		
		if (skills != null) {
			foreach (var item in skills) {
				var spMaster = SingletonMonoBehaviour <MasterDataManager>.Instance.GetSphere (item.sphere_id);
				// パッシブとアクティブスキル以外は弾かれる
				if (spMaster.ability_type != 1 && spMaster.ability_type != 2)
				{
					continue;
				}
				GameObject obj = UnityEngine.Object.Instantiate(skillItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
				obj.transform.SetParent(grid.transform);
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
				UnitSkillListItem listItem = obj.GetComponent<UnitSkillListItem>();
				
				listItem.Set(item.sphere_id, (int)item.is_clear, () => {});
			}
		}
		// Rows are repositioned after adding, then one frame passes before the panel becomes
		// visible again.
		grid.repositionNow = true;

		yield return null;

		scrollView.GetComponent<UIPanel>().alpha = 1;
	}

	/// <summary>
	/// スキルボード生成(フレンドプロフィール版)
	/// </summary>
	public void CreateSkillListFriend()
	{
		StartCoroutine (IE_CreateSkillListFriend());
	}

	/// <summary>
	/// スキルボード生成(フレンドプロフィール版)
	/// </summary>
	public IEnumerator IE_CreateSkillListFriend()
	{
		// Same steps as IE_CreateSkillList, but the sphere rows come from acceData.masterdSpheres
		// instead of the shared sphere data.
		scrollView.GetComponent<UIPanel>().alpha = 0;
		
		foreach (Transform item in grid.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		grid.repositionNow = true;
		if (acceData.passive_skill_id > 0)
		{
			GameObject obj = UnityEngine.Object.Instantiate(skillItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(grid.transform);
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
			var listItem = obj.GetComponent<UnitSkillListItem>();
			listItem.SetDefaultSkill(acceData.passive_skill_id, () => { });
		}
		
		// Each listed sphere id becomes a LearnAcceSphere with is_clear set to 1. Every friend row
		// is therefore built with the same is_clear value, and the same type filter as the
		// own-accessory list applies.
		var skills = new List<LearnAcceSphere>();
		foreach (var item in acceData.masterdSpheres)
		{
			LearnAcceSphere sphere = new LearnAcceSphere();
			sphere.sphere_id = item;
			sphere.is_clear = 1;
			skills.Add(sphere);
		}

		if (skills != null)
		{
			foreach (var item in skills)
			{
				var spMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere (item.sphere_id);
				// パッシブとアクティブスキル以外は弾かれる
				if (spMaster.ability_type != 1 && spMaster.ability_type != 2)
				{
					continue;
				}

				GameObject obj = UnityEngine.Object.Instantiate(skillItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
				obj.transform.SetParent(grid.transform);
				obj.transform.localScale = Vector3.one;
				obj.SetActive(true);
				UnitSkillListItem listItem = obj.GetComponent<UnitSkillListItem>();
				
				listItem.Set(item.sphere_id, (int)item.is_clear, () => {});
			}
		}
		grid.repositionNow = true;

		yield return null;

		scrollView.GetComponent<UIPanel>().alpha = 1;
	}

	/// <summary>
	/// ロック状態情報の設定
	/// </summary>
	private void SetLockInfo(bool enable)
	{
		// isLock holds the state last applied to the sprite and the data; an equal value returns
		// without touching either.
		if (isLock == enable)
		{
			return;
		}

		isLock = enable;

		imgLock.spriteName = enable ? "header_btn_txt_lock" : "header_btn_txt_lock_off";

		// The lock state is written back into the AccessoryData object passed to Set, not just
		// shown on screen.
		acceData.isLock = enable;
	}
	
	
	// -------------------------------------------------------
	// ボタン機能設定一括管理

	/// <summary>
	/// ボタン機能設定一括管理
	/// </summary>
	private void TabImgColorReset()
	{
		// Turns both tabs off; each caller then turns on the tab matching the group it made
		// visible.
		statusTab.Set(false);
		skillTab.Set(false);
	}
	
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void BackButton()
	{
		// isBtn is shared with OnGearBtn and is not cleared in these methods. After the first back
		// or gear press, further presses of either return early.
		if (isBtn)
		{
			return;
		}
		isBtn = true;
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");

		if (isShowAlphaAnim)
		{
			// With the fade on, the callback and destruction wait until the 0.35 s fade-out
			// finishes; without it they run immediately. isNonDestroy keeps the object alive in
			// both paths.
			fade.FadeOut(0.35f, () =>
				{
					if (backBtnCallback != null)
					{
						backBtnCallback();
					}
					
					if (!isNonDestroy)
					{
						Destroy(this.gameObject);
					}
				});
		}
		else
		{
			if (backBtnCallback != null)
			{
				backBtnCallback();
			}

			if (!isNonDestroy)
			{
				Destroy(this.gameObject);
			}
		}
	}
	
	/// <summary>
	/// 基本のボタン
	/// </summary>
	public void OnStatusBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		statusGroup.SetActive(true);
		skillGroup.SetActive(false);
		TabImgColorReset();
		
		statusTab.Set(true);
	}

	/// <summary>
	/// スキルのボタン
	/// </summary>
	public void OnSkillBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		// Rows are built only on the first skill tab press after a Set call; later presses just
		// switch the visible group.
		if (!initCreateSkillList)
		{
			initCreateSkillList = true;
			if (isFriendDetail)
			{
				CreateSkillListFriend();
			}
			else
			{
				CreateSkillList();
			}
		}
		
		statusGroup.SetActive(false);
		skillGroup.SetActive(true);
		TabImgColorReset();
		
		skillTab.Set(true);
		
	}
	
	/// <summary>
	/// 魔具装備ボタン
	/// </summary>
	public void OnGearBtn()
	{
		if (isBtn)
		{
			return;
		}
		isBtn = true;
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		
		// The accessory is handed over through GameDataManager.SelectAcceGear before the
		// AccessorySkillBoard scene is loaded.
		gdm.SetUpdateDataWithTown();
		gdm.SelectAcceGear = acceData;
		SceneControl.Load(SceneType.AccessorySkillBoard, true);

	}

	/// <summary>
	/// ロックをかける・解除ボタン
	/// </summary>
	public void OnLockBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		// Toggles from the current state; SetLockInfo updates both the sprite and acceData.isLock.
		SetLockInfo(!isLock);
	}



	// -------------------------------------------------------
	// 魔具情報切り替えスワイプすることの機能

	// 魔具情報可能になることの機能
	private void UpdateSwipeSelectAcce()
	{
		// Swiping works only after Set was given a list; the initial empty list makes this return
		// every frame.
		if (acceList.Count == 0)
		{
			return;
		}
		
		var type = TouchUtil.GetTouch();
		if (type == TouchInfo.Began)
		{
			// Began records the starting x; Ended reads the final x and compares the two.
			isStart = true;
			start = TouchUtil.GetTouchPosition().x;
		}
		if (type == TouchInfo.Ended)
		{
			if (start != 0)
			{
				end = TouchUtil.GetTouchPosition().x;
			}
			// diff is start x minus end x. A leftward swipe of more than DragDiff, for example
			// from 400 to 250 giving 150, moves to the next entry. A rightward swipe of more than
			// 100 moves to the previous entry.
			float diff = start - end;
			if (isStart)
			{
				if (diff > DragDiff)
				{
					// Forward step: going past the end wraps to 0, and an entry marked isRemove is
					// stepped over once.
					selectAcceIndex++;
					if (selectAcceIndex >= acceList.Count)
					{
						selectAcceIndex = 0;
						if (acceList[selectAcceIndex].isRemove)
						{
							selectAcceIndex++;
						}
					}
					else
					{
						if (acceList[selectAcceIndex].isRemove)
						{
							selectAcceIndex++;
						}
						if (selectAcceIndex >= acceList.Count)
						{
							selectAcceIndex = 0;
						}
					}
					// Set is called without a list, so acceList and selectAcceIndex are kept while
					// the panel is redrawn for the new accessory.
					Set(acceList[selectAcceIndex].acceData);
				}
				if (diff < DragDiff * -1)
				{
					// Backward step mirrors the forward one: going below 0 wraps to the last
					// entry, and an entry marked isRemove is stepped over once.
					selectAcceIndex--;
					if (selectAcceIndex < 0)
					{
						selectAcceIndex = acceList.Count - 1;
						if (acceList[selectAcceIndex].isRemove)
						{
							selectAcceIndex--;
						}
					}
					else
					{
						if (acceList[selectAcceIndex].isRemove)
						{
							selectAcceIndex--;
						}
						if (selectAcceIndex < 0)
						{
							selectAcceIndex = acceList.Count - 1;
						}
					}
					Set(acceList[selectAcceIndex].acceData);
				}
			}
			// Cleared after every Ended touch so the next swipe starts from a fresh Began.
			isStart = false;
			start = 0.0f;
			end = 0.0f;
		}

	}
	// タッチが動いた瞬間か
	private bool isStart = false;
	public bool isAutoMove = false;
	// タッチが開始した位置
	private float start = 0.0f;
	// タッチ終了した位置
	private float end = 0.0f;
	// パネルの初期位置
	private float startPanelPos = 0;
	/// <summary>
	/// Minimum horizontal distance, in TouchUtil position units, that a swipe must exceed to change
	/// the accessory.
	/// </summary>
	private const float DragDiff = 100.0f;


	// 状態異常を押す
	public void OnBtnAbnormalIcon(BtnLevelInfo _level)
	{
		// サウンド
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		// The level number of the pressed button chooses which ailment detail the info panel
		// shows.
		abnormalInfo.Set(_level.levelNo);
	}
	
	/// <summary>
	/// トラストをボタン
	/// </summary>
	public void OnBtnTrustIcon()
	{
		// サウンド
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

		// Trust ability types 1 and 10 map to popup type 10, and types 2 and 11 map to type 11;
		// any other type passes 0.
		var type = 0;
		if (trustData != null)
		{
			if (trustData.ability_type == 1 || trustData.ability_type == 10)
			{
				type = 10;
			}
			else if (trustData.ability_type == 2 || trustData.ability_type == 11)
			{
				type = 11;
			}
		}
		// No popup opens when there is no trust data.
		if (trustData == null)
		{
			return;
		}
		SingletonMonoBehaviour<DialogManager>.Instance.OpenLibraryPopup (type, trustData.ability_id, null, 0);
	}
}

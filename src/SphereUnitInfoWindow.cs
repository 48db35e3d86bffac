/*
 * Fills a detail window for either a unit or an accessory, and previews what learning spheres
 * would add. SetUnit or SetAcce draws the header and base stats from the item selected in
 * GameDataManager. SetSphereData or SetAcceSphereData stores a sphere list, which SetSkillInfo or
 * SetAcceSkillInfo turns into one list item per skill or passive ability. SetLearnSphere and
 * LearnSuccessEffect both run SetupLearnParam to gather skills and stat gains into shared fields,
 * then highlight or animate the matching items, switch tabs and scroll the list. The unit or
 * accessory must be set before the update and preview methods run, because they read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SphereUnitInfoWindow : MonoBehaviour {
	[Header("----- ユニット情報 -----")]
	public UITexture texMain;
	public UISprite imgElement;
	public UILabel lblName;
	public UISprite imgEvo;
	public UIGrid starGrid;
	public GameObject[] rareStars;

	[Header("----- ステータス -----")]
	public UILabel lblHp;
	public UILabel lblPow;
	public UILabel lblDef;
	public UILabel lblSp;
	public UILabel lblInt;
	public UILabel lblSpd;

	[Header("----- ステータス上昇分 -----")]
	public GameObject upHpGroup;
	public UILabel lblUpHp;
	public GameObject upPowGroup;
	public UILabel lblUpPow;
	public GameObject upDefGroup;
	public UILabel lblUpDef;
	public GameObject upSpGroup;
	public UILabel lblUpSp;
	public GameObject upIntGroup;
	public UILabel lblUpInt;
	public GameObject upSpdGroup;
	public UILabel lblUpSpd;

	[Header("----- ステータス減少分 -----")]
	public GameObject downHpGroup;
	public UILabel lblDownHp;
	public GameObject downSpGroup;
	public UILabel lblDownSp;
	public GameObject downPowGroup;
	public UILabel lblDownPow;
	public GameObject downDefGroup;
	public UILabel lblDownDef;
	public GameObject downIntGroup;
	public UILabel lblDownInt;
	public GameObject downSpdGroup;
	public UILabel lblDownSpd;

	[Header("----- その他 -----")]
	public List<GameObject> btnStatus;
	public List<GameObject> btnSkill;

	public GameObject statusView;
	public GameObject skillView;

	public UIScrollView skillScroll;
	public UIGrid skillGrid;
	public GameObject skillListItem;

	/// <summary>
	/// Selected unit, set by SetUnit; UpdateUnitInfo and the percentage stat gains in
	/// SetupLearnParam read it, so SetUnit must run first.
	/// </summary>
	private UnitData unit;
	/// <summary>
	/// Selected accessory, set by SetAcce and read again by UpdateAcceInfo.
	/// </summary>
	private AccessoryData accessory;

	/// <summary>
	/// Stored by SetSphereData and SetAcceSphereData and walked by SetSkillInfo and
	/// SetAcceSkillInfo respectively.
	/// </summary>
	private List<LearnSphere> spheres;
	private List<LearnAcceSphere> acceSpheres;

	/// <summary>
	/// Subset of objSkillList holding the items created locked (is_clear 0); UpdateSkillInfoObj
	/// searches only these, and items stay here after they are unlocked.
	/// </summary>
	private List<GameObject> unlockSkillList = new List<GameObject>();
	/// <summary>
	/// Every created skill item in creation order; positions in this list are the indexes later
	/// passed to SkillScrollCenterOn.
	/// </summary>
	private List<GameObject> objSkillList = new List<GameObject>();

	/// <summary>
	/// Results of the last SetupLearnParam call: the skills to match against list items, the
	/// per-stat gain totals, and addFrame, which counts spheres whose status_type is not 1. All of
	/// them are reset at the start of each call.
	/// </summary>
	private List<SkillInfo> learnSkills = new List<SkillInfo>();
	private int upHpValue;
	private int upSpValue;
	private int upPowValue;
	private int upDefValue;
	private int upIntValue;
	private int upSpdValue;
	private int addFrame;

	/// <summary>
	/// Starts at -1 so that the first ChangeTab call always applies, whichever tab it asks for.
	/// </summary>
	private int tabType = -1;
	// tabType :
	//		-1 初回
	//		0 ステータス
	//		1 スキル一覧

	void Awake()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Stores the unit's spheres and opens the status tab without a button sound; SetSkillInfo
	/// builds the list from these later.
	/// </summary>
	public void SetSphereData(List<LearnSphere> _spheres)
	{
		spheres = _spheres;
		ChangeTab(0);
	}

	/// <summary>
	/// Reads the selected unit, starts loading its full image, and fills name, stats, rarity stars
	/// and element at once. The texture is assigned only when the load callback reports success, so
	/// the image may appear after the labels. rareStars must hold at least max_rarity entries.
	/// </summary>
	public void SetUnit()
	{
		unit = GameDataManager.Instance.SelectUnitGear;

		string path = AssetBundlePath.GetUnitPath(unit.unitId);

		AssetBundleManager.Instance.LoadAssetBundle(path, delegate(bool _isSuccess, string _error) {
			if (_isSuccess)
			{
				Debug.Log("ロード成功");
				texMain.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(path, "image_full");
			}
			else
			{
				Debug.Log("ロード失敗 : " + _error);
			}
		});
			
		lblName.text = "Lv." + unit.lv + " " + unit.name;

		lblHp.text = unit.Hp.ToString();
		lblSp.text = unit.Sp.ToString();
		lblPow.text = unit.Power.ToString();
		lblDef.text = unit.Defence.ToString();
		lblInt.text = unit.Intelligence.ToString();
		lblSpd.text = unit.Speed.ToString();

		// Stars up to max_rarity are shown, the first rare of them filled and the rest drawn as
		// empty backs: max_rarity 5 and rare 3 give three filled and two empty stars, and every
		// star from index 5 on is hidden.
		for(int i = 0; i < unit.max_rarity; i ++)
		{
			GameObject objStar = rareStars[i];
			objStar.SetActive(true);

			if (i < unit.rare)
			{
				objStar.GetComponent<UISprite>().spriteName = "chr_rarity_star";
			}
			else
			{
				objStar.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
			}
		}
		
		for(int i = unit.max_rarity; i < rareStars.Length; i ++)
		{
			GameObject objStar = rareStars[i];
			objStar.SetActive(false);
		}

		// Asks the NGUI grid to lay the stars out again, since the set of active stars changed.
		starGrid.repositionNow = true;

		imgElement.spriteName = "element_" + unit.element;
	}

	/// <summary>
	/// Appends one item per sphere with status_type 1 and ability_type 1 (active skill) or 2
	/// (passive ability). Other types, and ids missing from master data, produce no item. Items are
	/// added to whatever the lists already hold.
	/// </summary>
	public void SetSkillInfo()
	{
		foreach(LearnSphere learnSphere in spheres)
		{
			MasterSphere.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere(learnSphere.sphere_id);

			if (param.status_type == 1)
			{
				if (param.ability_type == 1)
				{
					MasterSkill.Param skillParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(param.ability_id);
					if (skillParam != null)
					{
						int skillId = skillParam.skill_id;
						int skillType = param.ability_type;
						string skillName = skillParam.name;
						// A sphere not yet cleared yields a locked item, which is also recorded in
						// unlockSkillList so it can be unlocked later.
						bool isLock = (learnSphere.is_clear == 0);
						int iconId = skillParam.icon_id;

						GameObject objItem = (GameObject)Instantiate(skillListItem, Vector3.zero, Quaternion.identity);
						objItem.transform.SetParent(skillGrid.transform);
						objItem.transform.localScale = Vector3.one;
						objItem.SetActive(true);

						if (isLock)
						{
							unlockSkillList.Add(objItem);
						}
						objSkillList.Add(objItem);

						SphereUnitInfoSkillListItem itemInfo = objItem.GetComponent<SphereUnitInfoSkillListItem>();
						itemInfo.Set(isLock, skillId, skillType, skillName, iconId, skillParam.short_desc, skillParam.skill_level, skillParam.need_sp);
					}
				}
				else if (param.ability_type == 2)
				{
					MasterPassiveAbility.Param passiveAbilityParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(param.ability_id);
					if (passiveAbilityParam != null)
					{
						int skillId = passiveAbilityParam.ability_id;
						int skillType = param.ability_type;
						string skillName = passiveAbilityParam.name;
						bool isLock = (learnSphere.is_clear == 0);
						int iconId = passiveAbilityParam.icon_id;

						GameObject objItem = (GameObject)Instantiate(skillListItem, Vector3.zero, Quaternion.identity);
						objItem.transform.SetParent(skillGrid.transform);
						objItem.transform.localScale = Vector3.one;
						objItem.SetActive(true);

						if (isLock)
						{
							unlockSkillList.Add(objItem);
						}
						objSkillList.Add(objItem);

						SphereUnitInfoSkillListItem itemInfo = objItem.GetComponent<SphereUnitInfoSkillListItem>();
						// Passive abilities pass their rarity where skills pass skill_level, and 0
						// in place of need_sp.
						itemInfo.Set(isLock, skillId, skillType, skillName, iconId, passiveAbilityParam.short_desc, passiveAbilityParam.rarity, 0);
					}
				}
			}
		}

		skillGrid.repositionNow = true;
	}

	/// <summary>
	/// Refreshes only the six stat labels from the current unit; stars, name and image stay as
	/// SetUnit left them.
	/// </summary>
	public void UpdateUnitInfo()
	{
		lblHp.text = unit.Hp.ToString();
		lblSp.text = unit.Sp.ToString();
		lblPow.text = unit.Power.ToString();
		lblDef.text = unit.Defence.ToString();
		lblInt.text = unit.Intelligence.ToString();
		lblSpd.text = unit.Speed.ToString();
	}

	/// <summary>
	/// Unlike SetSphereData, opens the status tab through OnBtnStatus, which also plays the button
	/// sound.
	/// </summary>
	public void SetAcceSphereData(List<LearnAcceSphere> _spheres)
	{
		acceSpheres = _spheres;
		OnBtnStatus();
	}

	/// <summary>
	/// Accessory counterpart of SetUnit. The bundle path and asset name come from the id padded to
	/// three digits, so id 7 loads asset mg_007 from Images/Accessory/mg_007. The evolution mark
	/// follows isEvo and the element icon is hidden.
	/// </summary>
	public void SetAcce()
	{
		accessory = GameDataManager.Instance.SelectAcceGear;

		string imageBundlePath = "Images/Accessory/mg_" + accessory.accessoryId.ToString("D3");
		string imageFileName = "mg_" + accessory.accessoryId.ToString("D3");
		AssetBundleManager.Instance.LoadAssetBundle(
			imageBundlePath,
			delegate(bool _isSuccess, string _error)
		{
			if (_isSuccess)
			{
				Debug.Log("ロード成功");
				texMain.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(imageBundlePath, imageFileName);
			}
			else
			{
				Debug.Log("ロード失敗 : " + _error);
			}
		});
			
		lblName.text = accessory.name;

		if (accessory.isEvo)
		{
			imgEvo.gameObject.SetActive(true);
		}
		else
		{
			imgEvo.gameObject.SetActive(false);
		}

		lblHp.text = accessory.Hp.ToString();
		lblSp.text = accessory.Sp.ToString();
		lblPow.text = accessory.Power.ToString();
		lblDef.text = accessory.Defence.ToString();
		lblInt.text = accessory.Intelligence.ToString();
		lblSpd.text = accessory.Speed.ToString();

		// Every shown star counts toward rarity and there are no empty backs; sprite names are
		// left as previously set.
		for(int i = 0; i < accessory.rare; i ++)
		{
			GameObject objStar = rareStars[i];
			objStar.SetActive(true);
		}
		for(int i = accessory.rare; i < rareStars.Length; i ++)
		{
			GameObject objStar = rareStars[i];
			objStar.SetActive(false);
		}

		starGrid.repositionNow = true;

		imgElement.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same list building as SetSkillInfo, over the accessory's spheres.
	/// </summary>
	public void SetAcceSkillInfo()
	{
		foreach(LearnAcceSphere learnSphere in acceSpheres)
		{
			MasterSphere.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSphere(learnSphere.sphere_id);


			if (param.status_type == 1)
			{
				if (param.ability_type == 1)
				{
					MasterSkill.Param skillParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(param.ability_id);
					if (skillParam != null)
					{
						int skillId = skillParam.skill_id;
						int skillType = param.ability_type;
						string skillName = skillParam.name;
						bool isLock = (learnSphere.is_clear == 0);
						int iconId = skillParam.icon_id;

						GameObject objItem = (GameObject)Instantiate(skillListItem, Vector3.zero, Quaternion.identity);
						objItem.transform.SetParent(skillGrid.transform);
						objItem.transform.localScale = Vector3.one;
						objItem.SetActive(true);

						if (isLock)
						{
							unlockSkillList.Add(objItem);
						}
						objSkillList.Add(objItem);

						SphereUnitInfoSkillListItem itemInfo = objItem.GetComponent<SphereUnitInfoSkillListItem>();
						itemInfo.Set(isLock, skillId, skillType, skillName, iconId, skillParam.short_desc, skillParam.skill_level, skillParam.need_sp);
					}
				}
				else if (param.ability_type == 2)
				{
					MasterPassiveAbility.Param passiveAbilityParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(param.ability_id);
					if (passiveAbilityParam != null)
					{
						int skillId = passiveAbilityParam.ability_id;
						int skillType = param.ability_type;
						string skillName = passiveAbilityParam.name;
						bool isLock = (learnSphere.is_clear == 0);
						int iconId = passiveAbilityParam.icon_id;

						GameObject objItem = (GameObject)Instantiate(skillListItem, Vector3.zero, Quaternion.identity);
						objItem.transform.SetParent(skillGrid.transform);
						objItem.transform.localScale = Vector3.one;
						objItem.SetActive(true);

						if (isLock)
						{
							unlockSkillList.Add(objItem);
						}
						objSkillList.Add(objItem);

						SphereUnitInfoSkillListItem itemInfo = objItem.GetComponent<SphereUnitInfoSkillListItem>();
						itemInfo.Set(isLock, skillId, skillType, skillName, iconId, passiveAbilityParam.short_desc, passiveAbilityParam.rarity, 0);
					}
				}
			}
		}

		skillGrid.repositionNow = true;
	}

	/// <summary>
	/// For each given sphere, unlocks every still-locked item whose id and type equal the sphere's
	/// ability_id and ability_type; a sphere with no matching item changes nothing.
	/// </summary>
	public void UpdateSkillInfoObj(List<Sphere> _list)
	{
		foreach(Sphere sphere in _list)
		{
			foreach(GameObject objSkill in unlockSkillList)
			{
				SphereUnitInfoSkillListItem objSkillInfo = objSkill.GetComponent<SphereUnitInfoSkillListItem>();

				if (sphere.sphereData.ability_id == objSkillInfo.GetSkillId() &&
					sphere.sphereData.ability_type == objSkillInfo.GetSkillType())
				{
					objSkillInfo.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// Collects what learning would grant and totals the stat gains into the shared fields. Given a
	/// sphere, it takes that sphere plus every ancestor not yet learning, walking up to the root
	/// even past learned ones. Otherwise it copies _releaseSphere, which must then be non-null.
	/// Types 1 and 2 add a SkillInfo, and type 3 adds stat gains.
	/// </summary>
	private void SetupLearnParam(Sphere _sphere, List<Sphere> _releaseSphere = null)
	{
		List<Sphere> learnSpheres = new List<Sphere>();

		if (_sphere != null)
		{
			learnSpheres.Add(_sphere);

			Sphere root = _sphere;
			while(root.parentSphere != null)
			{
				// A chain C to B to A, where B is not learning and A is learning, yields the list
				// [C, B].
				if (root.parentSphere.isLearning == false) learnSpheres.Add(root.parentSphere);
				
				root = root.parentSphere;
			}
		}
		else
		{
			learnSpheres = new List<Sphere>(_releaseSphere);
		}

		learnSkills = new List<SkillInfo>();
		upHpValue = 0;
		upSpValue = 0;
		upPowValue = 0;
		upDefValue = 0;
		upIntValue = 0;
		upSpdValue = 0;
		addFrame = 0;

		foreach(Sphere sphere in learnSpheres)
		{
			if (sphere.sphereData.status_type == 1)
			{
				if (sphere.sphereData.ability_type == 1)
				{
					MasterSkill.Param skillParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(sphere.sphereData.ability_id);
					if (skillParam != null)
					{
						SkillInfo skillInfo = new SkillInfo();
						skillInfo.id = skillParam.skill_id;
						skillInfo.type = sphere.sphereData.ability_type;
						learnSkills.Add(skillInfo);
					}
				}
				else if (sphere.sphereData.ability_type == 2)
				{
					MasterPassiveAbility.Param passiveAbilityParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(sphere.sphereData.ability_id);
					if (passiveAbilityParam != null)
					{
						SkillInfo skillInfo = new SkillInfo();
						skillInfo.id = passiveAbilityParam.ability_id;
						skillInfo.type = sphere.sphereData.ability_type;
						learnSkills.Add(skillInfo);
					}
				}
				else if (sphere.sphereData.ability_type == 3)
				{
					MasterStatusAbility.Param statusAbilityParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility(sphere.sphereData.ability_id);
					if (statusAbilityParam != null)
					{			
						if (statusAbilityParam.hp > 0)
						{
							// up_type 1 adds the master value as a flat amount. Any other up_type
							// treats it as a percentage of the unit's base stat, rounded down: hp
							// 10 on a unit with hp 1234 gives floor(123.4) = 123. Only positive
							// master values are added.
							int value = (statusAbilityParam.up_type == 1) ? statusAbilityParam.hp : Mathf.FloorToInt(unit.hp * (statusAbilityParam.hp / 100f));
							upHpValue += value;
						}

						if (statusAbilityParam.sp > 0)
						{
							int value = (statusAbilityParam.up_type == 1) ? statusAbilityParam.sp : Mathf.FloorToInt(unit.sp * (statusAbilityParam.sp / 100f));
							upSpValue += value;
						}

						if (statusAbilityParam.power > 0)
						{
							int value = (statusAbilityParam.up_type == 1) ? statusAbilityParam.power : Mathf.FloorToInt(unit.power * (statusAbilityParam.power / 100f));
							upPowValue += value;
						}

						if (statusAbilityParam.intelligence > 0)
						{
							int value = (statusAbilityParam.up_type == 1) ? statusAbilityParam.intelligence : Mathf.FloorToInt(unit.intelligence * (statusAbilityParam.intelligence / 100f));
							upIntValue += value;
						}

						if (statusAbilityParam.defence > 0)
						{
							int value = (statusAbilityParam.up_type == 1) ? statusAbilityParam.defence : Mathf.FloorToInt(unit.defence * (statusAbilityParam.defence / 100f));
							upDefValue += value;
						}

						if (statusAbilityParam.speed > 0)
						{
							int value = (statusAbilityParam.up_type == 1) ? statusAbilityParam.speed : Mathf.FloorToInt(unit.speed * (statusAbilityParam.speed / 100f));
							upSpdValue += value;
						}
					}
				}
			}
			else
			{
				addFrame ++;
			}
		}
	}

	/// <summary>
	/// Previews learning one sphere: marks matching list items as selected, then shows the skill
	/// tab scrolled to the first match if any skill is gained, or else the status tab, and finally
	/// shows the gain labels.
	/// </summary>
	public void SetLearnSphere(Sphere _sphere)
	{
		SetupLearnParam(_sphere);

		// Stays -1 when no item matches, which scrolls the list to the top. Otherwise it is the
		// objSkillList index of the first matching item for the earliest learnSkills entry that
		// has one. This gives the selected sphere's own skill precedence over its ancestors'.
		int centerIndex = -1;
		foreach(SkillInfo learn in learnSkills)
		{
			int index = 0;
			foreach(GameObject objSkill in objSkillList)
			{
				SphereUnitInfoSkillListItem objSkillInfo = objSkill.GetComponent<SphereUnitInfoSkillListItem>();

				if (learn.id == objSkillInfo.GetSkillId() &&
					learn.type == objSkillInfo.GetSkillType())
				{
					objSkillInfo.LearnSelect();

					if (centerIndex == -1)
					{
						centerIndex = index;
					}
				}
				index ++;
			}
		}

		if (learnSkills.Count > 0)
		{
			ChangeTab(1);
			SkillScrollCenterOn(centerIndex);
		}
		else
		{
			ChangeTab(0);
		}

		// Both labels get the same total, and its sign picks which group is visible. Zero totals
		// leave their groups as they were, so ResetLearnSphere is what hides values from an
		// earlier preview.
		if (upHpValue != 0)
		{
			upHpGroup.SetActive(upHpValue > 0);
			downHpGroup.SetActive(upHpValue < 0);

			lblUpHp.text = upHpValue.ToString();
			lblDownHp.text = upHpValue.ToString();
		}

		if (upSpValue != 0)
		{
			upSpGroup.SetActive(upSpValue > 0);
			downSpGroup.SetActive(upSpValue < 0);

			lblUpSp.text = upSpValue.ToString();
			lblDownSp.text = upSpValue.ToString();
		}

		if (upPowValue != 0)
		{
			upPowGroup.SetActive(upPowValue > 0);
			downPowGroup.SetActive(upPowValue < 0);

			lblUpPow.text = upPowValue.ToString();
			lblDownPow.text = upPowValue.ToString();
		}

		if (upIntValue != 0)
		{
			upIntGroup.SetActive(upIntValue > 0);
			downIntGroup.SetActive(upIntValue < 0);

			lblUpInt.text = upIntValue.ToString();
			lblDownInt.text = upIntValue.ToString();
		}

		if (upDefValue != 0)
		{
			upDefGroup.SetActive(upDefValue > 0);
			downDefGroup.SetActive(upDefValue < 0);

			lblUpDef.text = upDefValue.ToString();
			lblDownDef.text = upDefValue.ToString();
		}

		if (upSpdValue != 0)
		{
			upSpdGroup.SetActive(upSpdValue > 0);
			downSpdGroup.SetActive(upSpdValue < 0);

			lblUpSpd.text = upSpdValue.ToString();
			lblDownSpd.text = upSpdValue.ToString();
		}
	}

	/// <summary>
	/// Undoes SetLearnSphere: hides every gain group and clears the selection on all list items.
	/// </summary>
	public void ResetLearnSphere()
	{
		upHpGroup.SetActive(false);
		upPowGroup.SetActive(false);
		upDefGroup.SetActive(false);
		upSpGroup.SetActive(false);
		upIntGroup.SetActive(false);
		upSpdGroup.SetActive(false);

		downHpGroup.SetActive(false);
		downPowGroup.SetActive(false);
		downDefGroup.SetActive(false);
		downSpGroup.SetActive(false);
		downIntGroup.SetActive(false);
		downSpdGroup.SetActive(false);

		foreach(GameObject objSkill in objSkillList)
		{
			SphereUnitInfoSkillListItem item = objSkill.GetComponent<SphereUnitInfoSkillListItem>();
			item.LearnUnselect();
		}
	}

	/// <summary>
	/// Same gathering and matching as SetLearnSphere, over spheres just learned, but plays each
	/// matching item's learn animation instead of selecting it.
	/// </summary>
	public void LearnSuccessEffect(List<Sphere> _spheres)
	{
		SetupLearnParam(null, _spheres);

		int centerIndex = -1;
		foreach(SkillInfo learn in learnSkills)
		{
			int index = 0;
			foreach(GameObject objSkill in objSkillList)
			{
				SphereUnitInfoSkillListItem objSkillInfo = objSkill.GetComponent<SphereUnitInfoSkillListItem>();

				if (learn.id == objSkillInfo.GetSkillId() &&
					learn.type == objSkillInfo.GetSkillType())
				{
					objSkillInfo.ShowLearnAnim();

					if (centerIndex == -1)
					{
						centerIndex = index;
					}
				}
				index ++;
			}
		}

		if (learnSkills.Count > 0)
		{
			ChangeTab(1);
			SkillScrollCenterOn(centerIndex);
		}
		else
		{
			ChangeTab(0);
		}

		// Stat labels pulse only when the status tab ended up shown, which happens only when no
		// skill was gained.
		if (tabType == 0)
		{
			if (upHpValue != 0)
			{
				ShowLearnLabelAnim(lblHp);
			}

			if (upSpValue != 0)
			{
				ShowLearnLabelAnim(lblSp);
			}

			if (upPowValue != 0)
			{
				ShowLearnLabelAnim(lblPow);
			}
			
			if (upIntValue != 0)
			{
				ShowLearnLabelAnim(lblInt);
			}
			
			if (upDefValue != 0)
			{
				ShowLearnLabelAnim(lblDef);
			}
			
			if (upSpdValue != 0)
			{
				ShowLearnLabelAnim(lblSpd);
			}
		}
	}

	/// <summary>
	/// Scales the label to 1.3 over 0.2 seconds, then back to 1 over 0.1 seconds. EventDelegate.Set
	/// replaces the handler list, so after scaling back the inner handler destroys the tween
	/// component ts.
	/// </summary>
	private void ShowLearnLabelAnim(UILabel _label)
	{
		TweenScale ts = TweenScale.Begin(_label.gameObject, 0.2f, new Vector3(1.3f, 1.3f, 1.0f));
		EventDelegate.Set(ts.onFinished, delegate() {
			TweenScale.Begin(_label.gameObject, 0.1f, new Vector3(1.0f, 1.0f, 1.0f));
			EventDelegate.Set(ts.onFinished, delegate() {
				Destroy(ts);
			});
		});
	}

	public void UpdateAcceInfo()
	{
		lblHp.text = accessory.Hp.ToString();
		lblSp.text = accessory.Sp.ToString();
		lblPow.text = accessory.Power.ToString();
		lblDef.text = accessory.Defence.ToString();
		lblInt.text = accessory.Intelligence.ToString();
		lblSpd.text = accessory.Speed.ToString();
	}

	/// <summary>
	/// Runs as a coroutine so the position can be set a frame later.
	/// </summary>
	private void SkillScrollCenterOn(int index)
	{
		StartCoroutine(IE_SkillScrollCenterOn(index));
	}

	private IEnumerator IE_SkillScrollCenterOn(int index)
	{
		// Waits one frame so the newly activated skill view and grid can update before the scroll
		// position is set.
		yield return null;

		int allCount = objSkillList.Count;
		// Rows are treated as 93 units tall. Index 0, or a list of two items or fewer, scrolls to
		// 0; index 1 gives 46.5. A middle index 2 gives 93 + 46.5 = 139.5, and the last of five
		// items, index 4, gives 93 * 3 = 279.
		float half_size_y = 46.5f;
		float pos_y = 0.0f;

		if (index > 0 && allCount > 2)
		{
			if (index == 1) pos_y = half_size_y;
			else if (index == allCount - 1) pos_y = half_size_y * 2 * (index - 1);
			else pos_y = half_size_y * 2 * (index - 1) + half_size_y;
		}

		Vector3 pos = skillScroll.transform.localPosition;
		pos.y = pos_y;
		skillScroll.transform.localPosition = pos;

		// The clip offset moves opposite to the panel's position, so the visible region shifts
		// along the list rather than moving with the panel.
		Vector2 co = skillScroll.panel.clipOffset;
		co.y = -pos.y;
		skillScroll.panel.clipOffset = co;

		skillScroll.UpdateScrollbars(false);
	}

	public void OnBtnStatus()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		
		ChangeTab(0);
	}

	public void OnBtnSkill()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		ChangeTab(1);
	}

	/// <summary>
	/// Shows one view and swaps each button pair: element 0 is visible for the inactive tab and
	/// element 1 for the active one, so each list needs two entries. Any type other than 0 means
	/// the skill tab, and asking for the current tab does nothing.
	/// </summary>
	private void ChangeTab(int _type)
	{
		if (_type == tabType) return;
		tabType = _type;

		if (tabType == 0)
		{
			btnStatus[0].SetActive(false);
			btnStatus[1].SetActive(true);
			btnSkill[0].SetActive(true);
			btnSkill[1].SetActive(false);
			statusView.SetActive(true);
			skillView.SetActive(false);
		}
		else
		{
			btnStatus[0].SetActive(true);
			btnStatus[1].SetActive(false);
			btnSkill[0].SetActive(false);
			btnSkill[1].SetActive(true);
			statusView.SetActive(false);
			skillView.SetActive(true);
		}
	}
}

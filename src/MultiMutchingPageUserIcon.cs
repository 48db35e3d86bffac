/*
 * Fills one player's entry on the matching page with name, unit level, HP, join number, element
 * icon and battle icon. SetIconInfo stores the user and unit. It shows the change button only for
 * the local user and the info button for others. It greys the icon when the local user's unit is
 * not the main formation leader. The icon stays transparent until SetUnitIcon loads the texture,
 * which happens only after ViewInit(true) has marked the entry active. The change button passes
 * the unit and user id to changeBtnCallback and sets the multiplayer equip return flags.
 */
using UnityEngine;

public class MultiMutchingPageUserIcon : MonoBehaviour {

	/// <summary>
	/// This array is indexed by the unit's element cast to int, so element values must lie in 0 to
	/// 6. The chosen entry is appended to the type_ prefix.
	/// </summary>
	private string[] attribute =
		new string[]{
		"nonAttribute",
		"fire",
		"water",
		"wind",
		"earth",
		"light",
		"dark"
	};

	public UILabel userName;
	public UILabel userLevel;
	public UILabel unitHp;
	public UILabel joinNumber;
	public UISprite attributeIcon;
	public UITexture iconTexture;
	public GameObject readyObject;
	private string bundleFolderName;
	public GameObject btnChange;
	public GameObject btnInfo;
	private MultiMatchingUserData mUserData;
	private UnitData mUnitData;
	private uint mUserId;
	private bool isActive;

	public System.Action<UnitData,uint> changeBtnCallback;
	/// <summary>
	/// Does nothing while the entry is hidden by ViewInit(false), so a hidden entry loads no
	/// texture.
	/// </summary>
	public void SetUnitIcon() {
		if (isActive) {
			iconTexture.alpha = 1.0f;
			bundleFolderName = AssetBundlePath.Unit + mUnitData.unitId.ToString();
			iconTexture.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleFolderName, "image_battle_icon");
		}
	}
	public void SetIconInfo(MultiMatchingUserData _userData, UnitData _unit, string name, string level, string unitId, int number, string userId, string unitUniqueId = "") {

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		mUserData = _userData;
		mUnitData = _unit;

		iconTexture.alpha = 0.0f;

		// userData.userId and userId both go through uint.Parse, which throws on a non-numeric
		// string.
		if (uint.Parse (_userData.userId) == gdm.UserId) {
			if (gdm.unitFormation.CheckMainFormationLeaderUnit(mUnitData.uniqueId) == false) {
				iconTexture.color = Color.gray;
			} else {
				iconTexture.color = Color.white;
			}
		} else {
			iconTexture.color= Color.white;
		}

		userName.text = name;
		userLevel.text = mUnitData.lv.ToString();
		unitHp.text = mUnitData.Hp.ToString();
		joinNumber.text = number.ToString();
		attributeIcon.spriteName = "type_" + attribute[(int)mUnitData.element];
		attributeIcon.gameObject.SetActive (true);

		mUserId = uint.Parse(userId);

		if (mUserId == gdm.UserId) {
			btnInfo.SetActive(false);
			btnChange.SetActive(true);
		} else {
			btnInfo.SetActive(true);
			btnChange.SetActive(false);
		}

		ViewInit (true);
	}

	public void UnitReadyed(bool isAct) {
		readyObject.SetActive (isAct);
	}


	public void ViewInit(bool isAct) {
		isActive = isAct;

		this.userName.gameObject.SetActive (isAct);
		this.userLevel.gameObject.SetActive (isAct);
		this.unitHp.gameObject.SetActive (isAct);
		this.joinNumber.gameObject.SetActive (isAct);
		this.attributeIcon.gameObject.SetActive (isAct);
		this.iconTexture.gameObject.SetActive (isAct);

		// Hiding also turns off both buttons and the ready marker. Showing leaves them unchanged,
		// because SetIconInfo sets the buttons itself.
		if (!isAct) {
			this.btnInfo.SetActive (isAct);
			this.btnChange.SetActive (isAct);
			this.readyObject.gameObject.SetActive (isAct);
		}
	}

	public void OnChangeButton() {
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		if (changeBtnCallback != null) {
			changeBtnCallback(mUnitData, mUserId );//* コールバック
		}
		//マルチ時の装備・アイテム変更時戻ってきたら終わる処理　を行わない命令
		gdm.isMultiEquip = true;
		gdm.unitInfoBackFlag = GameDataManager.UnitInfoBackFlag.MultiEquip;

	}

}

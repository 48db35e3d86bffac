/*
 * Drives the unit strengthening screen: it shows the selected unit and its chosen materials,
 * guards the buttons against double taps, and sends the upgrade to the server. The selection lives
 * in GameDataManager.upgradeMaterials, which is shared with the material select scene and with the
 * effect scene, and the effect scene copies and clears it. A POWER UP tap runs several checks and
 * a confirm dialog, then ConnectUpgrade builds the request and ConnectUpgradeUnit posts it. On
 * success, local gold, units and items are updated and the effect scene is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrengtheningSceneState : MonoBehaviour {

	public StrengtheningMaterialItem[] materials;
	public StrengtheningUnitInfo unitInfo;
	public UISprite imgStupCam;

	public GameObject resetButton;

	private GameDataManager gdm;
	public Fade fade;

	/// <summary>
	/// Set while a button action or request is in progress, and every button handler returns at
	/// once while it is true. Dialog callbacks, errors and the restriction response clear it.
	/// </summary>
	private bool isBtn = false;

	void Awake()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.UnitStrength);
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// selectしたセッション以外なら素材リストをクリアする
		if (SceneControl.OldScene != SceneType.UnitExpMaterialSelect) {
			if(gdm.upgradeMaterials != null) {
				gdm.upgradeMaterials.Clear();
			}
			if(gdm.upgradeMaterials == null) {
				gdm.upgradeMaterials = new List<UpgradeMaterial>();
			}
		}

		unitInfo.SetInfo(gdm.SelectUnit);

		List<string> bundleNames = new List<string> ();
		bundleNames.Add (AssetBundlePath.GetUnitPath (gdm.SelectUnit.unitId));
		// Only unit materials need a bundle here; item materials draw from the item atlas.
		foreach (UpgradeMaterial um in gdm.upgradeMaterials) {
			if (um.item_type == 1) {
				bundleNames.Add (AssetBundlePath.GetUnitPath (um.item_id));
			}
		}

		if (bundleNames.Count > 0) {
			AssetBundleManager.Instance.LoadAssetBundle (bundleNames.ToArray (), (bool _isSuccess, string _error) => {
				if (_isSuccess) {
					Debug.Log ("ロード成功");
					unitInfo.SetUnitImage (gdm.SelectUnit);

					int index = 0;
					// Fills the slots in selection order, so there must be at least as many slots
					// as materials.
					foreach (UpgradeMaterial um in gdm.upgradeMaterials) {
						materials [index].SetInfo (um);
						index++;
					}
				} else {
					Debug.Log ("ロード失敗 : " + _error);
				}
			});
		}

		// キャンペーン実施中であればアイコンを表示する
		if(gdm.tutorialProgress < GuideTutorial.Event.Adv_s031_GoBack) {
			imgStupCam.gameObject.SetActive(false);
		}
		else {
			// キャンペーン日以外での表示非表示判定を行わない
			int campaign = SingletonMonoBehaviour<GameDataManager>.Instance.GetUnitStrengthCampaign();
			if(campaign > 0) {
				imgStupCam.gameObject.SetActive(true);
				imgStupCam.spriteName = "stup_cam" + campaign;
			}
		}

		StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}
  
	void Start () {
		// The release button is dimmed and disabled when nothing is selected.
		if (gdm.upgradeMaterials.Count > 0) {
			resetButton.GetComponent<UIWidget>().alpha = 1f;
			resetButton.GetComponent<UIButton>().enabled = true;
		}
		else {
			resetButton.GetComponent<UIWidget>().alpha = 0.5f;
			resetButton.GetComponent<UIButton>().enabled = false;
		}
	}
	
	void Update () {
	}

	private IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		fade.SetFadeAlpha(1);
		yield return new WaitForSeconds(0.05f);
		fade.FadeIn(0.35f, null);
	}

	void ResetAllMaterialList()
	{
		foreach (StrengtheningMaterialItem item in materials) {
			item.ResetInfo();
		}
	}

	// 強化する
	void ConnectUpgrade()
	{
		ReqUpgradeUnit request = new ReqUpgradeUnit();
		request.user_id = gdm.UserId;
		request.target_unit_id = gdm.SelectUnit.uniqueId;
		request.material_items = new List<ReqUpgradeUnit.MaterialItem>();
		// Experience and price come from the values unitInfo holds for the current selection.
		request.give_exp = unitInfo.GetExp;
		request.need_price = unitInfo.NeedZeny;

		Debug.Log ("<color=yellow>unitInfo.GetExp</color>" + unitInfo.GetExp);
		Debug.Log ("<color=yellow>unitInfo.NeedZeny</color>" + unitInfo.NeedZeny);

		foreach (UpgradeMaterial um in gdm.upgradeMaterials) {
			ReqUpgradeUnit.MaterialItem m = new ReqUpgradeUnit.MaterialItem();
			m.item_type = um.item_type;
			m.unique_item_id = um.unique_item_id; 
			request.material_items.Add(m);
		}

		ConnectUpgradeUnit(request);
	}

	void ConnectUpgradeUnit (ReqUpgradeUnit request)
	{
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResUpgradeUnit>("upgrade_unit/upgrade/", () => {
			var json = JsonUtility.ToJson(request);
			return json;
		}, (ResUpgradeUnit _res) => {
			var statusCode = (NetworkErrorCheck.StatusCode)_res.status;
			// ユニットUPロック
			if((statusCode & NetworkErrorCheck.StatusCode.UnitStrengthStint) != 0) {
				Debug.Log("statusCode = 魔者強化制限");
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者強化制限", () => {return;});
				isBtn = false;
			}
			else {
				// Gold is deducted locally by the price computed on the client.
				gdm.user.data.gold -= unitInfo.NeedZeny;
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

				// 強化したレスポンスを保持しておく
				gdm.upgradeResponse = _res;

				// 魔者強化AD情報送信
				SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.UnitStrengthen);

				// お宝を持っていたら、新しい中身をBoxに加える
				if(_res.log.is_give_trust == 1) {
					gdm.abilityBox.AddTrustData(_res.log.trust.unique_id, _res.log.trust.ability_type, _res.log.trust.ability_id);
				}

				// Consumed materials are removed locally: units by unique id, other items by one
				// count per entry. The list itself is left for the effect scene to read.
				foreach (UpgradeMaterial um in gdm.upgradeMaterials) {
					if (um.item_type == 1) {
						gdm.userUnit.RemoveUnitData(um.unique_item_id);
					} else {
						gdm.itemBox.DecreaseItem (um.item_type, um.item_id, 1);
					}
				}
				// Forces the effect scene onto its unit branch.
				gdm.selectStrengthType = 0;
				
				fade.FadeOut(0.35f, () => {
					SceneControl.Load(SceneType.StrengtheningEffect, true);
				});
			}
		}, (ResStatus _error) => {
			isBtn = false;
			Debug.Log("error code" + _error.error.code + " | message " + _error.error.message);
		}, () => {
			// This callback sends the same request object again.
			ConnectUpgradeUnit(request);
		});
	}

	// 素材に Rare 星3以上が含まれているか確認
	bool CheckMaterialUnitRank()
	{
		// Only unit materials still found in the user's unit list are checked, and the first one
		// with rare 3 or more returns true.
		foreach (UpgradeMaterial um in gdm.upgradeMaterials) {
			if (um.item_type == 1) {
				UnitData ud = gdm.userUnit.GetUnitData(um.unique_item_id);
				if (ud != null) {
					if (ud.rare >= 3) {
						return true;
					}
				}
			}
		}
		return false;
	}

	// 戻るボタン押下
	public void BackButton()
	{
		if (isBtn) {
			return;
		}
		isBtn = true;

		// SE再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		fade.FadeOut(0.35f, () => {
			// The destination order is arena formation first, then direct unit entry, otherwise
			// the strengthening select scene; each flag is cleared when used.
			if(gdm.isArenaFormation) {
				gdm.isArenaFormation = false;
				SceneControl.Load(SceneType.ArenaTop, true);
			}
			else if(gdm.IsDirectUnit) {
				gdm.IsDirectUnit = false;
				SceneControl.Load(SceneType.Unit, true);
			}
			else {
				SceneControl.Load(SceneType.UnitStrengtheningSelect, true);
			}
		});
	}

	// 素材追加ボタン押下
	public void OnMaterialBtn()
	{
		if (isBtn) {
			return;
		}
		isBtn = true;

		// SE再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		fade.FadeOut(0.35f, () => {
			SceneControl.Load(SceneType.UnitExpMaterialSelect, true);
		});
	}

	// POWERUPボタン押下
	public void OnPowUpButton()
	{
		if (isBtn) {
			return;
		}
		isBtn = true;

		// SE再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// The checks run in order: enough gold, at least one material, then not already at max
		// level with trust 100 or more. Each failing dialog clears isBtn when it closes.
		if (gdm.user.data.gold < unitInfo.NeedZeny) {
			// スカイゼニー残高が足りなければ
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("スカイゼニーが足りません。", () => {
				isBtn = false;
			});
		} else if(gdm.upgradeMaterials.Count > 0) {
			// レベルが最大かつtrustが100%だったら
			if(gdm.SelectUnit.lv == gdm.SelectUnit.maxLv && gdm.SelectUnit.trust >= 100) {
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("これ以上強化することはできません。", () => {
					isBtn = false;
				});
				return;
			}

			string message = "強化を行いますか?";
			// The stronger warning is used when any unit material has rare 3 or more.
			if (CheckMaterialUnitRank()) {
				message = "星3以上の魔者が\n選択されています。\n\n強化を行いますか?\n※選択した素材は消滅します。";
			}

			SingletonMonoBehaviour<DialogManager>.Instance.Open(message, () => {
				ConnectUpgrade();
			}, () => {
				isBtn = false;
			});
		} else {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("素材が選択されていません。", () => {
				isBtn = false;
			});
		}
	}

	// RELEASEボタン押下
	public void OnSelectResetButton()
	{
		if (isBtn) {
			return;
		}
		isBtn = true;

		// SE再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		// Released at once because this action changes no scene and opens no dialog.
		isBtn = false;
		if(gdm.upgradeMaterials.Count <= 0) {
			return;
		}

		// Empties the slots and the shared list, then refreshes unitInfo for the selected unit.
		ResetAllMaterialList();
		gdm.upgradeMaterials.Clear();
		unitInfo.SetInfo (gdm.SelectUnit);
	}

}

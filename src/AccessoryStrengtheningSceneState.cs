/*
 * Runs the accessory strengthening screen: it shows the selected accessory and its chosen
 * materials, and sends the upgrade request. Material choices live in gdm.upgradeMaterials and
 * survive only a return from the material selection scene. After a confirmed upgrade, the success
 * callback deducts the cost, stores the response, removes the consumed materials from the player's
 * data and loads the strengthening effect scene. The isBtn flag blocks further taps while a
 * transition, dialog or request is pending.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AccessoryStrengtheningSceneState : MonoBehaviour 
{
    /// <summary>
    /// Material slots, filled in list order from gdm.upgradeMaterials, so there must be at least as
    /// many slots as materials.
    /// </summary>
    public StrengtheningMaterialItem[] materials;
    public StrengtheningAccessoryInfo acceInfo;
    public UISprite imgStupCamAcce;
	public GameObject resetButton;

	private GameDataManager gdm;
	public Fade fade;
    /// <summary>
    /// Set by each button handler and cleared when its dialog is dismissed or the request returns,
    /// so a double tap starts only one action.
    /// </summary>
    private bool isBtn;

    void Awake ()
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create (BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight (FooterType.ItemMenu);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo (HeaderFooterManager.HeaderTickerType.AcceStrength);

		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// 強化画面から来たなら素材情報はクリアしない
		if ( SceneControl.OldScene != SceneType.AccessoryExpMaterialSelect ){
			if( gdm.upgradeMaterials != null ){
				gdm.upgradeMaterials.Clear ();
			}

			if ( gdm.upgradeMaterials == null ){
				gdm.upgradeMaterials = new List<UpgradeMaterial>();
			}
			
		}
        acceInfo.SetInfo(gdm.SelectAcce);
        // The campaign badge stays hidden until the tutorial has passed the accessory
        // strengthening step; its sprite name ends with the campaign id, e.g. id 2 uses stup_cam2.
        if ((int)gdm.tutorialProgress < (int)TutorialProgress.AcceStrengthen) {
            imgStupCamAcce.gameObject.SetActive(false);
        }else {
            int campaignId = SingletonMonoBehaviour<GameDataManager>.Instance.GetAcceStrengthCampaign();
            if (campaignId > 0) {
                imgStupCamAcce.gameObject.SetActive(true);
                imgStupCamAcce.spriteName = "stup_cam" + campaignId;
            }
        }

        // Bundles for the target and each accessory material are loaded before any image is set;
        // materials of other types add no path.
        List<string> imagePaths = new List<string>();
        imagePaths.Add("Images/Accessory/mg_" + gdm.SelectAcce.accessoryId.ToString("D3"));
        foreach (UpgradeMaterial m in gdm.upgradeMaterials) {
            if (m.item_type == (int)SelectableItem.Type.Accessory) {
                    imagePaths.Add("Images/Accessory/mg_" + m.item_id.ToString("D3"));
            }
        }
        if (imagePaths.Count > 0) {
            AssetBundleManager.Instance.LoadAssetBundle(imagePaths.ToArray(), (_isSuccess, _error) => {
                if (_isSuccess) {
                    acceInfo.SetImage(gdm.SelectAcce);
                    // Slots are filled in material order, one per material.
                    int i = 0;
                    foreach (UpgradeMaterial m in gdm.upgradeMaterials) {
                        materials[i].SetInfoAcce(m);
                        i += 1;
                    }
                } else {
                    Debug.Log("ロード失敗 : " + _error);
                }
            });
        }
    }

	void Start () {
		// The reset button is dimmed and disabled when no material is chosen.
		if (gdm.upgradeMaterials.Count > 0) {
			resetButton.GetComponent<UIWidget> ().alpha = 1.0f;
			resetButton.GetComponent<UIButton>().enabled = true;
		} else {
			resetButton.GetComponent<UIWidget> ().alpha = 0.5f;
			resetButton.GetComponent<UIButton>().enabled = false;
		}
        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }

	void Update () {
	}

	IEnumerator IE_WaitToShowStartAnimAlpha()
	{
		fade.SetFadeAlpha (1);
		// 画面がロードするのを待ってからfadeInする
		yield return new WaitForSeconds (0.05f);
		fade.FadeIn (0.35f);
	}

	/// <summary>
	/// 強化サーバー接続
	/// </summary>
	void ConnectUpgrade(){
		// Builds the request from the selected accessory's unique id and one entry per material;
		// each material's unique_item_id goes into unique_accessory_id, whatever its type.
		ReqUpgradeAccessory request				= new ReqUpgradeAccessory ();
		request.user_id							= gdm.UserId;
		request.target_unique_accessory_id		= gdm.SelectAcce.uniqueId;	//uniqueId
		request.material_items					= new List<ReqUpgradeAccessory.MaterialItem> ();

		foreach (UpgradeMaterial m in gdm.upgradeMaterials) {
			ReqUpgradeAccessory.MaterialItem item	= new ReqUpgradeAccessory.MaterialItem (); 
			item.item_type							= m.item_type;			
			item.unique_accessory_id				= m.unique_item_id;
			request.material_items.Add (item);
		}						

		ConnectUpgradeAcce (request);
	}

    /// <summary>
    /// サーバー接続（魔具強化）
    /// </summary>
    void ConnectUpgradeAcce(ReqUpgradeAccessory request) {
        // Posts the request as JSON; the last callback sends the same request again.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResUpgradeAccessory>(
            "upgrade_accessory/upgrade/",
            () => JsonUtility.ToJson(request),
            (_res) => {
                NetworkErrorCheck.StatusCode status = (NetworkErrorCheck.StatusCode)_res.status;
                // status is a bit set; when the strengthening-limit bit is set, only a dialog is
                // shown and nothing is deducted or removed.
                if ((status & NetworkErrorCheck.StatusCode.AcceStrengthStint) != 0) {
                    Debug.Log("statusCode = 魔具強化制限");
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔具強化制限", () => { });
                }else {
                    // The cost is deducted locally using the info panel's current NeedZeny.
                    gdm.user.data.gold -= acceInfo.NeedZeny;
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny ();
                    // The result scene reads this stored response.
                    gdm.upgradeAcceResponse = _res;
                    gdm.UpdateAdjust(AdjustTokenType.AccessoryStrengthen);
                    if (_res.log.is_give_trust == 1) {
                        gdm.abilityBox.AddTrustData(_res.log.trust.unique_id, _res.log.trust.ability_type, _res.log.trust.ability_id);
                    }

                    // Consumed materials leave the local data: accessories are removed by unique
                    // id, other items lose one each.
                    foreach (UpgradeMaterial m in gdm.upgradeMaterials) {
                        if (m.item_type == (int)SelectableItem.Type.Accessory) {
                            gdm.userAccessory.RemoveData (m.unique_item_id);
                        } else {												//強化素材のとき
                            gdm.itemBox.DecreaseAcceUpgradeItem (m.item_id, 1);
                        }
					}
					gdm.selectStrengthType = 1;
					fade.FadeOut(0.35f, () => {
						SceneControl.Load (SceneType.StrengtheningEffect);
					});
                }
                // Cleared after both status branches; the error callback clears it too.
                isBtn = false;
            },
            (_error) => {
                isBtn = false;
                Debug.Log("error code" + _error.error.code + " | message " + _error.error.message);
            },
            () => {
                ConnectUpgradeAcce(request);
            }
        );
    }

    /// <summary>
    /// 全ての素材を未セットにする
    /// </summary>
    void ResetAllMaterialList() {
        foreach (StrengtheningMaterialItem im in materials) {
            im.ResetInfo();
        }
    }
	#region Event
    /// <summary>
    /// 戻る
    /// </summary>
    public void BackButton(){
        if (isBtn) {
            return;
        }
        isBtn = true;

		fade.FadeOut(0.35f, () => {
			SceneControl.Load (SceneType.AccessoryStrengtheningSelect);
		});
    }

	/// <summary>
	/// 素材を選択する画面に移る
	/// </summary>
	public void OnMaterialBtn(){
		if (isBtn ) {			
			return;
		}

		isBtn		= true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		fade.FadeOut(0.35f, () => {
			SceneControl.Load (SceneType.AccessoryExpMaterialSelect);
		});
	}

    /// <summary>
    /// 強化
    /// </summary>
    public void OnPowUpButton(){
        // isBtn stays set through the confirmation dialog and the request; each exit path clears
        // it.
        if (isBtn ) {
            return;
        }
        isBtn		= true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if (gdm.user.data.gold < acceInfo.NeedZeny) {												//ゼニーが足りないとき
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("スカイゼニーが足りません。", () => {
				isBtn = false;
			});
		} else if( gdm.upgradeMaterials.Count > 0 ){
			// Blocked only when both level and trust are at their limits, e.g. maximum level with
			// trust 80 can still be strengthened.
			if( gdm.SelectAcce.lv == gdm.SelectAcce.maxLv && gdm.SelectAcce.trust >= 100 ){
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("これ以上強化することはできません。", () => {
					isBtn = false;
				});		
				return;
			}

			string text = "強化を行いますか?";
			// The confirmation text warns when any accessory material has three or more stars, is
			// evolved, or both.
			bool rank = CheckMaterialAcceRank();
			bool evo = CheckMaterialAcceEvo();
			if (rank && evo) {
				text = "星3以上、進化済みの魔具が\n選択されています。\n\n強化を行いますか?\n※選択した素材は消滅します。";
			} else if (rank) {
				text = "星3以上の魔具が\n選択されています。\n\n強化を行いますか?\n※選択した素材は消滅します。";
			} else if (evo) {
				text = "進化済みの魔具が\n選択されています。\n\n強化を行いますか?\n選択した素材は消滅します。";
			}

			SingletonMonoBehaviour<DialogManager>.Instance.Open(text, () => {
				ConnectUpgrade ();
			}, () => {
				isBtn = false;
			});
		} else {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("素材が選択されていません。", () => {
				isBtn = false;
			});		
		}
    }

    /// <summary>
    /// True when any accessory material has rarity 3 or more; materials not found in the collection
    /// are skipped.
    /// </summary>
    private bool CheckMaterialAcceRank() {
        foreach (UpgradeMaterial m in gdm.upgradeMaterials) {
            if (m.item_type == (int)SelectableItem.Type.Accessory) {
                AccessoryData ad = gdm.userAccessory.GetAccessoryData (m.unique_item_id);
                if (ad != null && ad.rare >= 3) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool CheckMaterialAcceEvo() {
        foreach (UpgradeMaterial m in gdm.upgradeMaterials) {
            if (m.item_type == (int)SelectableItem.Type.Accessory) {
                AccessoryData ad = gdm.userAccessory.GetAccessoryData (m.unique_item_id);
                if (ad != null && ad.isEvo == true) {
                    return true;
                }
            }
        }
        return false;
    }

	/// <summary>
	/// リセットボタン
	/// </summary>
	public void OnSelectResetButton(){
        if (isBtn ) {
            return;
        }
        isBtn		= true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        isBtn = false;

        // With no material chosen there is nothing to reset.
        if (gdm.upgradeMaterials.Count <= 0) {            
			return;
		}

        // Slots, the shared list and the info panel are reset together so they stay consistent.
        ResetAllMaterialList();
        gdm.upgradeMaterials.Clear();
        acceInfo.SetInfo(gdm.SelectAcce);
    }
	#endregion

}

/*
 * Shows the evolution screen for the accessory held in GameDataManager.SelectAcce and sends the
 * evolution request. Awake reads that accessory and calls Set. Set loads the images, fills the
 * material slots and the level, rarity and cost labels, and records in isNotEvo and notMessage why
 * evolution is blocked. CreateMaterialAcceList picks owned, non-equipped accessories for each
 * material id, and ConnectEvolution sends them once the confirmation dialog from OnEvolution is
 * accepted. The shared isBtn flag stops further taps from the moment a button acts until a dialog
 * or a restricted response releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AccessoryEvolutionSceneState : MonoBehaviour
{

    /////////////////////////////////


    // INSPECTOR

    /////////////////////////////////

    //----- 進化魔具 -----
    [Header("----- 進化魔具 -----")]

    // アクセサリ画像
    public UITexture texAcce;

    //----- 進化素材 -----
	[Header("----- 進化素材 -----")]

    // 進化素材はこの3つのみ
    public AccessoryEvolutionMaterialItem[] materialItems;

    //----- ----- -----
    [Header("----- ----- -----")]

    // レベル
    public UILabel lblLv;

    // レベル上限
    public UILabel lblNowMaxLv;
    /// <summary>
    /// Shows the level cap after evolution, which Set takes from the accessory master's max_level
    /// rather than from acce.
    /// </summary>
    public UILabel lblAfterMaxLv;

    // スカイゼニー
    public UILabel lblNeedZeny;

    // レアリティ
    public UIGrid rareGrid;
    /// <summary>
    /// Star objects in display order; Set turns on the first acce.rare of them and turns off the
    /// rest.
    /// </summary>
    public List<GameObject> rareStars;



    /////////////////////////////////


    // PUBLIC VARIABLE

    /////////////////////////////////

    // 魔具データ
    public AccessoryData acce; // 進化先データ

    // データマネージャ
    GameDataManager gdm;

    // 進化可能かどうか
    bool isNotEvo = false;

    // 必要なゼニーの数
    int needZeny;

    // NGメッセージ
    string notMessage;

    // 素材リスト
    List<MasterEvolutionAccessoryMaterialMap.Param> materials;

    // 素材魔具リスト
    Dictionary<int, List<AccessoryData>> dicMaterialAcce;

    // 魔具ID
    List<int> acceIds;

    // 装備しているかどうか
    bool isEquip = false;

    
    /////////////////////////////////


    // INITIALIZE

    /////////////////////////////////

    void Awake()
    {

        // ヘッダー
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);

        // 戻るボタン
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);

        // フッター
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight(FooterType.ItemMenu);

        // 情報
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.AcceStrength);

        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        // Set reads acce straight away, so the selection scene must have stored an accessory here
        // before loading this scene.
        acce = gdm.SelectAcce;

        Set();

		StartCoroutine (IE_WaitToShowStartAnimAlpha ());

    }

    void Start()
    {
    }

    void Update()
    {
    }






    /////////////////////////////////


    // PUBLIC FUNCTION

    /////////////////////////////////


    // 開始時のアニメーション風演出
    public Fade fade; // フェード
    /// <summary>
    /// Covers the screen fully (alpha 1), waits 0.05 seconds, then fades in over 0.35 seconds.
    /// </summary>
    IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        fade.SetFadeAlpha (1);
        yield return new WaitForSeconds (0.05f);
        fade.FadeIn (0.35f, null);
    }


    // 表示セット
    void Set()
    {
		// An item_type of 2 marks a material row whose item_id is another accessory; any other
		// type is an item-box item, as the branches in ConnectEvolution show.
		materials = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceEvoMaterialList(acce.accessoryId);

		List<string> paths = new List<string>();
        // Ids are zero-padded to three digits, so accessory 7 loads Images/Accessory/mg_007; the
        // evolving accessory's image is the first entry in paths.
        paths.Add("Images/Accessory/mg_" + acce.accessoryId.ToString("D3"));

        foreach (MasterEvolutionAccessoryMaterialMap.Param p in materials)
            {
                if(p.item_type == 2)
                {
                    // acceIds is created only when an accessory material is found, so it stays
                    // null when there is none, and CreateMaterialAcceList then does nothing.
                    if (acceIds == null)
                    {
                        acceIds = new List<int>();
                    }
                    acceIds.Add(p.item_id);
                    paths.Add("Images/Accessory/mg_" + p.item_id.ToString("D3"));
                }
            }
        // The material slots and the material-count check are filled only inside this callback; on
        // failure only the error is logged, so no slot is set and no shortage is recorded.
        AssetBundleManager.Instance.LoadAssetBundle(paths.ToArray(), (_isSuccess, _error) =>
        {
            if (_isSuccess)
            {
                // アクセ
				string path = "Images/Accessory/mg_" + acce.accessoryId.ToString ("D3");
                string name = "mg_" + acce.accessoryId.ToString("D3");
                texAcce.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(path, name);

                //素材
				for(int i=0;i<materials.Count;i++)
				{
                    // Slots are matched to material rows by index, so materialItems needs at least
                    // materials.Count entries.
                    materialItems[i].Set(materials[i]);
                    // 素材チェック
                    if (!isNotEvo)
                    {
                        // hasCnt is read from the slot after its Set; needing 3 while owning 2
                        // blocks evolution, and the !isNotEvo guard keeps any reason already
                        // recorded.
                        if (materials[i].item_count > materialItems[i].hasCnt)
                        {
                            isNotEvo = true;
                            notMessage = "進化素材が足りません。";
                        }
                    }
				}
            }
            else
            {
                Debug.Log("Load Error : " + _error);
            }
        });


        // 素材魔具リスト作成
        CreateMaterialAcceList();


        // アクセマスタ
		MasterAccessory.Param acceMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory (acce.accessoryId);

        // Lv
        lblLv.text = "現在 Lv."+acce.lv+"/"+acce.maxLv;

        // 上限Lv
        lblNowMaxLv.text = "レベル上限 "+acce.maxLv;
        lblAfterMaxLv.text = "レベル上限 "+acceMaster.max_level;

        // レアリティ
		for(int i=0;i<acce.rare;i++)
        {
           // Example: rare 3 with five stars turns on stars 0 to 2 here and turns off stars 3 and
           // 4 in the next loop; repositionNow makes the grid lay out the visible stars again.
           rareStars[i].SetActive(true);
        }
		for(int i=acce.rare;i<rareStars.Count;i++)
        {
			rareStars[i].SetActive(false);
        }
        rareGrid.repositionNow = true;


        // 必要ゼニー
		needZeny = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceEvoPrice(acceMaster.rarity);
        // The price depends only on the master rarity; ConnectEvolution subtracts this same value
        // from local gold on success.
        lblNeedZeny.text = needZeny.ToString();

        // ゼニーチェック
        if (!isNotEvo)
        {
            // The zeny check is made only when no earlier reason has been recorded.
            if (needZeny > gdm.user.data.gold)
            {
                isNotEvo = true;
				notMessage = "スカイゼニーが足りません。";
            }
        }

        // LVチェック
        if (acce.maxLv > acce.lv)
        {
            // Evolution requires the accessory to be at its current cap, so lv 20 with maxLv 30 is
            // blocked; this check runs in every case, so its message replaces a zeny reason set
            // above.
            isNotEvo = true;
            notMessage = "レベルが足りません。";
        }
    }


    // 素材魔具リストをつくる
    void CreateMaterialAcceList()
    {
        if (acceIds == null)
        {
            return;
        }
        dicMaterialAcce = new Dictionary<int, List<AccessoryData>>();
        foreach (int id in acceIds)
        {
            // Only non-equipped copies with this id are candidates; sorting by lv and then exp
            // puts the weakest first, so (lv 1, exp 50), (lv 3), (lv 1, exp 10) becomes exp 10,
            // exp 50, lv 3.
            List<AccessoryData> list = gdm.userAccessory.GetListNonEquip(id);
            list.Sort((AccessoryData a, AccessoryData b) =>
            {
                int delta = a.lv - b.lv;
                return delta != 0 ? delta : a.exp - b.exp;
            });
            // Dictionary.Add throws on a duplicate key, so each accessory material id may appear
            // only once in acceIds.
            dicMaterialAcce.Add(id,list);
        }
    }

        
    // 進化
    void ConnectEvolution()
    {
        
        ReqEvoAcce request = new ReqEvoAcce ();
        request.user_id = gdm.UserId;
        request.target_unique_accessory_id = acce.uniqueId;
        request.accessory_ids_for_material = new List<int> ();
        // For each accessory material, the first item_count copies from the sorted list are sent,
        // so with item_count 2 and three candidates the two lowest go; a shorter list sends all it
        // has.
        foreach (MasterEvolutionAccessoryMaterialMap.Param p in materials) {
            if (p.item_type == 2) {
                int cnt = 0;
                foreach (AccessoryData a in dicMaterialAcce[p.item_id]) {
                    request.accessory_ids_for_material.Add (a.uniqueId);
                    cnt++;
                    if (p.item_count == cnt) {
                        break;
                    }
                }

            }
        };

        // The request is serialized inside this builder; the last callback calls ConnectEvolution
        // again, which rebuilds the request from the same fields.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResEvoAcce>("evolution_accessory/execute/", () =>
            {
                return JsonUtility.ToJson(request);
            }, _res =>
            {
            NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
            // status is tested as a bit flag; when the restriction bit is set, local data stays
            // unchanged and isBtn is released so the user can act again.
            if ((statusCode & NetworkErrorCheck.StatusCode.AcceEvolutionStint) != 0)
            {
                Debug.Log("statusCode = 魔具進化制限");
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle
                    ("魔具進化制限",
                    ()=>{
                    });
                isBtn = false;
            }
            else
            {
                    // Local data is brought into line with the server's result: gold drops by
                    // needZeny, acce takes the returned data, and the consumed accessories and
                    // items are removed.
                    gdm.user.data.gold -= needZeny;
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
                    acce.Evolution(_res.accessory);

					foreach(MasterEvolutionAccessoryMaterialMap.Param p in materials)
					{
						// 素材魔具
						if(p.item_type == 2)
						{
							foreach (int i in request.accessory_ids_for_material)
							{
                                gdm.userAccessory.RemoveData(i);
							}
						}
                        // 素材アイテム
                        else
                        {
							// Item-box materials are reduced by the same item_count the master row
							// demanded.
							gdm.itemBox.DecreaseAcceEvoMaterialCnt(p.item_id, p.item_count);
                        }
					}

					// 魔具進化トークン更新
					gdm.UpdateAdjust(AdjustTokenType.AccessoryEvolution);

                    gdm.accessorySphereData.AddDataEvolution(request.target_unique_accessory_id);

                    // isBtn stays true through this fade, so no button acts before the effect
                    // scene loads.
                    gdm.selectEvolutionType = 1;

                    fade.FadeOut (0.35f, () => {
                        SceneControl.Load (SceneType.EvolutionEffect, true);
                    });

            }

        }, _error =>
            {
            }, () =>
            {
                ConnectEvolution();
            });

    }


    /////////////////////////////////


    // PRIVATE FUNCTION

    /////////////////////////////////

    // 戻るボタン
    bool isBtn = false;
    /// <summary>
    /// isBtn is not reset here because the scene is replaced once the fade ends.
    /// </summary>
    public void BackButton()
    {
        if (isBtn) return;
        isBtn = true;

        fade.FadeOut (0.35f, () => {
            SceneControl.Load (SceneType.AccessoryEvolutionSelect, true);
        });
    }

    // 進化ボタン
    public void OnEvolution()
    {
        if (isBtn) return;
        isBtn = true;

        // When evolution is blocked, notMessage is shown and isBtn is released as the dialog
        // closes; otherwise the confirmation calls ConnectEvolution on yes and releases isBtn on
        // no.
        if (isNotEvo)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
            notMessage,
                () =>
                {
                    isBtn = false;
                }
            );
        }
        else
        {
            SingletonMonoBehaviour<DialogManager>.Instance.Open(
				"進化を行いますか?",
            () =>
            {
                ConnectEvolution();
            }, () =>
            {
                isBtn = false;
            });
        }
    }


}

/*
 * Fills an evolution preview screen for the unit held in GameDataManager.SelectUnit and runs the
 * evolution request. SetUnitInfo reads master data and shows the current unit's stats and stars
 * beside the evolved unit's level-1 stats and stars. It then decides whether evolution is blocked
 * and keeps one reason message. It also loads the image bundles and material widgets, and sorts
 * the player's unequipped material units. OnEvolutionBtn shows either that reason or a confirm
 * dialog, and EvolutionConnect posts the request. On success it deducts materials and gold locally
 * and then moves to the effect scene. One isBtn flag blocks input while a dialog, request or scene
 * change is pending.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UnitEvolutionSceneState : MonoBehaviour
{
    public int              unitId;
    [Header("----- Before -----")]
    public UITexture        imgBeforeUnit;
    public UISprite         imgBeforeType;
	public UILabel          lblBeforeLv;
    public UILabel          lblBeforeMaxLv;
	public UILabel          lblBeforeHp;
	public UILabel          lblBeforeSp;
	public UILabel          lblBeforeAtk;
	public UILabel          lblBeforeDef;
	public UILabel          lblBeforeMgi;
	public UILabel          lblBeforeSpd;
    public UIGrid           rareBeforeGrid;
    public List<GameObject> beforeRares;
    [Header("----- After -----")]
    public UITexture        imgAfterUnit;
    public UISprite         imgAfterType;
    public UILabel          lblAfterLv;
    public UILabel          lblAfterMaxLv;
    public UILabel          lblAfterHp;
    public UILabel          lblAfterSp;
    public UILabel          lblAfterAtk;
    public UILabel          lblAfterDef;
    public UILabel          lblAfterMgi;
    public UILabel          lblAfterSpd;
    public UIGrid           rareAfterGrid;
    public List<GameObject> afterRares;
    [Header("----- 進化素材 -----")]
    public UnitEvolutionMaterialItem[] materials;
    [Header("----- ----- -----")]
    public UILabel          lblNeedZeny;
    public UILabel          lblNotEvolution;
    public Animation        animArrow;
    private GameDataManager gdm;
    private UnitData unit;
    private int needZeny = 0;
    private bool isNotEvo = false;
    private string notMessage;
    /// <summary>
    /// Material entries for this unit's evolution, loaded in SetUnitInfo; EvolutionConnect and the
    /// bundle callback read them again in the same order.
    /// </summary>
    private List<MasterEvolutionUnitMaterialMap.Param> materialMaps;
    /// <summary>
    /// Maps each unit-type material id to the player's unequipped units of that id, sorted lowest
    /// level first; stays null when no entry has item_type 1.
    /// </summary>
    private Dictionary<int, List<UnitData>> dicMaterialUnit;
    private List<int> unitIds;
    public Fade fade;
    /// <summary>
    /// Input lock shared by the back and evolve buttons; set on press and cleared only by dialog,
    /// cancel or error callbacks.
    /// </summary>
    private bool isBtn;

	void Awake()
    {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        HeaderFooterManager header = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
        header.SetBackButton(BackButton);
        header.DisplayHf(true);
	}

	void Start ()
    {
        unit = gdm.SelectUnit;
        unitId = unit.unitId;
        SetUnitInfo();
        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }

	void Update ()
	{
	}

    private IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // Starts fully covered and fades in after a short wait, so the screen is not seen before
        // SetUnitInfo has filled it.
        fade.SetFadeAlpha(1f);
        yield return new WaitForSeconds(0.05f);
        fade.FadeIn(0.35f);
    }

    public void SetUnitInfo()
    {
        materialMaps = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvolutionUnitMaterialMapList(unit.unitId);
        List<string> bundleNames = new List<string>();
        // The "cannot evolve" label is hidden only when the unit is at max level.
        if (unit.lv == unit.maxLv)
        {
            lblNotEvolution.gameObject.SetActive(false);
        }
        MasterEvolutionUnitMap.Param evoMap = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvolutionUnitMap(unit.unitId);
        MasterUnit.Param evoUnit = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(evoMap.evolution_unit_id);
        List<MasterUnit.Param> mus = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId(evoUnit.group_id);
        // The number of star slots shown for the evolved unit comes from the rarity of the third
        // unit in its group, not from the evolved unit itself; mus must hold at least three
        // entries.
        int index = mus[2].rarity;
        imgBeforeType.spriteName = "element_" + (int)unit.element;
        lblBeforeLv.text = unit.lv.ToString();
        lblBeforeMaxLv.text = "/" + unit.maxLv;
        lblBeforeHp.text = unit.Hp.ToString();
        lblBeforeSp.text = unit.Sp.ToString();
        lblBeforeAtk.text = unit.Power.ToString();
        lblBeforeDef.text = unit.Defence.ToString();
        lblBeforeMgi.text = unit.Intelligence.ToString();
        lblBeforeSpd.text = unit.Speed.ToString();
        // Activates one slot per possible rarity and fills the first rare of them; e.g. max_rarity
        // 5 and rare 3 give slots 0-2 filled, 3-4 as backs and the rest hidden. beforeRares must
        // hold at least max_rarity objects.
        for (int i = 0; i < unit.max_rarity; i++)
        {
            GameObject o = beforeRares[i];
            o.SetActive(true);
            if (i < unit.rare)
            {
                o.GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                o.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }
        for (int i = unit.max_rarity; i < beforeRares.Count; i++ )
        {
            GameObject o = beforeRares[i];
            o.SetActive(false);
        }
        rareBeforeGrid.repositionNow = true;
        // Blocking reasons are checked in a fixed order (level, then gold, then materials), and
        // each later check runs only while isNotEvo is still false, so notMessage keeps the first
        // reason found.
        if(unit.maxLv != unit.lv)
        {
            isNotEvo = true;
            notMessage = "レベルが足りません。";
        }
        imgAfterType.spriteName = "element_" + evoUnit.elements;
        // The evolved unit is previewed at level 1, so its minimum stats are shown.
        lblAfterLv.text = "1";
        lblAfterMaxLv.text = "/" + evoUnit.max_level;
        lblAfterHp.text = evoUnit.min_hp.ToString();
        lblAfterSp.text = evoUnit.min_sp.ToString();
        lblAfterAtk.text = evoUnit.min_power.ToString();
        lblAfterDef.text = evoUnit.min_defence.ToString();
        lblAfterMgi.text = evoUnit.min_intelligence.ToString();
        lblAfterSpd.text = evoUnit.min_speed.ToString();
        for (int i = 0; i < index; i++)
        {
            GameObject o = afterRares[i];
            o.SetActive(true);
            if (i < evoUnit.rarity)
            {
                o.GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                o.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }
        for (int i = index; i < afterRares.Count; i++)
        {
            GameObject o = afterRares[i];
            o.SetActive(false);
        }
        rareAfterGrid.repositionNow = true;
        // The price depends only on the evolved unit's rarity.
        needZeny = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitEvoPrice(evoUnit.rarity);
        lblNeedZeny.text = needZeny.ToString();
        if(!isNotEvo && needZeny > gdm.user.data.gold)
        {
            isNotEvo = true;
            notMessage = "スカイゼニーが足りません。";
        }
        // The current unit's bundle must stay at index 0 and the evolved unit's at index 1; the
        // load callback reads them by those positions.
        bundleNames.Add(AssetBundlePath.Unit + unit.unitId.ToString());
        bundleNames.Add(AssetBundlePath.Unit + evoMap.evolution_unit_id.ToString());
        foreach (MasterEvolutionUnitMaterialMap.Param p in materialMaps)
        {
            // Only item_type 1 entries are units: their ids feed CreateMaterialUnitList and their
            // bundles are queued once each. Other types are plain items, handled later by the
            // material widgets.
            if(p.item_type == 1)
            {
                if (unitIds == null)
                {
                    unitIds = new List<int>();
                }
                unitIds.Add(p.item_id);
                string bundleName = AssetBundlePath.Unit + p.item_id.ToString();
                if(!bundleNames.Contains(bundleName))
                {
                    bundleNames.Add(bundleName);
                }
            }
        }
        // Runs before the asynchronous load so dicMaterialUnit exists by the time the player can
        // press evolve.
        CreateMaterialUnitList();
        AssetBundleManager.Instance.LoadAssetBundle(bundleNames.ToArray(), (_isSuccess, _error) =>
        {
            if (_isSuccess)
            {
                imgBeforeUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleNames[0], "image_full");
                imgAfterUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleNames[1], "image_full");
                // The evolved unit's image is drawn in black unless the player's guide already
                // records that unit.
                if(gdm.userGuide.IsUnitGuide(evoMap.evolution_unit_id))
                {
                    imgAfterUnit.color = Color.white;
                }
                else
                {
                    imgAfterUnit.color = Color.black;
                }

                animArrow.Play();
                int evoCnt = 0;
                // Each material entry fills the widget at the same position, so materials needs at
                // least as many slots as materialMaps has entries. The material check runs only
                // after the bundles load; a press before that sees only the level and gold checks.
                foreach (MasterEvolutionUnitMaterialMap.Param p in materialMaps)
                {
                    materials[evoCnt].Set(p);
                    if (!isNotEvo && p.item_count > materials[evoCnt].hasCnt)
                    {
                        isNotEvo = true;
                        notMessage = "進化素材が足りません。";
                    }
                    evoCnt++;
                }
            }
            else
            {
                Debug.Log("<color=red>AssetBundle Load Error : </color>" + _error);
            }
        });

    }

    private void CreateMaterialUnitList()
    {
        if(unitIds == null)
        {
            return;
        }
        dicMaterialUnit = new Dictionary<int, List<UnitData>>();
        foreach (int id in unitIds)
        {
            // The comparer orders by level, then by exp, ascending. EvolutionConnect takes units
            // from the front, so the lowest-level copies are used first.
            List<UnitData> list = gdm.userUnit.GetListNonEquip(id);
            list.Sort((UnitData a, UnitData b) =>
            {
                int dif = a.lv - b.lv;
                if (dif != 0)
                {
                    return dif;
                }
                else
                {
                    return (int)(a.exp - b.exp);
                }
            });
            dicMaterialUnit.Add(id, list);
        }
    }

    public void BackButton()
    {
        if (isBtn)
        {
            return;
        }
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
        fade.FadeOut(0.35f, () =>
        {
            // Returns to the unit scene or to the selection list, depending on which screen opened
            // this one.
            if (SingletonMonoBehaviour<GameDataManager>.Instance.IsDirectUnit)
            {
                SceneControl.Load(SceneType.Unit);
            }
            else
            {
                SceneControl.Load(SceneType.UnitEvolutionSelect);
            }
        });
    }

    public void OnEvolutionBtn()
    {
        if (isBtn)
        {
            return;
        }
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // When blocked, only a message is shown and closing it unlocks input. On confirm the lock
        // stays set while the request is in flight; on cancel it is cleared.
        if (isNotEvo)
        {
            // 進化できないメッセージ表示
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(notMessage, () =>
            {
                isBtn = false;
            });
        }
        else
        {
            SingletonMonoBehaviour<DialogManager>.Instance.Open("進化を行いますか?", () =>{
                EvolutionConnect();
            }, () =>
            {
                isBtn = false;
            });
        }
    }

    private void EvolutionConnect()
    {
        // Local copy of the same singleton; it shadows the field.
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        // サーバーに進化情報を投げて情報を返してもらう
        ReqEvolutionUnit request = new ReqEvolutionUnit();
        request.user_id = gdm.UserId;
        request.target_unique_unit_id = unit.uniqueId;
        request.unit_ids_for_material = new List<int>();
        // For each unit material, takes the first item_count ids from its sorted list; e.g.
        // item_count 2 with levels [1, 3, 10] sends the level 1 and 3 units. If fewer units are
        // owned, all of them are sent.
        foreach (MasterEvolutionUnitMaterialMap.Param p in materialMaps)
        {
            if(p.item_type == 1)
            {
                int count = 0;
                foreach (UnitData u in dicMaterialUnit[p.item_id])
                {
                    request.unit_ids_for_material.Add(u.uniqueId);
                    count ++;
                    if (p.item_count == count)
                    {
                        break;
                    }
                }
            }
        }
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResEvolutionUnit>("evolution_unit/execute/",
            () =>
            {
                return JsonUtility.ToJson(request);
            },
            (_res) =>
            {
                NetworkErrorCheck.StatusCode sc = (NetworkErrorCheck.StatusCode)_res.status;
                // The status is tested as a bit flag. When the evolution-limit bit is set, nothing
                // is deducted locally and input is unlocked when the popup closes.
                if ((sc & NetworkErrorCheck.StatusCode.UnitEvolutionStint) != 0)
                {
                    // エラーが発生したかの判別をとる
                    Debug.Log("statusCode = 魔者進化制限");

                    // ポップアップを出す
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者進化制限", () =>
                    {
                        isBtn = false;
                    });
                }
                else
                {

                    // 成功したら素材を削除しゴールドを引く
                    foreach (MasterEvolutionUnitMaterialMap.Param p in materialMaps)
                    {
                        if (p.item_type == 1)
                        {
                            foreach (int uniqueId in request.unit_ids_for_material)
                            {
                                gdm.userUnit.RemoveUnitData(uniqueId);
                            }
                        }
                        else
                        {
                            gdm.itemBox.DecreaseUnitEvoMaterialCnt(p.item_id, p.item_count);
                        }
                    }
                    gdm.user.data.gold -= needZeny;
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
                    SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.UnitEvolution);
                    //情報を格納し、動かす前にリセット
                    gdm.selectEvolutionType = 0;
                    // The pre-evolution unit and the response are stored on GameDataManager before
                    // the scene change; they are read there after this scene unloads.
                    gdm.beforeEvolutionUnitData = gdm.SelectUnit;
                    gdm.evolutionUnitResponse = _res;
                    fade.FadeOut(0.35f, () =>
                    {
                        SceneControl.Load(SceneType.EvolutionEffect);
                    });
                }
            },
            (_error) =>
            {
                // Errors re-enable the buttons here and the evolution limit when its dialog
                // closes; on success the flag stays set while the scene changes.
                isBtn = false;
            },
            () =>
            {
                // The last callback calls EvolutionConnect again, which rebuilds the request from
                // the current data before posting.
                EvolutionConnect();
            });
    }
}

/*
 * Fills the unit-upgrade preview panel from a UnitData and the material list held by
 * GameDataManager. SetUnitImage loads the unit's full image from its asset bundle. SetInfo adds up
 * the experience the chosen materials would give, works out the gold cost, and shows the current
 * stats, rarity stars and trust gain. If materials are chosen and the unit is below its max level,
 * it then builds a temporary UnitData at the predicted level. That unit supplies the new level,
 * the exp gauge and the rise or fall of each stat. GetExp and NeedZeny return the totals from the
 * last SetInfo call and read zero before the first one.
 */
using UnityEngine;

/// <summary>
/// ユニット強化 ステータス表示
/// </summary>
public class StrengtheningUnitInfo : MonoBehaviour {

    //ユニットテクスチャ
    public UITexture unitTex;
    //Exp Bar
    public UISprite imgExpBar;
    /// <summary>
    /// Second gauge for the predicted experience after the upgrade; SetInfo resets its x scale to 0
    /// and stretches it only when a prediction is made.
    /// </summary>
    public UISprite imgExpBarLvUp;
    public UISprite imgElement;

    [HeaderAttribute("----- 現在のステータス -----")]
    public UILabel lblLv;
    public UILabel lblMaxLv;
    public UILabel lblExp;
    public UILabel lblHp;
    public UILabel lblAtk;
    public UILabel lblDef;
    public UILabel lblSp;
    public UILabel lblMgi;
    public UILabel lblSpd;

    [HeaderAttribute("----- Up後のステータス -----")]
    //HP
    public GameObject upHp;
    public UILabel lblUpHp;
    //Atk
    public GameObject upAtk;
    public UILabel lblUpAtk;
    //Def
    public GameObject upDef;
    public UILabel lblUpDef;
    //Sp
    public GameObject upSp;
    public UILabel lblUpSp;
    //Mgi
    public GameObject upMgi;
    public UILabel lblUpMgi;
    //Spd
    public GameObject upSpd;
    public UILabel lblUpSpd;

    [HeaderAttribute("----- Down後のステータス -----")]
    //HP
    public GameObject downHp;
    public UILabel lblDownHp;
    //Atk
    public GameObject downAtk;
    public UILabel lblDownAtk;
    //Def
    public GameObject downDef;
    public UILabel lblDownDef;
    //Sp
    public GameObject downSp;
    public UILabel lblDownSp;
    //Mgi
    public GameObject downMgi;
    public UILabel lblDownMgi;
    //Spd
    public GameObject downSpd;
    public UILabel lblDownSpd;

    //信頼度
    public UILabel lblTrust;
    /// <summary>
    /// Shown only when the trust gain computed in SetInfo is above zero.
    /// </summary>
    public GameObject upTrust;
    public UILabel lblUpTrust;

    //獲得経験値
    public UILabel lblGetExp;
    //ゴールド
    public UILabel lblGold;


    //レアリティ関連
    public UIGrid gridRare;
    /// <summary>
    /// Must hold at least max_rarity entries, since SetInfo indexes it up to max_rarity - 1 before
    /// hiding the rest.
    /// </summary>
    public GameObject[] rareStars;
    /// <summary>
    /// Experience total from the last SetInfo call.
    /// </summary>
    public int GetExp
    {
        get { return getExp; }
    }
    /// <summary>
    /// Gold cost from the last SetInfo call.
    /// </summary>
    public int NeedZeny
    {
        get { return needZeny; }
    }

    private GameDataManager gdm;
    /// <summary> 獲得経験値量 </summary>
    private int getExp;
    /// <summary> 必要ゼニー </summary>
    private int needZeny;

    void Awake()
    {

    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    //ユニットテクスチャセット
    public void SetUnitImage(UnitData _unit)
    {
        // The unit id selects the bundle path, and the texture named "image_full" is taken from
        // it.
        string tmp_path = AssetBundlePath.GetUnitPath(_unit.unitId);
        unitTex.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(tmp_path, "image_full");
    }
    //強化上のステータス表示
    public void SetInfo(UnitData _unit)
    {
        // Cached because upgradeMaterials on this same instance is walked twice below, once for
        // experience and once for trust.
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        // The target unit's master row, passed with each material unit's master row and level to
        // GetStrengthExpUnit.
        MasterUnit.Param unitMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(_unit.unitId);

        //属性
        imgElement.spriteName = "element_" + _unit.element;

        //獲得経験値
        getExp = 0;
        // Both totals are reset so repeated calls do not accumulate across material changes.
        needZeny = 0;
        // item_type 1 is a unit material, 18 a trust item, and any other type is treated as an
        // experience material; a material whose master row is not found adds nothing.
        foreach (UpgradeMaterial mat in gdm.upgradeMaterials)
        {
            if (mat.item_type == 1)//素材がユニットだったら
            {
                MasterUnit.Param matUnitMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(mat.item_id);
                if (matUnitMaster != null)
                {
                    getExp += SingletonMonoBehaviour<MasterDataManager>.Instance.GetStrengthExpUnit(unitMaster, matUnitMaster, mat.lv);
                }
            }
            else if (mat.item_type == 18)
            {
                // Type 18 items add nothing to the experience total; their value is counted in the
                // trust loop further down.
                MasterUpgradedTrustItemForUnit.Param itemMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(mat.item_id);
                if (itemMaster != null)
                {
                }
            }
            else//素材が経験値素材だったら
            {
                // Any other item type adds its master value as flat experience.
                MasterExperienceMaterial.Param expMatMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetExpMaterial(mat.item_id);
                if (expMatMaster != null)
                {
                    getExp += expMatMaster.value;
                }
            }
        }

        //必要ゼニー
        int zenyRate = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCompSaleBasePrice(1);
        // Cost is level × rate × material count. For example, level 10, a rate of 100 and 3
        // materials give 3000, and an empty list gives 0.
        needZeny = _unit.lv * zenyRate * gdm.upgradeMaterials.Count;

        //ライブラリ（テキストラベル）に反映
        lblGetExp.text = getExp.ToString();
        lblGold.text = needZeny.ToString();

        // Stored experience plus the gain, compared below against each level's cumulative
        // threshold. For example, exp 1200 plus 300 gained gives 1500.
        int currentTotalExp = (int)_unit.exp + getExp;

        lblLv.text = _unit.lv.ToString();
        lblMaxLv.text = "/" + _unit.maxLv;

        //現在ステータス表示
        lblHp.text = _unit.Hp.ToString();
        lblAtk.text = _unit.Power.ToString();
        lblDef.text = _unit.Defence.ToString();
        lblSp.text = _unit.Sp.ToString();
        lblMgi.text = _unit.Intelligence.ToString();
        lblSpd.text = _unit.Speed.ToString();

        //信頼度
        lblTrust.text = _unit.trust.ToString("F1") + "%";

        //強化後ステータス上下分非表示
        upHp.SetActive(false);
        // All up and down markers are hidden first so only the ones set by the prediction below
        // appear; the max-level early return leaves them all hidden.
        upSp.SetActive(false);
        upAtk.SetActive(false);
        upDef.SetActive(false);
        upMgi.SetActive(false);
        upSpd.SetActive(false);
        upTrust.SetActive(false);
        //強化後ステータス上下分非表示
        downHp.SetActive(false);
        downSp.SetActive(false);
        downAtk.SetActive(false);
        downDef.SetActive(false);
        downMgi.SetActive(false);
        downSpd.SetActive(false);

        //レアリティ処理
        //レアリティに応じて星表示数
        for ( var i = 0 ; i < _unit.max_rarity ; i++ )
        {
            // Stars up to max_rarity are shown, filled for indices below rare and using the back
            // sprite otherwise. For example, max_rarity 5 and rare 3 give three filled stars and
            // two back stars.
            var rareStar = rareStars[i] ;
            rareStar.SetActive( true ) ;

            //レアリティに応じて星表示数
            if ( i < _unit.rare ) rareStar.GetComponent<UISprite>().spriteName = "chr_rarity_star" ;
            else rareStar.GetComponent<UISprite>().spriteName = "chr_rarity_star_back" ;
        }

        //レアリティ最大値を超えた分、星を非表示にする
        for ( var i = _unit.max_rarity ; i < rareStars.Length ; i++ )
        {
            // Any star slots beyond max_rarity are hidden.
            var rareStar = rareStars[i] ;
            rareStar.SetActive( false ) ;
        }

        //レアリティ星グリッドを更新
        gridRare.repositionNow = true;

        //経験値表示
        lblExp.text = _unit.MathNextLvExp().ToString();

        //現在の経験地バー
        float expGauge = _unit.MathNextLvExpPer(false);
        // Shows the current gauge and empties the level-up gauge, which the prediction below may
        // fill.
        imgExpBar.transform.localScale = new Vector3(expGauge, 1f, 1f);
        imgExpBarLvUp.transform.localScale = new Vector3(0f, 1f, 1f);

        //信頼度上昇値表示
        float trustUp = 0f;
        // Trust is only predicted while the unit is below 100. A unit material counts only if it
        // shares the target's groupId and its own trust is below 100, and it then adds its trust
        // plus 5, so a material at 20 adds 25. A type 18 item adds its value only when range_type
        // is 1.
        if (_unit.trust < 100f)
        {
            foreach (UpgradeMaterial mat in gdm.upgradeMaterials)
            {
                if (mat.item_type == 1)//素材がユニットだったら
                {
                    // Unit materials are looked up by unique_item_id in the player's own units,
                    // and a material that is not found adds nothing.
                    UnitData matUnit = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.GetUnitData(mat.unique_item_id);
                    if (matUnit != null)
                    {
                        if (matUnit.trust >= 100f)
                        {
                            continue;
                        }
                        if (_unit.groupId == matUnit.groupId)
                        {
                            trustUp += matUnit.trust;
                            trustUp += 5f;
                        }
                    }
                }
                else if (mat.item_type == 18)
                {
                    MasterUpgradedTrustItemForUnit.Param itemMaster = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUpgradedTrustItemForUnit(mat.item_id);
                    if (itemMaster != null)
                    {
                        if (itemMaster.range_type == 1)
                        {
                            trustUp += itemMaster.value;
                        }
                    }
                }
            }
        }

        // Shown with one decimal place; the sum is not limited to 100 here.
        lblUpTrust.text = trustUp.ToString("F1") + "%";
        upTrust.SetActive(trustUp > 0f);

        //Unitの最大レベルに到達している場合、強化上のステータスを表示しない
        if (_unit.lv >= _unit.maxLv)
        {
            lblExp.text = "---";
            imgExpBar.transform.localScale = new Vector3(1f, 1f, 1f);
            // At max level the method stops here, so the exp label shows "---", the bar is full,
            // and no predicted stats are shown.
            return;
        }

        //素材の物差す
        if (gdm.upgradeMaterials.Count > 0)
        {
            int afterLevel = 0;
            // afterLevel stays 0 when nothing is gained, and 0 never passes the afterLevel > lv
            // test, so the gauge-only branch runs. The loop keeps the highest level from lv to
            // maxLv whose cumulative exp fits. For example, with thresholds of 1000, 1400 and 1900
            // for levels 10, 11 and 12, a total of 1500 stops at 12 and gives 11.
            if (currentTotalExp > 0 && getExp != 0)
            {
                for (int i = _unit.lv; i < _unit.maxLv + 1; i++)
                {
                    int exp = (int)_unit.MathTotalExp(i);
                    if (exp > currentTotalExp)
                    {
                        break;
                    }
                    afterLevel = i;
                }
            }

            // Temporary unit that copies only the fields needed for level, exp and status math,
            // with exp set to the combined total.
            UnitData unit = new UnitData();

            unit.unitId = _unit.unitId;
            unit.lv = _unit.lv;
            unit.maxLv = _unit.maxLv;
            unit.exp = (uint)currentTotalExp;
            unit.expType = _unit.expType;
            unit.jobMod = _unit.jobMod;

            //上がるLvが、現在のLvより大きい場合
            if (afterLevel > _unit.lv)
            {
                //Unitの初期Earthrlvより上限を超えていたら、もう制限
                if (afterLevel >= _unit.maxLv)
                {
                    // Caps the prediction at maxLv before statuses are rebuilt for that level.
                    afterLevel = _unit.maxLv;
                }
                // ConstructStatus on the next line derives the predicted stats from this level.
                unit.lv = (ushort)afterLevel;

                //ステータス計算
                unit.ConstructStatus();

                //Unitの最大レベルに到達している場合、強化上のステータスを表示しない
                if (afterLevel >= _unit.maxLv)
                {
                    lblExp.text = "---";
                    // When the prediction reaches max level, the current bar stays visible only if
                    // the unit starts one level below max; the level-up bar is drawn full either
                    // way.
                    if (_unit.lv != _unit.maxLv - 1)
                    {
                        imgExpBar.enabled = false;
                    }
                    imgExpBarLvUp.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    // Below max, the temporary unit gives the exp still needed and the fraction of
                    // the new level, and only the level-up gauge is shown.
                    lblExp.text = unit.MathNextLvExp().ToString();
                    float tmp_expGauge = unit.MathNextLvExpPer(false);
                    imgExpBar.enabled = false;
                    imgExpBarLvUp.transform.localScale = new Vector3(tmp_expGauge, 1f, 1f);
                }

                //Lv表示
                lblLv.text = "[77FFBBFF]" + afterLevel.ToString() + "[-]";
                lblMaxLv.text = "/" + _unit.maxLv;
                // Each stat uses the predicted value minus the current one: a positive difference
                // shows the up marker, a negative one shows the down marker with the absolute
                // value, and zero leaves both hidden.
                int statusParam = 0;

                //HP上下分表示
                statusParam = unit.hp - _unit.hp;
                // For example, a predicted hp of 520 against 500 shows "20" under the up marker;
                // the down label is still written but stays hidden.
                lblUpHp.text = statusParam.ToString();
                upHp.SetActive(statusParam > 0);

                lblDownHp.text = Mathf.Abs(statusParam).ToString();
                downHp.SetActive(statusParam < 0);

                //攻撃力上下
                statusParam = unit.power - _unit.power;
                lblUpAtk.text = statusParam.ToString();
                upAtk.SetActive(statusParam > 0);

                lblDownAtk.text = Mathf.Abs(statusParam).ToString();
                downAtk.SetActive(statusParam < 0);

                //防御力上下
                statusParam = unit.defence - _unit.defence;
                lblUpDef.text = statusParam.ToString();
                upDef.SetActive(statusParam > 0);

                lblDownDef.text = Mathf.Abs(statusParam).ToString();
                downDef.SetActive(statusParam < 0);

                //知力上下
                statusParam = unit.sp - _unit.sp;
                lblUpSp.text = statusParam.ToString();
                upSp.SetActive(statusParam > 0);

                lblDownSp.text = Mathf.Abs(statusParam).ToString();
                downSp.SetActive(statusParam < 0);

                //魔力上下
                statusParam = unit.intelligence - _unit.intelligence;
                lblUpMgi.text = statusParam.ToString();
                upMgi.SetActive(statusParam > 0);

                lblDownMgi.text = Mathf.Abs(statusParam).ToString();
                downMgi.SetActive(statusParam < 0);

                //精神上下
                statusParam = unit.speed - _unit.speed;
                lblUpSpd.text = statusParam.ToString();
                upSpd.SetActive(statusParam > 0);

                lblDownSpd.text = Mathf.Abs(statusParam).ToString();
                downSpd.SetActive(statusParam < 0);

            }
            else
            {
                //ゲージのみ更新
                lblExp.text = unit.MathNextLvExp().ToString();
                // No level is gained, so the temporary unit keeps the current level with the
                // combined exp, and only the remaining exp and the level-up gauge change over the
                // visible current bar.
                float tmp_expGauge = unit.MathNextLvExpPer(false);
                imgExpBarLvUp.transform.localScale = new Vector3(tmp_expGauge, 1f, 1f);
            }
        }
    }
}

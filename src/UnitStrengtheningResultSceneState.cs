/*
 * Runs the post-upgrade result screen as a per-frame state machine over StagingType. Awake calls
 * Set, which reads the selected unit and the server's upgrade log, fills the labels and builds one
 * UnitData per gained level in upList. Set then writes the new level, exp and trust into the
 * selected unit and raises isAction so Update starts. Update steps through a start wait, a gauge
 * fill per level with LvUp between fills, an end gauge, trust and a final wait; index walks upList
 * and isEnd marks that the last level is reached. A tap while animating jumps to the final
 * display, and a tap at End clears the response and fades back to the strengthening scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユニット強化終了時のステートクラス。
/// </summary>
public class UnitStrengtheningResultSceneState : MonoBehaviour
{

    #region 定数

    /// <summary>
    /// Declaration order matters: Update advances Start with type + 1 to reach Gauge, and
    /// OnTapResultEnd compares type &gt;= Trust.
    /// </summary>
    enum StagingType
    {
        /// <summary>
        /// 開始前のウェイト
        /// </summary>
        Awake,

        /// <summary>
        /// スタート
        /// </summary>
        Start,

        /// <summary>
        /// Expゲージ演出
        /// </summary>
        Gauge,

        /// <summary>
        /// LvUp
        /// </summary>
        LvUp,

        /// <summary>
        /// 終了ゲージ演出（lvが上昇する場合は上昇後から演出する）
        /// </summary>
        EndGauge,

        /// <summary>
        /// 信頼度
        /// </summary>
        Trust,

        //ウェイト
        Wait,

        /// <summary>
        /// 終了
        /// </summary>
        End
    }
    #endregion

    #region メンバ変数
    //ユニットテクスチャ
    [HeaderAttribute("----- ユニット -----")]
    public UITexture unitTex;

    //ユニット名表示
    public UILabel lblName;
    //ユニットNo
    public UILabel lblNo;
    //属性
    public UISprite imgElement;

    //レアリティ関連
    public UIGrid rareStarGrid;
    /// <summary>
    /// Needs at least max_rarity entries, since Set indexes it up to max_rarity - 1.
    /// </summary>
    public List<GameObject> rareStars;

    [HeaderAttribute("----- EXP -----")]
    //Lv表示
    public UILabel lblLv;
    public UILabel lblMaxLv;
    /// <summary>
    /// Shown by LvUp and hidden when the display jumps to its final state or reaches max level.
    /// </summary>
    public GameObject lvupArrow;
    //経験値表示
    public UILabel lblExp;
    //Exp Bar
    public UISprite imgExpBar;
    //強化成功SPアニメ
    public GameObject imgSuccess;
    /// <summary>
    /// SetSuccess shows exactly one of the three success images, chosen by bonus_scale.
    /// </summary>
    public GameObject imgSuperSuccess;
    public GameObject imgSuper2Success;

    [HeaderAttribute("----- 現在のステータス -----")]
    public UILabel lblHp;
    public UILabel lblAtk;
    public UILabel lblDef;
    public UILabel lblSp;
    public UILabel lblMgi;
    public UILabel lblSpd;
    //信頼度
    public UILabel lblTrust;

    [HeaderAttribute("----- Up後のステータス -----")]
    //HP上下分
    public GameObject upHp;
    public UILabel lblUpHp;
    //攻撃力上下
    public GameObject upAtk;
    public UILabel lblUpAtk;
    //防御力上下
    public GameObject upDef;
    public UILabel lblUpDef;
    //知力上下
    public GameObject upSp;
    public UILabel lblUpSp;
    //魔力上下
    public GameObject upMgi;
    public UILabel lblUpMgi;
    //精神上下分
    public GameObject upSpd;
    public UILabel lblUpSpd;
    //信頼度
    public GameObject upTrust;
    public UILabel lblUpTrust;

    [HeaderAttribute("----- Down後のステータス -----")]
    //HP上下分
    public GameObject downHp;
    public UILabel lblDownHp;
    //攻撃力上下
    public GameObject downAtk;
    public UILabel lblDownAtk;
    //防御力上下
    public GameObject downDef;
    public UILabel lblDownDef;
    //知力上下
    public GameObject downSp;
    public UILabel lblDownSp;
    //魔力上下
    public GameObject downMgi;
    public UILabel lblDownMgi;
    //精神上下分
    public GameObject downSpd;
    public UILabel lblDownSpd;

    //LvUp
    public GameObject levelUp;
    /// <summary>
    /// Rewound and replayed from the start on every level gained.
    /// </summary>
    public TweenPosition levelUpAnim;

    //Stateタイプ
    [SerializeField]
    StagingType type = StagingType.Awake;

    /// <summary>
    /// Exp currently drawn on the bar; Set starts it at MathIncreasedExp, each LvUp resets it to 0,
    /// and a tap sets it to the final target.
    /// </summary>
    float viewExp = 0;

    //終了ゲージ時のlv操作用で使う。
    int index = 0;

    /// <summary>
    /// Expバー演出で利用
    /// </summary>
    float startExp;
    /// <summary>
    /// Expバー演出で利用
    /// </summary>
    float endExp = 0;
    /// <summary>
    /// Expバー演出で利用（終了間近にゲージを更新するのに使う。）
    /// </summary>
    float endTargetExp = 0;
    #endregion

    /// <summary>
    /// Its SelectUnit is updated inside Set, so later reads see the post-upgrade level, exp and
    /// trust.
    /// </summary>
    GameDataManager gdm = null;

    /*
     * 演出を終了させるフラグ
     * これが立つと、最終演出まで表示するまでの、アニメーションが送られるようになります。
     */
    bool isEnd = false;

    /// <summary>
    /// Update and OnTouchWindow do nothing until Set has finished.
    /// </summary>
    bool isAction = false;

    /// <summary> 強化後のユニットの情報リスト（現在のユニット情報は含まない） </summary>
    List<UnitData> upList = null;

    /// <summary>
    /// Set by a tap; after that UpdateExpGauge stops and IE_LvUpAfter no longer changes the state.
    /// </summary>
    bool isTapEnd = false;

    public GameObject successGroup;
    /// <summary>
    /// Opened from TrustUp when the log's is_give_trust is 1.
    /// </summary>
    public StrengthResultTrustGetWindow trustGetWindow;
    public Fade fade;

    /// <summary>
    /// Same reference as gdm.SelectUnit; its up* bonuses are added to each level's base stats in
    /// LvUp and LvUpAfterInit.
    /// </summary>
    UnitData unitData;

    /// <summary>
    /// gaugeTime is the interpolation factor for a fill; it grows by 0.2 per second, returns to 0
    /// when a fill ends, and the fill sound plays while it is 0. time is the accumulator used by
    /// WaitTime.
    /// </summary>
    float gaugeTime = 0;
    float time = 0;

    void Awake()
    {

        // Hides the header and footer for the result screen.
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);

        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        // Set runs in Awake so every label is filled before the first frame and before the
        // fade-in.
        Set();
    }

    void Start()
    {
        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }
    private IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // Sets the fade alpha to 1, then starts FadeIn over 0.35 seconds after a 0.05 second wait.
        fade.SetFadeAlpha(1f);

        yield return new WaitForSeconds(0.05f);

        fade.FadeIn(0.35f);
    }



    void Update()
    {

        if (!isAction)
        {
            return;
        }

        switch (type)
        {
            case StagingType.Awake:
                // Waits 0.5 seconds; when Set found no level gain, isEnd is already true and the
                // gauge steps are skipped straight to EndGauge.
                if (WaitTime(0.5f))
                    type = isEnd ? StagingType.EndGauge : StagingType.Start;
                break;
            case StagingType.Start:
                // Start lasts one frame and moves to Gauge, the next enum member.
                type = type + 1;
                break;
            case StagingType.Gauge:
                UpdateExpGauge();
                break;
            case StagingType.LvUp:
                // Nothing runs here; IE_LvUpAfter moves the state on after its delay.
                break;
            case StagingType.EndGauge:
                EndExpGauge();
                break;
            case StagingType.Trust:
                TrustUp();
                break;

            case StagingType.Wait:

                // Holds the trust result for 0.5 seconds before ending.
                if (WaitTime(0.5f))
                {
                    TrustEffEnd();
                }
                break;

            case StagingType.End:
                break;
        }
    }
    private void Set()
    {
        UnitData unit = gdm.SelectUnit;

        unitData = unit;

        ResUpgradeUnit response = gdm.upgradeResponse;

        UnitData beforeImpoData = new UnitData();
        // Status at the server's from_level, used as the baseline for the stat differences shown
        // below.
        beforeImpoData.ConstructStatus(unit.unitId, (ushort)response.log.from_level);

        unit.isNewGet = false;

        //ユニットテクスチャ
        string tmp_path = AssetBundlePath.GetUnitPath(unit.unitId);
        unitTex.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(tmp_path, "image_full");

        //ユニット名
        lblName.text = unit.name;
        //属性
        imgElement.spriteName = "element_" + unit.element;
        //ユニットNo
        GuideData guide = gdm.userGuide.unitGuide.Find(p => p.item_id == unit.unitId);
        // Zero-pads to three digits, so guide number 7 shows as "No.007".
        lblNo.text = "No." + guide.no.ToString().PadLeft(3, '0');

        //レアリティ処理
        //レアリティに応じて星表示数
        for (var i = 0; i < unit.max_rarity; i++)
        {
            var rareStar = rareStars[i];
            rareStar.SetActive(true);

            //レアリティに応じて星表示数
            if (i < unit.rare) rareStar.GetComponent<UISprite>().spriteName = "chr_rarity_star";
            else rareStar.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
        }

        //レアリティ最大値を超えた分、星を非表示にする
        for (var i = unit.max_rarity; i < rareStars.Count; i++)
        {
            var rareStar = rareStars[i];
            rareStar.SetActive(false);
        }

        //レアリティ星グリッドを更新
        rareStarGrid.repositionNow = true;

        //今回取得した経験値
        viewExp = unit.MathIncreasedExp();
        startExp = 0;

        lblLv.text = unit.lv.ToString();
        lblMaxLv.text = "/" + unit.maxLv.ToString();
        lblHp.text = (unit.hp + unit.upHp).ToString();
        lblAtk.text = (unit.power + unit.upPower).ToString();
        lblDef.text = (unit.defence + unit.upDefence).ToString();
        lblSp.text = (unit.sp + unit.upSp).ToString();
        lblMgi.text = (unit.intelligence + unit.upIntelligence).ToString();
        lblSpd.text = (unit.speed + unit.upSpeed).ToString();
        lblTrust.text = unit.trust.ToString("F1") + "%";

        lblExp.text = unit.MathNextLvExp().ToString();
        var scale = imgExpBar.transform.localScale;
        // Clamped to 0 to 1 because the value can fall outside the bar's range here.
        float gauge = unit.MathNextLvExpPer();

        //ここでは元に戻して強化上のを計算していないので、超えたら超えることになる。
        if(gauge < 0f)
        {
            gauge = 0f;
        }
        if(gauge > 1f)
        {
            gauge = 1f;
        }

        scale.x = gauge;
        imgExpBar.transform.localScale = scale;

        //Unitの最大レベルに到達している場合、強化上のステータスを表示しない
        if (unit.lv >= unit.maxLv)
        {
            lblExp.text = "---";
            imgExpBar.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // One UnitData is built per level gained, counting up from the unit's current lv. For
        // example, from_level 10 and to_level 13 give three entries at lv + 1 to lv + 3.
        int upCount = gdm.upgradeResponse.log.to_level - gdm.upgradeResponse.log.from_level;
        if (upCount > 0)
        {
            upList = new List<UnitData>();
            for (var i = 0; i < upCount; i++)
            {
                ushort lv = (ushort)(unit.lv + (i + 1));
                UnitData up = new UnitData();

                up.unitId = unit.unitId;
                up.lv = lv;
                up.maxLv = unit.maxLv;
                up.ConstructStatus();

                upList.Add(up);
            }

            // Exp needed to leave the current level, the target of the first gauge fill.
            endExp = unit.MathNextLvExp((int)unit.lv);

        }
        else
        {
            // With no level gained, the animation goes straight to the end gauge.
            isEnd = true;
        }





        if (upList != null && upList.Count != 0)
        {
            // Differences between the last gained level and the from_level baseline; only nonzero
            // ones turn on a marker. For example, hp of 640 against 600 shows "40" as a rise.
            int lastIndex = upList.Count - 1;
            int hp = upList[lastIndex].hp - beforeImpoData.hp;
            int sp = upList[lastIndex].sp - beforeImpoData.sp;
            int power = upList[lastIndex].power - beforeImpoData.power;
            int defence = upList[lastIndex].defence - beforeImpoData.defence;
            int intelligence = upList[lastIndex].intelligence - beforeImpoData.intelligence;
            int speed = upList[lastIndex].speed - beforeImpoData.speed;

            //HP上下表示
            if (hp > 0)
            {
                upHp.SetActive(true);
                lblUpHp.text = hp.ToString();
            }
            if (hp < 0)
            {
                downHp.SetActive(true);
                lblDownHp.text = Mathf.Abs(hp).ToString();
            }
            //知力上下
            if (sp > 0)
            {
                upSp.SetActive(true);
                lblUpSp.text = sp.ToString();
            }
            if (sp < 0)
            {
                downSp.SetActive(true);
                lblDownSp.text = Mathf.Abs(sp).ToString();
            }
            //攻撃力上下
            if (power > 0)
            {
                upAtk.SetActive(true);
                lblUpAtk.text = power.ToString();
            }
            if (power < 0)
            {
                downAtk.SetActive(true);
                lblDownAtk.text = Mathf.Abs(power).ToString();
            }
            //防御力上下
            if (defence > 0)
            {
                upDef.SetActive(true);
                lblUpDef.text = defence.ToString();
            }
            if (defence < 0)
            {
                downDef.SetActive(true);
                lblDownDef.text = Mathf.Abs(defence).ToString();
            }
            //魔力上下
            if (intelligence > 0)
            {
                upMgi.SetActive(true);
                lblUpMgi.text = intelligence.ToString();
            }
            if (intelligence < 0)
            {
                downMgi.SetActive(true);
                lblDownMgi.text = Mathf.Abs(intelligence).ToString();
            }
            //精神上下
            if (speed > 0)
            {
                upSpd.SetActive(true);
                lblUpSpd.text = speed.ToString();
            }
            if (speed < 0)
            {
                downSpd.SetActive(true);
                lblDownSpd.text = Mathf.Abs(speed).ToString();
            }
        }

        //信頼度が上がっていたら、上昇を表示
        if (response.log.from_trust_per < response.log.to_trust_per)
        {
            // The trust rise is shown only when to_trust_per exceeds from_trust_per, with one
            // decimal place.
            lblUpTrust.text = (response.log.to_trust_per - response.log.from_trust_per).ToString("F1") + "%";
            upTrust.SetActive(true);
        }
        // Invoked by method name after 0.2 seconds, so renaming SetSuccess breaks it silently.
        Invoke("SetSuccess", 0.2f);

        ResUpgradeUnit res = gdm.upgradeResponse;
        // Applies the log's level, exp and trust to the selected unit; LvUp, EndExpGauge and
        // OnTapResultEnd read these updated values.
        gdm.SelectUnit.UpdateStatus(res.log.to_level, res.log.to_experience, res.log.to_trust_per);

        if (isEnd)
        {
            //ここでunitのほうは更新してるので、その前に処理を作る。
            endTargetExp = unit.MathIncreasedExp();
            endExp = unit.MathNextLvExp((int)unit.lv);
        }

        // Set last so Update only starts once every value above is ready.
        isAction = true;
    }
    private void SetSuccess()
    {
        // Above 1.5 shows the top image, above 1 shows the middle image, and anything else shows
        // the normal one. For example, 1.2 shows imgSuperSuccess and exactly 1.5 also does.
        if (gdm.upgradeResponse.log.bonus_scale > 1.5f) //スーパースペシャル
        {
            imgSuccess.SetActive(false);
            imgSuperSuccess.SetActive(false);
            imgSuper2Success.SetActive(true);
        }
        else
            if (gdm.upgradeResponse.log.bonus_scale > 1f) //スペシャル
            {
                imgSuccess.SetActive(false);
                imgSuperSuccess.SetActive(true);
                imgSuper2Success.SetActive(false);
            }
            else
            {
                imgSuccess.SetActive(true);
                imgSuperSuccess.SetActive(false);
                imgSuper2Success.SetActive(false);
            }
    }

    /// <summary>
    /// LvUp時に呼ばれる。
    /// </summary>
    private void LvUp()
    {
        // Returns early if no level was gained. Otherwise it plays the level-up tween, shows
        // upList[index] stats plus bonuses, and prepares the next fill before advancing index and
        // starting the follow-up coroutine.
        if (upList == null) return;

        levelUp.SetActive(true);
        levelUpAnim.ResetToBeginning();
        levelUpAnim.PlayForward();

        /*ステータス計算*/
        lblHp.text = (upList[index].hp + unitData.upHp).ToString();
        lblSp.text = (upList[index].sp + unitData.upSp).ToString();
        lblAtk.text = (upList[index].power + unitData.upPower).ToString();
        lblDef.text = (upList[index].defence + unitData.upDefence).ToString();
        lblMgi.text = (upList[index].intelligence + unitData.upIntelligence).ToString();
        lblSpd.text = (upList[index].speed + unitData.upSpeed).ToString();
        lblLv.text = upList[index].lv.ToString();

        //レベルが上がったら色を変える
        if (gdm.SelectUnit.lv < upList[index].lv)
        {
            // The level text turns green when the shown level is above the selected unit's level.
            lblLv.color = new Color(0.21176471f, 1f, 0.28235295f);
        }

        lblMaxLv.text = "/" + upList[index].maxLv.ToString();
        lvupArrow.SetActive(true);

        /*
         * ここから最終強化結果を見据えて処理する作業
         */
        int nextIndex = index + 1;
        // At the last entry, the end target and denominator come from the updated selected unit
        // and isEnd is set; otherwise endExp is the exp to leave this entry's level.
        if (nextIndex >= upList.Count)
        {
            //リストの最終インデックスに到達しているのでEnd用の処理を行う。
            //ここでunitのほうは更新してるので注意。
            UnitData user = gdm.SelectUnit;

            //ここでunitのほうは更新してるので、その前に処理を作る。
            endTargetExp = user.MathIncreasedExp();
            endExp = user.MathNextLvExp((int)user.lv);

            if (user.lv >= user.maxLv)
            {
                // At max level the remaining exp shows as "0".
                lblExp.text = "0";
            }
            else
            {
                lblExp.text = endExp.ToString();
            }
            isEnd = true;
            lblTrust.text = gdm.upgradeResponse.log.to_trust_per.ToString("F1") + "%";
        }
        else
        {
            endExp = upList[index].MathNextLvExp((int)upList[index].lv);
            lblExp.text = endExp.ToString();
        }

        // The bar refills from empty for the next level.
        viewExp = 0f;
        index++;

        StartCoroutine(IE_LvUpAfter());
    }

    private IEnumerator IE_LvUpAfter()
    {
        yield return new WaitForSeconds(0.1f);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("lvup");

        yield return new WaitForSeconds(0.4f);
        // The sound plays at 0.1 seconds and the state changes at 0.5 seconds, unless a tap has
        // already jumped to the final display.
        if(isTapEnd == false)
        {
            type = isEnd ? StagingType.EndGauge : StagingType.Start;
        }
    }
    /// <summary>
    /// Expゲージを演出する。
    /// </summary>
    private void UpdateExpGauge()
    {
        // Returns without advancing while endExp is not positive.
        if (isTapEnd) return;
        if (endExp <= 0)
        {
            return;
        }

        if (gaugeTime == 0f)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
        }

        /*
        * ゲージ演出
        */
        gaugeTime += 0.2f * Time.deltaTime;
        // With startExp at 0, the Lerp equals endExp × gaugeTime, and this is added to viewExp
        // every frame, so the steps grow as the fill runs. For example, with endExp 1000 at 60
        // fps, the first step is about 3.3.
        float upExp = Mathf.Lerp(startExp, endExp, gaugeTime);
        viewExp += upExp;
        if (viewExp >= endExp)
        {
            viewExp = endExp;
        }

        // The bar scale is clamped to 0 to 1, and the label shows the remaining exp truncated to a
        // whole number.
        float scale = viewExp / endExp;
        if (scale < 0f)
        {
            scale = 0f;
        }
        if (scale > 1f)
        {
            scale = 1f;
        }

        imgExpBar.transform.localScale = new Vector3(scale, 1, 1);
        int setTextNum = (int)(endExp - viewExp);
        lblExp.text = setTextNum.ToString();

        // A full bar moves to the LvUp state and runs LvUp at once.
        if (viewExp >= endExp)
        {
            gaugeTime = 0;
            type = StagingType.LvUp;
            LvUp();
        }
    }

    /// <summary>
    /// 終わり際のゲージ演出。lv差分(=4)での演出をなくして、初期状態から、現在のExp状態までを演出する。
    /// </summary>
    private void EndExpGauge()
    {
        // When endExp is not positive, the full bar and "---" are shown at max level, and the
        // state stays EndGauge.
        if (endExp <= 0)
        {
            if (gdm.SelectUnit.lv >= gdm.SelectUnit.maxLv)
            {
                lvupArrow.SetActive(false);

                imgExpBar.transform.localScale = new Vector3(1f, 1f, 1f);
                lblExp.text = "---";
            }
            return;
        }

        /*
         * ゲージ演出
         */
        if (gaugeTime == 0f)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
        }

        gaugeTime += 0.2f * Time.deltaTime;
        // Each step is rounded to a whole number and fills toward endTargetExp, while the bar
        // scale still divides by endExp.
        float upExp = Mathf.RoundToInt(Mathf.Lerp(startExp, endTargetExp, gaugeTime));
        viewExp += upExp;
        if (viewExp >= endTargetExp)
        {
            viewExp = endTargetExp;
        }

        float scale = viewExp / endExp;
        if (scale < 0f)
        {
            scale = 0f;
        }
        if (scale > 1f)
        {
            scale = 1f;
        }

        imgExpBar.transform.localScale = new Vector3(scale, 1, 1);
        int setTextNum = (int)(endExp - viewExp);
        lblExp.text = setTextNum.ToString();

        // Reaching the target snaps to the max-level display if needed and hands over to Trust.
        if (viewExp >= endTargetExp)
        {
            gaugeTime = 0;

            if (gdm.SelectUnit.lv >= gdm.SelectUnit.maxLv)
            {
                imgExpBar.transform.localScale = new Vector3(1f, 1f, 1f);
                lblExp.text = "---";
            }

            //次のフェーズへ
            type = StagingType.Trust;
        }
    }

    public void TrustUp()
    {
        // Runs for one frame. A trust rise shows the final value and moves to Wait with the timer
        // reset; otherwise it goes to End. The reward window opens whenever is_give_trust is 1, in
        // either case.
        if (gdm.upgradeResponse.log.from_trust_per < gdm.upgradeResponse.log.to_trust_per)
        {
            lblTrust.text = gdm.upgradeResponse.log.to_trust_per.ToString("F1") + "%";
            upTrust.SetActive(true);

            type = StagingType.Wait;
            time = 0;
        }
        else
        {
            type = StagingType.End;
        }

        if (gdm.upgradeResponse.log.is_give_trust == 1)
        {
            trustGetWindow.Set(UnitHistoryDrawControl.UnitHistoryType.UNIT_STRENGTHEN, gdm.SelectUnit.unitId, () => { });
        }
    }

    public void TrustEffEnd()
    {
        //終了状態へ
        type = StagingType.End;
    }

    private void LvUpAfterInit()
    {
        UnitData unit = gdm.SelectUnit;

        // With no level gained there is nothing to jump to, so the stat labels keep what Set
        // wrote.
        if (upList == null) return;
        // Jumps straight to the last gained level and hides the per-level effects.
        index = upList.Count - 1;

        /*ステータス計算*/
        lblHp.text = (upList[index].hp + unitData.upHp).ToString();
        lblSp.text = (upList[index].sp + unitData.upSp).ToString();
        lblAtk.text = (upList[index].power + unitData.upPower).ToString();
        lblDef.text = (upList[index].defence + unitData.upDefence).ToString();
        lblMgi.text = (upList[index].intelligence + unitData.upIntelligence).ToString();
        lblSpd.text = (upList[index].speed + unitData.upSpeed).ToString();
        lblLv.text = upList[index].lv.ToString();

        //レベルが上がったら色を変える
        if (gdm.SelectUnit.lv < upList[index].lv)
        {
            lblLv.color = new Color(0.21176471f, 1f, 0.28235295f);
        }

        lblMaxLv.text = "/" + upList[index].maxLv.ToString();
        lvupArrow.SetActive(false);

        viewExp = 0f;
        startExp = 0f;

        imgExpBar.transform.localScale = new Vector3(0f, 1f, 1f);

        levelUp.SetActive(false);
        imgSuccess.SetActive(false);
        imgSuperSuccess.SetActive(false);

        lblTrust.text = gdm.upgradeResponse.log.to_trust_per.ToString("F1") + "%";
    }

    private void OnTapResultEnd()
    {
        // Taps during Trust and Wait are ignored; End taps are handled by OnTouchWindow before
        // reaching here.
        if (type >= StagingType.Trust) {
            return;
        }

        // Set before anything else so a pending IE_LvUpAfter cannot change the state after the
        // jump.
        isTapEnd = true;
        LvUpAfterInit();



        UnitData unit = gdm.SelectUnit;

        //ここでunitのほうは更新してるので、その前に処理を作る。
        
        endTargetExp = unit.MathIncreasedExp();
        endExp = unit.MathNextLvExp((int)unit.lv);

        if (unit.lv >= unit.maxLv)
        {
            lblExp.text = "---";
        }
        else
        {
            lblExp.text = endExp.ToString();
        }
        isEnd = true;

        viewExp = endTargetExp;
        // A zero endExp gives scale 0 to avoid dividing by zero. For example, a target of 300
        // against endExp 1000 gives 0.3 and the label "700".
        float scale = endExp == 0f ? 0f : viewExp / endExp;
        if (scale < 0f)
        {
            scale = 0f;
        }
        if (scale > 1f)
        {
            scale = 1f;
        }

        imgExpBar.transform.localScale = new Vector3(scale, 1, 1);
        int setTextNum = (int)(endExp - viewExp);
        lblExp.text = setTextNum.ToString();
        gaugeTime = 0;

        if (gdm.SelectUnit.lv >= gdm.SelectUnit.maxLv)
        {
            imgExpBar.transform.localScale = new Vector3(1f, 1f, 1f);
            lblExp.text = "---";
        }

        // Skips the gauges so TrustUp runs on the next frame.
        type = StagingType.Trust;

    }
  /// <summary>
  /// 演出された状態から、終了直後の状態にする。
  /// </summary>
    public void ResultEnd()
  {
        // Set reads upgradeResponse in Awake, so the scene needs a fresh response each time it is
        // entered.
        gdm.upgradeResponse = null;
  }

    /// <summary>
    /// 指定時間を待機する。
    /// </summary>
    /// <param name="_wait">Wait.</param>
    private bool WaitTime(float _wait)
    {
        // Shares the time field between the Awake and Wait states; TrustUp resets it before Wait
        // begins.
        time += Time.deltaTime;

        if (time >= _wait)
        {
            time = 0;
            return true;
        }

        return false;
    }



    /// <summary>
    /// Tap handler: at End it leaves the scene, and at any earlier state it jumps to the final
    /// display.
    /// </summary>
    public void OnTouchWindow()
    {
        if (!isAction)
        {
            return;
        }

        if (type == StagingType.End)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
            ResultEnd();
            fade.FadeOut(0.35f, () => 
            {
                // The scene loads only after the 0.35 second fade-out completes.
                SceneControl.Load(SceneType.UnitStrengthening, true);
            });
        }
        else
        {
            OnTapResultEnd();
        }

    }
}

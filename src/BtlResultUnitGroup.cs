/*
 * Animates one unit's experience gain, level-ups and trust gain on the battle result screen. Set
 * reads the unit's stored data, shows its pre-battle stats, builds one UnitData for each level
 * gained and the gauge targets, then sets isAction so Update starts running the StagingType state
 * machine. Update waits briefly, fills the gauge once per gained level with LvUp showing that
 * level, fills a last time up to the post-battle experience, and then reaches End, which calls the
 * callback once. OnTapResultEnd jumps straight to the final values; viewExp, endExp, endTargetExp,
 * index and isEnd are shared by all of these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtlResultUnitGroup : MonoBehaviour
{
    [Header("----- ユニットアイコン関連 -----")]
    public UISprite imgUnitIcon;
    public UISprite imgElements;
    public UIGrid starGrid;
    /// <summary>
    /// Needs at least max_rarity entries; entries beyond that are hidden.
    /// </summary>
    public List<GameObject> stars;
    public UISprite imgLevelUp;
    [Header("----- 名前、経験値関連 -----")]
    public UILabel lblName;
    public UILabel lblLv;
    public UILabel lblGetExp;
    public UISprite imgUserExpSlider;
    public UILabel lblTrust;
    public GameObject objTrustUpGroup;
    public UILabel lblTrustUp;
    public TweenPosition tpLvUpAnim;
    [Header("----- ステータス関連 -----")]
    public List<UILabel> lblValues;
    public List<GameObject> objUpGroups;
    public List<UILabel> lblUpValues;
    [Header("----- 魔具関連 -----")]
    public GameObject acceTrustGroup;
    public UISprite imgAcceIcon;
    public UILabel lblAcceTrustPer;
    /// <summary>
    /// Trust gained by the equipped accessory; Set stores it only when it is positive.
    /// </summary>
    public float acceTrustUpValue;
    public GameObject acceTrustUpGroup;
    public UILabel lblAcceTrustUpPer;

    private UIAtlas atlasUnit;
    private RespUnitStatus unitStatus;
    private List<UnitData> lvUpUnitDatas;
    private Action callback;
    private bool isAction = false;
    /// <summary>
    /// True when no level step is left, so the next fill is the final one toward endTargetExp.
    /// </summary>
    private bool isEnd = false;
    /// <summary>
    /// Set by OnTapResultEnd so that neither the gauge nor the delayed level-up step changes the
    /// state afterwards.
    /// </summary>
    private bool isTapEnd = false;
    private int index = 0;
    /// <summary>
    /// viewExp is the experience shown within the current level and endExp what that level needs
    /// (the bar's full value). endTargetExp is where the final fill stops. startExp stays 0, so
    /// each Lerp runs from 0.
    /// </summary>
    private float viewExp = 0f;
    private float startExp = 0f;
    private float endExp = 0f;
    private float endTargetExp = 0f;
    [SerializeField]
    private StagingType type = StagingType.Awake;

    private UnitData unitData;
    private UnitData beforeData;
    /// <summary>
    /// time is the accumulator for WaitTime; gaugeTime is the Lerp factor for the fills, and 0
    /// means the current fill has not started.
    /// </summary>
    private float time = 0.0f;
    private float gaugeTime = 0.0f;
    /// <summary>
    /// The order matters: Start moves to Gauge by type++, and OnTapResultEnd treats Trust and every
    /// later value as finished.
    /// </summary>
    private enum StagingType
    {
        Awake = 0
        , Start
        , Gauge
        , LvUp
        , EndGauge
        , Trust
        , Wait
        , End
        , After
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isAction)
        {
            return;
        }
        switch (type)
        {
            case StagingType.Awake:
                // After a 0.5 s pause, units that gained levels go to Start and the rest go
                // straight to the final fill.
                if (WaitTime(0.5f))
                {
                    type = isEnd ? StagingType.EndGauge : StagingType.Start;
                }
                break;
            case StagingType.Start:
                type++;
                break;
            case StagingType.Gauge:
                UpdateExpGauge();
                break;
            // Does nothing; IE_LvUpAfter moves the state on after its delay.
            case StagingType.LvUp:
                break;
            case StagingType.EndGauge:
                EndExpGauge();
                break;
            case StagingType.Trust:
                TrustUp();
                break;
            case StagingType.Wait:
                if (WaitTime(0.5f))
                {
                    TrustEffEnd();
                }
                break;
            // The callback is cleared after one call, and After then idles for good.
            case StagingType.End:
                if (callback != null)
                {
                    callback();
                    callback = null;
                }
                type = StagingType.After;
                break;
            case StagingType.After:
                break;
            default:
                break;
        }
    }

    public void TrustEffEnd()
    {
        type = StagingType.End;
    }

    /// <summary>
    /// Adds the frame time to the shared time field and returns true once it reaches _wait, then
    /// resets it; at 60 fps a 0.5 s wait takes about 30 frames.
    /// </summary>
    private bool WaitTime(float _wait)
    {
        time += Time.deltaTime;
        if (time >= _wait)
        {
            time = 0f;
            return true;
        }
        return false;
    }



    /// <summary>
    /// Must be called once before any staging runs; the atlas supplies the unit icon and the
    /// callback runs when the staging reaches End.
    /// </summary>
    public void Set(UIAtlas _atlas, RespUnitStatus _unitStatus, Action _callback)
    {
        callback = _callback;
        atlasUnit = _atlas;
        unitStatus = _unitStatus;
        SetBeforeUnitStatus();
    }


    private void SetBeforeUnitStatus()
    {

        // beforeData is built at from_level so LvUp can show stat gains relative to the pre-battle
        // level.
        unitData = GameDataManager.Instance.userUnit.GetUnitData(unitStatus.unique_unit_id);

        //演出前情報
        beforeData = new UnitData();
        beforeData.ConstructStatus(unitData.unitId, (ushort)unitStatus.from_level);

        imgUnitIcon.atlas = atlasUnit;
        imgUnitIcon.spriteName = unitData.unitId.ToString();
        lblName.text = unitData.name;
        imgElements.spriteName = "element_" + unitData.element.ToString();
        //レアリティ
        for (int i = 0; i < unitData.max_rarity; i++)
        {
            //星の数よりレアリティが小さいかどうか
            stars[i].SetActive(true);
            if (i < unitData.rare)
            {
                stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }
        for (int i = unitData.max_rarity; i < stars.Count; i++)
        {
            stars[i].SetActive(false);
        }
        starGrid.repositionNow = true;

        viewExp = (float)unitData.MathIncreasedExp();
        startExp = 0f;

        lblLv.text = unitData.lv.ToString();
        lblValues[0].text = (unitData.hp + unitData.upHp).ToString();
        lblValues[1].text = (unitData.sp + unitData.upSp).ToString();
        lblValues[2].text = (unitData.power + unitData.upPower).ToString();
        lblValues[3].text = (unitData.defence + unitData.upDefence).ToString();
        lblValues[4].text = (unitData.intelligence + unitData.upIntelligence).ToString();
        lblValues[5].text = (unitData.speed + unitData.upSpeed).ToString();
        lblTrust.text = unitData.trust.ToString("F1") + "%";

        lblGetExp.text = unitData.MathNextLvExp().ToString();

        // MathNextLvExpPer is clamped to 0..1 and used as the bar's X scale.
        Vector3 workScale = imgUserExpSlider.transform.localScale;
        float newExp = unitData.MathNextLvExpPer();
        if (newExp < 0f)
        {
            newExp = 0f;
        }
        if (newExp > 1f)
        {
            newExp = 1f;
        }
        workScale.x = newExp;
        imgUserExpSlider.transform.localScale = workScale;

        // A unit already at its level cap shows MAX, --- and a full bar.
        if (unitStatus.from_level >= unitData.maxLv)
        {
            lblLv.text = "MAX";
            lblLv.color = Color.red;
            lblGetExp.text = "---";
            imgUserExpSlider.transform.localScale = new Vector3((1f), 1f, 1f);
        }

        imgLevelUp.gameObject.SetActive(false);
        foreach (GameObject obj in objUpGroups)
        {
            obj.SetActive(false);
        }
        foreach (UILabel lbl in lblUpValues)
        {
            lbl.text = "+0";
        }


        // Builds one UnitData per gained level, starting at unitData.lv + 1: lv 10 with a
        // difference of 2 gives entries for 11 and 12. endExp is then the current level's
        // requirement. With no gain, isEnd sends Awake straight to the final fill.
        int lvUpDiff = (unitStatus.to_level - unitStatus.from_level);
        if (lvUpDiff > 0)
        {
            lvUpUnitDatas = new List<UnitData>();
            for (int i = 0; i < lvUpDiff; i++)
            {
                ushort nextLv = (ushort)(unitData.lv + (i + 1));
                UnitData chkData = new UnitData();
                chkData.unitId = unitData.unitId;
                chkData.lv = nextLv;
                chkData.maxLv = unitData.maxLv;
                chkData.ConstructStatus();
                lvUpUnitDatas.Add(chkData);
            }
            endExp = (float)unitData.MathNextLvExp((int)unitData.lv);
        }
        else
        {
            isEnd = true;
        }
        objTrustUpGroup.SetActive(false);
        // A trust gain is shown as +x.x%, added to unitData.trust with a cap of 100, and the label
        // shows the new value.
        float trustUpValue = (unitStatus.to_trust_per_for_unit - unitStatus.from_trust_per_for_unit);
        if (trustUpValue > 0f)
        {
            objTrustUpGroup.SetActive(true);
            lblTrustUp.text = "+" + trustUpValue.ToString("F1") + "%";
            unitData.trust += trustUpValue;
            if (unitData.trust > 100f)
            {
                unitData.trust = 100f;
            }
            lblTrust.text = unitStatus.to_trust_per_for_unit.ToString("F1") + "%";
        }
        // For an equipped accessory the icon is mg_ plus the three-digit id (id 7 gives mg_007),
        // and the label shows its trust before any gain. A positive gain is stored, labelled and
        // added with a cap of 100.
        if(unitData.equipAcceId != 0)
        {
            var acceData = GameDataManager.Instance.userAccessory.GetAccessoryData(unitData.equipAcceUniqueId);
            
            acceTrustGroup.SetActive(true);
            imgAcceIcon.atlas = GameDataManager.Instance.acceListAtlas;
            imgAcceIcon.spriteName = "mg_" + acceData.accessoryId.ToString("D3");
            lblAcceTrustPer.text = acceData.trust.ToString("F1");

            float acceTrustUpVal = (unitStatus.to_trust_per_for_accessory - unitStatus.from_trust_per_for_accessory);
            if (acceTrustUpVal > 0)
            {
                acceTrustUpValue = acceTrustUpVal;
                lblAcceTrustUpPer.text = "+" + acceTrustUpValue.ToString("F1") + "%";
                acceData.trust += acceTrustUpValue;
                if (acceData.trust > 100f)
                {
                    acceData.trust = 100f;
                }
            }
        }
        // Writes the post-battle level, experience and trust into unitData; the final targets read
        // here, in LvUp and in OnTapResultEnd rely on this.
        unitData.UpdateStatus((ushort)unitStatus.to_level, (uint)unitStatus.to_experience, unitStatus.to_trust_per_for_unit);

        //最後のレベルアップ計算
        if (isEnd)
        {
            endTargetExp = (float)unitData.MathIncreasedExp();
            endExp = (float)unitData.MathNextLvExp((int)unitData.lv);
        }

        isAction = true;
    }

    /// <summary>
    /// Shows the level at lvUpUnitDatas[index]: it replays the tween and writes that level's stats
    /// plus unitData's bonuses. Gains are measured against beforeData and so add up from the
    /// pre-battle level; with HP 100, 110 and 118, the second step shows 18. Only positive gains
    /// switch their group on.
    /// </summary>
    private void LvUp()
    {
        if (lvUpUnitDatas == null)
        {
            return;
        }

        imgLevelUp.gameObject.SetActive(true);
        tpLvUpAnim.ResetToBeginning();
        tpLvUpAnim.PlayForward();
        lblValues[0].text = (lvUpUnitDatas[index].hp + unitData.upHp).ToString();
        lblValues[1].text = (lvUpUnitDatas[index].sp + unitData.upSp).ToString();
        lblValues[2].text = (lvUpUnitDatas[index].power + unitData.upPower).ToString();
        lblValues[3].text = (lvUpUnitDatas[index].defence + unitData.upDefence).ToString();
        lblValues[4].text = (lvUpUnitDatas[index].intelligence + unitData.upIntelligence).ToString();
        lblValues[5].text = (lvUpUnitDatas[index].speed + unitData.upSpeed).ToString();
        lblLv.text = lvUpUnitDatas[index].lv.ToString();
        if (unitData.lv < lvUpUnitDatas[index].lv)
        {
            lblLv.color = new Color((54f / 255f), (1f), (72f / 255f));
        }

        int hpUp = lvUpUnitDatas[index].hp - beforeData.hp;
        int spUp = lvUpUnitDatas[index].sp - beforeData.sp;
        int pwUp = lvUpUnitDatas[index].power - beforeData.power;
        int dfUp = lvUpUnitDatas[index].defence - beforeData.defence;
        int inUp = lvUpUnitDatas[index].intelligence - beforeData.intelligence;
        int spdUp = lvUpUnitDatas[index].speed - beforeData.speed;

        if (hpUp > 0)
        {
            objUpGroups[0].SetActive(true);
            lblUpValues[0].text = hpUp.ToString();
        }
        if (spUp > 0)
        {
            objUpGroups[1].SetActive(true);
            lblUpValues[1].text = spUp.ToString();
        }
        if (pwUp > 0)
        {
            objUpGroups[2].SetActive(true);
            lblUpValues[2].text = pwUp.ToString();
        }
        if (dfUp > 0)
        {
            objUpGroups[3].SetActive(true);
            lblUpValues[3].text = dfUp.ToString();
        }
        if (inUp > 0)
        {
            objUpGroups[4].SetActive(true);
            lblUpValues[4].text = inUp.ToString();
        }
        if (spdUp > 0)
        {
            objUpGroups[5].SetActive(true);
            lblUpValues[5].text = spdUp.ToString();
        }

        //レベルアップ時の次に必要な経験値
        int endIndex = index + 1;
        // At the last entry the next fill is the final one: targets come from the updated unitData
        // and isEnd is set. Otherwise endExp becomes the next level's requirement.
        if (endIndex >= lvUpUnitDatas.Count)
        {
            var chkUnit = unitData;
            endTargetExp = (float)chkUnit.MathIncreasedExp();
            endExp = (float)chkUnit.MathNextLvExp((int)chkUnit.lv);
            if (chkUnit.lv >= chkUnit.maxLv)
            {
                lblGetExp.text = "0";
            }
            else
            {
                lblGetExp.text = endExp.ToString();
            }
            isEnd = true;
            lblTrust.text = unitStatus.to_trust_per_for_unit.ToString("F1") + "%";
        }
        else
        {
            endExp = (float)lvUpUnitDatas[index].MathNextLvExp((int)lvUpUnitDatas[index].lv);
            lblGetExp.text = endExp.ToString();
        }
        // The bar restarts empty, and index moves on before the delayed transition.
        viewExp = 0;
        index++;
        StartCoroutine(IE_LvUpAfter());
    }

    /// <summary>
    /// Waits 0.1 s, plays the level-up sound, waits 0.4 s more, then goes to Start for another
    /// level or to EndGauge; after a tap skip it leaves the state that OnTapResultEnd set.
    /// </summary>
    private IEnumerator IE_LvUpAfter()
    {
        yield return new WaitForSeconds(0.1f);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("lvup");
        yield return new WaitForSeconds(0.4f);
        if (!isTapEnd)
        {
            type = isEnd ? StagingType.EndGauge : StagingType.Start;
        }
    }

    /// <summary>
    /// Each frame gaugeTime grows by a fifth of the frame time and Lerp(0, endExp, gaugeTime) is
    /// added to viewExp, so every step is larger than the last and the fill speeds up. With endExp
    /// 100 at 60 fps the steps are about 0.33, 0.67, 1.0. Returns early after a tap skip or when
    /// endExp is not positive, which the division below needs.
    /// </summary>
    private void UpdateExpGauge()
    {
        if (isTapEnd)
        {
            return;
        }
        if (endExp <= 0f)
        {
            return;
        }
        if (gaugeTime == 0f)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
        }
        gaugeTime += Time.deltaTime * 0.2f;
        float addExp = Mathf.Lerp(startExp, endExp, gaugeTime);
        viewExp += addExp;
        if (viewExp >= endExp)
        {
            viewExp = endExp;
        }
        float expPer = viewExp / endExp;
        if (expPer < 0f)
        {
            expPer = 0f;
        }
        if (expPer > 1f)
        {
            expPer = 1f;
        }
        imgUserExpSlider.transform.localScale = new Vector3(expPer, 1f, 1f);
        int middleExp = (int)(endExp - viewExp);
        lblGetExp.text = middleExp.ToString();
        // Parks the state at LvUp while LvUp and its coroutine show the new level.
        if (viewExp >= endExp)
        {
            gaugeTime = 0f;
            type = StagingType.LvUp;
            LvUp();
        }
    }

    /// <summary>
    /// The final fill stops at endTargetExp but is measured against endExp: endTargetExp 40 with
    /// endExp 200 ends at a fifth of the bar with 160 left. When there is no requirement, as at the
    /// cap, it skips to Trust.
    /// </summary>
    private void EndExpGauge()
    {
        if (endExp <= 0f)
        {
            if (unitData.lv >= unitData.maxLv)
            {
                imgUserExpSlider.transform.localScale = new Vector3((1f), 1f, 1f);
                lblGetExp.text = "---";
            }
            type = StagingType.Trust;
            return;
        }
        if (gaugeTime == 0f)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
        }
        gaugeTime += Time.deltaTime * 0.2f;
        //小数値のままだとたまにマックス状態で終わるので丸める
        float addExp = Mathf.RoundToInt(Mathf.Lerp(startExp, endTargetExp, gaugeTime));
        viewExp += addExp;
        if (viewExp >= endTargetExp)
        {
            viewExp = endTargetExp;
        }
        float expPer = viewExp / endExp;
        if (expPer < 0f)
        {
            expPer = 0f;
        }
        if (expPer > 1f)
        {
            expPer = 1f;
        }
        imgUserExpSlider.transform.localScale = new Vector3(expPer, 1f, 1f);
        int middleExp = (int)(endExp - viewExp);
        lblGetExp.text = middleExp.ToString();
        if (viewExp >= endTargetExp)
        {
            gaugeTime = 0f;
            if (unitData.lv >= unitData.maxLv)
            {
                imgUserExpSlider.transform.localScale = new Vector3((1f), 1f, 1f);
                lblGetExp.text = "---";
            }
            type = StagingType.Trust;
        }
    }
    /// <summary>
    /// Goes straight to End, with no separate trust step.
    /// </summary>
    public void TrustUp()
    {
        type = StagingType.End;
    }

    /// <summary>
    /// Jumps the display to the last gained level in one step, with the same stat and gain rules as
    /// LvUp, then empties the bar. Does nothing if no levels were gained.
    /// </summary>
    private void LvUpAfterInit()
    {
        var chkUnit = unitData;
        if (lvUpUnitDatas == null)
        {
            return;
        }

        imgLevelUp.gameObject.SetActive(true);
        tpLvUpAnim.ResetToBeginning();
        tpLvUpAnim.PlayForward();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("lvup");
        index = lvUpUnitDatas.Count - 1;
        lblValues[0].text = (lvUpUnitDatas[index].hp + unitData.upHp).ToString();
        lblValues[1].text = (lvUpUnitDatas[index].sp + unitData.upSp).ToString();
        lblValues[2].text = (lvUpUnitDatas[index].power + unitData.upPower).ToString();
        lblValues[3].text = (lvUpUnitDatas[index].defence + unitData.upDefence).ToString();
        lblValues[4].text = (lvUpUnitDatas[index].intelligence + unitData.upIntelligence).ToString();
        lblValues[5].text = (lvUpUnitDatas[index].speed + unitData.upSpeed).ToString();

        int hpUp = lvUpUnitDatas[index].hp - beforeData.hp;
        int spUp = lvUpUnitDatas[index].sp - beforeData.sp;
        int pwUp = lvUpUnitDatas[index].power - beforeData.power;
        int dfUp = lvUpUnitDatas[index].defence - beforeData.defence;
        int inUp = lvUpUnitDatas[index].intelligence - beforeData.intelligence;
        int spdUp = lvUpUnitDatas[index].speed - beforeData.speed;

        if (hpUp > 0)
        {
            objUpGroups[0].SetActive(true);
            lblUpValues[0].text = hpUp.ToString();
        }
        if (spUp > 0)
        {
            objUpGroups[1].SetActive(true);
            lblUpValues[1].text = spUp.ToString();
        }
        if (pwUp > 0)
        {
            objUpGroups[2].SetActive(true);
            lblUpValues[2].text = pwUp.ToString();
        }
        if (dfUp > 0)
        {
            objUpGroups[3].SetActive(true);
            lblUpValues[3].text = dfUp.ToString();
        }
        if (inUp > 0)
        {
            objUpGroups[4].SetActive(true);
            lblUpValues[4].text = inUp.ToString();
        }
        if (spdUp > 0)
        {
            objUpGroups[5].SetActive(true);
            lblUpValues[5].text = spdUp.ToString();
        }
        lblLv.text = lvUpUnitDatas[index].lv.ToString();
        if (unitData.lv < lvUpUnitDatas[index].lv)
        {
            lblLv.color = new Color((54f / 255f), (1f), (72f / 255f));
        }
        viewExp = 0f;
        startExp = 0f;
        imgUserExpSlider.transform.localScale = new Vector3((0), 1f, 1f);
        lblTrust.text = unitStatus.to_trust_per_for_unit.ToString("F1") + "%";
    }

    /// <summary>
    /// Skips to the final state and is ignored once the state is Trust or later. Sets the bar to
    /// endTargetExp over endExp (0 when endExp is 0) and the label to the experience left, or ---
    /// and a full bar at the cap. Update then moves Trust to End and runs the callback.
    /// </summary>
    public void OnTapResultEnd()
    {
        if(type >= StagingType.Trust)
        {
            return;
        }
        isTapEnd = true;
        LvUpAfterInit();
        var chkUnit = unitData;
        endTargetExp = (float)chkUnit.MathIncreasedExp();
        endExp = (float)chkUnit.MathNextLvExp((int)chkUnit.lv);
        if (chkUnit.lv >= chkUnit.maxLv)
        {
            lblGetExp.text = "---";
        }
        else
        {
            lblGetExp.text = endExp.ToString();
        }
        isEnd = true;


        viewExp = endTargetExp;
        float expPer = endExp == 0 ? 0 : viewExp / endExp;
        if (expPer < 0f)
        {
            expPer = 0f;
        }
        if (expPer > 1f)
        {
            expPer = 1f;
        }
        imgUserExpSlider.transform.localScale = new Vector3(expPer, 1f, 1f);
        int middleExp2 = (int)(endExp - viewExp);
        lblGetExp.text = middleExp2.ToString();
        gaugeTime = 0f;
        if (chkUnit.lv >= chkUnit.maxLv)
        {
            imgUserExpSlider.transform.localScale = new Vector3((1f), 1f, 1f);
            lblGetExp.text = "---";
        }
        type = StagingType.Trust;
    }
}

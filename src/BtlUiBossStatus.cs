/*
 * Shows a boss unit's HP and SP bars, its element icon and name, up to ten status-effect icons,
 * and numbered markers for the player units targeting it. Initialize must run first: it binds the
 * BtlUnitControl, restores the widget's alpha and sets isInitialize, and until then Update does
 * nothing. Each frame the trailing vitality bar eases toward the HP bar, the HP and SP ratios are
 * copied from the unit, and the effect icons are refreshed. Once the trailing bar is empty the
 * widget fades out and deactivates. When the unit's HP reaches zero it is unbound, so the bars
 * stop reading from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlUiBossStatus : MonoBehaviour
{
    /// <summary>
    /// The widget.
    /// </summary>
    UIWidget widget;
    /// <summary>
    /// ゲージをさす
    /// </summary>
    public UISprite hpSlider,hpVitality;
    public UISprite spSlider;

    public UISprite imgAttribute;
    public UILabel lblName;

    public List<BtlUiStatusEffect> statusEffectIcons;

    public List<BtlUiAttackTargetIcon> targetIcons;

    public BtlUnitControl unitCtrl;

    public bool isInitialize;
    public bool isView;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(isInitialize == false)
        {
            return;
        }

        // VitalityCheck runs before UpdateHpSp, so it compares against the HP ratio from the
        // previous frame and the trailing bar lags by at least one frame.
        VitalityCheck();
        UpdateHpSp();
        StatusEffectUpdate();

        AlphaHide();
    }

    /// <summary>
    /// 初期化 一番最初に行われる
    /// </summary>
    public void Initialize(BtlUnitControl _unit)
    {
		// The widget is fetched lazily, and its alpha is reset to 1 so a panel that faded out
		// earlier is visible again when reused.
		if (widget == null) {
			widget = this.gameObject.GetComponent<UIWidget>();
		}
		//消すためにnullにまで参照を消してしまったため初期化も兼ねてここで判別
		//ここで消すとちらちらうごかないがうまく消せない
		if (widget != null) {
			widget.alpha = 1.0f;
		}

		gameObject.SetActive(true);
        isInitialize = true;
        unitCtrl = _unit;
        lblName.text = _unit.unitData.name;
        // The element value is appended directly to the sprite name; for example, element 3 gives
        // "element_3".
        imgAttribute.spriteName = "element_" + unitCtrl.unitData.element;
        isView = true;
        
        AttackUnitMarkerUpdate();
    }

    /// <summary>
    /// ステータスの透明度を調整する。
    /// </summary>
    public void AlphaHide()
    {
        if(isView == false)
        {
            return;
        }
        
        // Fading starts only after the trailing bar has drained all the way to an empty HP bar.
        if(hpVitality.fillAmount > 0)
        {
            return;
        }

        // Alpha falls by 1 per second, so the fade from full takes about one second.
        widget.alpha -= 1.0f * Time.deltaTime;
        if(widget.alpha <= 0)
        {
            gameObject.SetActive(false);
            widget.alpha = 0;
            isView = false;
        }
    }

    /// <summary>
    /// HPゲージがたくあんみたいなのが止まらなくなると同じ条件、演出でHPゲージをちょっとだけ残す。
    /// </summary>
    private void VitalityCheck()
    {
        if (isInitialize == false)
        {
            return;
        }
        // The trailing bar jumps up at once, steps down by 0.025 per frame while the gap exceeds
        // 0.025, and otherwise snaps to the HP bar. For example, going from 0.6 toward 0.5 it
        // reads 0.575, then 0.55, then 0.525, then 0.5.
        if (hpVitality.fillAmount < hpSlider.fillAmount)
        {
            hpVitality.fillAmount = hpSlider.fillAmount;
        }
        else if (hpVitality.fillAmount > hpSlider.fillAmount + 0.025f)
        {
            hpVitality.fillAmount -= 0.025f;
        }
        else if (hpVitality.fillAmount != hpSlider.fillAmount)
        {
            hpVitality.fillAmount = hpSlider.fillAmount;
        }
    }

    /// <summary>
    /// HPゲージのアップデート
    /// </summary>
    private void UpdateHpSp()
    {
        if (unitCtrl != null)
        {
            // The bar switches to the pinch sprite at or below 30%; for example, 250 of 1000 HP
            // gives 0.25, which is a pinch.
            if (hpSlider.fillAmount != (float)unitCtrl.status.now.hp / (float)unitCtrl.status.now.maxHp)
            {
                hpSlider.fillAmount = (float)unitCtrl.status.now.hp / (float)unitCtrl.status.now.maxHp;
                
                if (hpSlider.fillAmount <= 0.3f)
                {
                    hpSlider.spriteName = "header_enemybar_hp_pinch";
                }
                else
                {
                    hpSlider.spriteName = "header_enemybar_hp_normal";
                }
            }
            
            if (spSlider.fillAmount != (float)unitCtrl.status.now.sp / (float)unitCtrl.status.now.maxSp)
            {
                spSlider.fillAmount = (float)unitCtrl.status.now.sp / (float)unitCtrl.status.now.maxSp;
            }

            ///HP0のとき関係を切る（ビットコレクト表示のため）
            if (unitCtrl.status.now.hp <= 0)
            {
                // After unbinding, the bars keep their last values, and StatusEffectUpdate and
                // AttackUnitMarkerUpdate return early.
                unitCtrl = null;
            }
        }
    }

    /// <summary>
    /// ステータスエフェクトアイコンのアップデート
    /// </summary>
    private void StatusEffectUpdate()
    {
        if (isInitialize == false)
        {
            return;
        }

        if (unitCtrl == null)
        {
            return;
        }

        // Exactly ten slots are always processed, so statusEffectIcons needs at least ten entries
        // and effects beyond the tenth are not shown.
        for (int i = 0; i < 10; i++)
        {
            if (i < unitCtrl.status.now.statusEffects.Count)
            {
                BtlStatusEffect se = unitCtrl.status.now.statusEffects[i];
                statusEffectIcons[i].Set(se);
            }
            else
            {
                statusEffectIcons[i].Hide();
            }
        }
    }

    /// <summary>
    /// ボスネーム横に取り巻き対象自分をほぜんする矢印距離も
    /// </summary>
    public void AttackUnitMarkerUpdate()
    {
        if (isInitialize == false)
        {
            return;
        }

        if (unitCtrl == null)
        {
            return;
        }

        // attackNum pairs targetIcons with playerUnits by position, so one icon is needed per
        // player unit. tmpCount counts only the markers placed on this boss, and TargetActive
        // offsets each one 42 units further along.
        int tmpCount = 0;
        int attackNum = 0;
        foreach (BtlUnitControl pUnit in BattleUnitManager.Instance.playerUnits)
        {
            BtlUiAttackTargetIcon uiIcon = targetIcons[attackNum];

            if (pUnit.status.now != null && pUnit.status.now.isDead == true)
            {
                uiIcon.gameObject.SetActive(false);
            }
            else if(pUnit.isActionSelected == true)
            {
                uiIcon.gameObject.SetActive(true);

                int selectNum = BattleUIManager.Instance.GetPlayerToEnemyTargetIndex(pUnit.index);

                if (pUnit.isActive)
                {
                    if (unitCtrl.index == selectNum)
                    {
                        // The marker shows the player's index plus one, so player 0 is shown as
                        // "1". TargetActive(0, 0) hides the icon.
                        uiIcon.TargetActive(tmpCount, pUnit.index + 1);
                        tmpCount++;                        
                    }
                    else
                    {
                        uiIcon.TargetActive(0, 0);
                    }
                }
                else
                {
                    uiIcon.TargetActive(0, 0);
                }
            }
            else
            {
                uiIcon.gameObject.SetActive(false);
            }
            attackNum++;
        }
    }

    /// <summary>
    /// ボスネームのアタックターゲットアイコンの非表示
    /// </summary>
    /// <param name="_index"></param>
    public void HideAttackTargetIcons(int _index)
    {
        // An index beyond the list is ignored instead of throwing.
        if (targetIcons.Count - 1 < _index)
        {
            return;
        }

        targetIcons[_index].gameObject.SetActive(false);
    }

    /// <summary>
    /// ボスネームのアタックターゲットアイコンを非表示にする
    /// </summary>
    public void HideAttackTargetIcons()
    {
        foreach(BtlUiAttackTargetIcon icon in targetIcons)
        {
            icon.gameObject.SetActive(false);
        }
    }
}

/*
 * Drives one player's battle status panel. InitStatusWindow binds a unit and shows its name,
 * number and icon. UpdateStatus then redraws the HP and SP gauges, status-effect icons, element
 * and knocked-out state whenever the unit changes. A second group of methods runs the
 * action-selection display: SetSelectingUI brightens or darkens the panel, the
 * SetSelectedActionTo* methods show the chosen action's frame and name and start the gear and
 * completion fill, and ResetSelectInfo returns it all to idle. Chosen names collect in
 * listSelectName; the label shows the first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー情報 BtlUiPlayerStatus.prefab
/// </summary>
public class BtlUiPlayerStatusWindow : MonoBehaviour
{
    public UILabel playerNameText;           // 名前表示ラベル
    public UISprite playerHpSlider;           // HPゲージ表示
    public UISprite playerHpRedLine;
    public UILabel playerHpLabel;
    public TweenScale tsHpLabel;
    public UISprite playerSpSlider;           // SPゲージ表示
    public UILabel playerSpLabel;
    public UISprite skillSelectFlame;        // 選択可能なときのフレーム
    public TweenScale tsSkillSelectFlame;
    public TweenAlpha taSkillSelectFlame;
    public GameObject targetSelectEffect;    // 選択可能枠
    public UISprite elementSprite;                // ステータス属性
    public UILabel idNumberView;              // プレイヤーID表示枠
    public UISprite stampSprite;              // 呪いスタンプ
    public GameObject gaugePrefabs;           // ゲージ全般
    public GameObject nonSelectIcon;          // 選択不可能用アイコン
    public GameObject deathIcon;             // 戦闘不能中のアイコン
    public UISprite imgBG;
    public GameObject imgMask;
    public TweenRotation trNumberGear;
    public GameObject gearLight;
    public TweenAlpha taGearLight;
    public TweenScale tsGearLight;

    [Header("----- ステータスエフェクト関連 -----")]
    public List<BtlUiStatusEffect> statusEffectIcons = null;

    [Header("----- 選択関連 -----")]
    public GameObject selectingIcon;
    public GameObject selectedIcon;
    public UILabel selectedLabel;
    public TweenScale tsSelectedLabel;
    public TweenAlpha taSelectedLabel;
    public ChangeAlphaLabel calSelectedLabel;

    public GameObject selectBattleImg;  // BATTLE!! のイラスト
    public UISprite imgSelectType;
    public UISprite selectComp;
    public UITexture myIcon;

#pragma warning disable 0414
    [SerializeField] private GameObject damageObject;
#pragma warning restore 0414
    public GameObject stampGroup;              // ステータス異常アイコン格納
    /// <summary>
    /// Spawned stamp objects; OnEnable destroys each one still alive and empties the list.
    /// </summary>
    private List<GameObject> stamps = new List<GameObject>();
    

    private BtlUnitControl unitCtrl;                //対応可能なユニット
    private Vector3 basePos;                         //初期座標
    private GameDataManager gdm;
    private bool isNoSetPlayer;
    public bool isSelectOk;
    /// <summary>
    /// Names added by SetSelectedActionName; only the first one is put on selectedLabel, and
    /// ResetSelectInfo empties the list.
    /// </summary>
    private List<string> listSelectName = new List<string>();    //選択された攻撃名

    [Header(" ----- フレーム、BG、魔者画像のTweenColor -----")]
    public UISprite imgFrame;
    public TweenColor tcFrame;
    public TweenColor tcBg;
    public TweenColor tcMyIcon;

    /// <summary>
    /// Set by SetDeathUI; true while the last status update had HP at or below zero.
    /// </summary>
    public bool isDeathUi = false;

    public TweenFill tfSelectComp;

    /// <summary>
    /// 起動時に呼び出される
    /// </summary>
    void Start()
    {
        // Keeps the placed x and y but forces z to zero, then writes the result back to the
        // transform.
        this.basePos = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0f);
        this.gameObject.transform.localPosition = this.basePos;

        this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }

    /// <summary>
    /// 表示された時
    /// </summary>
    void OnEnable()
    {

        // Destroys every stamp left from a previous showing, skipping entries already destroyed,
        // so re-enabling starts with no stamps.
        foreach (var s in this.stamps)
        {
            if (s != null)
            {
                GameObject.Destroy(s);
            }
        }

        this.stamps.Clear();
        
    }

    /// <summary>
    /// ステータスの初期化を行う
    /// 戦闘開始時に使用している
    /// </summary>
    public void InitStatusWindow(BtlUnitControl _unitCtrl)
    {
        // Activated first, so OnEnable runs on a hidden panel and clears old stamps before the
        // unit is bound.
        this.gameObject.SetActive(true);

        // For an inactive unit only isNoSetPlayer is set; no unit is stored, and the labels and
        // gauges keep what they showed.
        if (_unitCtrl.isActive) // ユニットがアクティブの場合 
        {
            this.unitCtrl = _unitCtrl;
            // The selection display is reset before drawing, so a reused panel shows no action
            // left over from earlier.
            ResetSelectInfo();

            // プレイヤー名を表示
            if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Multi)
            {
                this.playerNameText.text = unitCtrl.unitData.userName;
            }
            else
            {
                this.playerNameText.text = unitCtrl.unitData.name;
            }

            // プレイヤー番号表示
            this.idNumberView.text = (_unitCtrl.index + 1).ToString();

            //魔者画像表示
            Texture icon = AssetBundleManager.Instance.GetAsset<Texture>(AssetBundlePath.GetUnitPath(unitCtrl.unitData.unitId), "image_battle_icon");
            // The icon texture is loaded from the unit's asset bundle using the unit id and a
            // fixed asset name.
            myIcon.mainTexture = icon;
                     
            // ゲージ初期値
            this.UpdateStatus(_unitCtrl);

        }
        else // 戦闘に参加していないコントローラの場合 
        {
            this.isNoSetPlayer = true;
        }
        
    }

    /// <summary>
    /// ステータスが変化した時に呼び出される
    /// </summary>
    public void UpdateStatus(BtlUnitControl _unit)
    {
        // The SP gauge's fill from before this update is kept and passed to RedLineAction as its
        // before value.
        var heal = this.playerSpSlider.fillAmount;

        // Fill is current over maximum as floats, e.g. 45 of 150 HP gives 0.3.
        this.playerHpSlider.fillAmount = (float)_unit.status.now.hp / (float)_unit.status.now.maxHp;
        this.playerHpLabel.text = _unit.status.now.hp.ToString();
        this.playerSpSlider.fillAmount = (float)_unit.status.now.sp / (float)_unit.status.now.maxSp;
        this.playerSpLabel.text = _unit.status.now.sp.ToString();

        StatusEffectCheck(_unit);

        // HPが３割以下になったら
        if (this.playerHpSlider.fillAmount < 0.3f)
        {
            // Under 30%, e.g. 29 of 100 HP (0.29), switches to the pinch sprite and a red label
            // whose pulse restarts. Exactly 30 of 100 stays normal.
            this.playerHpSlider.spriteName = "chara_hp_pinch";
            this.playerHpLabel.color = Color.red;
            if (this.tsHpLabel != null)
            {
                this.tsHpLabel.ResetToBeginning();
                this.tsHpLabel.PlayForward();
            }
        }
        else
        {
            this.playerHpSlider.spriteName = "chara_hp";
            this.playerHpLabel.color = Color.white;
            // The scale is reset by hand because disabling the tween leaves the label at whatever
            // scale it had reached.
            this.playerHpLabel.transform.localScale = Vector3.one;
            if (this.tsHpLabel != null)
            {
                this.tsHpLabel.enabled = false;
            }
        }

        // Runs after the pinch branch, so a knocked-out unit's red, unscaled label overrides the
        // pulsing pinch look.
        this.SetDeathUI(_unit.status.now.hp <= 0);

        RedLineAction(this.playerHpRedLine.gameObject , heal , (float)_unit.status.now.hp / (float)_unit.status.now.maxHp );
    }

    /// <summary>
    /// Animates the red line's x scale to the new ratio over one second; equal values do nothing.
    /// Any running iTween on the line is stopped first, so a new change restarts from the current
    /// scale.
    /// </summary>
    private void RedLineAction(GameObject redlineObject , float bef , float aft)
    {
        if (aft == bef) { return; }
        iTween.Stop(redlineObject);

        iTween.ScaleTo(redlineObject, iTween.Hash(
            "x", aft,
            "time", 1,
            "islocal", true,
            "easeType", iTween.EaseType.linear));
    }

    //各ユニットのステータス紐づけ
    public void StatusEffectCheck( BtlUnitControl _unit)
    {
        // An inactive unit only hides the BATTLE image and returns, leaving the gauges, effect
        // icons and element as they were.
        if(!_unit.isActive)
        {
            this.selectBattleImg.SetActive(false);
            return;
        }

        // ゲージ系などのオブジェクトをアクティブに 
        if (!this.gaugePrefabs.GetActive())
        {
            this.gaugePrefabs.SetActive(true);
        }

        // ステータス異常の表示 
        for (int i = 0; i < this.statusEffectIcons.Count; i++)
        {
            // Effects fill the icon slots in order. With 3 slots and 1 effect, slot 0 shows it and
            // slots 1 and 2 are hidden. Effects beyond the slot count are not shown.
            if (i < _unit.status.now.statusEffects.Count)
            {
                // ステータス異常がある時は表示する 
                var statusEffect = _unit.status.now.statusEffects[i];
                this.statusEffectIcons[i].Set(statusEffect);
            }
            else
            {
                // ステータス異常がない時は非表示 
                this.statusEffectIcons[i].Hide();
            }
        }

        // 属性表示 
        this.elementSprite.gameObject.SetActive(true);

        // The sprite name is "element_" plus the element value's ToString, so the atlas needs one
        // sprite for each element name.
        this.elementSprite.spriteName = "element_" + _unit.status.now.element.ToString();
    }

    /// <summary>
    /// 戦闘不能の表示切替 
    /// </summary>
    public void SetDeathUI(bool _isDeath)
    {
        // Records the state and toggles the knocked-out icon. On knockout it also forces the HP
        // label red at normal scale with its pulse stopped. Clearing the state leaves label
        // styling to UpdateStatus.
        this.isDeathUi = _isDeath;
        this.deathIcon.SetActive(_isDeath);
        if (_isDeath)
        {
            this.playerHpLabel.color = Color.red;
            this.playerHpLabel.transform.localScale = Vector3.one;

            if (this.tsHpLabel != null)
            {
                this.tsHpLabel.enabled = false;
            }
        }
    }

    /// <summary>
    /// 選択不能の表示切替 
    /// </summary>
    public void SetNonSelectUI(bool isNonSelect)
    {
        this.nonSelectIcon.SetActive(isNonSelect);
    }

    /// <summary>
    /// スキル選択中の表示切替 
    /// </summary>
    public void SetSkillSelectFrame(bool isDisp)
    {
        this.skillSelectFlame.gameObject.SetActive(isDisp);

        if (isDisp)
        {
            // Both frame tweens restart from their first frame each time the frame is shown.
            this.tsSkillSelectFlame.ResetToBeginning();
            this.taSkillSelectFlame.ResetToBeginning();
        }

        // isSelectOk mirrors whether the frame is shown.
        this.isSelectOk = isDisp;
    }

    /// <summary>
    /// True clears the completion fill and gear, uses the normal background and replays the three
    /// color tweens from the start. False disables those tweens and sets the frame, background and
    /// icon to black.
    /// </summary>
    public void SetSelectingUI(bool isSelecting)
    {
        //行動を選択している場合、各素材を明るくする
        if (isSelecting)
        {
            SelectComp(false);
            NumberGearRotate(false);

            this.UnitIconActive(true);

            if (this.tcFrame != null)
            {
                this.tcFrame.ResetToBeginning();
                this.tcFrame.PlayForward();
            }

            if (this.tcBg != null)
            {
                this.tcBg.ResetToBeginning();
                this.tcBg.PlayForward();
            }

            if (this.tcMyIcon != null)
            {
                this.tcMyIcon.ResetToBeginning();
                this.tcMyIcon.PlayForward();
            }

        }
        else
        {
            // The tweens are disabled before the colors are set, so a running tween does not write
            // its color back over the black.
            if (this.tcFrame != null)
            {
                this.tcFrame.enabled = false;
            }

            if (this.tcBg != null)
            {
                this.tcBg.enabled = false;
            }

            if (this.tcMyIcon != null)
            {
                this.tcMyIcon.enabled = false;
            }

            if (this.imgFrame != null)
            {
                this.imgFrame.color = Color.black;
            }

            if (this.imgBG != null)
            {
                this.imgBG.color = Color.black;
            }

            if (this.myIcon != null)
            {
                this.myIcon.color = Color.black;
            }

            this.UnitIconActive(false);
        }

        this.selectingIcon.SetActive(isSelecting);
    }


    /// <summary>
    /// 行動が選択された場合の表示切替 
    /// </summary>
    public void SetSelectedUI(bool isSelected)
    {
        this.selectedIcon.SetActive(isSelected);
    }

    /// <summary>
    /// 行動が選択された後のラベルに文字列をセットします。 
    /// </summary>
    public void SetSelectedActionName(string _str)
    {
        // Adds the name, then shows the first stored name. Later calls before a reset leave the
        // label unchanged and only grow the list. The list is never empty after the Add.
        var str = string.Empty;
        this.listSelectName.Add(_str);

        if (this.listSelectName.Count > 0)
        {
            str = this.listSelectName[0];
        }

        this.selectedLabel.text = str;

        // The scale and alpha tweens replay only when the scale tween is assigned; the alpha tween
        // is then used as well.
        if (this.tsSelectedLabel != null)
        {
            this.tsSelectedLabel.ResetToBeginning();
            this.taSelectedLabel.ResetToBeginning();
            this.tsSelectedLabel.PlayForward();
            this.taSelectedLabel.PlayForward();
        }
    }

    /// <summary>
    /// Does the same as the string overload for every skill in the list; a null list only empties
    /// the label and adds nothing.
    /// </summary>
    public void SetSelectedActionName(List<BtlSelectSkillData> _skills)
    {
        var str = string.Empty;
        if (_skills == null)
        {
            this.selectedLabel.text = str;
            return;
        }

        foreach (var s in _skills)
        {
            this.listSelectName.Add(s.skill.name);
        }

        if (this.listSelectName.Count > 0)
        {
            str = this.listSelectName[0];
        }

        this.selectedLabel.text = str;

        if (this.tsSelectedLabel != null)
        {
            this.tsSelectedLabel.ResetToBeginning();
            this.taSelectedLabel.ResetToBeginning();
            this.tsSelectedLabel.PlayForward();
            this.taSelectedLabel.PlayForward();

        }
    }

    public void TaSelectLabelOnFinished()
    {
        Debug.Log("TaSelectLabelOnFinished");
        // Called when the label's alpha tween ends; with two or more names stored, the whole list
        // goes to calSelectedLabel.
        if (this.listSelectName.Count > 1)
        {
            calSelectedLabel.Set(this.listSelectName);
        }
    }

    public void SetSelectBattleImg(bool isSelect)
    {
        this.selectBattleImg.SetActive(isSelect);
    }

    public void SetSelectSkillType(bool isView, string spriteName)
    {
        this.imgSelectType.gameObject.SetActive(isView);
        this.imgSelectType.spriteName = spriteName;

    }

    /// <summary>
    /// Returns the panel to idle: fill and gear off, selected icon and BATTLE image shown, panel
    /// darkened, type frame hidden.
    /// </summary>
    public void ResetSelectInfo()
    {
        SelectComp(false);
        NumberGearRotate(false);
        this.SetSelectedUI(true);
        this.SetSelectingUI(false);
        this.SetSelectBattleImg(true);
        // This adds an empty entry to listSelectName. The Clear further down removes it, so the
        // list starts empty.
        this.SetSelectedActionName(string.Empty);
        this.SetSelectSkillType(false, string.Empty);
        this.selectedLabel.text = string.Empty;

        if (this.tsSelectedLabel != null)
        {
            this.tsSelectedLabel.enabled = false;
        }
        if (this.taSelectedLabel != null)
        {
            this.taSelectedLabel.enabled = false;
        }

        this.listSelectName.Clear();

        if (this.calSelectedLabel != null)
        {
            // calSelectedLabel is stopped only after the list has been emptied.
            calSelectedLabel.Disabled();
        }
    }

    /// <summary>
    /// 選択時を表示 
    /// </summary>
    public void SetSelecting()
    {
        this.SetSelectingUI(true);
    }

    /// <summary>
    /// 行動が選択された時のダミー動作
    /// </summary>
    public void SetSelectedAction()
    {
        // Follows the same sequence as the other SetSelectedAction* methods but leaves the gear
        // and completion fill off.
        this.SetSelectingUI(false);
        this.SetSelectedUI(true);
        this.SetSelectSkillType(true, "skill_abnormality");
        this.SetSelectedActionName("テスト");
    }

    /// <summary>
    /// 選択後の表示 アタック
    /// </summary>
    public void SetSelectedActionToAttack()
    {
        this.SetSelectingUI(false);
        this.SetSelectedUI(true);
        this.SetSelectSkillType(true, "skill_abnormality");
        this.SetSelectedActionName("アタック");

        // The gear spin with its light and the completion fill mark this player's action as
        // decided.
        NumberGearRotate(true);
        SelectComp(true);
    }

    /// <summary>
    /// 選択後の表示 ガード
    /// </summary>
    public void SetSelectedActionToGuard()
    {
        this.SetSelectingUI(false);
        this.SetSelectedUI(true);
        this.SetSelectSkillType(true, "skill_abnormality");
        this.SetSelectedActionName("ガード");

        NumberGearRotate(true);
        SelectComp(true);
    }

    /// <summary>
    /// スキル選択後の表示
    /// </summary>
    public void SetSelectedActionToSkill(List<BtlSelectSkillData> _skills)
    {
        this.SetSelectingUI(false);
        this.SetSelectedUI(true);
        // The frame sprite comes from the first skill only, so _skills must hold at least one
        // entry.
        this.SetSelectSkillType(true, BtlSelectSkillData.GetSkillFrameName(_skills[0].skill.base_skill_type, _skills[0].skill.type));
        this.SetSelectedActionName(_skills);

        NumberGearRotate(true);
        SelectComp(true);
    }

    /// <summary>
    /// アイテム選択後の表示
    /// </summary>
    public void SetSelectedActionToItem(string _name)
    {
        this.SetSelectingUI(false);
        this.SetSelectedUI(true);
        this.SetSelectSkillType(true, "skill_abnormality");
        this.SetSelectedActionName(_name);

        NumberGearRotate(true);
        SelectComp(true);
    }

    /// <summary>
    /// 対象となるプレイヤー選択時の処理
    /// </summary>
    public void SetSelectPlayer()
    {
    }

    /// <summary>
    /// ダメージを受けた時の処理。
    /// </summary>
    public void DamageAction()
    {
        // Shakes the icon 5 across and 16 vertically for 0.25 seconds; iTween then calls
        // EndDamageAction by name on this object.
        iTween.ShakePosition(this.myIcon.gameObject, iTween.Hash(
          "x", 5f,
          "y", -16f,
          "time", 0.25f,
          "islocal", true,
          "oncompletetarget", this.gameObject,
          "oncomplete", "EndDamageAction"));
    }

    private void EndDamageAction()
    {
        // Puts the icon back at (0, -16, 0) after the shake.
        this.myIcon.transform.localPosition = new Vector3(0f ,-16f, 0f);
    }

    public void UnitIconActive(bool _isActive)
    {
        // Active uses the base sprite at depth 20. Inactive swaps to the active-effect sprite at
        // depth 22, drawn above it.
        if (_isActive)
        {
            this.imgBG.spriteName = "chara_base";
            this.imgBG.depth = 20;
        }
        else
        {
            this.imgBG.spriteName = "chara_ef-active";
            this.imgBG.depth = 22;
        }
    }

    public void NumberGearRotate(bool _isRot)
    {
        // Without a gear tween, neither the gear nor its light is changed.
        if (this.trNumberGear == null)
        {
            return;
        }

        if (_isRot)
        {
            this.trNumberGear.enabled = true;
            this.trNumberGear.ResetToBeginning();

            NumberGearLight(true);
        }
        else
        {
            this.trNumberGear.enabled = false;
            // The rotation is zeroed so the stopped gear rests upright.
            this.trNumberGear.transform.eulerAngles = Vector3.zero;
            NumberGearLight(false);
        }
    }

    void NumberGearLight(bool _isPlay)
    {
        if (_isPlay)
        {
            gearLight.SetActive(true);
            // Only the alpha tween restarts here; tsGearLight is not touched.
            taGearLight.ResetToBeginning();
        }
        else
        {
            gearLight.SetActive(false);
        }
    }

    void SelectComp(bool _isComp)
    {
        // Plays forward only when not already full and backward only when not already empty, so a
        // fill already in that state is left alone.
        if (_isComp)
        {
            if (this.selectComp.fillAmount < 1.0f)
            {
                Debug.Log("PlayForward");
                this.tfSelectComp.PlayForward();
            }
        }
        else
        {
            if (this.selectComp.fillAmount > 0f)
            {
                Debug.Log("PlayReverse");
                this.tfSelectComp.PlayReverse();
            }
        }
    }
}

/*
 * Drives the shared header and footer bars. It renders the player's name, life points, stone and
 * zeny counts and level from GameDataManager as digit sprites and labels, lights the footer tab
 * for the current scene, and slides the bars and back button in and out. Footer buttons change
 * scenes through MoveScene, and the Menu button toggles back to the scene it was opened from. The
 * isOnBtn flag blocks repeated taps while a tween or scene change runs, and isDisableBtn lets
 * callers block the buttons entirely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HeaderFooter : MonoBehaviour {
    /// <summary>
    /// Number of digit slots for the stone and zeny counters; both counts are capped at 99999999 so
    /// they fit.
    /// </summary>
    private const int ZenyDigitMax = 8;
    /// <summary>
    /// Life values are zero-padded to four characters before they are mapped to sprites.
    /// </summary>
    private const int LifeDigitMax = 4;

    [SerializeField]
    private FooterType type;

    [Header("----- Header -----")]
    public GameObject headerGroup;
    public GameObject backButton;
    public GameObject imgHeaderBg;
    public GameObject imgWorldHeaderBg;
    public GameObject imgGearHeaderBg;

    public UILabel lblUserName;

    public Transform lifeBar;
    public UISprite[] lifeNowImages;
    public UISprite[] lifeMaxImages;
    public UILabel[] lvValueLabels;
    public GameObject goldZenyGroup;
    public UISprite[] goldValueImages;
    public UISprite[] stoneValueImages;
    public UISprite expBarImage;

    public UILabel marquee;

    public UILabel lblLpRecoveryTime;

    public GameObject hpGroup;
    public GameObject lvGroup;
    public GameObject newsGroup;
    public GameObject gearGroup;
    public GameObject menuGroup;
    public GameObject nameGroup;

    public UILabel lblGold;
    public UILabel lblZeny;
    public UILabel lblLp;

    [Header("----- Footer -----")]
    public GameObject footerGroup;
    public GameObject[] lightImg;

    public BadgeView friendRequestBadge;
    public GameObject imgStupCamUnit;
    public GameObject imgStupCamAcce;
    public Camera hf_camera;

    private List<string> marqueeStrList = new List<string>();
    private int selectMarqueeType = -1;
    private float marqueeStartPosX;
    private int marqueeIndex;

    /// <summary>
    /// Latch set by footer buttons and header or footer tweens; the handlers return while it is
    /// true. Tweens clear it when they finish, scene changes clear it after 0.15 s, and
    /// OnBackButton clears it before returning.
    /// </summary>
    public bool isOnBtn = false;
    public System.Action backCallback;

    /// <summary>
    /// Set through SetDisableBtn; while true, every footer and back button handler returns without
    /// acting, regardless of isOnBtn.
    /// </summary>
    private bool isDisableBtn;

    /// <summary>
    /// Run only by OnGachaButton; every button handler that passes its guards clears it, so it
    /// fires at most once and only when Gacha is the next button pressed.
    /// </summary>
    public System.Action oneTimeCallback;

    /// <summary>
    /// Scenes not listed here keep the serialized footer type, which Start then lights.
    /// </summary>
    void Awake() {
        marqueeStartPosX = marquee.transform.localPosition.x;
        switch(SceneControl.NowScene) {
            case SceneType.MyPage:
                SetFooterLight(FooterType.MyPage);
                break;
            case SceneType.Unit:
            case SceneType.UnitList:
                SetFooterLight(FooterType.Unit);
                break;
            case SceneType.ItemMenu:
            case SceneType.AccessoryList:
                SetFooterLight(FooterType.ItemMenu);
                break;
            case SceneType.Gacha:
                SetFooterLight(FooterType.Gacha);
                break;
            case SceneType.Shop:
                SetFooterLight(FooterType.Shop);
                break;
            case SceneType.FriendList:
                SetFooterLight(FooterType.Friend);
                break;
        }
    }

    void Start() {
        UpdateHeaderInfo();
        Light();
    }

    void Update() {
    }

    /// <summary>
    /// Refreshes every header value from GameDataManager. The two strength-campaign icons stay
    /// hidden until the tutorial reaches Gacha2; after that, each icon shows when its campaign
    /// getter returns a non-zero value.
    /// </summary>
    public void UpdateHeaderInfo() {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        lblUserName.text = gdm.NickName;

        UpdateLifeNum();
        UpdateGoldCnt();
        UpdateZenyCnt();
        UpdateLv();
        UpdateFriendRequestBadge(gdm.playerInfo.notification_num_of_friend);

        if(gdm.tutorialProgress < TutorialProgress.Gacha2) {
            imgStupCamUnit.SetActive(false);
            imgStupCamAcce.SetActive(false);
        }
        else {
            int unitSetupCam = SingletonMonoBehaviour<GameDataManager>.Instance.GetUnitStrengthCampaign();
            imgStupCamUnit.SetActive(unitSetupCam != 0);
            int acceSetupCam = SingletonMonoBehaviour<GameDataManager>.Instance.GetAcceStrengthCampaign();
            imgStupCamAcce.SetActive(acceSetupCam != 0);
        }
    }

    public void UpdateFriendRequestBadge(int _cnt) {
        friendRequestBadge.Set(_cnt);
    }

    public void UpdateLifeNum() {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        ushort current_lp = gdm.user.data.current_lp;
        // current_lp 37 pads to "0037", giving the sprites hp_0, hp_0, hp_3 and hp_7.
        string nowLifeStr = current_lp.ToString().PadLeft(LifeDigitMax, '0');
        for(int i = 0 ; i < lifeNowImages.Length ; i++) {
            string num = nowLifeStr.Substring(i,1);
            string spriteName = "hp_"+num;
            lifeNowImages[i].spriteName = spriteName;
        }

        ushort max_lp = gdm.user.data.max_lp;
        string maxLifeStr = max_lp.ToString().PadLeft(LifeDigitMax, '0');
        for(int i = 0 ; i < lifeMaxImages.Length ; i++) {
            string num = maxLifeStr.Substring(i,1);
            string spriteName = "hp_"+num;
            lifeMaxImages[i].spriteName = spriteName;
        }

        lblLp.text = current_lp+"/"+max_lp;

        // Bar scale is the current/max ratio clamped to 0..1, so 37 of 50 gives 0.74 and a value
        // above max shows a full bar.
        float per = (float)current_lp / (float)max_lp;
        if(per < 0)
            per = 0;
        if(per > 1)
            per = 1.0f;
        lifeBar.localScale = new Vector3(per,1,1);
    }

    /// <summary>
    /// Formats seconds as mm:ss, e.g. 125 becomes "02:05", and hides the label once the remaining
    /// time is 0 or less.
    /// </summary>
    public void UpdateLifeRecoveryTime(int _nextTime) {
        int m = _nextTime/60;
        int s = _nextTime - m*60;

        lblLpRecoveryTime.text = m.ToString("D2")+":"+s.ToString("D2");

        if(_nextTime <= 0)
            lblLpRecoveryTime.gameObject.SetActive(false);
        else
            lblLpRecoveryTime.gameObject.SetActive(true);

        float lpRecoveryTimePer = (float)_nextTime / (float)SingletonMonoBehaviour<GameDataManager>.Instance.lpRecoverySec;
        if(lpRecoveryTimePer > 1)
            lpRecoveryTimePer = 1;
    }

    public void UpdateGoldCnt() {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        // Total of paid and free stones, capped at eight digits.
        int gold = gdm.user.data.stone_count + gdm.user.data.free_stone_count;
        if(gold > 99999999) gold = 99999999;
        lblGold.text = gold.ToString();

        int digitLength = gold.ToString().Length;//桁数
        string goldStr = gold.ToString().PadLeft(ZenyDigitMax, '0');
        // Zeros to the left of the number show st01_null and zeros inside it show st02_0. For 1005
        // the padded string is "00001005": slots 0 to 3 are blank and slots 5 and 6 show st02_0.
        // For 0, only the last slot shows st02_0.
        for(int i = 0 ; i < stoneValueImages.Length ; i++) {
            string num = goldStr.Substring(i,1);
            string spriteName = "st02_"+num;
            if(num == "0") {    // 送られてきたデータが'0'の時
                // 桁数内から枠外になるか
                if((ZenyDigitMax - digitLength) <= i)
                    spriteName = "st02_0";    // 小さい'0'を出す
                else
                    spriteName = "st01_null";
            }
            stoneValueImages[i].spriteName = spriteName;
        }
    }

    /// <summary>
    /// Uses the same digit mapping as UpdateGoldCnt, applied to the zeny value. The loop runs
    /// stoneValueImages.Length times and writes to goldValueImages, so goldValueImages needs at
    /// least that many entries.
    /// </summary>
    public void UpdateZenyCnt() {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        long zeny = gdm.user.data.gold;
        if(zeny > 99999999) zeny = 99999999;
        lblZeny.text = zeny.ToString();

        int digitLength = zeny.ToString().Length;//桁数
        string stoneStr = zeny.ToString().PadLeft(ZenyDigitMax, '0');
        for(int i = 0 ; i < stoneValueImages.Length ; i++) {
            string num = stoneStr.Substring(i,1);
            string spriteName = "st02_"+num;
            if(num == "0") {    // 送られてきたデータが'0'の時
                // 桁数内から枠外になるか
                if((ZenyDigitMax - digitLength) <= i)
                    spriteName = "st02_0";    // 小さい'0'を出す
                else
                    spriteName = "st01_null";
            }
            goldValueImages[i].spriteName = spriteName;
        }
    }

    public void UpdateLv() {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        
        // The level is padded to three characters, e.g. 7 becomes "007", with one character per
        // label; the exp bar fill comes from MathNextLvExpPer.
        string lvStr = gdm.user.data.level.ToString().PadLeft(3,'0');
        for(int i = 0 ; i < lvValueLabels.Length ; i++) {
            string num = lvStr.Substring(i,1);
            lvValueLabels[i].text = num;
        }

        expBarImage.fillAmount = gdm.user.MathNextLvExpPer(false);
    }

    public void SetupMarquee(int type) {
    }

    private void NextMarqueeStr() {
    }

    private void MoveMarquee() {
    }

    /// <summary>
    /// Slides the footer to y -800, or to -476.5 with _isRe, over 0.2 s. isOnBtn stays set until
    /// the tween finishes, and the finished handler then removes the tween component.
    /// </summary>
    public void MoveFooter(bool _isRe = false) {
        isOnBtn = true;
        float posY = -800f;
        if(_isRe) {
            posY = -476.5f;
        }
        TweenPosition tp = TweenPosition.Begin(footerGroup, 0.2f, new Vector3(0, posY, 0));
        EventDelegate.Set (tp.onFinished, () => {
          this.isOnBtn = false;
          Destroy(tp);
        });
    }

    /// <summary>
    /// Header counterpart of MoveFooter: y 800, or 485 with _isRe.
    /// </summary>
    public void MoveHeader(bool _isRe = false) {
        isOnBtn = true;
        float posY = 800.0f;
        if(_isRe) {
            posY = 485f;
        }
        TweenPosition tp = TweenPosition.Begin(headerGroup, 0.2f, new Vector3(0, posY, 0));
        EventDelegate.Set (tp.onFinished, () => {
          this.isOnBtn = false;
          Destroy(tp);
        });
    }

    public void MoveBackBtn(bool _isRe = false) {
        float posX = 140f;
        if(_isRe) {
            posX = 0f;
        }

        // These early returns skip the move when the button is already at the target position, 140
        // when shown or 0 when hidden.
        if(!_isRe) {
            if(backButton.transform.localPosition.x >= 140f)
                return;
        }

        if(_isRe) {
            if(backButton.transform.localPosition.x <= 0f)
                return;
        }

        // The button's y and z are reset to 0 along with x.
        backButton.transform.localPosition = new Vector3(posX, 0, 0);
    }

    public void DisplayBackBtn(bool _isDisp = false) {
        backButton.SetActive(_isDisp);
    }

    public void MoveHeaderFooter(bool _isRe = false) {
        MoveHeader(_isRe);
        MoveFooter(_isRe);
    }

    public void SetFooterLight(FooterType _type) {
        type = _type;
        Light();
    }

    /// <summary>
    /// Only the lightImg entry whose index equals the FooterType value is active; a value outside
    /// the array leaves none lit.
    /// </summary>
    void Light() {
        for(int i = 0 ; i < lightImg.Length ; ++i) {
            lightImg[i].SetActive(i == (int)type);
        }
    }

    // バックボタンの表示・非表示
    public void HideBackButton(){
        MoveBackBtn(true);
    }

    /// <summary>
    /// Stores the handler that OnBackButton will run and moves the button to x 140.
    /// </summary>
    public void SetBackButton(System.Action _backCallback) {
        backCallback = _backCallback;

        MoveBackBtn(false);
    }

    /// <summary>
    /// Destroys the whole header and footer object. Calls inside the class that pass an argument,
    /// such as Destroy(tp), resolve to Object.Destroy instead.
    /// </summary>
    public void Destroy() {
        Destroy(gameObject);
    }

    public void SetDisableBtn(bool isDisable) {
        isDisableBtn = isDisable;
    }

    #region ボタン

    /// <summary>
    /// Unlike the scene buttons, this releases isOnBtn right after running backCallback, and it
    /// relights the MyPage tab when the current scene is MyPage.
    /// </summary>
    public void OnBackButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        if(backCallback != null)
            backCallback();

        oneTimeCallback = null;

        if(SceneControl.NowScene == SceneType.MyPage) {
            SetFooterLight(FooterType.MyPage);
        }

        isOnBtn = false;
    }

    public void OnHomeButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        oneTimeCallback = null;

        SetFooterLight(FooterType.MyPage);
        MoveScene(SceneType.MyPage);
    }

    public void OnUnitButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        oneTimeCallback = null;

        SetFooterLight(FooterType.Unit);
        MoveScene(SceneType.Unit);
    }

    public void OnTownButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        oneTimeCallback = null;

        SetFooterLight(FooterType.ItemMenu);
        MoveScene(SceneType.ItemMenu);
    }

    public void OnGachaButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        // The only handler that runs oneTimeCallback before clearing it.
        if(oneTimeCallback != null) oneTimeCallback();
        oneTimeCallback = null;

        SetFooterLight(FooterType.Gacha);
        MoveScene(SceneType.Gacha);
    }

    public void OnShopButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        oneTimeCallback = null;

        SetFooterLight(FooterType.Shop);
        MoveScene(SceneType.Shop);
    }

    public void OnFriendButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        oneTimeCallback = null;

        SetFooterLight(FooterType.Friend);
        MoveScene(SceneType.FriendList);
    }

    public void OnMenuButton() {
        if(isDisableBtn) return;
        if(isOnBtn) return;
        isOnBtn = true;

        oneTimeCallback = null;

        MoveScene(SceneType.Menu);
    }

    // 遷移
    private void MoveScene(SceneType _type) {
        // menuScrollPosition is reset on every footer navigation. For Menu, the first press from
        // scene X records X in _oldScene and loads Menu, and pressing Menu while in Menu clears
        // isMenu and reloads X. While isMenu is set, later presses from elsewhere keep the first
        // recorded scene. Other targets load only when they differ from the current scene.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("grandmenu");

        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = 0;
        if(_type == SceneType.Menu) {
            if(SceneControl.NowScene == _type) {
                isMenu = false;
                
                SceneControl.Load(_oldScene,true);
            }
            else {
                if(!isMenu) {
                    _oldScene = SceneControl.NowScene;
                }
                isMenu = true;
                SceneControl.Load(_type,true);

            }
        }
        else {
            if(SceneControl.NowScene != _type)
                SceneControl.Load(_type,true);
        }

        // isOnBtn is released 0.15 s later by IE_Wait, whether or not a scene load was started.
        StartCoroutine(IE_Wait());
    }
    // 一時的にボタンを押させない
    private IEnumerator IE_Wait() {
        yield return new WaitForSeconds(0.15f);
        isOnBtn = false;
    }

    /// <summary>
    /// Scene to return to when Menu is pressed from within Menu; it is recorded only while isMenu
    /// is false.
    /// </summary>
    private SceneType _oldScene;
    private SceneType _oldMenuScene;
    /// <summary>
    /// True from the move into Menu until the Menu button returns from it; keeps _oldScene from
    /// being overwritten.
    /// </summary>
    private bool isMenu = false;

    #endregion

    /// <summary>
    /// World mode swaps to the world header background and hides the gear, menu, back button and
    /// footer. Gear mode hides the world background, shows the gear one, hides level, life and
    /// name, and moves the stone and zeny group to (-165, 54). Otherwise that group returns to its
    /// origin.
    /// </summary>
    public void ChangeHeader(bool isWorld, bool _isGear = false) {
        imgHeaderBg.SetActive(!isWorld);
        imgWorldHeaderBg.SetActive(isWorld);
        gearGroup.SetActive(!isWorld);
        menuGroup.SetActive(!isWorld);
        backButton.SetActive(!isWorld);
        footerGroup.SetActive(!isWorld);

        if(_isGear) {   // 歯車のページだった時
            imgWorldHeaderBg.SetActive(false);
            imgGearHeaderBg.SetActive(true);
            lvGroup.SetActive(false);
            hpGroup.SetActive(false);
            nameGroup.SetActive(false);
            goldZenyGroup.transform.localPosition = new Vector3(-165, 54, 0);
        }
        else {
            imgGearHeaderBg.SetActive(false);
            imgGearHeaderBg.SetActive(false);
            lvGroup.SetActive(true);
            hpGroup.SetActive(true);
            nameGroup.SetActive(true);
            goldZenyGroup.transform.localPosition = Vector3.zero;
        }
    }
}

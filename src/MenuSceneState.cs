/*
 * Drives the main menu. Each button plays a sound and then either fades out and loads another
 * scene, or opens a dialog or web view over the menu. The isBtn flag is a guard shared by every
 * handler: while it is set, presses are ignored. Some handlers clear it as soon as their fade or
 * window has started; others clear it only from a dialog's close callback. Start restores the
 * scroll bar from GameDataManager.menuScrollPosition, which most handlers save before leaving, so
 * the list keeps its place when the player returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メニューシーン管理クラス
/// </summary>
public class MenuSceneState: MonoBehaviour {
    
    // CRT
    public CRT crt;
    /// <summary>
    /// Its vertical scroll bar value is saved before leaving and restored in Start.
    /// </summary>
    public UIScrollView scrollView;

    /// <summary>
    /// CreateLoginBonusDialog instantiates a fresh copy of this prefab on every call.
    /// </summary>
    public GameObject prefabLoginBonusDialog;

    /// <summary>
    /// Shown when no transfer code is stored yet; authShowWindow takes over after entry, or
    /// directly when a code exists.
    /// </summary>
    public AuthenticateEntryWindow authEntryWindow;
    public AuthenticateShowWindow authShowWindow;

    public Fade fade;

    public UIWidget widgetViewGroup;
    /// <summary>
    /// Both tweens are played forward together by IE_WaitToShowAnim after a 0.05 s delay.
    /// </summary>
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

    /// <summary>
    /// While true, every button handler returns at once.
    /// </summary>
    bool isBtn = false;

    void Awake(){
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);
        // The back handler is registered, but the header's back button is hidden on this screen.
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
    }
    void Start() {
        // Puts the list back where it was when the player last left the menu.
        scrollView.verticalScrollBar.value = SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition;

        // ウィジェットのトゥイーン
        StartCoroutine (IE_WaitToShowAnim ());
        // Runs alongside the widget tween; it covers and fades the screen only for certain
        // previous scenes.
        StartCoroutine (IE_WaitToShowAnimAlpha ());
    }
    void Update() {
        
    }

    IEnumerator IE_WaitToShowAnim (){
        yield return new WaitForSeconds (0.05f);
        taWidgetView.PlayForward ();
        tpListGroup.PlayForward ();
    }
    IEnumerator IE_WaitToShowAnimAlpha (){
        // The player-info and contact scenes shown above fade out before loading the menu. For
        // scenes in this list, the menu starts opaque and fades in; from any other scene the
        // coroutine just ends.
        if (SceneControl.OldScene == SceneType.LibraryList
            || SceneControl.OldScene == SceneType.LibraryMovie
            || SceneControl.OldScene == SceneType.LibraryScenario
            || SceneControl.OldScene == SceneType.MenuPlayerInfo
            || SceneControl.OldScene == SceneType.Administration
            || SceneControl.OldScene == SceneType.Option
            || SceneControl.OldScene == SceneType.MenuContact
        ){
            fade.SetFadeAlpha (1.0f);
            yield return new WaitForSeconds (0.05f);
            fade.FadeIn (0.35f);
        }
        yield return null;
    }

    /// <summary>
    /// ヘッダーの戻るボタン（トップに戻る)
    /// </summary>
    public void BackButton () {
        // Loads MyPage directly, with no fade and no saved scroll position.
        if(isBtn){ return; }
        isBtn = true;
        SceneControl.Load(SceneType.MyPage, true);
        isBtn = false;
    }
    /// <summary>
    /// ユニットライブラリボタン
    /// </summary>
    public void OnBtnLibraryUnit () {
        if( isBtn ){ return; }
        isBtn = true;

        // Saved before leaving so Start can restore it on return.
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            // The unit, monster and accessory buttons all load LibraryList and differ only in the
            // libraryType written here, just before the load.
            SingletonMonoBehaviour<GameDataManager>.Instance.libraryType = LibraryType.Unit;
            SceneControl.Load(SceneType.LibraryList, true);
        });

        // isBtn is cleared as soon as the fade has been started, not when the scene loads.
        isBtn = false;
    }
    /// <summary>
    /// 魔獣ライブラリボタン
    /// </summary>
    public void OnBtnLibraryMonster () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SingletonMonoBehaviour<GameDataManager>.Instance.libraryType = LibraryType.Monster;
            SceneControl.Load(SceneType.LibraryList, true);
        });

        isBtn = false;
    }
    /// <summary>
    /// アクセサリライブラリボタン
    /// </summary>
    public void OnBtnLibraryAcce () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SingletonMonoBehaviour<GameDataManager>.Instance.libraryType = LibraryType.Acce;
            SceneControl.Load(SceneType.LibraryList, true);
        });

        isBtn = false;
    }
    /// <summary>
    /// ユニットボイスライブラリボタン
    /// </summary>
    public void OnBtnLibraryMovie () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.LibraryMovie, true);
        });

        isBtn = false;
    }
    /// <summary>
    /// シナリオライブラリボタン
    /// </summary>
    public void OnBtnLibraryScenario () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.LibraryScenario, true);
        });

        isBtn = false;
    }

    /// <summary>
    /// プレイヤー情報ボタン
    /// </summary>
    public void OnBtnPlayerInfo () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.MenuPlayerInfo, true);
        });

        isBtn = false;
    }

    /// <summary>
    /// ヘルプボタン
    /// </summary>
    public void OnBtnHelp () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        // isBtn stays set until the web dialog's close callback runs, so menu buttons are ignored
        // while it is open.
        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb (InfoType.Help, "https://studio.example/games/helps", () => {
            isBtn = false;
        });
    }

    /// <summary>
    /// 管理者ボタン
    /// </summary>
    public void OnBtnAdministration () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.Administration, true);
        });

        isBtn = false;
    }

    /// <summary>
    /// ライブラリボタン
    /// </summary>
    public void OnBtnLibrary () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.Library, true);
        });

        isBtn = false;
    }
    /// <summary>
    /// ログインボーナスボタン
    /// </summary>
    public void OnBtnLoginBonus () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");

        // The first press loads both bundles behind a connecting indicator, caches the atlas and
        // texture, and then builds the dialog; later presses reuse the cache. The indicator is
        // removed whether or not the load succeeded. On failure, isBtn is cleared so the button
        // can be pressed again.
        if (loginBonusAtlas == null) {
            // Bundle paths and asset names pair by index: index 0 is the atlas prefab and index 1
            // is the background texture.
            string[] strAssetBundles = new string[] { AssetBundlePath.LoginBonusImage + "loginbonusatlas", AssetBundlePath.LoginBonusImage + "login_bonus_base_1" };
            string[] strAssetFileNames = new string[] { "LoginBonus.prefab", "login_bonus_base_1" };
            SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
            AssetBundleManager.Instance.LoadAssetBundle(strAssetBundles, (bool _isSuccess, string _error) => {
                if (_isSuccess) {
                    loginBonusAtlas = AssetBundleManager.Instance.GetAsset<GameObject>(strAssetBundles[0], strAssetFileNames[0]).GetComponent<UIAtlas>();
                    loginBonusBgs = AssetBundleManager.Instance.GetAsset<Texture>(strAssetBundles[1], strAssetFileNames[1]);
                    // This button always shows login bonus category 1.
                    CreateLoginBonusDialog(SingletonMonoBehaviour<GameDataManager>.Instance.loginBonus.GetDataToCategory(1));
                } else {
                    isBtn = false;
                }
                SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
            });
        } else { 
            CreateLoginBonusDialog(SingletonMonoBehaviour<GameDataManager>.Instance.loginBonus.GetDataToCategory(1));
        }
    }
    /// <summary>
    /// Null until the first successful load in OnBtnLoginBonus, then reused for every later dialog.
    /// </summary>
    UIAtlas loginBonusAtlas;
    Texture loginBonusBgs;
    public void CreateLoginBonusDialog (LoginBonusStatus _status) {
        // The instance is created at the origin and its scale reset to one. isBtn is released only
        // through the dialog's callback.
        var obj = Object.Instantiate (prefabLoginBonusDialog, Vector3.zero, Quaternion.identity);
        obj.transform.localScale = Vector3.one;
        var loginBonus = obj.GetComponent<LoginBonusDialog> ();
        loginBonus.Set (loginBonusAtlas, loginBonusBgs, _status, true, null);
        loginBonus.callback = () => {
            isBtn = false;
        };
        obj.SetActive (true);
    }

    /// <summary>
    /// オプションボタン
    /// </summary>
    public void OnBtnOption () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.Option, true);
        });

        isBtn = false;
    }

    /// <summary>
    /// 引き継ぎコードボタン
    /// </summary>
    public void OnBtnCreateCode(){
        if(isBtn){ return; }
        isBtn = true;

        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        // The stored code decides the flow. With none, the entry window opens first, and once its
        // entry callback fires the show window replaces it. With a code, the show window opens
        // directly.
        string code = PlayerPrefs.GetString ("AuthenticateChangeCode");
        if (string.IsNullOrEmpty (code)) {
            authEntryWindow.Show ();
            authEntryWindow.entry_callback = () => {
                authShowWindow.Show ();
                authEntryWindow.gameObject.SetActive (false);
            };
        } else {
            authShowWindow.Show();
        }
        isBtn = false;
    }

    /// <summary>
    /// クレジットボタン
    /// </summary>
    public void OnBtnCredit () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        // Here isBtn is cleared right after opening as well as in the close callback, unlike Help,
        // Terms and Privacy.
        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb (InfoType.Credit, "http://studio.example/games/info/credit", () => {
            isBtn = false;
        });
        isBtn = false;
    }
    /// <summary>
    /// 利用ライセンスボタン
    /// </summary>
    public void OnBtnLicense () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb (InfoType.License, "http://studio.example/games/info/license", () => {
            isBtn = false;
        });
        isBtn = false;
    }
    /// <summary>
    /// 利用規約ボタン
    /// </summary>
    public void OnBtnTerms () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        // isBtn stays set until this web dialog's close callback runs.
        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb (InfoType.TermsOfService, "http://studio.example/games/info/terms", () => {
            isBtn = false;
        });
    }
    /// <summary>
    /// プライバシーボタン
    /// </summary>
    public void OnBtnPrivacy () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb (InfoType.PrivacyPolicy, "http://studio.example/games/info/privacy", () => {
            isBtn = false;
        });
    }

    /// <summary>
    /// コンタクトボタン
    /// </summary>
    public void OnBtnContact () {
        if( isBtn ){ return; }
        isBtn = true;
        
        SingletonMonoBehaviour<GameDataManager>.Instance.menuScrollPosition = scrollView.verticalScrollBar.value;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            SceneControl.Load(SceneType.MenuContact, true);
        });

        isBtn = false;
    }
    /// <summary>
    /// タイトルに戻るボタン
    /// </summary>
    public void OnBtnReturnTitle () {
        if( isBtn ){ return; }
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
        fade.FadeOut(0.35f, () => {
            // Inside the fade callback, the header and footer are destroyed and ClearAllData is
            // called before the title scene loads.
            SingletonMonoBehaviour<HeaderFooterManager>.Instance.DestroyHF();
            SingletonMonoBehaviour<GameDataManager>.Instance.ClearAllData();
            SceneControl.Load(SceneType.Title, true);
        });

        isBtn = false;
    }
}

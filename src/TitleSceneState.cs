/*
 * Runs the title screen: it plays the opening, shows the version and user id, and on start
 * connects to the host and picks a path from UserId and tutorialProgress. A device with no user
 * accepts the terms, then either names itself and registers (AddUser, ConnectRegistUser) or begins
 * the tutorial from bundled data (InitTutorial, StartTutorial). In both cases it authenticates a
 * fresh UUID first if none is stored. Registered users and users who finished the tutorial then
 * run a callback chain: GetUserInfo, ConnectCheckAndRegist, CheckSaveProductData,
 * ConnectVersionUpdate, device token registration and GetAllAssetBundleVerList, which loads the
 * Load scene. The isBtn flag stops the start, info, data-clear and backup handlers from
 * re-entering until a close, cancel or error callback clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class TitleSceneState : MonoBehaviour {

    /// <summary>
    /// Re-entry guard shared by OnStartButton, OnInfoButton, OnDataClearButton,
    /// OnUserDataClearButton and OnBackupButton. Each sets it on entry and returns at once while it
    /// is true, so a second tap does nothing until the running flow resets it.
    /// </summary>
    private bool isBtn = false;

    public Color color = Color.red;

    /// <summary>
    /// Debug override for where the tutorial starts. SetProgress writes it, and StartTutorial
    /// applies it only while the saved progress is still Prologue, so an existing save is never
    /// moved by it.
    /// </summary>
    private TutorialProgress progressTest = TutorialProgress.Prologue;

    public GameObject NamingWindow;
    public UIInput inputName;

    public GameObject title;
    public GameObject totto;
    public GameObject chibi;
    public GameObject skipBtn;
    public GameObject buttonGroup;

    public GameObject connectingObj;
    public AuthenticateInputWindow authInputWindow;

    private GameDataManager gdm;

    string newest_version;

    public UILabel lblAppVersion;
    public UILabel lblUserId;

    /// <summary>
    /// Text typed here is parsed as a number by SetProgress; progressView then shows the matching
    /// enum name.
    /// </summary>
    public UILabel progress;
    public UILabel progressView;

    // テストデータクリア.
    public GameObject dialogDataClearOrigin;

    /// <summary>
    /// チュートリアルガチャの種類(配列).
    /// </summary>
    int[] tUnitIds = new int[7] {
        231,//アリザク.
        241,//百式改型.
        251,//今川スペシャル.
        261,//トールギス.
        271,//ゼロカスタム.
        281,//ゼロカスタム.
        291 //ゼロカスタム.
    };

    /// <summary>
    /// Adjust is started in Awake, which Unity runs before Start, so the adid reads in Start and in
    /// the request bodies go to a started SDK. Debug builds report to the sandbox environment and
    /// release builds to production.
    /// </summary>
    private void Awake()
    {
		
		var environment = Debug.isDebugBuild ? com.adjust.sdk.AdjustEnvironment.Sandbox : com.adjust.sdk.AdjustEnvironment.Production;
		
        com.adjust.sdk.AdjustConfig adjustConfig = new com.adjust.sdk.AdjustConfig(
            "YOUR_ADJUST_APP_TOKEN",
			environment,
            true
        );
        com.adjust.sdk.Adjust.start(adjustConfig);
    }

    // Use this for initialization
    void Start () {
        // タイトルに戻る判定を戻す.
        SingletonMonoBehaviour<GameDataManager>.Instance.isGoToTitle = false;

        // Start resets the title flags, marks the scene and refreshes the tutorial UI before
        // touching labels, sound or invites. It also sets NetworkManager.isConnect to true here,
        // and StartTutorial sets it back to false.
        SceneControl.SetNowScene(SceneType.Title);

        this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        this.gdm.IsTitleCome = false;

		//チュートリアルによって変更されたUI状態を初期化.
        SingletonMonoBehaviour<TutorialManager>.Instance.InitView();

        // プロローグ専用処理.
        SingletonMonoBehaviour<NetworkManager>.Instance.isConnect = true;

        this.lblAppVersion.text = "VER:" + Application.version;
        // A UserId of 0 means no user has been registered on this device, so the id label is
        // hidden; OnStartButton uses the same zero test to choose the new-user path.
        this.lblUserId.gameObject.SetActive(this.gdm.UserId != 0);
        this.lblUserId.text = "ID:" + this.gdm.UserId.ToString();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "opening");

        Debug.Log( "Adjust adid " + com.adjust.sdk.Adjust.getAdid() );
        com.adjust.sdk.Adjust.getGoogleAdId((string _adId) => {
            Debug.Log("Adjust GoogleAdId : " + _adId);
        });

        // マルチルームURLからの招待の場合.
        var receiveMultiRoom = PlayerPrefs.GetString("ReceiveMultiRoomId");
        Debug.Log("++ receiveMultiRoom : " + receiveMultiRoom);
        // The stored invite room id is passed to GoToMultiRoom, whose callback presses start on
        // the player's behalf through OnStartButton, so the isBtn guard still applies.
        this.gdm.GoToMultiRoom(receiveMultiRoom, 
            () => { 
                this.OnStartButton(); 
            },
            // 初回はトップの画面遷移をスキップするので、戦闘に遷移済みのフラグを立てる.
            false   
        );

        // The invite id is cleared once it has been handed over, so a later Start on this screen
        // reads an empty value instead of the same invite.
        PlayerPrefs.SetString("ReceiveMultiRoomId", String.Empty);
        PlayerPrefs.Save();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Registration path used after naming. With no stored UUID it makes one and authenticates
    /// before registering; with a stored UUID it registers directly. The UUID is a new GUID with
    /// its hyphens removed, so its 36 characters become 32 hex digits.
    /// </summary>
    void AddUser()
    {
        if( this.gdm.UUID == string.Empty )
        {
            Guid guid = Guid.NewGuid();
            string uuid = guid.ToString().Replace("-", string.Empty);
            this.gdm.UUID = uuid;

            Debug.Log("uuid : " + uuid);

            this.Authentication(() => { this.ConnectRegistUser(); });
        }
        else
        {
            this.ConnectRegistUser();
        }
    }

    /// <summary>
    /// ゲストからのリクエスト.
    /// </summary>
    private class ReqAddUser
    {
        public string nickname;
        public string tutorial;
        public int item;
        public string adid;
    }
    /// <summary>
    /// Response body of regist/user/. The constructor starts status and user_id at 0 and nickname
    /// empty.
    /// </summary>
    private class AddUserRes
    {
        public int status;
        public string nickname;
        public uint user_id;
        public int exist_user;

        public AddUserRes()
        {
            this.status = 0;
            this.nickname = string.Empty;
            this.user_id = 0;
            this.exist_user = 0;
        }
    }

    /// <summary>
    /// チュートリアルで使用するユーザデータの登録.
    /// </summary>
    void ConnectRegistUser()
    {
        // Posts regist/user/ with the trimmed nickname, the tutorial info stored by
        // Authentication, item 1 and the adid. The arguments are the body builder, the success
        // handler, the error handler, and a last callback that re-issues the same request. On
        // success it stores the new user id and runs EntryEventProgress, then GetUserInfo, which
        // joins the returning-user chain.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<AddUserRes>("regist/user/",
            () =>
            {
                ReqAddUser reqData = new ReqAddUser();

                reqData.nickname = this.inputName.value;
                reqData.tutorial = this.gdm.TutorialInfo;
                reqData.item = 1;
                reqData.adid = com.adjust.sdk.Adjust.getAdid();

                string json = JsonUtility.ToJson(reqData);
                return json;
            },
            (AddUserRes res) =>
            {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)res.status;
                // status is treated as a bit set, so this test uses & and still finds the
                // NewUserStint bit when other bits are set alongside it.
                if ((statusCode & NetworkErrorCheck.StatusCode.NewUserStint) != 0)
                {
                    Debug.Log("statusCode = 新規ユーザー制限");
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("新規ユーザー制限",
                        () =>
                        {
                        });
                    this.DestroyConnectingManager();
                }
                else
                {   
                    this.gdm.UserId = res.user_id;
                    // ゲームパラメータチェック.
                    this.gdm.progress.EntryEventProgress(() =>
                    {
                        this.GetUserInfo();
                    });
                }
            },
            (ResStatus _error) => {
                this.isBtn = false;
                this.DestroyConnectingManager();
            },
            () => {
                this.ConnectRegistUser();
            }
        );
    }

    /// <summary>
    /// Reverses the connecting setup done before a request: it sets the isNoDispConnectingManager
    /// flags on both managers back to false and hides the local connecting object.
    /// </summary>
    void DestroyConnectingManager()
    {
        SingletonMonoBehaviour<NetworkManager>.Instance.isNoDispConnectingManager = false;
        AssetBundleManager.Instance.isNoDispConnectingManager = false;
        this.connectingObj.SetActive(false);
    }

    /// <summary>
    /// Compares the first three dot-separated parts as integers and returns -1, 0 or 1. Example:
    /// {"1","10","0"} against {"1","9","0"} gives 0 for the first pair and then 1, because 10 &gt;
    /// 9 as numbers even though "10" sorts before "9" as text. A fourth part is never read, and a
    /// part that is not a number makes int.Parse throw.
    /// </summary>
    private static int CompareVersionParts(string[] a, string[] b)
    {
        for (int i = 0; i < 3; i++)
        {
            int x = int.Parse(a[i]);
            int y = int.Parse(b[i]);
            if (x != y)
            {
                return x < y ? -1 : 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Posts player/info/ for the current UserId. If the maintenance bit is set, it shows a notice
    /// whose close resets isBtn and the connecting view, and then stops. Otherwise it loads the
    /// response into gdm and continues to ConnectCheckAndRegist.
    /// </summary>
    void GetUserInfo()
    {
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<PlayerInfo>("player/info/",
            () => {
                ReqPlayerInfo reqData = new ReqPlayerInfo();
                reqData.user_id = this.gdm.UserId;
                reqData.is_msgp = 0;
                reqData.adid = com.adjust.sdk.Adjust.getAdid();
                Debug.Log("Adjust adid : " + reqData.adid);
                com.adjust.sdk.Adjust.getGoogleAdId((string _adId) => {
                    Debug.Log("Adjust GoogleAdId : " + _adId);
                });
                string json = JsonUtility.ToJson(reqData);
                return json;
            },
            (PlayerInfo res) => {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)res.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.Maintenance) != 0)
                {
                    string mes = "ただいまメンテナンス中です\n詳細はタイトル画面右上「お知らせ」\nまたは公式Twitterをご確認ください。";
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(mes,
                        () =>
                        {
                            this.isBtn = false;
                            this.DestroyConnectingManager();
                        });
                    return;
                }

                this.gdm.ConstructionPlayerInfo(res);

                // BAN判定.
                if (this.gdm.user.data.ban)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("不正アクセスのユーザー情報になります。BAN対象",
                        () =>
                        {
                        });
                    this.DestroyConnectingManager();
                    return;
                }

                // 通信成功.
                this.ConnectCheckAndRegist();
            },
            (ResStatus _error) => {
                this.isBtn = false;
                this.DestroyConnectingManager();
            },
            () => {
                this.GetUserInfo();
            }
        );
    }

    /// <summary>
    /// アプリバージョンアップ成功状態を伝える.
    /// </summary>
    void ConnectVersionUpdate(Action _callback)
    {
        // The request is sent only when appVersionUpdate is 1. ConnectCheckAndRegist sets it to 1
        // only when the update bit is present and the installed build is not older than the store
        // version, because it returns before reaching this call when the build is older. With any
        // other value the callback runs at once. Both paths skip a null callback.
        if (this.gdm.appVersionUpdate == 1)
        {
            SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect(
                "version/update_newest_version/",
                () => {
                    ReqUpdateVersion reqData = new ReqUpdateVersion();
                    reqData.user_id = this.gdm.UserId;
                    reqData.is_app = this.gdm.appVersionUpdate;
                    return JsonUtility.ToJson(reqData);
                },
                (ResStatus _res) => {
                    if (_callback != null)
                    {
                        _callback();
                    }
                },
                (ResStatus _error) => {
                    this.isBtn = false;
                    this.DestroyConnectingManager();
                },
                () => {
                    this.ConnectVersionUpdate(_callback);
                }
            );
        }
        else
        {
            if (_callback != null)
            {
                _callback();
            }
        }
    }

    /// <summary>
    /// Tutorial counterpart of AddUser: it makes and authenticates a UUID if none is stored, then
    /// calls StartTutorial. Authentication stores the user id and TutorialGachaUnitId that
    /// StartTutorial then reads.
    /// </summary>
    void InitTutorial()
    {
        Debug.Log("InitTutorial()");
        if ( this.gdm.UUID == string.Empty )
        {
            Debug.Log("ユーザ仮作成リクエスト");
            Guid guid = Guid.NewGuid();
            string uuid = guid.ToString().Replace("-", string.Empty);
            this.gdm.UUID = uuid;

            Debug.Log("uuid : " + uuid);

            this.Authentication(() => { this.StartTutorial(); });
        }
        else
        {
            Debug.Log("ユーザ仮作成済み");
            this.StartTutorial();
        }
    }

    /// <summary>
    /// int.Parse throws if the label text is not a whole number. Values outside 0 to 18 are
    /// ignored, which keeps the override below 19, where OnStartButton treats the tutorial as
    /// finished. Example: "5" sets progressTest to (TutorialProgress)5 and shows its name.
    /// </summary>
    public void SetProgress()
    {
        int progress = int.Parse(this.progress.text);

        if(progress < 0 || progress > 18)
        {
            return;
        }
        this.progressTest = (TutorialProgress)progress;

        this.progressView.text = progressTest.ToString();
    }

    /// <summary>
    /// Builds the tutorial player from the bundled tutorial_player_info JSON instead of the server,
    /// stamping in the current user id and the entered nickname, then requests the tutorial asset
    /// list before the Prologue scene loads.
    /// </summary>
    void StartTutorial()
    {
        // 個人で進行度を変えたい場合設定して実行する.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress == TutorialProgress.Prologue &&
           this.progressTest != TutorialProgress.Prologue)
        {
            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = this.progressTest;
        }

        // json取得.
        TextAsset playerInfoJson = Resources.Load("TutorialData/tutorial_player_info") as TextAsset;

        Debug.Log("playerInfoJson : " + playerInfoJson.text);

        //プレイヤー情報を解析格納.
        //チュートリアル終了用.
        PlayerInfo info = JsonUtility.FromJson<PlayerInfo>(playerInfoJson.text);

        info.user.user_id = this.gdm.UserId;
        info.user.nickname = this.inputName.value;

        // スマビ.
        SmartBeat.SmartBeat.setUserId(this.gdm.UserId.ToString());

        Debug.Log("gdm.tutorialGachaUnitId " + this.gdm.TutorialGachaUnitId );
        // 0 means no tutorial gacha unit has been assigned. Authentication normally sets it from
        // the server's unit_id, so the random pick happens only when that value was 0. The integer
        // Random.Range excludes its upper bound, so i is 0 to 6; for example i = 3 selects 261.
        if ( this.gdm.TutorialGachaUnitId == 0 )
        {
            // 初回起動のみランダム形式をとる.
            int i = UnityEngine.Random.Range( 0, this.tUnitIds.Length );
            this.gdm.TutorialGachaUnitId = this.tUnitIds[i];
        }

        // ユーザーデータの取得直後にゲームスタートする為、一旦送信をフラグで防ぐ.
        this.gdm.isUpdateData = false;

        // チュートリアルの為、再度起動になると困るので立てる.
        SingletonMonoBehaviour<NetworkManager>.Instance.isConnect = false;

        // This constructs gdm from local data, so it comes after the id, nickname and flag changes
        // above, which all need to be in place first.
        this.gdm.ConstructionPlayerInfo(info);

        // プロロー直前にリストAPI.
        GetTutorialList();
    }

    /// <summary>
    /// On success it clears the connecting view and loads the Prologue scene. On failure it shows a
    /// dialog whose close calls this method again, and the third callback retries directly, so it
    /// keeps trying with no limit until the list loads.
    /// </summary>
    void GetTutorialList()
    {
        AssetBundleManager.Instance.isNoDispConnectingManager = true;
        AssetBundleManager.Instance.GetTutorialLoadList(
            () => {
                this.DestroyConnectingManager();
                SceneControl.Load(SceneType.Prologue, true);
            },
            () => {
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("通信に失敗しました。\n再度、通信を実行します。\n※通信環境の\nいい場所で実行してください。",
                    () => { this.GetTutorialList(); });
            },
            () => {
                this.GetTutorialList();
            });
    }

    /// <summary>
    /// Posts player/check_and_regist/ and reads the status bits. Maintenance stops the chain, and
    /// an app update stops it only when the installed build is older. An asset-bundle update only
    /// records a flag. After that it runs, in order, the purchase replay, the version-update
    /// report, device token registration and the asset bundle version list.
    /// </summary>
    void ConnectCheckAndRegist()
    {
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect(
            "player/check_and_regist/",
            () => {
                ReqUserId reqData = new ReqUserId();
                reqData.user_id = this.gdm.UserId;
                string json = JsonUtility.ToJson(reqData);
                return json;
            },
            (ResStatus _res) => {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.Maintenance) != 0)
                {
                    string mes = "ただいまメンテナンス中です\n詳細はタイトル画面右上「お知らせ」\nまたは公式Twitterをご確認ください。";
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(mes,
                        () =>
                        {
                            this.isBtn = false;
                            this.DestroyConnectingManager();
                        });
                    return;
                }

                // Both update flags are reset before their bits are tested, so a value left from
                // an earlier pass through this screen cannot carry over.
                this.gdm.appVersionUpdate = 0;
                if ((statusCode & NetworkErrorCheck.StatusCode.AppVersionUpdate) != 0)
                {
                    Debug.Log("++ AppVersionUpdate");
                    this.gdm.appVersionUpdate = 1;

                    // Only the text before the first tab of newest_version is used. When there is
                    // no tab, Split returns the whole string as element 0.
                    string _storeVersion = this.gdm.playerInfo.newest_version.Split('\t')[0];
                    string[] storeVersionParts = _storeVersion.Split('.');
                    Debug.Log("++ _storeVersion : " + _storeVersion);

                    string userVersion = Application.version;
                    string[] userVersionParts = userVersion.Split('.');
                    Debug.Log("++ userVersion : " + userVersion);

                    // A forced update is requested only when the installed build is older than the
                    // store version, compared part by part ("1.2.10" is older than "1.3.0"). An
                    // equal or newer build continues even with the flag set. A version with fewer
                    // than three parts throws.
                    if (CompareVersionParts(userVersionParts, storeVersionParts) < 0)
                    {
                        // The dialog's close opens the store. isBtn and the connecting view are
                        // reset straight away, so the player can press start again after returning
                        // from the store.
                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
                            "アプリアップデートのお知らせ\n\n最新版のアプリが公開されています。\nストアよりアップデートをお願いいたします。",
                            () =>
                            {
                                UniStoreOpener.OpenStore();
                            });
                        this.isBtn = false;
                        this.DestroyConnectingManager();
                        return;
                    }
                }

                // Only a flag is recorded here; no asset download happens in this handler.
                this.gdm.assetVersionUpdate = 0;
                if ((statusCode & NetworkErrorCheck.StatusCode.AssetBundleUpdate) != 0)
                {
                    this.gdm.assetVersionUpdate = 1;
                }

                Debug.Log("++ res.newest_version : " + this.gdm.playerInfo.newest_version);

                // 常態ではここで処理をする必要なし.(CheckAndRestist()の更新状態返却にて合わせてしまうとミスになる.
                // どの場合でも終盤でサーバー更新値を送る形であり、毎回通信を余計にしている)
                this.CheckSaveProductData( () =>
                {
                    this.ConnectVersionUpdate(() => 
                    {
                        // プッシュ通知 端末ID登録.
                        SingletonMonoBehaviour<NotificationsManager>.Instance.RegistDeviceToken(() =>
                        {
                            this.GetAllAssetBundleVerList();
                        });
                    });
                });
            },
            (ResStatus _error) => {
                this.isBtn = false;
                this.DestroyConnectingManager();
            },
            () => {
                this.ConnectCheckAndRegist();
            }
        );
    }

    /// <summary>
    /// Same retry pattern as GetTutorialList, but on success it loads the Load scene, which ends
    /// the returning-user chain.
    /// </summary>
    void GetAllAssetBundleVerList()
    {
        AssetBundleManager.Instance.isNoDispConnectingManager = true;
        AssetBundleManager.Instance.GetAllAssetBundleVerList(
            () => {
                this.DestroyConnectingManager();
                SceneControl.Load(SceneType.Load, true);
            },
            () => {
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("通信に失敗しました。\n再度、通信を実行します。\n※通信環境の\nいい場所で実行してください。",
                    () => { this.GetAllAssetBundleVerList(); });
            },
            () => {
                this.GetAllAssetBundleVerList();
            });
    }

    /// <summary>
    /// Reveals the start and other buttons once the title animation ends; OnSkipButton does the
    /// same when the intro is skipped.
    /// </summary>
    public void EndTitleTween()
    {
        this.buttonGroup.SetActive(true);
    }

    public void EnableTitle()
    {
        this.title.SetActive(true);
    }

    /// <summary>
    /// Jumps the intro straight to its final state. It removes the tween components so they stop
    /// animating, sets the textures to opaque white, and moves chibi and totto to the y position
    /// their TweenPosition was heading for. That target y is read before each component is
    /// destroyed.
    /// </summary>
    public void OnSkipButton()
    {
        this.title.SetActive(true);
        Destroy(this.title.GetComponent<TweenAlpha>());
        this.title.GetComponent<UITexture>().color = Color.white;

        this.totto.SetActive(true);
        float toY = this.chibi.GetComponent<TweenPosition>().to.y;
        Destroy(this.chibi.GetComponent<TweenPosition>());
        Destroy(this.chibi.GetComponent<TweenAlpha>());
        this.chibi.GetComponent<UITexture>().color = Color.white;
        Vector3 pos = this.chibi.transform.localPosition;
        this.chibi.transform.localPosition = new Vector3(pos.x, toY, pos.z);

        this.totto.SetActive(true);
        toY = this.totto.GetComponent<TweenPosition>().to.y;
        Destroy(this.totto.GetComponent<TweenPosition>());
        Destroy(this.totto.GetComponent<TweenAlpha>());
        this.totto.GetComponent<UITexture>().color = Color.white;
        pos = this.totto.transform.localPosition;
        this.totto.transform.localPosition = new Vector3(pos.x, toY, pos.z);

        this.skipBtn.SetActive(false);
        this.buttonGroup.SetActive(true);
    }

    /// <summary>
    /// Guarded by isBtn. After ConnectTargetHost succeeds, it branches three ways. With UserId 0 it
    /// shows the terms. With tutorialProgress below 19 it resumes the tutorial; for example, 18
    /// resumes it while 19 or more goes to GetUserInfo. A failed host connection resets isBtn and
    /// the connecting view.
    /// </summary>
    public void OnStartButton()
    {
        if (this.isBtn)
        {
            return;
        }
        Debug.Log("OnStartButton()");

        this.isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        this.connectingObj.SetActive(true);
        SingletonMonoBehaviour<NetworkManager>.Instance.isNoDispConnectingManager = true;

        SingletonMonoBehaviour<NetworkManager>.Instance.ConnectTargetHost(
            () => {
                if (this.gdm.UserId == 0)
                {
                    // The connecting view is hidden while the terms dialog waits for input, and it
                    // is shown again before InitTutorial runs.
                    this.connectingObj.SetActive(false);
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenTermsOfService(() =>
                    {
                        //チュートリアルスキップの場合のみスキップ.
                        if (this.gdm.isTutorialSkip)
                        {
                            // The skip path clears the connecting view because the naming window
                            // now waits for input. OnNameOkButton shows the view again when the
                            // name is confirmed.
                            this.DestroyConnectingManager();
                            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.BasicTutorialEnd;
                            
                            this.NamingWindow.SetActive(true);
                        }
                        else
                        {
							this.connectingObj.SetActive(true);
                            this.InitTutorial();
                        }
                    },
                    () => {
                        // Declining the terms only resets isBtn; the connecting object was already
                        // hidden before the terms dialog opened.
                        this.isBtn = false;
                    });
                }
                else if ( ((int)this.gdm.tutorialProgress) < 19 )
                {
                    //チュートリアル中
                    this.InitTutorial();
                }
                else
                {
                    // 完了後の場合.
                    SingletonMonoBehaviour<TutorialManager>.Instance.Destroy();
                    this.GetUserInfo();
                }
            },
            () => {
                this.isBtn = false;
                this.DestroyConnectingManager();
            });
    }

    /// <summary>
    /// 課金商品購入情報が存在した場合の再処理判定.
    /// </summary>
    void CheckSaveProductData(Action _callback)
    {
        // With no saved purchases, _callback runs at once. Otherwise, once the notice closes,
        // every saved entry is rechecked in parallel, and a countdown starting at the list size
        // reaches 0 when the last one reports back. Example: with 3 entries the count goes 3, 2,
        // 1, 0 in whatever order the replies arrive. Every outcome of both requests, except a
        // retry, calls the per-entry callback, so failed entries also count toward 0.
        List<ProductSaveData> _list = Purchaser.Instance.GetSaveProductData();

        if (_list.Count > 0)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
                "購入処理が完了していないアイテムがあるため、再度実行します。",
                () =>
                {
                    int index = _list.Count;
                    foreach (ProductSaveData saveData in _list)
                    {
                        this.ConnectSheckBuyPackage(saveData, () =>
                        {
                            --index;
                            if(index == 0)
                            {
                                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
                                    "購入処理が完了しました。",
                                    () => { _callback(); });
                            }
                        });
                    }
                });
        }
        else
        {
            _callback();
        }
    }

    public class ReqCheckTransaction
    {
        public uint user_id;
        public string transaction_id;
    }

    public class ResCheckTransaction
    {
        public int status;
        public int is_exists;
    }

    /// <summary>
    /// Asks the server whether the saved transaction id is already recorded. With is_exists 0 the
    /// purchase is redeemed through ConnectShopPackage. Otherwise the purchase was already granted,
    /// so only the local saved record is deleted. On error the record is kept, so the next title
    /// start tries it again.
    /// </summary>
    void ConnectSheckBuyPackage(ProductSaveData _saveData, Action _callback)
    {
        Debug.Log("--- ConnectSheckBuyPackage  transactionId : " + _saveData.transactionId + ", productId : " + _saveData.productId);

        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResCheckTransaction>(
            "shop/check_transaction/",
            () =>
            {
                ReqCheckTransaction reqData = new ReqCheckTransaction();
                reqData.user_id = this.gdm.UserId;
                reqData.transaction_id = _saveData.transactionId;
                string json = JsonUtility.ToJson(reqData);
                return json;
            },
            (ResCheckTransaction _res) =>
            {
                if (_res.is_exists == 0)
                {
                    this.ConnectShopPackage(_saveData, _callback);
                }
                else
                {
                    Purchaser.Instance.DeleteSaveProductData(_saveData.productId, _saveData.receipt);
                    _callback();
                }
            },
            (ResStatus _error) => {
                _callback();
            },
            () => {
                this.ConnectSheckBuyPackage(_saveData, _callback);
            }
        );
    }

    /// <summary>
    /// The receipt is sent as the Base64 form of its UTF-8 bytes; for example, "ab" becomes "YWI=".
    /// If the SgPurchaseStint bit is set, a notice is shown and the saved record is kept. Otherwise
    /// the record is deleted, the stone and gold counts are overwritten from the response, the
    /// header is refreshed and the buyable shop list is rebuilt. _callback runs in every non-retry
    /// case.
    /// </summary>
    void ConnectShopPackage(ProductSaveData _saveData, Action _callback)
    {
        Debug.Log("--- ConnectShopPackage  _saveData.productId : " + _saveData.productId);

        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResShopPackage>(
            "shop/package/",
            () =>
            {
                ReqShopPackage reqData = new ReqShopPackage();
                reqData.user_id = this.gdm.UserId;
                reqData.package_type = _saveData.packageType;
                reqData.package_id = _saveData.packageId;
                byte[] __bytes = Encoding.UTF8.GetBytes(_saveData.receipt);  
                string __base64 = Convert.ToBase64String(__bytes);
                reqData.receipt = __base64;
                string json = JsonUtility.ToJson(reqData);
                return json;
            },
            (ResShopPackage _res) =>
            {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.SgPurchaseStint) != 0)
                {
                    Debug.Log("statusCode = SG購入制限");
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限",
                        () =>
                        {
                        });
                }
                else
                {
                    Purchaser.Instance.DeleteSaveProductData(_saveData.productId, _saveData.receipt);

                    // アイコン数結果反映.
                    this.gdm.user.data.free_stone_count = _res.has_free_sg;
                    this.gdm.user.data.stone_count = _res.has_paid_sg;
                    this.gdm.user.data.gold = _res.has_sz;

                    // ゴールド.
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
                    // ゼニー表示.
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

                    this.gdm.buyableShop.Construct(_res.buyable_shop_list);
                }
                _callback();
            },
            (ResStatus _error) => {
                _callback();
            },
            () => {
                this.ConnectShopPackage(_saveData, _callback);
            }
        );
    }

    public void OnInfoButton()
    {
        if (this.isBtn)
        {
            return;
        }
        this.isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        // The close callback is the only place that resets isBtn for this handler.
        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(InfoType.Information, "https://news.example/games/news",
            () => {
                this.isBtn = false;
            });
    }

    /// <summary>
    /// テストデータ削除のダイアログ表示.
    /// </summary>
    public void OnDataClearButton()
    {
        if (this.isBtn)
        {
            return;
        }

        this.isBtn = true;

        // A fresh copy of the data-clear dialog is created each time, placed at the origin with
        // unit scale. Confirming runs DataAllClear and only logs the result; both confirm and
        // cancel reset isBtn.
        GameObject newDialog = (GameObject)Instantiate( this.dialogDataClearOrigin, Vector3.zero, Quaternion.identity);
        newDialog.transform.localScale = Vector3.one;
        newDialog.SetActive(true);
        Dialog dialog = newDialog.GetComponent<Dialog>();
        dialog.Set(string.Empty, () => 
        {
            bool iResult = this.gdm.DataAllClear();
            if (iResult == true)
            {
                Debug.Log("削除成功");
            }
            else
            {
                Debug.Log("削除失敗");
            }
            this.isBtn = false;
        },
        () => 
        {
            this.isBtn = false;
        });
    }

    /// <summary>
    /// テストデータ削除のクリア.
    /// </summary>
    public void OnUserDataClearButton()
    {
        if (this.isBtn)
        {
            return;
        }
        this.isBtn = true;

        // User data is cleared first. gdm.Load runs when the notice closes, and isBtn is reset
        // only after that.
        this.gdm.UserDataClear();

        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(
            "ユーザーデータを削除しました",
            () =>
            {
                this.gdm.Load();
                this.isBtn = false;
            });
    }

    public void OnBackupButton()
    {
        if (this.isBtn)
        {
            return;
        }
        this.isBtn = true;

        // Confirming the backup window sets progress to BasicTutorialEnd, the same value the
        // tutorial-skip path uses, and then shows a notice. Both the confirm and cancel callbacks
        // reset isBtn.
        this.authInputWindow.Show();
        this.authInputWindow.execute_callback = () =>
        {
            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.BasicTutorialEnd;
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("引き継ぎが完了しました。",
                () =>
                {
                });
            this.isBtn = false;
        };
        this.authInputWindow.cancel_callback = () =>
        {
            this.isBtn = false; 
        };
    }

    public void OnNameOkButton()
    {
        // The trimmed text is written back to the input, so ConnectRegistUser later sends the
        // trimmed nickname. Names longer than 10 characters after trimming are rejected; for
        // example, an 11-character name fails here.
        this.inputName.value = this.inputName.value.Trim();
        string str = this.inputName.value;

        if (str.Length > 10)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("10文字以上入力されています。20文字以下で入力してください。",
                                                                      () => { });
            return;
        }

        if (GameUtility.RegularIsEmoticons(str) || GameUtility.RegularIsTags(str))
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(GameUtility.invalidMes,
                                                                    () => { });
        }
        else if (string.IsNullOrEmpty(str) || GameUtility.IsNullOrWhiteSpace(str))
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(GameUtility.voidNickNameMes,
                                                                    () => { });
        }
        else
        {
            // Only after the player confirms the name does the screen show the connecting view,
            // close the naming window and start AddUser.
            SingletonMonoBehaviour<DialogManager>.Instance.Open(str + "\nでよろしいですか?", () =>
            {
                this.connectingObj.SetActive(true);
                SingletonMonoBehaviour<NetworkManager>.Instance.isNoDispConnectingManager = true;

                this.NamingWindow.SetActive(false);
                this.AddUser();
            },
            () => {});
        }
    }

    /// <summary>
    /// Posts the stored UUID to authenticate/create/. On maintenance (when the notice closes) and
    /// on error, the UUID is cleared, so the next AddUser or InitTutorial generates and
    /// authenticates a new one. On success it stores the user id, both tokens, the tutorial gacha
    /// unit and the tutorial info, persists them with Save, and then runs the callback.
    /// </summary>
    void Authentication(Action callback = null)
    {
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResAuthentication>("authenticate/create/",
            () => {
                ReqAuthentication reqData = new ReqAuthentication();
                reqData.guid = this.gdm.UUID;

                string json = JsonUtility.ToJson(reqData);
                return json;
            },
            (ResAuthentication res) => {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)res.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.Maintenance) != 0)
                {
                    string mes = "ただいまメンテナンス中です\n詳細はタイトル画面右上「お知らせ」\nまたは公式Twitterをご確認ください。";
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(mes,
                        () =>
                        {
                            this.isBtn = false;
                            this.DestroyConnectingManager();
                            this.gdm.UUID = string.Empty;
                        });
                    return;
                }

                Debug.Log("user_id " + res.user_id);
                Debug.Log("unit_id " + res.unit_id);
                Debug.Log("tutorial " + res.tutorial);

                this.gdm.UserId = res.user_id;
                this.gdm.Token = res.token;
                this.gdm.RefreshToken = res.refresh_token;
                this.gdm.TutorialGachaUnitId = res.unit_id;
                this.gdm.TutorialInfo = res.tutorial;

                this.gdm.Save();

                callback();
            },
            (ResStatus _error) => {
                this.isBtn = false;
                this.gdm.UUID = string.Empty;
                this.DestroyConnectingManager();
            },
            () => { this.Authentication(callback); }
        );
    }    

    /// <summary>
    /// JsonUtility serializes public fields, so guid is the only key in this request body.
    /// </summary>
    public class ReqAuthentication
    {
        public string guid;
    }

    public class ResAuthentication
    {
        public int status;
        public uint user_id;
        public string token;
        public string refresh_token;
        public int unit_id;
        public string tutorial;
    }
}

/*
 * Runs a story scene from table data: Init fetches any movie bundles named by Movie records, then
 * the image, background and cut-in bundles, sets the first background and fades the cover away,
 * and that fade sets isStart. From then on Update runs one scenario record at a time:
 * RecordProcessing creates the record's message, changes the portrait, then runs its command. A
 * record moves on only when something calls ToNextCommand, such as a tween or coroutine finishing,
 * a Wait expiring, a dialog closing, or a tap on a finished message, and the flags isNext,
 * isMessage, isAction and isWait together decide when. Between CutinStart and CutinEnd, records go
 * to a second dispatcher that drives five cut-in image slots tracked by name. An End record or the
 * skip button fades the cover in and calls StoryEnd, which runs the GameDataManager end callbacks
 * and clears the scenario bundles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryWindow : MonoBehaviour
{
    /// <summary>
    /// Windows currently on screen, oldest first; CreateMessage keeps at most three, and only the
    /// last one keeps its icon and end arrow.
    /// </summary>
    public List<StoryMessageWindowItem> windows = new List<StoryMessageWindowItem>();		// メッセージウィンドウ
    public GameObject messageGroup;															// メッセージウィンドウグループ
    public GameObject messageWindowIremL;													// メッセージイレムL
    public GameObject messageWindowIremR;													// メッセージイレムR
    public UIGrid grid;																		// メッセージウィンドウ表示グリッド
    public UITexture texBg;																	// 背景
    /// <summary>
    /// SetChar and HideAllChar address slots 0, 1 and 2 directly. A slot's charName is how every
    /// character command finds its target.
    /// </summary>
    public StoryViewCharInfo[] viewChars;													// キャラクター
    public GameObject fadeTop;																// フェードテクスチャ
    public GameObject fadeAll;																// フェードスプライト
    public UISprite charFilter;																// フィルター
    public UISprite bgFilter;																// フィルター
	public CriManaMovieMaterial manaMovieMaterial;                                           // cri動画制御コンポーネント
    public GameObject movieFade;                                                             // フェードパネル
    public Material movieMaterial;                                                           // マテリアル
    public GameObject linework;															    // 枠線
    /// <summary>
    /// Most recently created window; OnButtomArea and the voice watcher act only on this one.
    /// </summary>
    public StoryMessageWindowItem mainWindow;												// メイン表示ウィンドウ
    [Header("----- カットイン関連 -----")]
    public GameObject cutinGroup;                                                          // カットイン系グループ全体
    public UISprite cutinFade;                                                             // カットイン用　幕
    /// <summary>
    /// cutinBases, cutinImages and cutinImageNames are parallel by index; CutinStart fills five
    /// name slots, so five of each are expected.
    /// </summary>
    public List<UIWidget> cutinBases;                                                      // カットイン表示用BASE
    public List<UITexture> cutinImages;                                                   // カットイン表示用テクスチャ
    [Header("----- パラメータ関連 -----")]
	public StoryImage images;                                                              // 画像
    public StoryBg bgs;                                                                   // 背景
    public StoryScenario scenario;                                                        // シナリオ
    public StoryCutinImage cutins;                                                       // 画像
	public StoryMessageLogWindow logDialog;													// メッセージログ
    /// <summary>
    /// Index into scenario.param of the record being run; only ToNextCommand increments it.
    /// </summary>
    private int storyIndex = 0;																// シナリオ管理用インデックス
    private int messageIndex = 0;															// シナリオメッセージ管理用インデックス
    /// <summary>
    /// An empty string marks a free slot; GetCutinImageIndex(string.Empty) finds the first one.
    /// </summary>
    private List<string> cutinImageNames = new List<string>();                              // カットイン画像名
    /// <summary>
    /// Update runs RecordProcessing only while this is true; RecordProcessing clears it and
    /// ToNextCommand sets it again.
    /// </summary>
    public bool isNext = true;																// 次の行を実行するか
    private string prevCharacter = string.Empty;											// 前の行のキャラクター
    private string voicePlayCharName = string.Empty;										// ボイス再生中のキャラクター
    /// <summary>
    /// True from CreateMessage until a tap on a fully shown message in OnButtomArea; while it is
    /// true, records with text do not advance on their own.
    /// </summary>
    public bool isMessage = false;														    // メッセージ表示中か
    /// <summary>
    /// Set while a portrait change or character effect runs, so a tap that closes a message does
    /// not advance past the effect; NextCommand and ToNextCommand clear it.
    /// </summary>
    private bool isAction = false;															// 演出中か
    public bool isStart = false;															// シナリオ開始しているか
    public bool isWait = false;															    // ウェイトしているか
    /// <summary>
    /// Seconds to wait, read by WaitTime each frame; shared by the normal Wait command and the
    /// cut-in Wait sub-command.
    /// </summary>
    private float waitTime = 0f;															// ウェイト時間
    public System.Action endCallback = null;												// シナリオ終了時のコールバック
    public System.Action loadEndCallback = null;                                            // ロード終了時のコールバック
    private UIAtlas atlas = null;															// アトラス
    /// <summary>
    /// The prefab used for the previous message; CreateMessage compares it with the two prefab
    /// fields to alternate sides.
    /// </summary>
    private GameObject prevWindow = null;													// 前回の表示ウィンドウ
	/// <summary>
	/// Set by _IE_MovieStart and cleared by MovieStop; it blocks the skip and log buttons and keeps
	/// _IE_MovieStart's start-up loop running.
	/// </summary>
	private bool isPlayMovie = false;														// 動画再生中か

    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs until LoadAssetBundle's opening fade completes and sets isStart.
        if (!isStart) { return; }
        
        // The wait is checked before isNext, so when a Wait ends, its ToNextCommand lets the next
        // record run in this same frame.
        WaitTime(waitTime, () =>
        {
            ToNextCommand();
        });
        
        if (!isNext) { return; }
        
        // Records run one at a time: each must eventually call ToNextCommand, directly, from a
        // tween or coroutine callback, or from a tap.
        RecordProcessing();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init(System.Action _loadEndCallback = null)
    {
        // Stored for LoadAssetBundle, which calls it once the bundles are ready and just before
        // the opening fade.
        loadEndCallback = _loadEndCallback;
        SingletonMonoBehaviour<LoadingManager>.Instance.Draw();
        // Movie bundles are fetched first; the image, background and cut-in bundles load only in
        // its callback.
        LoadMovieAssetBunle(() =>
        {
            LoadAssetBundle();
        });
    }

    /// <summary>
    /// 動画用バンドル読み込み
    /// </summary>
    private void LoadMovieAssetBunle(System.Action _callback)
    {
        // Gathers each distinct Movie/ path from Movie records across the whole scenario, so a
        // movie used twice is requested once.
        List<string> moviePath = new List<string>();
        foreach (StoryScenario.Param record in scenario.param)
        {
            if (record.command == "Movie" && record.arg1 != string.Empty)
            {
                string path = "Movie/" + record.arg1;
                if (!moviePath.Contains(path))
                {
                    moviePath.Add(path);
                }
            }
        }

        // 動画用バンドル読み込み
        if (moviePath.Count > 0)
        {
            // _callback is passed on as the completion action; when no record uses a movie, it
            // runs at once instead.
            AssetBundleManager.Instance.DownloadMovie(moviePath, null, _callback);
        }
        else if (_callback != null)
        {
            _callback();
        }
    }

    /// <summary>
    /// バンドル読み込み
    /// </summary>
    private void LoadAssetBundle()
    {
        // アセットバンドルのパスをリストアップ
        List<string> addNormalName = new List<string>();
        // Image bundles whose name contains Units/c go into addNormalName and load through
        // LoadAssetBundle; every other image bundle, plus all background and cut-in bundles, goes
        // into addScenarioName for LoadAssetScenarioBundle, which is what StoryEnd clears later.
        List<string> addScenarioName = new List<string>();
        // Records whether any unit image exists, so the unit atlas is taken for the message
        // windows.
        bool isUnit = false;
        foreach (StoryImage.Param image in images.param)
        {
            Debug.Log("++ image.bundleName : " + image.bundleName + ", fileName : " + image.fileName);
            if (image.bundleName.Contains("Units/c"))
            {
                isUnit = true;
                if (!addNormalName.Contains(image.bundleName))
                {
                    addNormalName.Add(image.bundleName);
                }
            }
            else
            {
                if (!addScenarioName.Contains(image.bundleName))
                {
                    addScenarioName.Add(image.bundleName);
                }
            }
        }

        foreach (StoryBg.Param bg in bgs.param)
        {
            Debug.Log("bg.bundleName : " + bg.bundleName);
            if (!addScenarioName.Contains(bg.bundleName))
            {
                addScenarioName.Add(bg.bundleName);
            }
        }

        foreach (StoryCutinImage.Param cutin in cutins.param)
        {
            Debug.Log("cutin.bundleName : " + cutin.bundleName);
            if (!addScenarioName.Contains(cutin.bundleName))
            {
                addScenarioName.Add(cutin.bundleName);
            }
        }

        // Scenario bundles load first; everything after, including the second load, happens inside
        // this result callback.
        AssetBundleManager.Instance.LoadAssetScenarioBundle(addScenarioName.ToArray(), (bool _isSuccess, string _error) =>
        {
            if (_isSuccess)
            {
                Debug.Log("ロード成功");
                // The first background entry is the opening background, so bgs.param must not be
                // empty.
                texBg.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bgs.param[0].bundleName, bgs.param[0].fileName);
                if (isUnit)
                {
                    atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
                }

                // Fades the full-screen cover from its alpha to 0 over one second and only then
                // sets isStart, so records start once the scene is visible.
                System.Action fade = () =>
                {
                    FadeAll(1f, 0f, () =>
                    {
                        isStart = true;
                    });
                };

                // When the very first record is a movie, the fade panel and movie texture are
                // raised now so the background does not show between the opening fade and the
                // movie's first frame.
                StoryScenario.Param record = scenario.param[0];
                if (record.command == "Movie" && record.arg1 != string.Empty)
                {
                    Debug.Log("動画再生の準備");
                    movieFade.SetActive(true);
                    manaMovieMaterial.gameObject.GetComponent<UITexture>().alpha = 1f;
                } 
                // With unit bundles to load, the load-end callback and the fade run in that second
                // load's completion; otherwise they run right away.
                if (addNormalName.Count > 0)
                {
                    AssetBundleManager.Instance.LoadAssetBundle(addNormalName.ToArray(), (bool _isSuccess2, string _error2) =>
                    {
                        if (loadEndCallback != null) { loadEndCallback(); }
                        fade();
                    });
                }
                else
                {
                    if (loadEndCallback != null) { loadEndCallback(); }
                    fade();
                }
            }
            else
            {
                // On failure only a log is written: isStart stays false, so Update never runs a
                // record.
                Debug.Log("ロード失敗 : " + _error);
            }
            // The loading display is removed on success and failure alike, as soon as this
            // callback body has run.
            SingletonMonoBehaviour<LoadingManager>.Instance.Destroy();
        });
    }

    /// <summary>
    /// シナリオデータ処理
    /// </summary>
    private void RecordProcessing()
    {
        // There is no bounds check: the scenario is expected to reach an End record, which never
        // calls ToNextCommand and so holds storyIndex there.
        StoryScenario.Param record = scenario.param[storyIndex];
        // Cleared before anything else so Update starts no other record until some path calls
        // ToNextCommand.
        isNext = false;
        Debug.Log("Story : " + storyIndex + " : " + record.command);

        // 発声中のボイス停止（行飛ばし時に前の発声が喋り続けないように）
        if (voicePlayCharName.Length > 0) {
            // The watcher coroutine is stopped first so it cannot later call StopSpeakAnim on the
            // window this record is about to create.
            if (_checkPlayVoiceToEndCoroutine != null) {
                StopCoroutine(_checkPlayVoiceToEndCoroutine);
                _checkPlayVoiceToEndCoroutine = null;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.StopStoryVoice(voicePlayCharName);
            voicePlayCharName = string.Empty;
        }

        // During a cut-in, records are dispatched by arg1 instead of command, and the message and
        // portrait steps below are skipped; ShowText records build their message inside
        // CutinRecordProcessing.
        if (isCutinEvent)
        {
            if (record.command == "CutinEnd")
            {
                CutinEnd(record);
            }
            else
            {
                CutinRecordProcessing(record);
            }
            return;
        }

        // Marks an action in progress before the portrait step; the default case, NextCommand and
        // every ToNextCommand clear it again.
        isAction = true;
        // The command runs only as the callback of SetCharImage, so it starts after any portrait
        // change for this record has finished.
        System.Action callback = () =>
        {
            Debug.Log("Story : " + storyIndex + " : " + record.command + ", arg4 : " + record.arg4 + ", arg5 : " + record.arg5);
            switch (record.command)
            {
                case "CharAllOff":
                    // Advances after the third slot finishes hiding over 0.2 seconds.
                    HideAllChar(0.2f, () =>
                    {
                        ToNextCommand();
                    });
                    break;

                case "CharOff":
                    // arg4 is the hide duration and arg1 the character; the hide is not awaited.
                    HideChar(float.Parse(record.arg4), record.arg1);
                    ToNextCommand();
                    break;

                case "Wait":
                    // Nothing advances here: WaitTime in Update counts arg4 seconds and then calls
                    // ToNextCommand.
                    isWait = true;
                    waitTime = float.Parse(record.arg4);
                    break;

                case "FadeIn":
                    // FadeInTop tweens the top fade to alpha 0 and FadeOutTop to alpha 1, each
                    // over arg4 seconds, and the record advances when the tween ends.
                    FadeInTop(float.Parse(record.arg4), () =>
                    {
                        ToNextCommand();
                    });
                    break;

                case "FadeOut":
                    FadeOutTop(float.Parse(record.arg4), () =>
                    {
                        ToNextCommand();
                    });
                    break;

                case "Move":
                    // The move is not awaited; NextCommand runs at once and still holds back while
                    // this record's message is unread.
                    SetCharMove(record);
                    NextCommand(record);
                    break;

                case "MovePos":
                    SetCharMovePos(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "Attack":
                    SetCharAttack(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharJump":
                    SetCharJump(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharShake":
                    SetCharShake(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "AllShake":
                    SetAllShake(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharZoom":
                    SetCharZoom(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharZoomOff":
                    SetCharZoomOff(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharBreath":
                    SetCharBreath(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharSweat":
                    SetCharSweat(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharErase":
                    SetCharErase(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharShy":
                    SetCharShy(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "CharDamage":
                    SetCharDamage(record, () =>
                    {
                        NextCommand(record);
                    });
                    break;

                case "BgChange":
                    // Takes the first background whose name equals arg1; with no match the
                    // background stays as it is and the record still advances.
                    foreach (StoryBg.Param bg in bgs.param)
                    {
                        if (bg.name == record.arg1) {
                            Debug.Log("++ BgChange bg.name : " + bg.name);
                            texBg.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bg.bundleName, bg.fileName);
                            break;
                        }
                    }
                    ToNextCommand();
                    break;

                case "CharFilterOn":
                    // Default tint used when arg3 does not give four color values; see FilterFade.
                    Color defCharFilter = new Color(0f, 0f, 0f, 0.5f);
                    FilterFade(record, charFilter, defCharFilter, () =>
                    {
                        ToNextCommand();
                    }, true);
                    break;

                case "CharFilterOff":
                    // The Off cases use the overload without a color, which fades the filter from
                    // its current alpha to 0.
                    FilterFade(record, charFilter, () =>
                    {
                        ToNextCommand();
                    });
                    break;

                case "BgFilterOn":
                    Color defBgFilter = new Color(0.38431373f, 0.1764706f, 0.09411765f, 0.5f);
                    FilterFade(record, bgFilter, defBgFilter, () =>
                    {
                        ToNextCommand();
                    }, true);
                    break;

                case "BgFilterOff":
                    FilterFade(record, bgFilter, () =>
                    {
                        ToNextCommand();
                    });
                    break;

                case "BgmChange":		// BGM演出
                    // An empty arg1 fades the BGM out; any other value is played from the story
                    // sheet.
                    if (record.arg1 == string.Empty)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.StopBGMFade();
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("story", record.arg1);
                    }

                    ToNextCommand();
                    break;

				case "Movie":	// ムービー再生
                    // arg1 names the movie without extension; .usm is appended, and _IE_MovieStart
                    // advances when the movie ends, fails or is skipped.
                    if (record.arg1 != string.Empty)
                    {
                        StartCoroutine(_IE_MovieStart(record.arg1 + ".usm"));
                    }
                    else
                    {
                        ToNextCommand();
                    }
					break;

                case "CutinStart":
                    // Switches to cut-in mode; from the next record on, RecordProcessing hands
                    // records to CutinRecordProcessing until CutinEnd.
                    CutinStart(record);
                    break;

                case "ShowDialog":
                    // The text goes to a dialog rather than a message window, since CreateMessage
                    // is skipped for this command, and the scenario advances when the dialog's
                    // action runs.
                    if (record.text != string.Empty) {
                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle (record.text, () => {
                            ToNextCommand ();
                        });
                    } else {
                        ToNextCommand ();
                    }
                    break;

				case "End":
                    // Fades the cover to opaque over one second, then clears isStart so Update
                    // stops, and hands off to StoryEnd.
                    FadeAll(1f, 1f, () =>
                    {
                        isStart = false;
                        Debug.Log("終了");
                        StoryEnd();
                    });
                    break;

                default:
                    // Plain text lines and unknown commands land here. With text, the record waits
                    // for OnButtomArea because CreateMessage already set isMessage; if the reader
                    // closed the message during the portrait change, isMessage is false and this
                    // advances at once.
                    isAction = false;
                    if (record.text == string.Empty)
                    {
                        ToNextCommand();
                    }
                    else
                    {
                        if (!isMessage)
                        {
                            ToNextCommand();
                        }
                    }
                    break;
            }
        };
            
        // Message creation runs before the portrait step, so isMessage is already true when the
        // command callback checks it.
        if (record.command != "ShowDialog") {
            CreateMessage(record);
        }
        // SetCharImage calls callback directly when arg1 and arg2 match no image.
        SetCharImage(record, callback);
    }

    /// <summary>
    /// 実行すべきコマンドの条件
    /// </summary>
    /// <param name="_record"></param>
    private void NextCommand(StoryScenario.Param _record)
    {
        // Example: an Attack record with text. If the attack ends while the message is open,
        // nothing advances here, and the later tap advances because isAction is now false. If the
        // reader closed the message during the attack, isMessage is already false and this
        // advances.
        isAction = false;
        // 喋る内容がある場合、喋り終わるまで待つ
        if (_record.text != string.Empty)
        {
            if (!isMessage)
            {
                ToNextCommand();
            }
        }
        else
        {
            ToNextCommand();
        }
    }

    /// <summary>
    /// 次の行に進む
    /// </summary>
    private void ToNextCommand()
    {
        // The only place storyIndex moves forward; isNext makes the next Update run
        // RecordProcessing for the new index.
        isAction = false;
        isNext = true;
        storyIndex++;
    }

	/// <summary>
	/// 動画再生開始
	/// </summary>
	/// <returns></returns>
	private IEnumerator _IE_MovieStart(string moviePath)
	{
		// Set first so the button handlers are blocked and MovieStop can end the loop below.
		isPlayMovie = true;
        // The movie is read from the Movie folder under the CRI install target path.
        string path = CriWare.installTargetPath + "/Movie/" + moviePath; // 動画ファイルへのパス
        Debug.Log("Movie Start : " + moviePath);

        movieFade.SetActive(true);
        manaMovieMaterial.player.SetFile(null, path); // 指定したパスの動画ファイルを再生
        manaMovieMaterial.gameObject.GetComponent<UITexture>().alpha = 1f;
        manaMovieMaterial.Play(); // 再生開始
        // Message windows are hidden while the movie plays; MovieStop shows them again.
        messageGroup.SetActive(false);
        SingletonMonoBehaviour<SoundManager>.Instance.StopBGMFade();
        // The fade panel stays up until the player reports Playing, is stopped or fails, so no
        // blank frame shows before the first video frame.
        while (isPlayMovie && manaMovieMaterial.player.status != CriMana.Player.Status.Playing)
        {
            // On a player error the movie is torn down and the scenario advances at once;
            // isPlayMovie is then false, so no end-wait coroutine starts.
            if (manaMovieMaterial.player.status == CriMana.Player.Status.Error)
            {
                MovieStop();
                ToNextCommand();
                break;
            }
            yield return null;
        }
        // One more frame passes after Playing before the fade panel is lowered.
        yield return null;
        movieFade.SetActive(false);
        // False here when the movie failed or was skipped during start-up, since MovieStop cleared
        // the flag; only a running movie gets an end watcher, stored so OnMovieSkipButton can stop
        // it.
        if (isPlayMovie)
            _movieEndWaitCoroutine = StartCoroutine(_IE_MovieEndWait());
        yield return null;
	}

	/// <summary>
	/// 動画再生終了待ち
	/// </summary>
	/// <returns></returns>
	private IEnumerator _IE_MovieEndWait()
	{
        // 同フレームで動画終了の判定をすると
        // 通常の会話が動画再生できなくなるためワンフレ待つ
        yield return null;
        // PlayEnd is only looked for from the next frame on, as the existing note says. Skipping
        // through OnMovieSkipButton stops this coroutine.
        while (manaMovieMaterial.player.status != CriMana.Player.Status.PlayEnd)
        {
            yield return null;
        }
        // Natural end: tears the movie down and advances once.
        MovieStop();
        ToNextCommand();
	}

	/// <summary>
	/// 動画再生終了
	/// </summary>
	private void MovieStop()
	{
		isPlayMovie = false;
        // Closes the movie skip dialog if it is still open, so a movie that ends by itself leaves
        // no prompt behind.
        if (Dialog != null) {
            Destroy (Dialog);
            Dialog = null;
        }
		messageGroup.SetActive(true);
		manaMovieMaterial.Stop();
		manaMovieMaterial.gameObject.GetComponent<UITexture>().alpha = 0f;
	}

    /// <summary>
    /// 立ち絵設定
    /// </summary>
    private void SetCharImage(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("++ SetCharImage " + _record.arg1 + " : " + _record.arg2);
        StoryImage.Param imgData = null;
        // Scans every image without stopping, so when several entries share character and pattern
        // the last one wins; entries with an empty bundle name are ignored.
        foreach (StoryImage.Param img in images.param)
        {
            if (img.charName == _record.arg1 && img.pattern == _record.arg2 && img.bundleName != string.Empty)
            {
                imgData = img;
            }
        }
        if (imgData != null)
        {
            SetChar(_record, imgData, _callback);
        }
        else
        {
            // With no matching image the portrait step is skipped and the command runs at once.
            _callback();
        }
    }

    /// <summary>
    /// キャラクターをセット
    /// </summary>
    /// <param name="_imgData"></param>
    private void SetChar(StoryScenario.Param _record, StoryImage.Param _img, System.Action _callback)
    {
        // Wraps the caller's callback so the character just set is brought to the front before the
        // command continues.
        System.Action callback = () =>
        {
            Debug.Log("SetChar End");
            // 一番手前
            SetDepth(_img.charName);
            _callback();
        };

        string posName = _record.arg3;
        // An empty arg3 keeps the character where it already stands: the first slot whose charName
        // matches is updated; if none matches, nothing is drawn and the callback runs at once.
        if (posName == string.Empty)
        {
            bool isSetPos = false;
            for (int i = 0; i < viewChars.Length; i++)
            {
                if (viewChars[i].charName == _img.charName)
                {
                    viewChars[i].Set(_record, _img, callback);
                    isSetPos = true;
                    break;
                }
            }

            if (!isSetPos)
            {
                callback();
            }
        }

        // The three position names in arg3 map to slots 0, 1 and 2, replacing whatever character
        // held that slot.
        if (posName == "左")
        {
            viewChars[0].Set(_record, _img, callback);
        }

        if (posName == "中")
        {
            viewChars[1].Set(_record, _img, callback);
        }

        if (posName == "右")
        {
            viewChars[2].Set(_record, _img, callback);
        }
    }

    /// <summary>
    /// 各キャラの深度設定
    /// </summary>
    /// <param name="charName"></param>
    private void SetDepth(string charName)
    {
        // Every slot is reset on each call: the matching slot gets depth -1 and all others -4, and
        // since NGUI draws higher depths on top, only the named character stands in front.
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == charName)
            {
                viewChars[i].tex.depth = -1;
            }
            else
            {
                viewChars[i].tex.depth = -4;
            }
        }
    }

    /// <summary>
    /// メッセージ作成
    /// </summary>
    /// <param name="_record"></param>
    private void CreateMessage(StoryScenario.Param _record)
    {
        // Records with empty text create nothing: no window, no sound effect, no log entry, and
        // isMessage is left unchanged.
        if (_record.text.Length <= 0) { return; }

        Debug.Log("++ CreateMessage  text : " + _record.text);

        GameObject create = null;
        StoryImage.Param imgData = null;
        // In cut-in ShowText records arg1 holds the sub-command, so the speaker is in arg2 and the
        // pattern in arg3; for normal records they are arg1 and arg2.
        string charName = _record.arg1 == "ShowText" ? _record.arg2 : _record.arg1;
        if (isCutinEvent)
        {
            foreach (StoryImage.Param img in images.param)
            {
                if (img.charName == _record.arg2 && img.pattern == _record.arg3 && img.bundleName != string.Empty)
                {
                    imgData = img;
                }
            }
        }
        else
        {
            foreach (StoryImage.Param img in images.param)
            {
                if (img.charName == _record.arg1 && img.pattern == _record.arg2 && img.bundleName != string.Empty)
                {
                    imgData = img;
                }
            }
        }
        // A missing image only logs; the window is still created with null image data.
        if (imgData == null) { Debug.Log("imgData is null"); }

        Debug.Log("++ voice : " + _record.voice);
        // Playing a voice also starts the watcher that stops the speaking animation when the voice
        // finishes; RecordProcessing cuts both off when the next record starts.
        if (_record.voice != null && _record.voice.Length > 0) {
            voicePlayCharName = charName;				// ボイスはシナリオ中のキャラと紐付けるため（シナリオ用プレイヤー名とキャラ用が不整合を起こすため）
            SingletonMonoBehaviour<SoundManager>.Instance.PlayStoryVoice (voicePlayCharName, _record.voice);
            _checkPlayVoiceToEndCoroutine = StartCoroutine(_IE_CheckPlayVoiceToEnd ());
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("story_text");

        // Side choice: the first message uses the L prefab, a message from the same speaker as the
        // last reuses the last prefab, and a new speaker flips sides. Example: speakers A, A, B, C
        // give L, L, R, L.
        if (prevWindow == null)
        {
            create = messageWindowIremL;
        }
        else if (prevCharacter == charName)
        {
            create = prevWindow;
        }
        else
        {
            if (prevWindow == messageWindowIremR)
            {
                create = messageWindowIremL;
            }
            else
            {
                create = messageWindowIremR;
            }
        }

        prevCharacter = charName;
        prevWindow = create;

        // Created at the world origin and then parented under the grid; scale is reset because
        // SetParent keeps world scale by default.
        GameObject created = (GameObject)Instantiate(create, Vector3.zero, Quaternion.identity);
        created.transform.SetParent(grid.transform);
        created.transform.localScale = Vector3.one;
        created.SetActive(true);

        StoryMessageWindowItem item = created.GetComponent<StoryMessageWindowItem>();
        item.Set(_record, imgData, atlas);
        // Keeps at most three windows: adding a fourth destroys the oldest first.
        if (windows.Count >= 3)
        {
            Destroy(windows[0].gameObject);
            windows.RemoveAt(0);
        }

        // Older windows lose their icon and end arrow before the new one is added, so only the
        // newest shows them.
        foreach (StoryMessageWindowItem window in windows)
        {
            window.HideIcon();
            window.StopAnimEndArrow();
        }
        windows.Add(item);
        mainWindow = item;

        // Asks the NGUI grid to lay the windows out again.
        grid.repositionNow = true;

        // Cleared only by OnButtomArea once the text has fully appeared.
        isMessage = true;

        messageIndex++;

		// メッセージログに設定
		logDialog.AddLog(_record);
    }

    /// <summary>
    /// Handle for the voice watcher, kept so RecordProcessing can stop it when a line is cut short.
    /// </summary>
    private Coroutine _checkPlayVoiceToEndCoroutine;

    /// <summary>
    /// Polls each frame until SoundManager reports the voice stopped, then stops the speaking
    /// animation of whichever window is main at that moment.
    /// </summary>
    IEnumerator _IE_CheckPlayVoiceToEnd() {
        while (!SingletonMonoBehaviour<SoundManager>.Instance.IsPlayToStopStoryVoice (voicePlayCharName)) {
            yield return null;
        }

        mainWindow.StopSpeakAnim();
    }

    /// <summary>
    /// フィルターフェード
    /// </summary>
    private void FilterFade(StoryScenario.Param _record, UISprite filter, System.Action _callback)
    {
        // Fade-out form: isFadeIn false keeps defAlpha at 0 and leaves the filter color alone, so
        // the tween takes it from its current alpha to 0; the Color argument goes unused.
        FilterFade(_record, filter, new Color(), _callback, false);
    }

    /// <summary>
    /// フィルターフェード
    /// </summary>
    private void FilterFade(StoryScenario.Param _record, UISprite filter, Color defaultColor, System.Action _callback, bool isFadeIn = true)
    {
        // The filter object is turned on in both directions and stays active after a fade-out.
        filter.gameObject.SetActive(true);

        float defAlpha = 0f;
        if (isFadeIn)
        {
            Color color = defaultColor;
            if (_record.arg3 != string.Empty)
            {
                // arg3 is read as r:g:b:a on a 0 to 255 scale, each divided by 255. Example:
                // 0:0:0:128 gives black at alpha about 0.502. Parsing stops at the first
                // non-number, and fewer than four values keep defaultColor.
                string[] colorArray = _record.arg3.Split(':');
                List<float> value = new List<float>();
                for (int i = 0; i < colorArray.Length; i++)
                {
                    float n = 0f;
                    if (float.TryParse(colorArray[i], out n))
                    {
                        value.Add(n / 255f);
                    }
                    else
                    {
                        break;
                    }
                }
                if (value.Count >= 4)
                {
                    color = new Color(value[0], value[1], value[2], value[3]);
                }
            }
            // The target alpha is saved and the filter starts transparent, so the tween fades it
            // up to that alpha.
            defAlpha = color.a;
            color.a = 0f;
            filter.color = color;
        }

        float duration = _record.arg4 == string.Empty ? 0f : float.Parse(_record.arg4);
        // An empty, zero or negative arg4 falls back to 0.3 seconds; a non-numeric one throws from
        // float.Parse.
        if (duration <= 0f) { duration = 0.3f; }
        TweenAlpha ta = TweenAlpha.Begin(filter.gameObject, duration, defAlpha, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            _callback();
        });
    }

    /// <summary>
    /// キャラクター移動設定
    /// </summary>
    private void SetCharMove(StoryScenario.Param _record)
    {
        Debug.Log("CharMove  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // arg4, arg5 and arg6 go to Move as speed, duration and amount, each 0 when empty;
                // only the first slot showing arg1 moves.
                float speed = _record.arg4 == string.Empty ? 0f : float.Parse(_record.arg4);
                float duration = _record.arg5 == string.Empty ? 0f : float.Parse(_record.arg5);
                float amount = _record.arg6 == string.Empty ? 0f : float.Parse(_record.arg6);
                viewChars[i].Move(speed, duration, amount);
                break;
            }
        }
    }

    /// <summary>
    /// キャラの往復移動
    /// </summary>
    /// <param name="_record"></param>
    private void SetCharMovePos(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("SetCharMovePos  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                float duration = _record.arg4 == string.Empty ? 0f : float.Parse(_record.arg4);
                // arg4 gives the duration and arg6 is passed on as text; the slot receives the
                // callback and decides when the record continues.
                viewChars[i].MovePos(duration, _record.arg6, _callback);
                break;
            }
        }
    }

    /// <summary>
    /// キャラ攻撃アクション
    /// </summary>
    private void SetCharAttack(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharAttack  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // arg4 and arg5 are parsed without an empty check, so both must hold numbers.
                viewChars[i].Attack(float.Parse(_record.arg4), float.Parse(_record.arg5), () =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// キャラジャンプアクション
    /// </summary>
    private void SetCharJump(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharJump  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // Jump gets zeros for both numeric arguments; only arg1 is read from the record.
                viewChars[i].Jump(0f, 0f, () =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// キャラシェイクアクション
    /// </summary>
    private void SetCharShake(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharShake  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                float duration = _record.arg4 == string.Empty ? 0f : float.Parse(_record.arg4);
                viewChars[i].Shake(duration, () =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// シェイクアクション
    /// </summary>
    private void SetAllShake(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("SetAllShake  " + _record.arg1 + " : " + _record.arg2);
        // Kept in a field because iTween reports the end by calling AllShakeComplete by name on
        // this object; a second AllShake before the first ends replaces it.
        shakeCallback = _callback;
        // Only the background shake has an oncomplete target; the character slots shake with the
        // same two-second settings, but their end is not awaited.
        iTween.ShakePosition(texBg.gameObject, iTween.Hash("x", 0.01f, "y", 0.01f, "delay", 0, "time", 2f, "oncomplete", "AllShakeComplete", "oncompletetarget", gameObject));
        for (int i = 0; i < viewChars.Length; i++)
        {
            iTween.ShakePosition(viewChars[i].gameObject, iTween.Hash("x", 0.01f, "y", 0.01f, "delay", 0, "time", 2f));
        }
    }
    private System.Action shakeCallback;
    /// <summary>
    /// Invoked through iTween's oncomplete message rather than called here.
    /// </summary>
    private void AllShakeComplete()
    {
        if (shakeCallback != null) { shakeCallback(); }
    }

    /// <summary>
    /// キャラズーム設定
    /// </summary>
    private void SetCharZoom(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharZoom  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // The linework frame shows only when the scale is exactly 1; any other value,
                // including the 0 from an empty arg4, hides it.
                float scale = _record.arg4 == string.Empty ? 0f : float.Parse(_record.arg4);
                viewChars[i].Zoom(scale);
                linework.SetActive(scale == 1f);
                // The zoom is not awaited; the record continues at once.
                _callback();
                break;
            }
        }
    }

    /// <summary>
    /// キャラズーム解除
    /// </summary>
    private void SetCharZoomOff(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharZoomOff  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // Always hides the linework frame, whatever scale was set before.
                viewChars[i].ZoomOff();
                linework.SetActive(false);
                _callback();
                break;
            }
        }
    }

    /// <summary>
    /// 呼吸設定
    /// </summary>
    private void SetCharBreath(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharBreath  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                viewChars[i].Breath(() =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// 汗アクション
    /// </summary>
    private void SetCharSweat(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharSweat  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // The slot receives the character name from arg1 as well as the completion
                // callback.
                viewChars[i].Sweat(_record.arg1, () =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// キャラ消去
    /// </summary>
    private void SetCharErase(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharErase  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                viewChars[i].Erase(() =>
                {
                    // Clears the slot's charName once the erase ends, so later commands no longer
                    // find this character there. The lambda captures the loop variable i; because
                    // the loop breaks right after, i still holds the matched index when this runs.
                    viewChars[i].charName = string.Empty;
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// 照れアクション
    /// </summary>
    private void SetCharShy(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharShy  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                // Shy gets zeros for both numeric arguments; only arg1 is read from the record.
                viewChars[i].Shy(0f, 0f, () =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// ダメージアニメ
    /// </summary>
    private void SetCharDamage(StoryScenario.Param _record, System.Action _callback)
    {
        Debug.Log("CharDamage  " + _record.arg1 + " : " + _record.arg2);
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _record.arg1)
            {
                viewChars[i].Damage(0f, 0f, () =>
                {
                    _callback();
                });
                break;
            }
        }
    }

    /// <summary>
    /// キャラ非表示処理
    /// </summary>
    /// <param name="_duration">演算時間</param>
    /// <param name="_name">キャラ名</param>
    private void HideChar(float _duration, string _name)
    {
        // Unlike the other lookups this does not stop at the first match: every slot showing _name
        // is hidden.
        for (int i = 0; i < viewChars.Length; i++)
        {
            if (viewChars[i].charName == _name)
            {
                viewChars[i].Hide(_duration);

            }
        }
    }

    /// <summary>
    /// 立ち絵を消す
    /// </summary>
    /// <param name="_duration">演算時間</param>
    private void HideAllChar(float _duration, System.Action _callback = null)
    {
        // Works on exactly three slots; the callback is tied to the third slot's hide, and all
        // three share one duration.
        viewChars[0].Hide(_duration);
        viewChars[1].Hide(_duration);
        viewChars[2].Hide(_duration, () =>
        {
            _callback();
            Debug.Log("終了");
        });
    }

    /// <summary>
    /// カットイン開始
    /// </summary>
    private bool isCutinEvent = false;
    /// <summary>
    /// A fresh list of five empty names, so every cut-in slot counts as free.
    /// </summary>
    private void CutinStart(StoryScenario.Param record)
    {
        isCutinEvent = true;
        cutinGroup.SetActive(true);
        cutinImageNames = new List<string>();
        cutinImageNames.Add(string.Empty);
        cutinImageNames.Add(string.Empty);
        cutinImageNames.Add(string.Empty);
        cutinImageNames.Add(string.Empty);
        cutinImageNames.Add(string.Empty);
        // Textures are cleared, but base alphas and positions from an earlier cut-in are left as
        // they were.
        cutinImages[0].mainTexture = null;
        cutinImages[1].mainTexture = null;
        cutinImages[2].mainTexture = null;
        cutinImages[3].mainTexture = null;
        cutinImages[4].mainTexture = null;
        // The CutinStart record's own arg1 runs as the first cut-in sub-command.
        CutinRecordProcessing(record);
    }

    private void CutinEnd(StoryScenario.Param record)
    {
        // All cut-in textures are emptied and made transparent right away, whatever arg1 says.
        foreach (UITexture tex in cutinImages)
        {
            tex.mainTexture = null;
            tex.alpha = 0f;
        }

        // Only the FadeOut form leaves cut-in mode: after the curtain fades to 0 over arg2
        // seconds, the flag is cleared, the group hidden and the scenario advanced.
        if (record.arg1 == "FadeOut")
        {
            CutinFadeOut(float.Parse(record.arg2), () =>
            {
                Debug.Log("Cutin All End");
                isCutinEvent = false;
                cutinGroup.SetActive(false);

                ToNextCommand();
            });
        }
    }

    /// <summary>
    /// カットイン演出
    /// </summary>
    /// <param name="record"></param>
    private void CutinRecordProcessing(StoryScenario.Param record)
    {
        // arg1 is the sub-command and arg2 onward its parameters. Each case advances through
        // ToNextCommand when its effect finishes, except Wait, which WaitTime finishes, and
        // ShowText, which a tap in OnButtomArea finishes.
        switch (record.arg1)
        {
            case "FadeIn":
                CutinFadeIn(record.arg3, float.Parse(record.arg2), () =>
                {
                    ToNextCommand();
                });
                break;

            case "FadeOut":
                CutinFadeOut(float.Parse(record.arg2), () =>
                {
                    ToNextCommand();
                });
                break;

            case "Wait":
                isWait = true;
                // Uses the same isWait and waitTime pair as the normal Wait, with the seconds in
                // arg2.
                waitTime = float.Parse(record.arg2);
                break;

            case "StartSE":
                CutinStartSe(record.arg2, record.arg3);
                ToNextCommand();
                break;

            case "ShowText":
                // No advance here: CreateMessage sets isMessage and the tap handler moves on;
                // isAction is already false because ToNextCommand cleared it.
                CreateMessage(record);
                break;

            case "ImageAllOff":
                CutinImageAllOff(record.arg2, () =>
                {
                    ToNextCommand();
                });
                break;

            case "ImageFadeStart":
                CutinImageFadeStart(record.arg2, record.arg3, record.arg4, record.arg5, () =>
                {
                    ToNextCommand();
                });
                break;

            case "ImageFadeIn":
                CutinImageFadeIn(record.arg2, record.arg3, record.arg4, record.arg5, record.arg6, () =>
                {
                    ToNextCommand();
                });
                break;

            case "ImageFadeOut":
                CutinImageFadeOut(record.arg2, float.Parse(record.arg3), int.Parse(record.arg4), () =>
                {
                    ToNextCommand();
                });
                break;

            case "ShowImage":
                CutinShowImage(record.arg2, int.Parse(record.arg3), float.Parse(record.arg4), () =>
                {
                    ToNextCommand();
                });
                break;

            case "ChangeImage":
                CutinChangeImage(record.arg2, record.arg3, float.Parse(record.arg4), () =>
                {
                    ToNextCommand();
                });
                break;

            case "MoveImage":
                CutinMoveImage(record.arg2, float.Parse(record.arg3), int.Parse(record.arg4), int.Parse(record.arg5), record.arg6, () =>
                {
                    ToNextCommand();
                });
                break;

            case "FlashEvent":
                CutinFlashEvent(int.Parse(record.arg2), record.arg3, record.arg4, () =>
                {
                    ToNextCommand();
                });
                break;

            case "BgChange":
                foreach (StoryBg.Param bg in bgs.param)
                {
                    if (bg.name == record.arg2)
                    {
                        texBg.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bg.bundleName, bg.fileName);
                        break;
                    }
                }
                ToNextCommand();
                break;

            case "MoveTravel":
                CutinMoveTravel(record.arg2, () =>
                {
                    ToNextCommand();
                });
                break;

            case "ShakeImage":
                CutinShakeImage(record.arg2, record.arg3, record.arg4, () =>
                {
                    ToNextCommand();
                });
                break;
        }
    }

    /// <summary>
    /// カットインフェードイン
    /// </summary>
    /// <param name="type"></param>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinFadeIn(string type, float _duration, System.Action _callback = null)
    {
        Debug.Log("Cutin FadeIn type : " + type + ", duration : " + _duration);
        // Only the exact string compared here gives black; every other value, including empty,
        // gives white.
        cutinFade.color = type == "黒" ? Color.black : Color.white;
        Color col = cutinFade.color;
        col.a = 0f;
        cutinFade.color = col;
        // The curtain starts transparent and tweens to opaque over _duration; the tween component
        // is destroyed after the callback.
        TweenAlpha ta = TweenAlpha.Begin(cutinFade.gameObject, _duration, 1f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(ta);
            Debug.Log("FadeIn 終了 ");
        });
    }
    
    /// <summary>
    /// カットインフェードアウト
    /// </summary>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinFadeOut(float _duration, System.Action _callback = null)
    {
        Debug.Log("Cutin FadeOut duration " + _duration);
        // Tweens the curtain from its current alpha to 0; its color stays as the last fade-in or
        // flash left it.
        TweenAlpha ta = TweenAlpha.Begin(cutinFade.gameObject, _duration, 0f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            Debug.Log("FadeOut 終了 ");
            if (_callback != null) { _callback(); }
            Destroy(ta);
        });
    }

    /// <summary>
    /// カットインのSE再生
    /// </summary>
    private void CutinStartSe(string sheetName, string seName)
    {
        Debug.Log("++ CutinStartSe");
        // Unknown sheet names play nothing, and the record still advances.
        if (sheetName == "uise")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(seName);
        }
        if (sheetName == "eventse")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe(seName, false);
        }
        if (sheetName == "battlese")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe(seName);
        }
    }

    /// <summary>
    /// カットイン画像全消し
    /// </summary>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinImageAllOff(string _duration, System.Action _callback = null)
    {
        Debug.Log("++ CutinImageAllOff  _duration : " + _duration);
        // An empty duration defaults to 0.1 seconds.
        float duration = _duration == string.Empty ? 0.1f : float.Parse(_duration);
        // Slots 0 to 3 are faded and slot 4 is left alone. Only slot 2 carries the callback, so
        // the record continues when that slot's fade ends.
        CutinImageOff(0, duration, null);
        CutinImageOff(1, duration, null);
        CutinImageOff(2, duration, _callback);
        CutinImageOff(3, duration, null);
    }

    /// <summary>
    /// カットイン画像消し
    /// </summary>
    /// <param name="_index"></param>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinImageOff(int _index, float _duration, System.Action _callback = null)
    {
        UIWidget texBase = cutinBases[_index];
        UITexture tex = cutinImages[_index];
        // The name slot is freed at once, before the fade ends, so a later GetCutinImageIndex can
        // hand it out again.
        cutinImageNames[_index] = string.Empty;
        TweenAlpha ta = TweenAlpha.Begin(tex.gameObject, _duration, 0f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            // After the fade, the texture, its alpha and its base alpha are all cleared.
            tex.mainTexture = null;
            tex.alpha = 0f;
            texBase.alpha = 0f;
            if (_callback != null) { _callback(); }
            Destroy(ta);
        });
    }

    /// <summary>
    /// カットイン画像フェードイン開始
    /// </summary>
    private void CutinImageFadeStart(string imageName, string _fadeFrame, string _posX, string _posY, System.Action _callback = null)
    {
        Debug.Log("++ CutinImageFadeStart");
        // Empty fields mean a zero duration and a zero position.
        float duration = _fadeFrame == string.Empty ? 0f : float.Parse(_fadeFrame);
        int posx = _posX == string.Empty ? 0 : int.Parse(_posX);
        int posy = _posY == string.Empty ? 0 : int.Parse(_posY);

        // The first free slot, found before the image entry is looked up.
        int freeIndex = GetCutinImageIndex(string.Empty);

        // Every entry with a matching name is applied to the same slot, so with duplicates the
        // last one remains.
        foreach (StoryCutinImage.Param _imgData in cutins.param)
        {
            if (_imgData.name == imageName)
            {
                CutinImageFade(freeIndex, imageName, _imgData, duration, posx, posy, _callback);
            }
        }
    }

    /// <summary>
    /// カットイン画像フェードイン
    /// </summary>
    private void CutinImageFadeIn(string imageName, string _showType, string _posX, string _posY, string _noFade, System.Action _callback = null)
    {
        Debug.Log("++ CutinImageFadeIn");
        // showType 0 uses the free slot; 1 and 2 select slots 3 and 4 inside CutinImageSet.
        int showType = _showType == string.Empty ? 0 : int.Parse(_showType);
        int posx = _posX == string.Empty ? 0 : int.Parse(_posX);
        int posy = _posY == string.Empty ? 0 : int.Parse(_posY);
        int nofade = _noFade == string.Empty ? 0 : int.Parse(_noFade);

        int freeIndex = GetCutinImageIndex(string.Empty);

        foreach (StoryCutinImage.Param _imgData in cutins.param)
        {
            if (_imgData.name == imageName)
            {
                CutinImageSet(freeIndex, imageName, _imgData, showType, posx, posy);
            }
        }
        // nofade 0, also the empty default, fades the curtain out over a fixed two seconds before
        // continuing; any other value continues at once.
        if (nofade == 0)
        {
            CutinFadeOut(2f, _callback);
        }
        else
        {
            if (_callback != null) { _callback(); }
        }
    }

    /// <summary>
    /// カットイン画像フェードアウト
    /// </summary>
    private void CutinImageFadeOut(string imageName, float duration, int type, System.Action _callback = null)
    {
        Debug.Log("++ CutinImageFadeOut");
        // Fades the base widget of the first slot holding imageName to 0; the slot keeps its name,
        // so it is not counted as free afterwards.
        for (int i = 0; i < cutinImageNames.Count; i++)
        {
            if (cutinImageNames[i] == imageName)
            {
                UIWidget texBase = cutinBases[i];
                UITexture tex = cutinImages[i];
                TweenAlpha ta = TweenAlpha.Begin(texBase.gameObject, duration, 0f, 0f);
                EventDelegate.Set(ta.onFinished, () =>
                {
                    if (_callback != null) { _callback(); }
                    Destroy(ta);
                    Debug.Log("FadeOut 終了 ");
                });
                // type 1 also shakes the texture sideways for the same duration.
                if (type == 1)
                {
                    iTween.ShakePosition(tex.gameObject, iTween.Hash("x", 0.2f, "y", 0f, "time", duration));
                }
                break;
            }
        }
    }

    /// <summary>
    /// カットイン画像設定
    /// </summary>
    private void CutinImageSet(int _index, string imageName, StoryCutinImage.Param _imgData, int showType = 0, int posx = 0, int posy = 0)
    {
        Debug.Log("++ CutinImageSet  _index : " + _index + ", imageName : " + imageName);
        int index = _index;
        // showType 2 redirects to slot 4 and any other nonzero value to slot 3; the name and
        // texture go to that slot while the base alpha is set on the slot passed in.
        if (showType != 0)
        {
            index = showType == 2 ? 4 : 3;
        }
        cutinImageNames[index] = imageName;
        UITexture tex = cutinImages[index];
        UIWidget texBase = cutinBases[_index];
        // Base and texture are both made fully opaque at once; there is no fade here.
        texBase.alpha = 1f;
        Debug.Log("++++ texture  bundleName : " + _imgData.bundleName + ", fileName : " + _imgData.fileName);
        Texture texture = AssetBundleManager.Instance.GetAsset<Texture>(_imgData.bundleName, _imgData.fileName);
        tex.mainTexture = texture;
        // Position and scale are reset before the offset is applied, so earlier moves do not carry
        // over.
        tex.transform.localPosition = Vector3.zero;
        tex.transform.localScale = Vector3.one;
        tex.alpha = 1f;
        Vector3 pos = tex.transform.localPosition;
        pos.x = posx;
        pos.y = posy;
        tex.transform.localPosition = pos;
    }

    /// <summary>
    /// カットインフェードイン
    /// </summary>
    private void CutinImageFade(int _index, string imageName, StoryCutinImage.Param _imgData, float _duration, int posx = 0, int posy = 0, System.Action _callback = null)
    {
        Debug.Log("++ CutinImageFade  imageName : " + imageName);
        int index = _index;
        cutinImageNames[index] = imageName;
        UITexture tex = cutinImages[index];
        UIWidget texBase = cutinBases[_index];
        // The texture is shown at full alpha while its base starts at 0; the fade-in comes from
        // tweening the base up to 1 over _duration.
        texBase.alpha = 0f;
        Texture texture = AssetBundleManager.Instance.GetAsset<Texture>(_imgData.bundleName, _imgData.fileName);
        tex.mainTexture = texture;
        tex.transform.localPosition = Vector3.zero;
        tex.transform.localScale = Vector3.one;
        tex.alpha = 1f;
        Vector3 pos = tex.transform.localPosition;
        pos.x = posx;
        pos.y = posy;
        tex.transform.localPosition = pos;

        TweenAlpha ta = TweenAlpha.Begin(texBase.gameObject, _duration, 1f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(ta);
        });
    }

    /// <summary>
    /// カットイン画像表示
    /// </summary>
    /// <param name="imageName"></param>
    /// <param name="type">
    /// 0　普通
    /// 1　左右に震わせる
    /// 2　上下に震わせる
    /// </param>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinShowImage(string imageName, int type, float _duration, System.Action _callback = null)
    {
        Debug.Log("++ CutinShowImage  imageName : " + imageName + ", type : " + type);

        // The last matching entry wins; with no match the method logs and returns.
        StoryCutinImage.Param imgData = null;
        foreach (StoryCutinImage.Param img in cutins.param)
        {
            if (img.name == imageName)
            {
                imgData = img;
            }
        }
        if (imgData == null)
        {
            Debug.Log("imgData is null");
            return;
        }

        int freeIndex = GetCutinImageIndex(string.Empty);
        cutinImageNames[freeIndex] = imageName;
        UITexture tex = cutinImages[freeIndex];
        UIWidget texBase = cutinBases[freeIndex];
        texBase.alpha = 1f;
        Texture texture = AssetBundleManager.Instance.GetAsset<Texture>(imgData.bundleName, imgData.fileName);
        tex.mainTexture = texture;
        // fillAmount, scale and position are reset so an earlier fill, zoom or move does not carry
        // over.
        tex.fillAmount = 1f;
        tex.transform.localScale = Vector3.one;
        tex.transform.localPosition = Vector3.zero;
        tex.alpha = 1f;
        Vector3 pos = texBase.transform.localPosition;
        // The base is placed at y -648 and slides to the origin over _duration; the callback fires
        // when the slide ends.
        pos.y = -648f;
        texBase.transform.localPosition = pos;

        TweenPosition tp = TweenPosition.Begin(texBase.gameObject, _duration, new Vector3(0f, 0f, 0f));
        EventDelegate.Set(tp.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(tp);
        });

        // Only type 1 adds a shake here, sideways for the length of the slide.
        if (type == 1)
        {
            iTween.ShakePosition(tex.gameObject, iTween.Hash("x", 0.2f, "y", 0f, "time", _duration));
        }
    }

    /// <summary>
    /// カットイン画像のindexを取得
    /// </summary>
    /// <param name="imageName"></param>
    /// <returns></returns>
    private int GetCutinImageIndex(string imageName)
    {
        // Returns the index of the first name equal to imageName, or the list's count when none
        // is. Example: names a, empty, b, empty, empty give 1 for the empty string and 2 for b; a
        // missing name gives 5.
        int ret = 0;
        foreach (string name in cutinImageNames)
        {
            if (name == imageName) { break; }
            ret++;
        }

        return ret;
    }

    /// <summary>
    /// カットイン画像変更
    /// </summary>
    /// <param name="imageName"></param>
    /// <param name="chgImageName"></param>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinChangeImage(string imageName, string chgImageName, float _duration, System.Action _callback = null)
    {
        Debug.Log("++ CutinChangeImage  imageName : " + imageName + ", chgImageName : " + chgImageName);
        StoryCutinImage.Param imgData = null;
        foreach (StoryCutinImage.Param img in cutins.param)
        {
            if (img.name == chgImageName)
            {
                imgData = img;
            }
        }
        if (imgData == null)
        {
            Debug.Log("imgData is null");
            return;
        }

        // The free slot is claimed for the new name before the old image is looked up; the old
        // name stays in its slot after the fade, so that slot is not freed.
        int freeIndex = GetCutinImageIndex(string.Empty);
        cutinImageNames[freeIndex] = chgImageName;
        int index = GetCutinImageIndex(imageName);
        UITexture prevTex = cutinImages[index];
        UITexture tex = cutinImages[freeIndex];
        Texture texture = AssetBundleManager.Instance.GetAsset<Texture>(imgData.bundleName, imgData.fileName);
        tex.mainTexture = texture;
        tex.fillAmount = 1f;
        tex.transform.localScale = Vector3.one;
        tex.transform.localPosition = Vector3.zero;
        // Cross-fade: the old texture goes to 0 while the new one goes from 0 to 1 over the same
        // duration; completion is taken from the old one's tween, which then removes both.
        tex.alpha = 0f;

        TweenAlpha ta = TweenAlpha.Begin(prevTex.gameObject, _duration, 0f, 0f);
        TweenAlpha ta2 = TweenAlpha.Begin(tex.gameObject, _duration, 1f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(ta);
            Destroy(ta2);
        });
    }

    /// <summary>
    /// カットイン画像移動
    /// </summary>
    /// <param name="imageName"></param>
    /// <param name="_duration"></param>
    /// <param name="_posx"></param>
    /// <param name="_posy"></param>
    /// <param name="_callback"></param>
    private void CutinMoveImage(string imageName, float _duration, int _posx, int _posy, string _moveType, System.Action _callback = null)
    {
        Debug.Log("++ CutinMoveImage  imageName : " + imageName + ", _duration : " + _duration + ",  _posx : " + _posx + ", _posy : " + _posy);
        int moveType = _moveType == string.Empty ? 0 : int.Parse(_moveType);

        // Falls back to slot 0 when no slot holds imageName.
        int index = 0;
        for (int i = 0; i < cutinImageNames.Count; i++)
        {
            if (cutinImageNames[i] == imageName)
            {
                index = i;
                break;
            }
        }
        UITexture tex = cutinImages[index];
        UIWidget texBase = cutinBases[index];
        texBase.alpha = 1f;
        // Moves the texture, not its base, to the given position over _duration; moveType 1 also
        // shakes the base sideways.
        TweenPosition tp = TweenPosition.Begin(tex.gameObject, _duration, new Vector3(_posx, _posy, 0f));
        EventDelegate.Set(tp.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(tp);
        });

        if (moveType == 1)
        {
            iTween.ShakePosition(texBase.gameObject, iTween.Hash("x", 0.2f, "y", 0f, "time", _duration));
        }
    }

    /// <summary>
    /// カットイン画像揺らし
    /// </summary>
    /// <param name="imageName"></param>
    /// <param name="_shakeType"></param>
    /// <param name="_duration"></param>
    /// <param name="_callback"></param>
    private void CutinShakeImage(string imageName, string _shakeType, string _duration, System.Action _callback = null)
    {
        Debug.Log("++ CutinShakeImage  imageName : " + imageName + ", _shakeType : " + _shakeType + ", _duration : " + _duration);
        int shakeType = _shakeType == string.Empty ? 0 : int.Parse(_shakeType);
        // Empty fields give shake type 0 and duration 0; type 1 shakes sideways, type 2
        // vertically, and any other value not at all.
        float duration = _duration == string.Empty ? 0f : float.Parse(_duration);

        int index = 0;
        for (int i = 0; i < cutinImageNames.Count; i++)
        {
            if (cutinImageNames[i] == imageName)
            {
                index = i;
                break;
            }
        }
        UITexture tex = cutinImages[index];
        UIWidget texBase = cutinBases[index];
        texBase.alpha = 1f;
        if (shakeType == 1)
        {
            iTween.ShakePosition(texBase.gameObject, iTween.Hash("x", 0.2f, "y", 0f, "time", duration));
        }

        if (shakeType == 2)
        {
            iTween.ShakePosition(texBase.gameObject, iTween.Hash("x", 0.0f, "y", 0.2f, "time", duration));
        }

        // Continues at once; the shake is not awaited.
        _callback();
    }

    /// <summary>
    /// カットイン画像フラッシュ演出
    /// </summary>
    private void CutinFlashEvent(int flashCount, string imageName1, string imageName2, System.Action _callback = null)
    {
        Debug.Log("++ CutinFlashEvent  flashCount : " + flashCount + ", imageName1 : " + imageName1 + ",  imageName2 : " + imageName2);
        // The curtain becomes opaque white and the two images go into slots 0 and 1 behind it; the
        // coroutine then blinks the curtain to reveal them.
        cutinFade.color = Color.white;
        Color col = cutinFade.color;
        col.a = 1f;
        cutinFade.color = col;

        StoryCutinImage.Param imgData = null;
        foreach (StoryCutinImage.Param img in cutins.param)
        {
            if (img.name == imageName1)
            {
                imgData = img;
            }
        }
        // If imageName2 matches nothing below, imgData still holds the entry found for imageName1.
        CutinImageSet(0, imageName1, imgData, 0, 0, 0);

        foreach (StoryCutinImage.Param img in cutins.param)
        {
            if (img.name == imageName2)
            {
                imgData = img;
            }
        }
        CutinImageSet(1, imageName2, imgData, 0, 0, 0);

        StartCoroutine(_IE_CutinFlashEvent(flashCount, _callback));
    }

    /// <summary>
    /// フラッシュ待ち
    /// </summary>
    /// <returns></returns>
    private IEnumerator _IE_CutinFlashEvent(int flashCount, System.Action _callback = null)
    {
        // Waits one frame so the curtain and images set by CutinFlashEvent are drawn first.
        yield return null;
        // Each flash is 0.1 s transparent then 0.1 s opaque, and a final 0.1 s transparent
        // follows. Example: flashCount 3 takes about 0.7 s after the first frame.
        for (int i = 0; i < flashCount; i++)
        {
            Color col = cutinFade.color;
            col.a = 0f;
            cutinFade.color = col;
            yield return new WaitForSeconds(0.1f);
            col = cutinFade.color;
            col.a = 1f;
            cutinFade.color = col;
            yield return new WaitForSeconds(0.1f);
        }
        Color col2 = cutinFade.color;
        col2.a = 0f;
        cutinFade.color = col2;
        yield return new WaitForSeconds(0.1f);
        if (_callback != null) { _callback(); }
    }

    /// <summary>
    /// カットイン画像特殊移動
    /// </summary>
    private void CutinMoveTravel(string imageName, System.Action _callback = null)
    {
        Debug.Log("++ CutinMoveTravel  imageName : " + imageName);
        int index = 0;
        for (int i = 0; i < cutinImageNames.Count; i++)
        {
            if (cutinImageNames[i] == imageName)
            {
                index = i;
                break;
            }
        }
        UITexture tex = cutinImages[index];
        UIWidget texBase = cutinBases[index];
        texBase.alpha = 1f;

        StartCoroutine(_IE_MoveTravel(tex, _callback));
    }

    /// <summary>
    /// カットイン画像特殊移動
    /// </summary>
    private IEnumerator _IE_MoveTravel(UITexture tex, System.Action _callback)
    {
        // Timeline: after 0.5 s the texture tilts 30 degrees over 30 frames while sliding to x 100
        // over 1 s; 1.5 s later it tilts back to 0; 1.5 s later it slides to x -800 over 1 s; the
        // callback runs 1.5 s after that, about 5 s in total.
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(_IE_RotateTex(tex, 0f, -1f));
        TweenPosition.Begin(tex.gameObject, 1f, new Vector3(100f, 0f, 0f));
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(_IE_RotateTex(tex, -30f, 1f));
        yield return new WaitForSeconds(1.5f);
        TweenPosition.Begin(tex.gameObject, 1f, new Vector3(-800f, 0f, 0f));
        yield return new WaitForSeconds(1.5f);

        if (_callback != null) { _callback(); }
    }

    /// <summary>
    /// カットイン画像回転
    /// </summary>
    private IEnumerator _IE_RotateTex(UITexture tex, float _startZ, float _type)
    {
        // Adds _type degrees per frame for 30 frames starting from _startZ, setting the world
        // rotation each time. Example: (0, -1) ends at -30 and (-30, 1) returns to 0.
        float rot_x = _startZ;
        for(int i = 0; i < 30; i++) {
            rot_x += 1f * _type;
            tex.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, rot_x);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// 掛け合い最下Layerをタッチ
    /// </summary>
    public void OnButtomArea()
    {
        // Taps do nothing unless a message is open.
        if (!isMessage) { return; }

        // A tap on an unfinished message completes its text. A tap on a completed one closes it
        // and advances, unless an action is still running, in which case NextCommand advances when
        // the action ends.
        if (mainWindow.isMessageEnd)
        {
            isMessage = false;
            if (!isAction)
            {
                ToNextCommand();
            }
        }
        else
        {
            mainWindow.TextFinish();
        }
    }

    /// <summary>
    /// スキップボタン押したとき
    /// </summary>
    private bool isBtn = false;
    public void OnSkipButton()
    {
        // Ignored during a movie, before the story starts, and while this button's own dialog is
        // open.
        if (isPlayMovie) { return; }
        if (!isStart) { return; }
        if (isBtn) { return; }
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SingletonMonoBehaviour<DialogManager>.Instance.Open("スキップしますか?", () =>
        {
            // Confirm fades the cover to opaque and ends the story; cancel only re-enables the
            // button.
            FadeAll(1f, 1f, () =>
            {
                Debug.Log("終了");
                StoryEnd();
            });
        },
        () =>
        {
            isBtn = false;
        });
    }

    private GameObject Dialog;
    private Coroutine _movieEndWaitCoroutine;
    public void OnMovieSkipButton()
    {
        if (!isStart) { return; }
        // The dialog is kept so MovieStop can close it if the movie ends before the user answers.
        Dialog = SingletonMonoBehaviour<DialogManager>.Instance.Open("スキップしますか?", () =>
        {
            // The end-wait coroutine is stopped first so it cannot also call MovieStop and
            // ToNextCommand, which would advance twice. If the movie is still starting,
            // MovieStop's cleared flag ends _IE_MovieStart's loop instead.
            if (_movieEndWaitCoroutine != null) {
                StopCoroutine(_movieEndWaitCoroutine);
                _movieEndWaitCoroutine = null;
            }
            MovieStop();
            ToNextCommand();
        },
        () => {
        });
    }

    /// <summary>
    /// ログボタンを押したとき
    /// </summary>
    public void OnLogButton()
    {
		// The log cannot be opened during a movie or before the story starts; closing it has no
		// such checks.
		if (isPlayMovie) { return; }
        if (!isStart) { return; }

        logDialog.DispLog(true);
        logDialog.ResetPosition();
    }

    /// <summary>
    /// ログ閉じるボタン
    /// </summary>
    public void OnLogCloseButton()
    {
        logDialog.DispLog(false);
    }

    /// <summary>
    /// ウェイト待ち
    /// </summary>
    private float time = 0f;
    private void WaitTime(float _wait, System.Action _callback = null)
    {
        // Counts only while isWait is set; the running total is kept in its own field between
        // frames.
        if (!isWait) { return; }
        time += 1f * Time.deltaTime;
        Debug.Log(_wait);
        Debug.Log(time);
        // Fires on the first frame whose total is strictly above _wait, then resets time for the
        // next Wait. Example: a 1.5 s wait at 60 fps fires after about 90 frames.
        if (time > _wait)
        {
            Debug.Log("Wait終了");
            time = 0f;
            isWait = false;
            if (_callback != null) { _callback(); }
        }
    }

    /// <summary>
    /// 上から黒フェードイン
    /// </summary>
    /// <param name="_duration"></param>
    private void FadeInTop(float _duration, System.Action _callback = null)
    {
        Debug.Log("FadeIn duration " + _duration);
        // Tweens fadeTop to alpha 0, uncovering the scene; FadeOutTop tweens it to 1.
        TweenAlpha ta = TweenAlpha.Begin(fadeTop, _duration, 0f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(ta);
            Debug.Log("FadeIn 終了 ");
        });
    }

    /// <summary>
    /// 上から黒フェードアウト
    /// </summary>
    /// <param name="_duration"></param>
    private void FadeOutTop(float _duration, System.Action _callback = null)
    {
        Debug.Log("FadeOut duration " + _duration);
        TweenAlpha ta = TweenAlpha.Begin(fadeTop, _duration, 1f, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(ta);
            Debug.Log("FadeOut 終了 ");
        });
    }

    /// <summary>
    /// 全部フェードアウト
    /// </summary>
    /// <param name="_duration"></param>
    /// <param name="_alpha"></param>
    private void FadeAll(float _duration, float _alpha, System.Action _callback = null)
    {
        // Called with alpha 0 to reveal the scene at start and with alpha 1 to cover it before
        // StoryEnd.
        TweenAlpha ta = TweenAlpha.Begin(fadeAll, _duration, _alpha, 0f);
        EventDelegate.Set(ta.onFinished, () =>
        {
            if (_callback != null) { _callback(); }
            Destroy(ta);
        });
    }

    /// <summary>
    /// ストーリー終了
    /// </summary>
    private void StoryEnd()
    {
        var gameDataManager = SingletonMonoBehaviour<GameDataManager>.Instance;

        // 画像アトラスの参照を外してから削除
        if (gameDataManager.storyEndCallbackSub != null)
        {
            gameDataManager.storyEndCallbackSub();
            gameDataManager.storyEndCallbackSub = null;
        }

        // Each callback is cleared after it runs so it fires once; the scenario bundles are
        // cleared only in this branch, after the main callback.
        if (gameDataManager.storyEndCallback != null)
        {
            gameDataManager.storyEndCallback();
            gameDataManager.storyEndCallback = null;

            // バンドル削除
            AssetBundleManager.Instance.ClearScenarioAssetBundle();
        }
    }
}

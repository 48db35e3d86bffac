/*
 * Plays the reveal sequence for accessories drawn from a gacha, one item after another, then hands
 * off to the GachaResult scene. Setup loads a texture for each entry in GameDataManager.gachaAcce,
 * builds GachaEffAcceData records, and records the highest rarity and how many items have rarity 3
 * or more. It then preloads an effect bundle list and starts IE_StartGachaEffect for one item or
 * IE_StartGachaEffect10 for several. That coroutine layers effects chosen by rarity tier (below 3,
 * 3 to 4, 5 and up), fills the result UI and sets isEffectEnd, after which a tap or a timeout
 * calls EffectEnd. EffectEnd is the shared hub: it stops the stored coroutine and either starts
 * IE_NextGachaEffect for the next item or loads the result scene, which the skip button and double
 * tap also load directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaAcceResultEffectSceneState : MonoBehaviour
{
    //--------------------------------------------
    [Header("----- 出現ガチャ表示関連 -----")]
    public UIWidget viewGroup;
    //--------------------------------------------
    public GameObject imgNewIcon;
    /// <summary>
    /// SetupGachaDataUI indexes this list by rarity, so it needs at least as many entries as the
    /// highest rarity shown or the activation loop throws.
    /// </summary>
    public List<GameObject> imgStars;
    public UIGrid starGrid;
    public UISprite imgElement;
    public UILabel lblNameAcce;
    public UITexture unitTexture;
    public Animation animStart;
    public UIButton tapWindow;
    //--------------------------------------------
    [Header("----- エフェクト関連 -----")]
    public Transform effectGroup;
    /// <summary>
    /// One of these four cameras is enabled per run: the single-item path picks by acce_rare_max
    /// tier, and the multi-item path always enables camera10Ren.
    /// </summary>
    public GameObject cameraNormal;
    public GameObject cameraRare;
    public GameObject cameraHiRare;
    public GameObject camera10Ren;
    /// <summary>
    /// Activated by both start coroutines only after their 0.1 second warm-up step, so skipping is
    /// not offered while assets are still being set up.
    /// </summary>
    public GameObject skipButton;

    //--------------------------------------------
    private GameObject eff10_elebg;
    /// <summary>
    /// Handles to live effect instances, kept so later steps can fade, reset or replace them;
    /// IE_NextGachaEffect reads eff10_eleFire02, eff10_bgShine and eff10_shineLine02, which
    /// IE_StartGachaEffect10 assigns first.
    /// </summary>
    private GameObject eff10_eleSmoke;
    private GameObject eff10_eleFire02;
    private GameObject eff10_bgShine;
    private GameObject eff10_shineLine02;
    private GameObject eff10_kirakira;
    //--------------------------------------------
    private GameDataManager gdm;
    private int stepCount;

    /// <summary>
    /// Filled inside the asset bundle callback in the same order as gdm.gachaAcce and indexed by
    /// gacha_eff_step; it stays empty until that callback succeeds.
    /// </summary>
    private List<GachaEffAcceData> gachaEffDatas;
    //--------------------------------------------
    private bool isEffectEnd;

    //--------------------------------------------
    private int gacha_eff_step = 0;
    private int acce_element;
    /// <summary>
    /// Rarity of the item currently on screen, refreshed from gachaEffDatas each time a step
    /// starts.
    /// </summary>
    private int acce_rarity = 0;
    /// <summary>
    /// Highest rarity across the whole draw. It starts at 0, so any positive rarity raises it; with
    /// rarities 2, 5 and 3 it ends at 5.
    /// </summary>
    private int acce_rare_max = 0;
    /// <summary>
    /// Number of items with rarity 3 or more, capped at 10; twelve such items still give 10, and
    /// rarities 2, 5 and 3 give 2.
    /// </summary>
    private int acce_rare_count = 0;

    //--------------------------------------------
    private int old_element_type = -1;
    private int old_bgShine_type = -1;
    private int old_shineLine02_type = -1;

    //--------------------------------------------
    private float delay2Clicks = 0.2f;
    private float lastClickTime;
    /// <summary>
    /// Set by IE_ShowAcceUI once the result UI animation starts; IE_StartGachaEffect10 polls it
    /// before allowing the tap to advance.
    /// </summary>
    private bool eff10_showUI = false;
    private bool eff10_effEnd = false;

    //--------------------------------------------
    private Coroutine playCoroutine;
    /// <summary>
    /// Effect bundle names preloaded through ConstructToBundleLoad before the single-item sequence
    /// starts; any name IE_StartGachaEffect passes to CreateBishamonEffect must also appear here.
    /// </summary>
    private List<string> otherEffectNames = new List<string>() {
        "egac1011",
        "egac1012",
        "egac1071",
        "egac1321",
        "egac1331",
        "egac1341",
        "egac1051",
        "egac1052",
        "egac1081",
        "egac1082",
        "egac1101",
        "egac1102",
        "egac1103",
        "egac1104",
        "egac1105",
        "egac1106",
        "egac1107",
        "egac1141",
        "egac1142",
        "egac1143",
        "egac1144",
        "egac1145",
        "egac1146",
        "egac1147",
        "egac1161",
        "egac1162",
        "egac1181",
        "egac1182",
        "egac1183",
        "egac1201",
        "egac1221",
        "egac1241",
        "egac1242",
        "egac1261",
        "egac1262",
        "egac1281",
        "egac1282",
        "egac1283",
        "egac1301"
    };
    /// <summary>
    /// Preload list for the multi-item path, including the _02 variants that IE_StartGachaEffect10
    /// builds by appending a suffix to base names.
    /// </summary>
    private List<string> otherEffectNames10 = new List<string>() {
        "egac1011",
        "egac1012",
        "egac1071",
        "egac1321",
        "egac1331",
        "egac1341",
        "egac1061",
        "egac1062",
        "egac1091",
        "egac1092",
        "egac1111",
        "egac1112",
        "egac1113",
        "egac1114",
        "egac1115",
        "egac1116",
        "egac1117",
        "egac1151",
        "egac1152",
        "egac1153",
        "egac1154",
        "egac1155",
        "egac1156",
        "egac1157",
        "egac1151_02",
        "egac1152_02",
        "egac1153_02",
        "egac1154_02",
        "egac1155_02",
        "egac1156_02",
        "egac1157_02",
        "egac1171",
        "egac1172",
        "egac1171_02",
        "egac1172_02",
        "egac1191",
        "egac1192",
        "egac1193",
        "egac1211",
        "egac1231",
        "egac1250",
        "egac1271",
        "egac1272",
        "egac1291",
        "egac1292",
        "egac1293",
        "egac1291_02",
        "egac1292_02",
        "egac1293_02",
        "egac1311",
        "egac1311_02"
    };
    //--------------------------------------------
    // Use this for initialization
    void Start()
    {
        // Setup returns right away; the visible sequence only begins once the asset bundle and
        // effect loads call back.
        this.Setup();
        // Hides the shared header and footer for the length of the presentation, and sets the
        // system Aisac volume to 0.9 for this screen.
        HeaderFooterManager.Instance.DisplayHf(false);
        SoundManager.Instance.ChangeSystemAisac("mypage", "Volume", 0.9f);
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Display snapshot of one drawn accessory, built from master data in Setup; element is always
    /// set to 0 there.
    /// </summary>
    public class GachaEffAcceData {
        public Texture mainTexture;
        public string name;
        public int element;
        public int rare;
        public bool isNew;
    }

    /// <summary>
    /// Pushes one record into the result widgets. For rare 3 with five star objects, indices 0 to 2
    /// are turned on and 3 to 4 off; repositionNow then makes the grid lay out only the active
    /// stars.
    /// </summary>
    private void SetupGachaDataUI(GachaEffAcceData data)
    {
        this.unitTexture.mainTexture = data.mainTexture;
        this.lblNameAcce.text = data.name;
        this.imgNewIcon.gameObject.SetActive(data.isNew);
        for (int i=0;i<data.rare;i++)
        {
            this.imgStars[i].SetActive(true);
        }
        for (int i = data.rare; i < this.imgStars.Count; i++)
        {
            this.imgStars[i].SetActive(false);
        }
        // Without this flag the grid keeps the old spacing after stars are switched on or off.
        this.starGrid.repositionNow = true;
    }

    /// <summary>
    /// Starts the load chain: texture bundles, then the matching effect bundle list, then the start
    /// coroutine. When gachaAcce is empty nothing is loaded and no coroutine starts.
    /// </summary>
    private void Setup()
    {
        this.gdm = GameDataManager.Instance;
        this.gacha_eff_step = 0;

        // The result UI starts fully transparent; IE_NextGachaEffect later fades this same alpha
        // to 0 between items.
        this.viewGroup.alpha = 0.0f;

        this.gachaEffDatas = new List<GachaEffAcceData>();
        // ConnectingManager is drawn here and destroyed either in the load failure branch or after
        // the warm-up step of either start coroutine.
        ConnectingManager.Instance.Draw();

        if (this.gdm.gachaAcce.Count > 0)
        {
            string[] strAcceArray = new string[this.gdm.gachaAcce.Count];
            for (int i = 0; i < this.gdm.gachaAcce.Count; ++i)
            {
                ResUserAccessory acceData = this.gdm.gachaAcce[i];
                // D3 pads the id to at least three digits: id 7 gives Images/Accessory/mg_007,
                // while id 1234 stays mg_1234.
                strAcceArray[i] = "Images/Accessory/mg_" + acceData.accessory_id.ToString("D3");
            }
            
            // All paths load as one batch, and the callback runs once for the whole set rather
            // than once per item.
            AssetBundleManager.Instance.LoadAssetBundle(strAcceArray,
                                                        (bool _isSuccess, string _error) =>
                                                        {
                                                            if (_isSuccess)
                                                            {
                                                                for (int i = 0; i < this.gdm.gachaAcce.Count; ++i)
                                                                {
                                                                    ResUserAccessory acceData = this.gdm.gachaAcce[i];
                                                                    MasterAccessory.Param accessoryParam = MasterDataManager.Instance.GetAccessory(acceData.accessory_id);
                                                                    string acceName = "mg_" + acceData.accessory_id.ToString("D3");
                                                                    // The same index i pairs each bundle path with its
                                                                    // asset name, so the texture order matches
                                                                    // gachaAcce.
                                                                    Texture mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(strAcceArray[i], acceName);
                                                                    var data = new GachaEffAcceData();
                                                                    data.mainTexture = mainTexture;
                                                                    data.name = accessoryParam.name;
                                                                    data.rare = accessoryParam.rarity;
                                                                    data.element = 0;
                                                                    data.isNew = acceData.isNew;

                                                                    // Both draw-wide counters are accumulated here,
                                                                    // before any coroutine reads them to choose cameras
                                                                    // and effect tiers.
                                                                    if (this.acce_rare_max < accessoryParam.rarity) {
                                                                        this.acce_rare_max = accessoryParam.rarity;
                                                                    }
                                                                    if (accessoryParam.rarity >= 3)
                                                                    {
                                                                        this.acce_rare_count++;
                                                                        if (this.acce_rare_count > 10) {
                                                                            this.acce_rare_count = 10;
                                                                        }
                                                                    }

                                                                    this.gachaEffDatas.Add(data);
                                                                }

                                                                // More than one record selects the multi-item
                                                                // sequence and its effect list; exactly one selects
                                                                // the single-item sequence.
                                                                if (this.gachaEffDatas.Count > 1)
                                                                {
                                                                    // The coroutine starts only after the effect bundles
                                                                    // finish loading, and its handle is stored so
                                                                    // EffectEnd can stop it.
                                                                    EffectManager.Instance.ConstructToBundleLoad(this.otherEffectNames10, () =>
                                                                    {
                                                                        this.playCoroutine = this.StartCoroutine(this.IE_StartGachaEffect10());
                                                                    });
                                                                }
                                                                else
                                                                {
                                                                    EffectManager.Instance.ConstructToBundleLoad(this.otherEffectNames, () =>
                                                                    {
                                                                        this.playCoroutine = this.StartCoroutine(this.IE_StartGachaEffect());
                                                                    });
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // On failure the error is logged and the connecting
                                                                // display removed, but no effect coroutine starts
                                                                // and the skip button stays inactive.
                                                                Debug.Log("ロード失敗 : " + _error);
                                                                ConnectingManager.Instance.Destroy();
                                                            }
                                                        }
                                                        );
        }
    }

    /// <summary>
    /// Single-item sequence: warm-up, camera choice, one layered effect stack for item 0, then a
    /// tap window. Roughly 15 seconds of effects, then 8 seconds in which a tap advances before
    /// EffectEnd is called anyway.
    /// </summary>
    private IEnumerator IE_StartGachaEffect()
    {
        this.isEffectEnd = false;
        {
            // A hidden egac1011 instance is created and destroyed after 0.1 seconds, before
            // anything visible is created.
            var dummy = EffectManager.Instance.CreateBishamonEffect("egac1011", new Vector3(0.0f, 0.0f, 0.0f), this.effectGroup);
            dummy.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            GameObject.Destroy(dummy);
            this.skipButton.SetActive(true);
        }
        ConnectingManager.Instance.Destroy();
        // With one item acce_rare_max equals its rarity: 2 enables the normal camera, 4 the rare
        // camera, and 5 or more the high-rare camera.
        if (this.acce_rare_max < 3)
        {
            this.cameraNormal.SetActive(true);
        }
        else if (this.acce_rare_max < 5)
        {
            this.cameraRare.SetActive(true);
        }
        else
        {
            this.cameraHiRare.SetActive(true);
        }
        // Waits one frame after enabling the camera before the effect layers are created.
        yield return null;

        Debug.Log("++ effect start!!");
        {
            // gacha_eff_step is still 0 here, so the first record is always shown.
            GachaEffAcceData data = this.gachaEffDatas[this.gacha_eff_step];
            this.acce_rarity = data.rare;

            //--------
            int eff_bg_type = this.acce_rarity < 3 ? 0 : 1; //0:ノーマル 1:青星

            //--------
            int eff_element_type = 0; //全て同じにする予定 0:ノーマル 1:火 2:水 3:木 4:光 5:闇は全キャラ

            //--------
            int eff_kamabg_type = (this.acce_rarity < 5) ? 0 : 1; //0:下部黒満月 1:下部レインボー満月

            //0:ノーマル 1:レインボー
            int eff_rainbowFire_type = (this.acce_rarity < 3) ? 0 : 1;

            //--------
            int eff_bgShine_type = (this.acce_rarity < 5) ? 0 : 1; //0:ノーマル 1:月の中心青星
            // Worked tiers for rarity 4: bg 1, kamabg 0, rainbowFire 1, bgShine 0, kama 1,
            // shineBall 1, shineLine01 1, shineLine02 1, kirakira on, hirare off.
            int eff_kama_type = (this.acce_rarity < 3) ? 0 : ((this.acce_rarity < 5) ? 1 : 2); //0:ノーマル 1:キラキラ 2:月=青星
            int eff_shineBall_type = (this.acce_rarity < 3) ? 0 : 1; //0:ノーマル 1:キラキラ
            int eff_shineLine01_type = (this.acce_rarity < 3) ? 0 : 1;

            //0:ノーマル 1:キラキラ 2:月=青星
            int eff_shineLine02_type = (this.acce_rarity < 3) ? 0 : ((this.acce_rarity < 5) ? 1 : 2);

            bool eff_kirakira_flag = this.acce_rarity < 3 ? false : true;
            bool eff_hirare_flag = this.acce_rarity < 5 ? false : true;

            //--------
            this.SetupGachaDataUI(data);

            // gacha01_02 always plays here; for rarity 5 or more IE_PlaySE_rare adds a second
            // sound about 180 frames later.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("gacha01_02", false);
            if (this.acce_rarity >= 5)
            {
                this.StartCoroutine(this.IE_PlaySE_rare());
            }
            else if (this.acce_rarity >= 3)
            {
                this.StartCoroutine(this.IE_PlaySE_Kira());
            }

            var bgNames = new string[] { "egac1011", "egac1012" };
            // Layers are created at decreasing z, from 0 down to -0.02, so each one gets its own
            // depth under effectGroup; egac1201 and egac1221 share -0.01.
            EffectManager.Instance.CreateBishamonEffect(bgNames[eff_bg_type], new Vector3(0.0f, 0.0f, 0.0f), this.effectGroup);

            var kamabg = new string[] { "egac1051", "egac1052" };
            EffectManager.Instance.CreateBishamonEffect(kamabg[eff_kamabg_type], new Vector3(0.0f, 0.0f, -0.002f), this.effectGroup);

            EffectManager.Instance.CreateBishamonEffect("egac1071", new Vector3(0.0f, 0.0f, -0.003f), this.effectGroup);

            var rainbowFireNames = new string[] { "egac1081", "egac1082" };
            EffectManager.Instance.CreateBishamonEffect(rainbowFireNames[eff_rainbowFire_type], new Vector3(0.0f, 0.0f, -0.004f), this.effectGroup);

            var eleFire01Names = new string[] { "egac1101", "egac1102", "egac1103", "egac1104", "egac1105", "egac1106", "egac1107" };
            // eff_element_type is always 0, so only the first name in each element array is ever
            // used here.
            EffectManager.Instance.CreateBishamonEffect(eleFire01Names[eff_element_type], new Vector3(0.0f, 0.0f, -0.005f), this.effectGroup);

            var eleFire02Names = new string[] { "egac1141", "egac1142", "egac1143", "egac1144", "egac1145", "egac1146", "egac1147" };
            EffectManager.Instance.CreateBishamonEffect(eleFire02Names[eff_element_type], new Vector3(0.0f, 0.0f, -0.007f), this.effectGroup);

            var bgShineNames = new string[] { "egac1161", "egac1162" };
            EffectManager.Instance.CreateBishamonEffect(bgShineNames[eff_bgShine_type], new Vector3(0.0f, 0.0f, -0.008f), this.effectGroup);

            var kamaNames = new string[] { "egac1181", "egac1182", "egac1183" };
            EffectManager.Instance.CreateBishamonEffect(kamaNames[eff_kama_type], new Vector3(0.0f, 0.0f, -0.009f), this.effectGroup);

            EffectManager.Instance.CreateBishamonEffect("egac1201", new Vector3(0.0f, 0.0f, -0.01f), this.effectGroup);
            EffectManager.Instance.CreateBishamonEffect("egac1221", new Vector3(0.0f, 0.0f, -0.01f), this.effectGroup);

            var shineBallNames = new string[] { "egac1241", "egac1242" };
            EffectManager.Instance.CreateBishamonEffect(shineBallNames[eff_shineBall_type], new Vector3(0.0f, 0.0f, -0.012f), this.effectGroup);

            var shineLine01Names = new string[] { "egac1261", "egac1262" };
            EffectManager.Instance.CreateBishamonEffect(shineLine01Names[eff_shineLine01_type], new Vector3(0.0f, 0.0f, -0.015f), this.effectGroup);

            var shineLine02Names = new string[] { "egac1281", "egac1282", "egac1283" };
            EffectManager.Instance.CreateBishamonEffect(shineLine02Names[eff_shineLine02_type], new Vector3(0.0f, 0.0f, -0.016f), this.effectGroup);

            if (eff_kirakira_flag)
            {
                EffectManager.Instance.CreateBishamonEffect("egac1301", new Vector3(0.0f, 0.0f, -0.017f), this.effectGroup);
            }

            //--------
            if (eff_hirare_flag)
            {
                EffectManager.Instance.CreateBishamonEffect("egac1331", new Vector3(0.2f, 0.0f, -0.019f), this.effectGroup);
                EffectManager.Instance.CreateBishamonEffect("egac1341", new Vector3(0.1f, 0.15f, -0.02f), this.effectGroup);
            }

            //--------
            this.StartCoroutine(IE_ShowAcceUI(false, false));
            // IE_ShowAcceUI waits 14 seconds, so the UI animation starts about 1 second before
            // this wait ends and the tap window opens.
            yield return new WaitForSeconds(15); //15秒待機
        }

        // From here a tap reaches EffectEnd through OnTapWindow; EffectEnd stops this coroutine,
        // so the 8 second wait below is cut short.
        this.isEffectEnd = true;
        Debug.Log("++ effect end");

        yield return new WaitForSeconds(8f);
        // Cleared before calling EffectEnd so a tap arriving during the hand-off cannot trigger
        // EffectEnd a second time.
        this.isEffectEnd = false;
        this.EffectEnd();
    }

    /// <summary>
    /// Starts the result UI animation after a delay: 30 frames when isDelay is set, otherwise 14
    /// seconds for a single item or 16 seconds for the multi-item opener.
    /// </summary>
    private IEnumerator IE_ShowAcceUI(bool isDelay, bool isTen)
    {
        if (isDelay)
        {
            for (int i = 0; i < 30; i++) { yield return null; }
        }
        else
        {
            if (!isTen)
            {
                yield return new WaitForSeconds(14);
            }
            else
            {
                yield return new WaitForSeconds(16);
            }
        }

        Debug.Log("++ IE_ShowAcceUI");
        SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("eroop01_01", false);

        this.eff10_showUI = true;
        this.animStart.Play();
    }

    /// <summary>
    /// Multi-item opener. It uses the same warm-up and layering as the single path, but the stack
    /// is sized from the whole draw and the handles that IE_NextGachaEffect later fades are kept.
    /// </summary>
    private IEnumerator IE_StartGachaEffect10()
    {
        this.isEffectEnd = false;
        {
            var dummy = EffectManager.Instance.CreateBishamonEffect("egac1011", new Vector3(0.0f, 0.0f, 0.0f), this.effectGroup);
            dummy.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            GameObject.Destroy(dummy);
            this.skipButton.SetActive(true);
        }
        ConnectingManager.Instance.Destroy();

        this.camera10Ren.SetActive(true);
        yield return null;

        Debug.Log("++ effect start!! 10連");
        {
            GachaAcceResultEffectSceneState.GachaEffAcceData data = this.gachaEffDatas[this.gacha_eff_step];
            this.acce_rarity = data.rare;

            //--------
            int eff_bg_type = this.acce_rare_max < 3 ? 0 : 1; //0:ノーマル 1:青星
            
            //--------
            int eff_element_type = 0;  //0:ノーマル 1:火 2:水 3:木 4:光 5:闇は全キャラ

            //--------
            int eff_kamabg_type = this.acce_rare_max < 5 ? 0 : 1; //0:下部黒満月 1:下部レインボー満月

            int eff_rainbowFire_type = (this.acce_rare_max < 3) ? 0 : 1; //0:ノーマル 1:レインボー

            //--------
            int eff_bgShine_type = (this.acce_rarity < 5) ? 0 : 1; //0:ノーマル 1:月の中心青星
            int eff_kama_type = (this.acce_rare_max < 3) ? 0 : ((this.acce_rare_max < 5) ? 1 : 2); //0:ノーマル 1:キラキラ 2:月=青星

            // Holds the capped rarity-3 count; the ball layer created below is the fixed egac1250
            // whatever this value is.
            int eff_shineBall_type = this.acce_rare_count;
            
            int eff_shineLine01_type = (this.acce_rare_max < 3) ? 0 : 1;

            //0:ノーマル 1:キラキラ 2:月=青星
            int eff_shineLine02_type = (this.acce_rarity < 3) ? 0 : ((this.acce_rarity < 5) ? 1 : 2);

            bool eff_kirakira_flag = this.acce_rarity < 3 ? false : true;

            bool eff_hirare_flag = this.acce_rare_max < 5 ? false : true;

            //--------
            this.SetupGachaDataUI(data);

            // Rarity 3 or more anywhere in the draw switches the opening sound from gacha01_02 to
            // gacha02_02.
            if (this.acce_rare_max >= 5)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("gacha02_02", false);
                this.StartCoroutine(this.IE_PlaySE_rare());
            }
            else if (this.acce_rare_max >= 3)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("gacha02_02", false);
                this.StartCoroutine(this.IE_PlaySE_Kira());
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayEventSe("gacha01_02", false);
            }

            var bgNames = new string[] { "egac1011", "egac1012" };
            EffectManager.Instance.CreateBishamonEffect(bgNames[eff_bg_type], new Vector3(0.0f, 0.0f, 0.0f), this.effectGroup);

            var kamaBgNames = new string[] { "egac1061", "egac1062" };
            EffectManager.Instance.CreateBishamonEffect(kamaBgNames[eff_kamabg_type], new Vector3(0.0f, 0.0f, -0.002f), this.effectGroup);

            EffectManager.Instance.CreateBishamonEffect("egac1071", new Vector3(0.0f, 0.0f, -0.003f), this.effectGroup);

            var rainbowFireNames = new string[] { "egac1091", "egac1092" };
            EffectManager.Instance.CreateBishamonEffect(rainbowFireNames[eff_rainbowFire_type], new Vector3(0.0f, 0.0f, -0.004f), this.effectGroup);

            var eleFire01Names = new string[] { "egac1111", "egac1112", "egac1113", "egac1114", "egac1115", "egac1116", "egac1117" };
            EffectManager.Instance.CreateBishamonEffect(eleFire01Names[eff_element_type], new Vector3(0.0f, 0.0f, -0.005f), this.effectGroup);

            var eleFire02Names = new string[] { "egac1151", "egac1152", "egac1153", "egac1154", "egac1155", "egac1156", "egac1157" };
            // Stored with the _02 suffix appended; IE_NextGachaEffect reads this field, along with
            // eff10_bgShine and eff10_shineLine02, to fade the layer out.
            eff10_eleFire02 = EffectManager.Instance.CreateBishamonEffect(eleFire02Names[eff_element_type] + "_02", new Vector3(0.0f, 0.0f, -0.007f), this.effectGroup);

            var bgShineNames = new string[] { "egac1171", "egac1172" };
            eff10_bgShine = EffectManager.Instance.CreateBishamonEffect(bgShineNames[eff_bgShine_type] + "_02", new Vector3(0.0f, 0.0f, -0.008f), this.effectGroup);

            var kamaNames = new string[] { "egac1191", "egac1192", "egac1193" };
            EffectManager.Instance.CreateBishamonEffect(kamaNames[eff_kama_type], new Vector3(0.0f, 0.0f, -0.009f), this.effectGroup);

            EffectManager.Instance.CreateBishamonEffect("egac1211", new Vector3(0.0f, 0.0f, -0.01f), this.effectGroup);
            EffectManager.Instance.CreateBishamonEffect("egac1231", new Vector3(0.0f, 0.0f, -0.011f), this.effectGroup);

            EffectManager.Instance.CreateBishamonEffect("egac1250", new Vector3(0.0f, 0.0f, -0.012f), this.effectGroup);

            var shineLine01Names = new string[] { "egac1271", "egac1272" };
            EffectManager.Instance.CreateBishamonEffect(shineLine01Names[eff_shineLine01_type], new Vector3(0.0f, 0.0f, -0.015f), this.effectGroup);

            var shineLine02Names = new string[] { "egac1291", "egac1292", "egac1293" };
            eff10_shineLine02 = EffectManager.Instance.CreateBishamonEffect(shineLine02Names[eff_shineLine02_type] + "_02", new Vector3(0.0f, 0.0f, -0.016f), this.effectGroup);

            if (eff_kirakira_flag)
            {
                // Assigned only when the first item has rarity 3 or more; otherwise it stays null
                // and the fade loop in IE_NextGachaEffect skips it.
                eff10_kirakira = EffectManager.Instance.CreateBishamonEffect("egac1311_02", new Vector3(0.0f, 0.0f, -0.017f), this.effectGroup);
            }

            //--------
            if (eff_hirare_flag)
            {
                EffectManager.Instance.CreateBishamonEffect("egac1331", new Vector3(0.2f, 0.0f, -0.019f), this.effectGroup);
                EffectManager.Instance.CreateBishamonEffect("egac1341", new Vector3(0.1f, 0.15f, -0.02f), this.effectGroup);
            }

            //--------
            this.StartCoroutine(IE_ShowAcceUI(false, true));

            // Records the element type now on screen, which the element helpers compare against to
            // decide between creating and resetting.
            this.old_element_type = eff_element_type;
            yield return new WaitForSeconds(15);
        }

        // IE_ShowAcceUI waits 16 seconds but this coroutine only 15, so the poll holds the tap
        // window closed until the UI animation has started.
        while(!eff10_showUI) { 
            yield return new WaitForSeconds(0.1f);
        }

        this.isEffectEnd = true;
        Debug.Log("++ effect end");

        yield return new WaitForSeconds(8f);
        this.isEffectEnd = false;
        this.EffectEnd();
    }

    private IEnumerator IE_PlaySE_Kira()
    {
        for (int i = 0; i < 400; i++)
        {
            yield return null;
        }
    }
    /// <summary>
    /// Frame-counted delay, so real time varies with frame rate: 180 frames is about 3 seconds at
    /// 60 fps.
    /// </summary>
    private IEnumerator IE_PlaySE_rare()
    {
        for (int i = 0; i < 180; i++)
        {
            yield return null;
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBtlSe("gacha03_02");
    }

    /// <summary>
    /// Decides before the wait whether the type changed since old_element_type. A new background
    /// instance is created for a new type; otherwise the existing one has its alpha restored to 1
    /// and is restarted.
    /// </summary>
    private IEnumerator IE_EffectEleBg(int element_type, bool isDelay)
    {
        bool isCreate = (this.old_element_type == element_type) ? false : true;
        if (isDelay)
        {
            yield return null;
        }
        else
        {
            for (int i = 0; i < 270; i++) { yield return null; }
        }
        Debug.Log("++ IE_EffectEleBg");

        if (isCreate)
        {
            var bgNames = new string[] { "egac1041", "egac1042", "egac1043", "egac1044", "egac1045", "egac1046", "egac1047" };
            this.eff10_elebg = EffectManager.Instance.CreateBishamonEffect(bgNames[element_type], new Vector3(0.0f, 0.0f, -0.001f), this.effectGroup);
        }
        else
        {
            BishamonEffect be = this.eff10_elebg.GetComponent<BishamonEffect>();
            be.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1f);
            be.ResetEffect();
        }
    }
    /// <summary>
    /// Same create-or-reset rule as the background helper, but it waits 50 or 320 frames and
    /// manages the smoke handle.
    /// </summary>
    private IEnumerator IE_EffectEleSmoke(int element_type, bool isDelay)
    {
        bool isCreate = (this.old_element_type == element_type) ? false : true;
        if (isDelay)
        {
            for (int i = 0; i < 50; i++) { yield return null; }
        }
        else
        {
            for (int i = 0; i < 320; i++) { yield return null; }
        }
        Debug.Log("++ IE_EffectEleSmoke");

        if (isCreate)
        {
            var eleSmokeNames = new string[] { "egac1131", "egac1132", "egac1133", "egac1134", "egac1135", "egac1136", "egac1137" };
            this.eff10_eleSmoke = EffectManager.Instance.CreateBishamonEffect(eleSmokeNames[element_type], new Vector3(0.0f, 0.0f, -0.006f), this.effectGroup);
        }
        else
        {
            BishamonEffect be = this.eff10_eleSmoke.GetComponent<BishamonEffect>();
            be.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1f);
            be.ResetEffect();
        }
    }
    /// <summary>
    /// Unlike the other helpers, it does not wait at all when isDelay is false.
    /// </summary>
    private IEnumerator IE_EffectEleFire02(int element_type, bool isDelay)
    {
        bool isCreate = (this.old_element_type == element_type) ? false : true;
        if (isDelay)
        {
            for (int i = 0; i < 50; i++) { yield return null; }
        }

        this.eff10_effEnd = true;
        Debug.Log("++ IE_EffectEleFire02");

        if (isCreate)
        {
            var eleFire02Names = new string[] { "egac1151", "egac1152", "egac1153", "egac1154", "egac1155", "egac1156", "egac1157" };
            this.eff10_eleFire02 = EffectManager.Instance.CreateBishamonEffect(eleFire02Names[element_type]+ "_02", new Vector3(0.0f, 0.0f, -0.007f), this.effectGroup);
        }
        else
        {
            BishamonEffect be = this.eff10_eleFire02.GetComponent<BishamonEffect>();
            be.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1f);
            be.ResetEffect();
        }
    }
    /// <summary>
    /// Compares against old_bgShine_type, and writes it at the end, so a second call with the same
    /// type reuses and resets the existing shine.
    /// </summary>
    private IEnumerator IE_EffectBgShine(int bgShine_type, bool isDelay)
    {
        bool isCreate = (this.old_bgShine_type == bgShine_type) ? false : true;
        if (isDelay)
        {
            for (int i = 0; i < 40; i++) { yield return null; }
        }
        else
        {
            for (int i = 0; i < 310; i++) { yield return null; }
        }
        Debug.Log("++ IE_EffectBgShine");

        if (isCreate)
        {
            var bgShine02Names = new string[] { "egac1171", "egac1172" };
            this.eff10_bgShine = EffectManager.Instance.CreateBishamonEffect(bgShine02Names[bgShine_type], new Vector3(0.0f, 0.0f, -0.008f), this.effectGroup);
        }
        else
        {
            BishamonEffect be = this.eff10_bgShine.GetComponent<BishamonEffect>();
            be.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1f);
            be.ResetEffect();
        }
        this.old_bgShine_type = bgShine_type;
    }
    /// <summary>
    /// Follows the same create-or-reset pattern, keyed on old_shineLine02_type, which it updates
    /// after acting.
    /// </summary>
    private IEnumerator IE_EffectShineLine02(int shineLine02_type, bool isDelay)
    {
        bool isCreate = (this.old_shineLine02_type == shineLine02_type) ? false : true;
        if (isDelay)
        {
            for (int i = 0; i < 30; i++) { yield return null; }
        }
        else
        {
            for (int i = 0; i < 300; i++) { yield return null; }
        }
        Debug.Log("++ IE_EffectShineLine02");

        if (isCreate)
        {
            var shineLine02Names = new string[] { "egac1291", "egac1292", "egac1293" };
            this.eff10_shineLine02 = EffectManager.Instance.CreateBishamonEffect(shineLine02Names[shineLine02_type], new Vector3(0.0f, 0.0f, -0.016f), this.effectGroup);
        }
        else
        {
            BishamonEffect be = this.eff10_shineLine02.GetComponent<BishamonEffect>();
            be.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1f);
            be.ResetEffect();
        }
        this.old_shineLine02_type = shineLine02_type;
    }
    /// <summary>
    /// Chooses between creating and resetting based on whether eff10_kirakira is null rather than
    /// on a stored type.
    /// </summary>
    private IEnumerator IE_EffectKirakira(bool isDelay)
    {
        if (isDelay)
        {
            for (int i = 0; i < 60; i++) { yield return null; }
        }
        else
        {
            for (int i = 0; i < 330; i++) { yield return null; }
        }
        Debug.Log("++ IE_EffectKirakira");

        if (eff10_kirakira == null)
        {
            eff10_kirakira = EffectManager.Instance.CreateBishamonEffect("egac1311", new Vector3(0.0f, 0.0f, -0.017f), this.effectGroup);

        }
        else
        {
            BishamonEffect be = this.eff10_kirakira.GetComponent<BishamonEffect>();
            be.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1f);
            be.ResetEffect();
        }
    }

    /// <summary>
    /// Advances to the next item. It fades the per-item layers and UI out over 15 frames, swaps in
    /// the new record and fresh per-item effects, replays the UI animation after 30 frames, and
    /// opens the tap window about 3.3 seconds later.
    /// </summary>
    private IEnumerator IE_NextGachaEffect()
    {
        this.isEffectEnd = false;
        // Incremented before indexing. EffectEnd starts this only while gacha_eff_step is below
        // Count - 1, so with 3 items the steps go 0, 1, 2 and then the scene loads.
        this.gacha_eff_step++;
        GachaAcceResultEffectSceneState.GachaEffAcceData data = this.gachaEffDatas[this.gacha_eff_step];
        this.acce_rarity = data.rare;

        //--------
        int eff_element_type = 0; //0:ノーマル 1:火 2:水 3:木 4:光 5:闇は全キャラ

        //--------
        int eff_bgShine = (this.acce_rarity < 5) ? 0 : 1; //0:ノーマル 1:月の中心青星
        int eff_shineLine02 = (this.acce_rarity < 3) ? 0 : ((this.acce_rarity < 5) ? 1 : 2); //0:ノーマル 1:キラキラ 2:月=青星

        //--------
        bool eff_kirakira_flag = this.acce_rarity < 3 ? false : true;

        //--------
        var be_eleFire02 = this.eff10_eleFire02.GetComponent<BishamonEffect>();
        var be_bgShine = this.eff10_bgShine.GetComponent<BishamonEffect>();
        var be_shineLine02 = this.eff10_shineLine02.GetComponent<BishamonEffect>();

        //--------
        for (int i = 0; i < 15; i++)
        {
            // Linear fade: the first frame gives alpha 1/15, leaving opacity at about 0.933, and
            // the fifteenth frame gives opacity 0.
            float alpha = (i + 1) / 15.0f;
            this.viewGroup.alpha = 1.0f - alpha;
            be_eleFire02.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1.0f - alpha);
            be_bgShine.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1.0f - alpha);
            be_shineLine02.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1.0f - alpha);

            //-----
            if (this.eff10_kirakira != null)
            {
                var be_kirakira = this.eff10_kirakira.GetComponent<BishamonEffect>();
                be_kirakira.ColorScale = new Vector4(1.0f, 1.0f, 1.0f, 1.0f - alpha);
            }

            yield return null;
        }

        //---------
        this.SetupGachaDataUI(data);

        var eleFire02Names8 = new string[] { "egac1151", "egac1152", "egac1153", "egac1154", "egac1155", "egac1156", "egac1157" };
        // The fields are pointed at new instances, and the next item's fade acts on these rather
        // than the faded ones.
        this.eff10_eleFire02 = EffectManager.Instance.CreateBishamonEffect(eleFire02Names8[eff_element_type], new Vector3(0.0f, 0.0f, -0.007f), this.effectGroup);

        var bgShine02Names = new string[] { "egac1171", "egac1172" };
        this.eff10_bgShine = EffectManager.Instance.CreateBishamonEffect(bgShine02Names[eff_bgShine], new Vector3(0.0f, 0.0f, -0.008f), this.effectGroup);

        var shineLine02Names = new string[] { "egac1291", "egac1292", "egac1293" };
        this.eff10_shineLine02 = EffectManager.Instance.CreateBishamonEffect(shineLine02Names[eff_shineLine02], new Vector3(0.0f, 0.0f, -0.016f), this.effectGroup);

        // When the new item is below rarity 3 nothing is created, and eff10_kirakira keeps
        // pointing at the instance just faded to 0.
        if (eff_kirakira_flag) {
            this.eff10_kirakira = EffectManager.Instance.CreateBishamonEffect("egac1311", new Vector3(0.0f, 0.0f, -0.017f), this.effectGroup);
        }

        this.StartCoroutine(this.IE_ShowAcceUI(true, true));
        
        this.old_element_type = eff_element_type;

        //-----
        yield return new WaitForSeconds(0.8f);
        yield return new WaitForSeconds(2.5f);

        this.isEffectEnd = true;
        Debug.Log("++ effect end");

        // Auto-advance timeout: EffectEnd runs 9 seconds after the tap window opens unless a tap
        // gets there first.
        yield return new WaitForSeconds(9f);
        this.isEffectEnd = false;
        this.EffectEnd();
    }

    /// <summary>
    /// Central hand-off, reached from a timeout or a tap. For Count 3: step 0 or 1 starts the next
    /// item, step 2 loads the result scene. For Count 1 it always loads the scene.
    /// </summary>
    private void EffectEnd()
    {
        // Stopping the stored coroutine first keeps a pending timeout from calling EffectEnd again
        // after a tap has already advanced.
        if (this.playCoroutine != null)
        {
            this.StopCoroutine(this.playCoroutine);
            this.playCoroutine = null;
        }

        if (this.gachaEffDatas.Count > 1 && this.gacha_eff_step < (this.gachaEffDatas.Count-1))
        {
            this.playCoroutine = this.StartCoroutine(this.IE_NextGachaEffect());
        }
        else
        {
            SoundManager.Instance.StopEventSe();
            SceneControl.Load(SceneType.GachaResult, true);
        }
    }

    /// <summary>
    /// Leaves at once, whatever step is playing, after stopping the event sound.
    /// </summary>
    public void OnSkipButton()
    {
        SoundManager.Instance.StopEventSe();
        SceneControl.Load(SceneType.GachaResult, true);
    }
    //--------------------------------------------
    public void OnTapWindow()
    {
        // Ignored until a sequence opens the tap window. The flag is cleared before EffectEnd, so
        // repeated taps cannot advance twice.
        if (this.isEffectEnd)
        {
            Debug.Log("OnTapWindow");
            this.isEffectEnd = false;
            this.EffectEnd();
        }
    }
    /// <summary>
    /// Same exit as the skip button: stops event sounds and loads the result scene regardless of
    /// progress.
    /// </summary>
    public void OnDoubleTapWindow()
    {
        SoundManager.Instance.StopEventSe();
        SceneControl.Load(SceneType.GachaResult, true);
    }

    //--------------------------------------------
    public void OnClickCallback()
    {
        // A click within 0.2 seconds of the previous one starts no new check, but it still updates
        // lastClickTime below, which cancels the check started by the earlier click.
        if (Time.time - this.lastClickTime < this.delay2Clicks)
        {
        }
        else
        {
            this.StartCoroutine(this.IE_OnClickCoroutine());
        }

        this.lastClickTime = Time.time;
    }

    /// <summary>
    /// Single-tap check. For clicks at 1.00 and 1.15, the first check wakes at 1.20, sees 0.05 &lt;
    /// 0.2 and stops. A lone click at 1.00 wakes at 1.20, sees 0.2, and calls OnTapWindow.
    /// </summary>
    private IEnumerator IE_OnClickCoroutine()
    {
        yield return new WaitForSeconds(this.delay2Clicks);

        if (Time.time - this.lastClickTime < this.delay2Clicks)
        {
            yield break;
        }

        this.OnTapWindow();
    }
}

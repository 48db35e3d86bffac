/*
 * Holds one player's client-side state for the whole session in a single component that survives
 * scene loads. It keeps identity and tutorial values in PlayerPrefs, splits the server's player
 * snapshot into per-feature objects, and carries selection values from screen to screen. Awake
 * creates every per-feature container and then calls Load. After login, ConstructionPlayerInfo
 * must run before Construction, because Construction reads the playerInfo that the first call
 * stores. SetUpdateData and SetUpdateDataWithTown turn pending edits into request objects and give
 * SceneControl a callback that sends them and waits for every reply. LP, raid LP and BP each pair
 * a seconds-until-next-point count with one coroutine that adds a point when that wait runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;
using MsgPack;
using MsgPack.Serialization;

/// <summary>
/// ゲームデータマネージャクラス
/// </summary>
public class GameDataManager:SingletonMonoBehaviour<GameDataManager> {

	private const int FormationMax = 5;

	//---- データ保持用 -----
	/// <summary> アプリ強制アップデートバージョン番号 </summary>
	public int appVersionUpdate;
	/// <summary> アセットマニュフェスト強制アップデートバージョン番号 </summary>
	public int assetVersionUpdate;

	//---- プレイヤー情報 -----

    [Header("----- プレイヤー情報 -----")]

	[SerializeField]
	private uint userId; // プレイヤーID

	/// <summary>
	/// Save writes this field, the user ID, UUID, both tokens and the tutorial fields to
	/// PlayerPrefs under keys named like their properties, and Load reads them back, so a value
	/// only survives a restart once Save has run after it changed.
	/// </summary>
	[SerializeField]
	private string nickName; // ニックネーム

	[SerializeField]
	private string uuid; // 端末UUID

	[SerializeField]
	private string token; // トークン

    [SerializeField]
    private string refreshToken; // リフレッシュトークン

    /// <summary>
    /// Save persists this value under two keys, as a string in "TutorialGachaUnitId" and as an int
    /// in "TutorialGachaUnit". Load reads the string key first and later overwrites the field from
    /// the int key, so the int copy is the one that wins.
    /// </summary>
    [SerializeField]
    private int tutorialGachaUnitId; // チュートリアルガチャユニットID

    [SerializeField]
    private string tutorialInfo; // チュートリアル情報

	/// <summary>
	/// Stored as an int under "MainEventProgressId". Load defaults it to 0 when the key is absent.
	/// </summary>
	[SerializeField]
	private int mainEventProgressId; // メインイベント進捗ID

	/// <summary>
	/// Like the other wrappers here, this setter only changes the field in memory. Nothing is
	/// written to PlayerPrefs until Save is called.
	/// </summary>
	public uint UserId {
		get { return userId; }
		set { userId = value; }
	}

	public string NickName {
		get { return nickName; }
		set { nickName = value; }
	}

	public string UUID {
		get { return uuid; }
		set { uuid = value; }
	}

	public string Token {
		get { return token; }
		set { token = value; }
	}

	public string RefreshToken {
		get { return refreshToken; }
		set { refreshToken = value; }
	}

	public int TutorialGachaUnitId {
		get { return tutorialGachaUnitId; }
		set { tutorialGachaUnitId = value; }
	}

	public string TutorialInfo {
		get { return tutorialInfo; }
		set { tutorialInfo = value; }
	}

	public int MainEventProgressId {
		get { return mainEventProgressId; }
		set { mainEventProgressId = value; }
	}

    // プレイヤー情報
    public PlayerInfo playerInfo;
	// ユーザー情報
	public User user;
	// ユニット
	public UserUnit userUnit;
	// アクセサリー
	public UserAccessory userAccessory;
	// アイテム
	public ItemBox itemBox;
	// アビリティ
	public AbilityBox abilityBox;
	// アイテムフォーメーション
	public ItemFormation itemFormation;
	// ユニットパーティ構成
	public UnitFormation unitFormation;
	// ユニットスキル
	public MasteredSkillData masteredSkill;
	// アクセサリースキル
	public MasteredSkillData masteredAcceSkill;
	// アビリティ装着
	public SettingSkillData settingSkill;
    // アリーナアビリティ装着
    public SettingSkillData settingSkillArena;
	// アクセサリー装着
	public Dictionary<int, List<int>> equipData;
    // アリーナアクセサリー装着
    public Dictionary<int, List<int>> equipDataArena;
	// 球消し進行状態
	public SphereData sphereData;
	// アクセサリー球消し進行状態
	public AccessorySphereData accessorySphereData;
	// イベント進行状態
	public EventProgress progress;
	// ガイド解放状態
	public UserGuideData userGuide;
	// 実績進行状態
	public List<TrophyProgress> trophyList;
	// 開いたガチャリスト
	public List<byte> openGacha;
	// アリーナ情報
	public ArenaData arena;
	// ユーザーデイリーミッション情報
	public UserMission mission;
	// 冒険ログ情報
	public TrophyProgressData trophyProgress;
	// ログインボーナス情報
	public LoginBonusData loginBonus;
	// イベント開催情報
	public EventPeriodData eventPeriod;
	// 購入可能商品情報
	public BuyableShopData buyableShop;
	// 開放済みクエスト情報
	public EnterableQuestData enterableQuest;
	// 錬金情報
	public AlchemyRecipeData alchemyRecipe;
	// クエスト情報
	public UserQuestData userQuest;
	// マイページ情報
	public string mypageSpBgName; // 特殊背景名
	public string mypageSpEffectName; // 特殊背景エフェクト名
	// バトルスピード状態
	public int btlSpeedStage;
	
	// チュートリアル進捗状態
	public TutorialProgress tutorialProgress; 
	
	// キュアエイド使用制限カウント数 ※ チュートリアル用
	public int cureAidCount;

	// ワールド画面(遷移先)
	public int selectDestinationId;

	// バトル設置フレンド
	public UnitData battleFriend;
	
	public FriendDetailData battleFriendDetail;

	// バトルリザルトレスポンス生データ(サンプル表示用)
	public RespBattleResult battleResultData;

	// 戦闘種別
	public BattleMode battleMode = BattleMode.Non;

	// マルチガスト要請バトルかどうか
	public bool isMultiBattleGesut;

	public bool isPurchaseGuideline;

	// 購入可能かどうか
	public bool isPurchase = true;

    /// <summary>
    /// The values run Non = 0, Single = 1, Multi = 2, Arena = 3. MULTI_QUEST_WAVE is declared as
    /// Single, so it is the same value 1, and a switch cannot list both names as separate cases.
    /// </summary>
    public enum BattleMode {
		Non = 0,
		Single,
		Multi,
		Arena,
		MULTI_QUEST_WAVE = Single	// modes past it (Multi, Arena) load with other players
    }

    /// <summary>
    /// Numbered from None = 0 through ArenaFormation = 7 in declaration order, so any stored or
    /// compared integer depends on that order.
    /// </summary>
    public enum UnitInfoBackFlag {
        None = 0,
        Strength,
        Evolution,
        Exp,
        Sell,
        Formation,
        MultiEquip,
		ArenaFormation,
    }

    // 自分への遷移のフラグ
    public enum AccessInfoBackFlag {
        None = 0,
        Strength,
        Evolution,
        Exp,
        Equip,
        Sell
    }

	/// <summary>
	/// Starts as None. It is not reset anywhere in this class, so whoever sets it is expected to
	/// set it back.
	/// </summary>
	public UnitInfoBackFlag unitInfoBackFlag = UnitInfoBackFlag.None;

	/// <summary>
	/// Starts as None. Like unitInfoBackFlag, it is left to callers to reset.
	/// </summary>
	public AccessInfoBackFlag accessInfoBackFlag = AccessInfoBackFlag.None;

	// UnitInfoを開く前のシーンタイプ
	public SceneType unitInfoOldSceneType;

	// アリーナパーティ編成かどうか
	public bool isArenaFormation = false;

	// マルチパーティアクセサリー編成かどうか
	public bool isMultiEquip;

	/// <summary>
	/// Persisted by Save. Load falls back to 1 for this field and for lastAgeStayId when no saved
	/// value exists.
	/// </summary>
	public int lastWorldStayId;			// 最後のワールドマップでのステイID
	public int lastAgeStayId;			// 最後の覇者の塔でのステイID

	// 図鑑のタイプ
	public LibraryType libraryType;

	/// <summary>
	/// Save turns this list into comma-joined text. Load always replaces it with exactly five
	/// entries, each 1 unless a saved value overrides it.
	/// </summary>
	public List<int> lastMainlandStayIds = new List<int>();

    /// <summary>
    /// アイテムリストのタイプ
    /// </summary>
    [Header(" -- アイテムリストのタイプ -- ")]
    [SerializeField]
    private ItemListType itemListType;
    public ItemListType ItemListType
    {
        get { return itemListType; }
        set { itemListType = value; }
    }

    /// <summary>
    /// ユニット情報のタイプ
    /// </summary>
    [Header(" -- ユニット情報のタイプ -- ")]
    [SerializeField]
    private UnitInfoType uiType;
    public UnitInfoType UiType
    {
        get { return uiType; }
        set { uiType = value; }
    }

    /// <summary>
    /// 錬金のタイプ
    /// </summary>
    [Header(" -- 錬金のタイプ -- ")]
    [SerializeField]
    private AlchemyType alchemyType;
    public AlchemyType AlchemyType
    {
        get { return alchemyType; }
        set { alchemyType = value; }
    }

    /// <summary>
	/// 売却するユニットのデータを一時的に保存します。
	/// </summary>
	public List<UnitSellListItem> sellUnitsTemporary = new List<UnitSellListItem>();

    // 選択クエスト情報
	public MasterQuest.Param selectQuest = new MasterQuest.Param();

    // ユニットの選択情報
    public UnitData SelectUnit {
        get { return selectUnit; }
        set { selectUnit = value; }
    }

    // ユニットのギア選択情報
    public UnitData SelectUnitGear {
        get { return selectUnitGear; }
        set { selectUnitGear = value; }
    }

    // アクセサリーの選択情報
    public AccessoryData SelectAcce {
        get { return selectAcce; }
        set { selectAcce = value; }
    }

    // アクセサリーのギア選択情報
    public AccessoryData SelectAcceGear {
        get { return selectAcceGear; }
        set { selectAcceGear = value; }
    }

    // アビリティ装着の選択箇所情報
    public int equipAbilityIndex = -1;

    // バトル用パーティ情報
    public List<UnitData> battleUnits;

    // アイテムリストのソートフィルター情報
    public SortFilterData sortFilter;

    /// <summary>
    /// タイトルに来たかどうか
    /// </summary>
    [SerializeField]
    private bool isTitleCome = false;
    public bool IsTitleCome {
        get { return isTitleCome; }
        set { isTitleCome = value; }
    }

	/// <summary>
	/// 表示しているアクセサリーリストタイプ
	/// </summary>
	[SerializeField]
	private AcceListType accessoryListType;
	public AcceListType AccessoryListType {
		get { return accessoryListType; }
		set { accessoryListType = value; }
	}

	/// <summary>
	/// ソートダイレクトユニットかどうか
	/// </summary>
	[SerializeField]
	private bool isDirectUnit;
	public bool IsDirectUnit {
		get { return isDirectUnit; }
		set { isDirectUnit = value; }
	}

    /// <summary>
    /// ソートダイレクトユニットのリストかどうか
    /// </summary>
    public bool IsDirectUnitList = false;

    /// <summary>
    /// These are seconds per recovered point. Because the field is public, Unity serializes it, so
    /// a value set in the inspector overrides the 180 default. UpdateLpRecoverySec,
    /// GetMaxLpRecoverySec and IE_RecoveryLp all divide or multiply by it.
    /// </summary>
    public int lpRecoverySec = 180; // スタミナ回復時間(秒)

	/// <summary>
	/// Seconds per raid LP point. The raid LP cap of 5 is hard-coded in the raid methods rather
	/// than stored next to this value.
	/// </summary>
	public int raidLpRecoverySec = 1800; // レイドLP回復時間(秒)

	/// <summary>
	/// Seconds per BP point. As with raid LP, the BP cap of 5 is hard-coded in the BP methods.
	/// </summary>
	public int bpRecoverySec = 300; // BP回復時間(秒)

	/// <summary>
	/// Adjustイベントトークン
	/// </summary>
	private string[] adjustEventToken = new string[] {
		"ADJUST_EVENT_TOKEN_00", "ADJUST_EVENT_TOKEN_01", "ADJUST_EVENT_TOKEN_02", "ADJUST_EVENT_TOKEN_03", "ADJUST_EVENT_TOKEN_04",
		"ADJUST_EVENT_TOKEN_05", "ADJUST_EVENT_TOKEN_06", "ADJUST_EVENT_TOKEN_07", "ADJUST_EVENT_TOKEN_08", "ADJUST_EVENT_TOKEN_09",
		"ADJUST_EVENT_TOKEN_10", "ADJUST_EVENT_TOKEN_11", "ADJUST_EVENT_TOKEN_12", "ADJUST_EVENT_TOKEN_13", "ADJUST_EVENT_TOKEN_14",
		"ADJUST_EVENT_TOKEN_15", "ADJUST_EVENT_TOKEN_16", "ADJUST_EVENT_TOKEN_17", "ADJUST_EVENT_TOKEN_18", "ADJUST_EVENT_TOKEN_19",
		"ADJUST_EVENT_TOKEN_20", "ADJUST_EVENT_TOKEN_21", "ADJUST_EVENT_TOKEN_22", "ADJUST_EVENT_TOKEN_23", "ADJUST_EVENT_TOKEN_24",
		"ADJUST_EVENT_TOKEN_25", "ADJUST_EVENT_TOKEN_26", "ADJUST_EVENT_TOKEN_27", "ADJUST_EVENT_TOKEN_28", "ADJUST_EVENT_TOKEN_29",
		"ADJUST_EVENT_TOKEN_30", "ADJUST_EVENT_TOKEN_31", "ADJUST_EVENT_TOKEN_32", "ADJUST_EVENT_TOKEN_33", "ADJUST_EVENT_TOKEN_34",
		"ADJUST_EVENT_TOKEN_35", "ADJUST_EVENT_TOKEN_36", "ADJUST_EVENT_TOKEN_37", "ADJUST_EVENT_TOKEN_38", "ADJUST_EVENT_TOKEN_39",
		"ADJUST_EVENT_TOKEN_40", "ADJUST_EVENT_TOKEN_41", "ADJUST_EVENT_TOKEN_42", "ADJUST_EVENT_TOKEN_43", "ADJUST_EVENT_TOKEN_44",
		"ADJUST_EVENT_TOKEN_45", "ADJUST_EVENT_TOKEN_46", "ADJUST_EVENT_TOKEN_47", "ADJUST_EVENT_TOKEN_48", "ADJUST_EVENT_TOKEN_49",
		"ADJUST_EVENT_TOKEN_50", "ADJUST_EVENT_TOKEN_51", "ADJUST_EVENT_TOKEN_52", "ADJUST_EVENT_TOKEN_53", "ADJUST_EVENT_TOKEN_54",
		"ADJUST_EVENT_TOKEN_55", "ADJUST_EVENT_TOKEN_56", "ADJUST_EVENT_TOKEN_57", "ADJUST_EVENT_TOKEN_58", "ADJUST_EVENT_TOKEN_59",
		"ADJUST_EVENT_TOKEN_60", "ADJUST_EVENT_TOKEN_61", "ADJUST_EVENT_TOKEN_62", "ADJUST_EVENT_TOKEN_63", "ADJUST_EVENT_TOKEN_64",
		"ADJUST_EVENT_TOKEN_65", "ADJUST_EVENT_TOKEN_66", "ADJUST_EVENT_TOKEN_67", "ADJUST_EVENT_TOKEN_68"
	};

    /// <summary>
    /// Keeps exactly one live instance. Any copy that is not the registered singleton destroys its
    /// own GameObject and stops before touching data.
    /// </summary>
    private void Awake()
    {

        // Returning early matters. Without it, a duplicate arriving with a newly loaded scene
        // would rebuild empty containers and overwrite the shared state.
        if (this != SingletonMonoBehaviour<GameDataManager>.Instance)
        {

            UnityEngine.Object.Destroy(this.gameObject);

            return;

        }



        // Only the surviving instance is marked to outlive scene loads, so the player data
        // persists across every SceneControl transition.
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

        GameTimeManager gtm = SingletonMonoBehaviour<GameTimeManager>.Instance;
		// Every container must exist before anything calls Construct or ClearData on it.
		// Construction and ClearAllData call those methods without null checks.
		this.user = new User ();
		this.userUnit = new UserUnit ();
		this.userAccessory = new UserAccessory ();
		this.itemBox = new ItemBox ();
		this.abilityBox = new AbilityBox ();
		this.itemFormation = new ItemFormation ();
		this.unitFormation = new UnitFormation ();
		this.masteredSkill = new MasteredSkillData ();
		this.masteredAcceSkill = new MasteredSkillData ();
		this.settingSkill = new SettingSkillData ();
        this.settingSkillArena = new SettingSkillData();
		this.progress = new EventProgress ();
        this.sphereData = new SphereData ();
        this.accessorySphereData = new AccessorySphereData();
		this.userGuide = new UserGuideData ();
		this.trophyList = new List<TrophyProgress> ();
		this.openGacha = new List<byte> ();
		this.arena = new ArenaData ();
		this.mission = new UserMission ();
		this.trophyProgress = new TrophyProgressData ();
		this.loginBonus = new LoginBonusData ();
		this.eventPeriod = new EventPeriodData ();
		this.buyableShop = new BuyableShopData ();
		this.enterableQuest = new EnterableQuestData ();
		this.alchemyRecipe = new AlchemyRecipeData ();
		this.userQuest = new UserQuestData ();
		this.sortFilter = new SortFilterData ();
		// Load has to run last here because it writes mainId and arenaMainId into unitFormation,
		// which is only created a few lines above.
		Load ();

    }



    void Start () {



	}

	void Update () {



	}


	/// <summary>
	/// 破壊
	/// </summary>
	public void Destroy()
	{
		// Destroys the whole GameObject rather than just this component, so anything else attached
		// to it goes too.
		UnityEngine.Object.Destroy(this.gameObject);
	}

	/// <summary>
	/// Adjustイベント送信
	/// </summary>
	/// <param name="_type"></param>
	public void UpdateAdjust(AdjustTokenType _type) {
		// The enum's integer value indexes the 69-entry adjustEventToken array, so only values 0
		// to 68 map to a token. Any other value throws IndexOutOfRangeException before any event
		// is sent.
		int id = (int)_type;
		// Each call builds a new AdjustEvent, and trackEvent hands it to the Adjust SDK. Nothing
		// is cached between calls.
		com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(adjustEventToken[id]);
		com.adjust.sdk.Adjust.trackEvent(adjustEvent);
	}

	/// <summary>
	/// Adjustイベント送信(購入額運用分)
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="_price"></param>
	public void UpdateRevenueAdjust(AdjustTokenType _type, double _price) {
		int id = (int)_type;
		com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(adjustEventToken[id]);
		// Revenue is always tagged as Japanese yen, whatever currency the price actually came
		// from.
		adjustEvent.setRevenue(_price, "JPY");
		com.adjust.sdk.Adjust.trackEvent(adjustEvent);
	}

	/// <summary>
	/// Adjustイベント送信 (特定商品ごと)
	/// </summary>
	/// <param name="_key"></param>
	/// <param name="_price"></param>
	public void UpdateAdjustToPackage(string _key, double _price) {
		// Unlike the two methods above, the caller's string is passed to Adjust directly as the
		// event token, with no array lookup.
		com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(_key);
		adjustEvent.setRevenue(_price, "JPY");
		com.adjust.sdk.Adjust.trackEvent(adjustEvent);
	}

	/// <summary>
	/// プレイヤー情報のセットアップ
	/// </summary>
	/// <param name="_info">Info.</param>
	public void ConstructionPlayerInfo(PlayerInfo _info) {
		
		// ID and nickname are copied first so that the Save call below persists them before
		// anything else from the snapshot is processed.
		this.UserId = _info.user.user_id;
		this.nickName = _info.user.nickname;
		// Save also writes party IDs, stay IDs and tutorial fields. At this point they still hold
		// whatever Load or earlier code put there.
		Save ();


		this.playerInfo = _info;
        // Hands the numeric user ID, as text, to the SmartBeat SDK.
        SmartBeat.SmartBeat.setUserId(this.UserId.ToString());

        // ユーザー情報のセットアップ
        this.user.Construct(this.playerInfo.user);

		// 称号
		this.user.ConstructHonor(playerInfo.honor);

        // アリーナ
        this.arena.ConstructStatus(playerInfo.arena_status, true);

		// チュートリアル進行状態をセットアップする
		this.SetTutorialStatus();
	}

	/// <summary>
	/// データのセットアップ
	/// </summary>
	public void Construction() {

		// The ConnectingManager is drawn here and destroyed at the last line of this method. Every
		// setup step in between runs while it is shown.
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

		// These world-origin flags and storyEndCallback are reset on each full rebuild.
		// storyEndCallbackSub is not cleared here.
		this.isFromWorld = false;
		this.isFromWorldStory = false;
		this.isFromWorldBattleStory = false;
		this.isFromWorldBattle = false;
		this.isFromWorldEvent = false;

		this.storyEndCallback = null;

		// アイテム情報のセットアップ
		this.itemBox.Construct(this.playerInfo.item_box_info);
		// アビリティ情報のセットアップ
		this.abilityBox.Construct(this.playerInfo.skill_box_info);
		// ユニットスキル情報のセットアップ
		this.masteredSkill.Construct(this.playerInfo.learn_skill_keys, this.playerInfo.learn_skill_values);
		// アクセサリースキル情報のセットアップ
		this.masteredAcceSkill.Construct(this.playerInfo.learn_accessory_skill_keys, playerInfo.learn_accessory_skill_values);
		// アクティブスキル情報のセットアップ
		this.settingSkill.Construct(this.playerInfo.setting_skill_keys, this.playerInfo.setting_skill_values, false);
        // アリーナアクティブスキル情報のセットアップ
        this.settingSkillArena.Construct(playerInfo.setting_skill_keys_for_arena, playerInfo.setting_skill_values_for_arena, true);
		// アイテムフォーメーション情報のセットアップ
		this.itemFormation.Construct(this.playerInfo.battle_item);
		// 進行情報のセットアップ
		this.progress.Construct(this.playerInfo.event_progress_status);
		// ガイド解放
		this.userGuide.Construct(playerInfo.item_guide, playerInfo.skill_guide, playerInfo.accessory_guide, playerInfo.unit_guide, playerInfo.monster_unit_guide);
		// 実績
		GetTrophyList (playerInfo.trophy_progress);
		// trophyList holds the same List instance as playerInfo.trophy_progress, because
		// GetTrophyList assigns the reference. trophyProgress is also built from that same list.
		this.trophyProgress.Construct (playerInfo.trophy_progress);
		// アクセサリーストレージ
		this.userAccessory.Construct (playerInfo.user_accessory);

		//　アクセサリー装着情報
        this.equipData = new Dictionary<int, List<int>>();
        // Keys and values arrive as two parallel lists and are paired by position. Key n takes the
        // accessory IDs from value n, so the values list needs at least as many entries as the
        // keys list.
        int index = 0;
        foreach (var key in playerInfo.setting_accessory_keys)
        {
            // Dictionary.Add throws ArgumentException if a key appears twice. The dictionary is
            // recreated on every call, so nothing left over from a previous Construction can
            // collide.
            equipData.Add(key, playerInfo.setting_accessory_values[index].unique_accessory_ids);
            index++;
        }

        // アリーナアクセサリー装着情報
        this.equipDataArena = new Dictionary<int, List<int>>();
        // The index counter is reset before reuse, so the arena lists are also paired from
        // position 0.
        index = 0;
        foreach (var key in playerInfo.setting_accessory_keys_for_arena)
        {
            equipDataArena.Add(key, playerInfo.setting_accessory_values_for_arena[index].unique_accessory_ids);
            index++;
        }

		// ユニット情報のセットアップ
		this.userUnit.Construct (this.playerInfo.user_unit);

		// ユニットパーティ構成編成のセットアップ(ユニット情報に紐づけなので、ユニット情報構築後に行うこと)
		this.unitFormation.Construction(this.playerInfo.edit_group);

		// 構成分類の装着情報をユニット情報に組み込む
		this.userUnit.SetEquipData ();

		// 解放済みガチャ
		this.openGacha = this.playerInfo.enable_gacha_ids;

        // アリーナ賞受取済みフラグリスト
        this.arena.ConstructReceivedClassReward(playerInfo.arena_received_class_reward);

        // アリーナ称号進捗
        this.arena.ConstructProgress(playerInfo.arena_honor_progress_status);

        // デイリーミッション情報のセットアップ
        this.mission.Construct(playerInfo.mission);

		// 球消し
		this.sphereData.ConstructSphere(playerInfo.sphere_progress_keys, playerInfo.sphere_progress_values);
        // アクセサリー球消し
        this.accessorySphereData.ConstructSphere(playerInfo.accessory_sphere_progress_keys, playerInfo.accessory_sphere_progress_values);

		// すべてのユニットのかかっている数値を更新する
		this.userUnit.AllUnitMathUpStatus();

		// ログインボーナス
		this.loginBonus.Construct(playerInfo.login_bonus);
		// イベント開催情報
		this.eventPeriod.Construct(playerInfo.event_period);
		// 購入可能商品情報
		this.buyableShop.Construct(playerInfo.buyable_shop_list);
		// 開放済みクエスト情報
		this.enterableQuest.Construct(playerInfo.enterable_quest_list);
		// 錬金情報
		this.alchemyRecipe.Construct(playerInfo.recipe);
		// クエスト情報
		this.userQuest.Construct(this.playerInfo.user_quest);

		// フィルター情報セットアップ
		this.sortFilter.Construct();

        // バトルパーティ編成で交換したアイテムの反映
		if (resBattleItemEdit != null)
        {
            // Applies each item exchange made while editing the battle party to the item formation
            // rebuilt above. Running this before the item formation was rebuilt would lose the
            // change.
            foreach (var battleItem in resBattleItemEdit)
            {
                // The cast to byte keeps only the low eight bits of item_id, so for example 300
                // would become 44.
                itemFormation.BattleItemExchangeResult(battleItem.no, (byte)battleItem.item_id, battleItem.item_count);
            }

            // Clearing and nulling the list means the exchanges are applied only once, even if
            // Construction runs again.
            resBattleItemEdit.Clear();
            resBattleItemEdit = null;
        }

        // マイページ情報セットアップ
		if (playerInfo.mypage != null)
        {
            // When the snapshot has no mypage section, both names keep the values from the
            // previous Construction.
            this.mypageSpBgName = playerInfo.mypage.filename;
            this.mypageSpEffectName = playerInfo.mypage.effect;
        }

		// Only a master constant of exactly -1 turns purchasing off. Any other value, including 0,
		// leaves isPurchase true.
		isPurchase = (SingletonMonoBehaviour<MasterDataManager>.Instance.master_constants.param[0].is_purchase == -1) ? false : true;

		SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
	}


	/// <summary>
	/// Empties the containers without replacing them. The objects built in Awake stay in place, so
	/// a later Construction can refill them.
	/// </summary>
	public void ClearAllData() {
		user.ClearData ();
		itemBox.ClearData ();
		abilityBox.ClearData ();
		masteredSkill.ClearData ();
		masteredAcceSkill.ClearData ();
		settingSkill.ClearData ();
		sphereData.ClearData ();
        accessorySphereData.ClearData();
		userAccessory.ClearData ();
		itemFormation.ClearData ();
		userUnit.ClearData ();
		unitFormation.ClearData ();
		progress.ClearData ();
		userGuide.ClearData ();
		// openGacha may already be null from an earlier clear. It is emptied first because it
		// holds the same list the snapshot supplied.
		if (openGacha != null) {
			openGacha.Clear ();
		}
		// After this, openGacha stays null until Construction assigns enable_gacha_ids again, so
		// any reader in between must handle null.
		openGacha = null;
		arena.ClearData ();
		mission.ClearData ();
		// Resets the gacha selection to its field defaults of 0, 0 and null.
		selectGachaGroupId = 0;
		selectGachaType = 0;
		selectGacha = null;
	}

	/// <summary>
	/// 売却するユニット情報を一時保存する
	/// </summary>
	/// <param name="_unit">_unit.</param>
	public void AddSaleTemporary(UnitSellListItem _unit) {
		// List.Add accepts duplicates, so adding the same item twice makes it appear twice in the
		// sale list.
		sellUnitsTemporary.Add (_unit);
	}
	public void ReMoveSaleTemporary(UnitSellListItem _unit) {
		// List.Remove deletes only the first matching entry and does nothing when the item is
		// absent.
		sellUnitsTemporary.Remove (_unit);
	}
	/// <summary>
	/// Expects reqSellUnits and its units list to be set, because both are cleared and then dropped
	/// directly. Calling this with no pending sale request stops at the null reference.
	/// </summary>
	public void ClearSellData() {
		sellUnitsTemporary.Clear ();
		reqSellUnits.units.Clear ();
		reqSellUnits.units = null;
		reqSellUnits = null;
	}

	/// <summary>
	/// Itemのタイプからアイテムのスプライトを作る部分を受け取る
	/// </summary>
	/// <returns>The item sprite type.</returns>
	/// <param name="_type">Type.</param>
	public static string GetItemSpriteType(int _type) {
		// Maps an item type code to the sprite-name prefix used for that type. For example, 6
		// gives "item_" and 18 gives "trust_u". Any code not listed, including 0 to 2 and 10 to
		// 14, gives "non".
		switch (_type) {
		case 3:
			return "evo_u";
		case 4:
			return "evo_a";
		case 5:
			return "exp_u";
		case 6: 
			return "item_";
		case 7:
			return "pre_";
		case 8:
			return "rune_u";
		case 9:
			return "rune_a";
		case 15:
			return "ticket_";
		case 16:
			return "lp_item_";
        case 17:
            return "exp_a";
        case 18:
            return "trust_u";

		default:
			return "non"; 
		}
	}

    /// <summary>
    /// 取得するデータをセットアップ 遷移時
    /// </summary>
	public void SetUpdateDataWithTown() {
		// With isUpdateData false, no requests are built and SceneControl.callback is left
		// unchanged.
		if (!isUpdateData) {
			return;
		}
		// Builds the pending accessory-lock request first, because ConnectUpdateWithTown decides
		// whether to send anything by checking that request's locker list.
		userAccessory.CreateReqLockAccessory();
		// SceneControl invokes this callback with its own continuation Action. The transition goes
		// on only when ConnectUpdateWithTown calls that Action.
		SceneControl.callback = ConnectUpdateWithTown;
	}

    /// <summary>
    /// 取得するデータをセットアップ
    /// </summary>
    public void ConnectUpdateAcceLock(Action _callback) {

        // Sends the lock request only when one exists with at least one entry. Either way,
        // _callback runs exactly once: immediately when there is nothing to send, or after the
        // server reply.
        if (userAccessory.reqLockAccessory != null && userAccessory.reqLockAccessory.locker.Count > 0) {
            userAccessory.ConnectLockAccessory (() => {
                _callback();
            });
        } else {
            _callback();
        }
    }
	/// <summary>
	/// A coroutine is started here because SceneControl's callback has to return at once, while the
	/// lock request may take several frames.
	/// </summary>
	private void ConnectUpdateWithTown(Action _callback) {
		StartCoroutine(IE_ConnectUpdateWithTown(_callback));
	}

	/// <summary>
	/// The flag starts true, so when no lock request is pending the loop is skipped and _callback
	/// runs in the same frame the coroutine starts.
	/// </summary>
	private IEnumerator IE_ConnectUpdateWithTown(Action _callback) {
		bool isConnectLockAccessory = true;
		if (userAccessory.reqLockAccessory != null && userAccessory.reqLockAccessory.locker.Count > 0) {
			isConnectLockAccessory = false;
			userAccessory.ConnectLockAccessory (() => {
				isConnectLockAccessory = true;
			});
		}
		// Polls once per frame. If ConnectLockAccessory never invokes its callback, the coroutine
		// keeps waiting and the scene transition never resumes.
		while (!(isConnectLockAccessory)) {
			yield return null;
		}
		_callback ();
	}

	/// <summary>
	/// 取得するデータをセットアップ
	/// </summary>
	public void SetUpdateData() {
		// Same gate as SetUpdateDataWithTown. When isUpdateData is false, no request objects are
		// created and SceneControl.callback is not replaced.
		if (!isUpdateData) {
			return;
		}
		// Every request object is built before the callback is registered, because
		// IE_ConnectUpdate checks each one for pending entries.
		unitFormation.CreateUpadeData();
		userUnit.CreateReqEquipAcce();
        userUnit.CreateReqEquipAcceArena();
		userUnit.CreateReqEquipAbility();
        userUnit.CreateReqEquipAbilityArena();
		userUnit.CreateReqLockUnit();
		itemFormation.CreateReqItemFormation();
		// SceneControl will call ConnectUpdate with its continuation, which only runs after all
		// started requests have replied.
		SceneControl.callback = ConnectUpdate;
	}

	/// <summary>
	/// 取得するデータをセットアップ
	/// </summary>
	public void ConnectUpdateUnitLock(Action _callback) {

		// Sends pending unit locks only when the locker list is non-empty, and calls _callback
		// exactly once in either branch.
		if (userUnit.reqLockUnit != null && userUnit.reqLockUnit.locker.Count > 0) {
			userUnit.ConnectLockUnit (() => {
				_callback();
			});
		} else {
			_callback();
		}
	}
	private void ConnectUpdate(Action _callback) {
		StartCoroutine(IE_ConnectUpdate(_callback));
	}

	/// <summary>
	/// Each flag begins true and is set false only for a request that is actually sent. The wait
	/// below therefore covers only the requests started in this run.
	/// </summary>
	private IEnumerator IE_ConnectUpdate(Action _callback) {
		bool isConnectFormation = true;
		bool isConnectEquip = true;
        bool isConnectEquipArena = true;
		bool isConnectAbility = true;
        bool isConnectAbilityArena = true;
		bool isConnectLock = true;
		bool isConnectItemFormation = true;
		// The seven request checks run one after another, but none waits for the previous reply.
		// All the requests that are needed are in flight at the same time.
		if (unitFormation.reqEditParty != null && unitFormation.reqEditParty.party.Count > 0) {
			isConnectFormation = false;
			unitFormation.ConnectEditParty (() => {
				isConnectFormation = true;
			});
		}
		if (userUnit.reqEquipAcce != null && userUnit.reqEquipAcce.edit.Count > 0) {
			isConnectEquip = false;
			userUnit.ConnectEquipAcce (() => {
				isConnectEquip = true;
			});
		}
        if (userUnit.reqEquipAcceArena != null && userUnit.reqEquipAcceArena.edit.Count > 0)
        {
            isConnectEquipArena = false;
            userUnit.ConnectEquipAcceArena(() =>
            {
                isConnectEquipArena = true;
            });
        }
		if (userUnit.reqEquipAbility != null && userUnit.reqEquipAbility.edit.Count > 0) {
			isConnectAbility = false;
			userUnit.ConnectEquipAbility (() => {
				isConnectAbility = true;
			});
		}
        if (userUnit.reqEquipAbilityArena != null && userUnit.reqEquipAbilityArena.edit.Count > 0)
        {
            isConnectAbilityArena = false;
            userUnit.ConnectEquipAbilityArena(() =>
            {
                isConnectAbilityArena = true;
            });
        }
		if (userUnit.reqLockUnit != null && userUnit.reqLockUnit.locker.Count > 0) {
			isConnectLock = false;
			userUnit.ConnectLockUnit (() => {
				isConnectLock = true;
			});
		}
		if (itemFormation.reqItemFormation != null && itemFormation.reqItemFormation.exchange.Count > 0)
        {
            isConnectItemFormation = false;
            itemFormation.ItemFormationCallback(() =>
        	{
            	isConnectItemFormation = true;
			});
        }

        // Yields one frame at a time until every started request has set its flag back to true. A
        // request whose callback never fires keeps the transition waiting.
        while (!(isConnectFormation) || !(isConnectEquip) || !(isConnectEquipArena) || !(isConnectAbility) ||
            !(isConnectAbilityArena) || !(isConnectLock) || !(isConnectItemFormation))
        {
            yield return null;
        }

        // Runs only after all replies are in, so the next scene sees every edit already sent.
        _callback();
		
	}

	/// <summary>
	/// Updates ID and nickname in memory only. A Save call is needed to keep them across restarts.
	/// </summary>
	public void SetAddUserRes(uint _id, string _name) {
		this.userId = _id;
		this.nickName = _name;
	}

	/// <summary>
	/// Writes every persisted value and then flushes with PlayerPrefs.Save. unitFormation must
	/// already exist, because its mainId and arenaMainId are read here.
	/// </summary>
	public void Save () {
		Debug.Log ("<color=cyan>Save</color>");
		PlayerPrefs.SetString ("UserId", this.UserId.ToString());
		PlayerPrefs.SetString ("NickName", this.NickName);
		PlayerPrefs.SetString ("UUID", this.UUID);
		PlayerPrefs.SetString ("Token", this.Token);
        PlayerPrefs.SetString("RefreshToken", this.RefreshToken);
        PlayerPrefs.SetString ("TutorialGachaUnitId", this.TutorialGachaUnitId.ToString());
        PlayerPrefs.SetString ("TutorialInfo", this.TutorialInfo);
		PlayerPrefs.SetInt ("MainPartyId", this.unitFormation.mainId);
		PlayerPrefs.SetInt ("ArenaMainPartyId", this.unitFormation.arenaMainId);
		PlayerPrefs.SetInt ("LastWorldStayId", this.lastWorldStayId);
		PlayerPrefs.SetInt ("LastAgeStayId", this.lastAgeStayId);
		// Stores the asset bundle base URL taken from AssetBundleManager, so that manager must be
		// available whenever Save is called.
		PlayerPrefs.SetString ("AssetBundleURL", AssetBundleManager.Instance.BaseURL);
		// The tutorial progress enum is stored as its integer value. Load casts it back, so
		// renumbering the enum would change what saved values mean.
		PlayerPrefs.SetInt ("TutorialProgress", (int)this.tutorialProgress);
		// A second copy of the tutorial gacha unit ID, this time as an int. Load applies this key
		// after the string key, so this is the value that ends up in the field.
		PlayerPrefs.SetInt ("TutorialGachaUnit", this.tutorialGachaUnitId);
		PlayerPrefs.SetInt ("TutorialCureAidCount", this.cureAidCount);

		Debug.Log ("tutorialProgress " + this.tutorialProgress);
		Debug.Log ("tutorialGachaUnitId " + this.tutorialGachaUnitId);

        PlayerPrefs.SetInt("BtlSpeedStage", this.btlSpeedStage);

		PlayerPrefs.SetInt ("MainEventProgressId", this.mainEventProgressId);

		// Builds the comma-joined list without a trailing comma. For example, [3, 1, 4, 1, 5]
		// becomes "3,1,4,1,5", and an empty list becomes "".
		string lastIdWork = "";
		foreach (var num in lastMainlandStayIds) {
			if (lastIdWork.Length > 0) {
				lastIdWork += ",";
			}
			lastIdWork += num.ToString ();
		}

		PlayerPrefs.SetString ("LastMainlandStayIds", lastIdWork);
		// PlayerPrefs.Save forces the values above to storage now rather than at application quit.
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Restores persisted values into fields, falling back to defaults when a key is missing. Both
	/// party IDs go to the original and current slots so the two start out equal.
	/// </summary>
	public void Load() {
		Debug.Log ("<color=cyan>Load</color>");
		// The ID is saved as text, so it is parsed back here. Missing data gives "0", but stored
		// text that is not a number would throw FormatException.
		this.userId = uint.Parse(PlayerPrefs.GetString ("UserId", "0"));
		this.nickName = PlayerPrefs.GetString ("NickName", string.Empty);
		this.uuid = PlayerPrefs.GetString ("UUID", string.Empty);
		this.token = PlayerPrefs.GetString ("Token", string.Empty);
		this.refreshToken = PlayerPrefs.GetString("RefreshToken", string.Empty);
        this.tutorialGachaUnitId = int.Parse(PlayerPrefs.GetString ("TutorialGachaUnitId", "0"));
        this.tutorialInfo = PlayerPrefs.GetString ("TutorialInfo", string.Empty);
		// パーティ情報
		this.unitFormation.originalMainId = (byte)PlayerPrefs.GetInt ("MainPartyId", 1);
		this.unitFormation.mainId = this.unitFormation.originalMainId;
		// アリーナパーティ
		this.unitFormation.arenaOriginalMainId = (byte)PlayerPrefs.GetInt ("ArenaMainPartyId", 1);
		this.unitFormation.arenaMainId = this.unitFormation.arenaOriginalMainId;
		// ワールドで最後にいた場所
		this.lastWorldStayId = PlayerPrefs.GetInt ("LastWorldStayId", 1);
		// 塔で最後にいた場所
		this.lastAgeStayId = PlayerPrefs.GetInt ("LastAgeStayId", 1);

		// Pre-filled with five 1s so that the loop below can assign by index rather than add.
		this.lastMainlandStayIds = new List<int> () { 1, 1, 1, 1, 1 };

		// The default string already has five parts. A saved value shorter than five parts would
		// fail at lastIds[i].
		string lastIdKeep = PlayerPrefs.GetString ("LastMainlandStayIds", "1,1,1,1,1");
		string[] lastIds = lastIdKeep.Split (new char[] { ',' });
		// Reads exactly five entries and ignores any beyond the fifth. For example, "2,7,1,1,3"
		// gives [2, 7, 1, 1, 3].
		for (int i = 0; i < 5; i++) {
			string lastId = lastIds [i];
			lastMainlandStayIds [i] = int.Parse (lastId);
		}

		// Defaults to enum value 1 when nothing has been saved.
		this.tutorialProgress = (TutorialProgress)PlayerPrefs.GetInt ("TutorialProgress", 1);
		// Overwrites the value parsed from the "TutorialGachaUnitId" string key above with the int
		// key, defaulting to 0.
		this.tutorialGachaUnitId = PlayerPrefs.GetInt ("TutorialGachaUnit", 0);
		this.cureAidCount = PlayerPrefs.GetInt ("TutorialCureAidCount", 0);

		this.mainEventProgressId = PlayerPrefs.GetInt ("MainEventProgressId", 0);

		Debug.Log ("tutorialProgress " + this.tutorialProgress);
		Debug.Log ("tutorialGachaUnitId " + this.tutorialGachaUnitId);

        this.btlSpeedStage = PlayerPrefs.GetInt("BtlSpeedStage", 0);
	}

	/// <summary>
	/// Deletes downloaded version lists and resource folders, then clears Unity's cache. It returns
	/// the result of Caching.CleanCache, which is false when the cache could not be cleared.
	/// </summary>
	public bool DataAllClear() {

		AssetBundleManager.Instance.DataClear ();

		// 各リソース用バージョンリスト削除
		string path = Application.persistentDataPath + "/" + AssetBundleManager.versionListFileName;
		// File.Delete does not throw when the file itself is missing, so each list can be deleted
		// whether or not it was ever downloaded.
		System.IO.File.Delete (path);
		path = Application.persistentDataPath + "/" + AssetBundleManager.voiceVersionListName;
		System.IO.File.Delete (path);
		path = Application.persistentDataPath + "/" + AssetBundleManager.movieVersionListName;
		System.IO.File.Delete (path);
		path = Application.persistentDataPath + "/" + AssetBundleManager.soundVersionListName;
		System.IO.File.Delete (path);

        // CRIデータ削除
        var targetPath = CriWare.installTargetPath;
        // Each folder under the CriWare install path is removed with its contents. Folders that do
        // not exist are skipped by DirectoryDelete.
        DirectoryDelete(targetPath + "/Battle");
        DirectoryDelete(targetPath + "/Movie");
        DirectoryDelete(targetPath + "/Story");
        DirectoryDelete(targetPath + "/Sound");
        DirectoryDelete(targetPath + "/Atlas");
        DirectoryDelete(targetPath + "/Effect");
        DirectoryDelete(targetPath + "/Images");
        DirectoryDelete(targetPath + "/Maps");
        DirectoryDelete(targetPath + "/Master");
        DirectoryDelete(targetPath + "/TreasureBox");
        DirectoryDelete(targetPath + "/Units");
        DirectoryDelete(targetPath + "/WorldMap");
		

		// Runs after the files are gone, so its result only reports on Unity's own cache.
		return Caching.CleanCache();
	}

	/// <summary>
	/// Deletes recursively by default. The Exists check means a missing folder is not an error.
	/// </summary>
	private void DirectoryDelete(string _path, bool _isSub = true) {
		Debug.Log(_path);
        
		if (System.IO.Directory.Exists(_path)) {
			System.IO.Directory.Delete(_path, _isSub);
		}
	}

	/// <summary>
	/// Wipes every PlayerPrefs key, including identity, tokens, the login bonus time and any
	/// pending multi room ID.
	/// </summary>
	public void UserDataClear() {
		PlayerPrefs.DeleteAll ();
	}

    /// <summary>
    /// 実績進行状態を保持
    /// </summary>
    /// <param name="trophys"></param>
	void GetTrophyList(List<TrophyProgress> trophys) {
		// Keeps the caller's list reference, so later changes to that list show up here as well.
		this.trophyList = trophys;
	}

	/// <summary>
	/// ログインボーナス表示時間を保存
	/// </summary>
	/// <param name="get_time"></param>
	public void SaveLoginBonus(int get_time) {
		// Saved and flushed right away, so the value survives even if the app closes before the
		// next Save.
		PlayerPrefs.SetInt("LoginBonusGetTime", get_time);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// ログインボーナス表示時間を取得
	/// </summary>
	public int GetLoginBonusTime() {
		// PlayerPrefs.GetInt returns 0 when the key has never been written.
		int time = PlayerPrefs.GetInt("LoginBonusGetTime");
		return time;
	}

	/// <summary>
	/// Takes _sec seconds that passed without the timer running, credits LP for them, and restarts
	/// the countdown with what is left. Negative time, missing user data or already-full LP leave
	/// everything unchanged.
	/// </summary>
	public void UpdateLpRecoverySec(int _sec)
	{
		if (_sec < 0)
		{
			return;
		}

		if (user.data == null)
		{
			return;
		}

		// At or above max nothing is credited and the countdown is not restarted.
		if (user.data.current_lp >= user.data.max_lp)
		{
			return;
		}

		int diffSec = _sec;
		int getLp = 0;
		// When a countdown is already running, its remaining seconds are settled first. When it is
		// 0, the whole of _sec goes to the division below.
		if (lpRecoverySecCount > 0)
		{

			// Example with 180 seconds per LP, 50 left and _sec of 400. The first point takes 50,
			// leaving 350. 350 / 180 adds 1 point and leaves 170. Then 180 - 170 = 10 becomes
			// diffSec, for a total of 2 points so far.
			if (diffSec >= lpRecoverySecCount)
			{
				diffSec = _sec - lpRecoverySecCount;
				getLp += diffSec / lpRecoverySec;
				diffSec %= lpRecoverySec;
				if (lpRecoverySec > diffSec)
				{
					diffSec = lpRecoverySec - diffSec;
				}
				lpRecoverySecCount = 0;
				getLp++;
			}
			else
			{
				// Not enough time passed to finish the running countdown. For example, with 50
				// left and _sec of 30, diffSec becomes 20, which gives no points and a 20-second
				// next wait.
				diffSec = lpRecoverySecCount - _sec;
            }
        }

        // Here diffSec is already under 180 in both branches above, so quotient is 0 and remainder
        // equals diffSec. Only the branch with no running countdown can gain whole points here.
        // For example, _sec of 400 gives 2 points and a remainder of 40.
        int quotient = diffSec / lpRecoverySec;
        int remainder = diffSec - quotient * lpRecoverySec;
        getLp += quotient;
        // Limits the gain to the gap below max_lp. For example, 3 earned with current 8 of max 10
        // adds only 2.
        getLp = Math.Min(getLp, user.data.max_lp - user.data.current_lp);
        if (getLp > 0)
        {
            // The total is capped at max_lp above.
            user.data.current_lp += (ushort)getLp;
            // The header is refreshed only when LP actually changed.
            SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLife();
        }

        // The remainder becomes the next wait. SetRecoveryLpTime stops the timer instead if LP
        // just reached max.
        SetRecoveryLpTime(remainder);
	}

	/// <summary>
	/// Stops the countdown without touching lpRecoverySecCount. The stored seconds remain for
	/// UpdateLpRecoverySec or SetRecoveryLpTime to resume from.
	/// </summary>
	public void PauseLpRecovery()
	{
		if (lpRecoveryCoroutine != null)
		{
			StopCoroutine(lpRecoveryCoroutine);
			lpRecoveryCoroutine = null;
		}
	}
	/// <summary>
	/// Returns the seconds until LP is full. The running countdown covers the next point, and each
	/// further missing point costs a full period. For example, 50 seconds left with current 7 of
	/// max 10 gives 50 + 2 × 180 = 410. The result is 0 when full or when there is no user data.
	/// </summary>
	public int GetMaxLpRecoverySec()
	{
		if (user.data == null)
		{
			return 0;
		}
		if (user.data.current_lp >= user.data.max_lp)
		{
			return 0;
		}
		int result = lpRecoverySecCount;
		int remainderCount = user.data.max_lp - (user.data.current_lp + 1);
		result += remainderCount * lpRecoverySec;
		return result;
	}
	/// <summary>
	/// Zeroes the countdown, shows 0 in the header and stops the coroutine. It does not add LP.
	/// </summary>
	public void ResetRecoveryLpTime()
	{
		if (user.data == null)
		{
			return;
		}
		lpRecoverySecCount = 0;
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLifeRecoveryTime(lpRecoverySecCount);
		if (lpRecoveryCoroutine != null)
		{
			StopCoroutine(lpRecoveryCoroutine);
			lpRecoveryCoroutine = null;
		}
	}
	/// <summary>
	/// Starts a new countdown of _nextLpSec seconds toward the next LP, replacing any running one.
	/// When LP is already full, it stops the countdown and shows 0 instead.
	/// </summary>
	public void SetRecoveryLpTime(int _nextLpSec)
	{
		if (user.data == null)
		{
			return;
		}
		if (user.data.current_lp >= user.data.max_lp)
		{
			if (lpRecoveryCoroutine != null)
			{
				StopCoroutine(lpRecoveryCoroutine);
				lpRecoveryCoroutine = null;
			}
			lpRecoverySecCount = 0;
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLifeRecoveryTime(lpRecoverySecCount);
			return;
		}

		// The header is updated before the coroutine starts, so the new value shows immediately
		// rather than after the first 0.1-second tick.
		lpRecoverySecCount = _nextLpSec;
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLifeRecoveryTime(lpRecoverySecCount);
        if (lpRecoveryCoroutine != null)
		{
			StopCoroutine(lpRecoveryCoroutine);
			lpRecoveryCoroutine = null;
		}
		// Any earlier coroutine is stopped just above, so at most one LP countdown runs at a time
		// through lpRecoveryCoroutine.
		lpRecoveryCoroutine = StartCoroutine(IE_RecoveryLp());
	}
	/// <summary>
	/// Counts down lpRecoverySecCount in real time and adds one LP each time it reaches zero, until
	/// LP hits max_lp.
	/// </summary>
	private IEnumerator IE_RecoveryLp()
	{
		// Time.realtimeSinceStartup is not scaled by Time.timeScale, so the countdown keeps real
		// seconds even when game speed changes.
		float startTime = Time.realtimeSinceStartup;
		while (true)
		{
			float realtime = Time.realtimeSinceStartup - startTime;
			// Once the whole seconds elapsed reach the count, the clock restarts and the count is
			// zeroed, which makes the check below grant a point.
			if (lpRecoverySecCount <= (int)realtime)
			{
				startTime = Time.realtimeSinceStartup;
				realtime = 0f;
				lpRecoverySecCount = 0;
			}
			// Shows the seconds still left. For example, 10 seconds in with a count of 180 shows
			// 170.
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLifeRecoveryTime(lpRecoverySecCount - (int)realtime);
			if (lpRecoverySecCount <= 0)
			{
				// This raises LP directly without checking against max. The loop ends once
				// current_lp is no longer below max_lp.
				user.data.current_lp++;
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLife();
				// Below max, a fresh full period starts, timed from the startTime reset above. At
				// max, the loop exits and the coroutine ends.
				if (user.data.current_lp < user.data.max_lp)
				{
					lpRecoverySecCount = lpRecoverySec;
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLifeRecoveryTime(lpRecoverySecCount);
				}
				else
				{
					break;
				}
			}
			// WaitForSeconds uses scaled time, so a smaller Time.timeScale makes the ticks slower,
			// but the elapsed value still comes from real time.
			yield return new WaitForSeconds(0.1f);
		}
		yield break;
    }

    #region ---- レイドLP回復関連 ----

    /// <summary>
    /// The raid LP version of UpdateLpRecoverySec, with the cap fixed at 5. It credits points for
    /// _sec offline seconds and restarts the countdown with what remains.
    /// </summary>
    public void UpdateRaidLpRecoverySec(int _sec)
    {
        if (_sec < 0)
        {
            return;
        }

        if (user.data == null)
        {
            return;
        }

        // At 5 or more nothing is credited and the countdown is left as it is.
        if (user.data.current_raid_lp >= 5)
        {
            return;
        }

        int diffSec = _sec;
        int getLp = 0;
        if (raidLpRecoverySecCount > 0)
        {

            // Unlike the LP version, whole periods are not divided out in this branch. Example
            // with 1800 seconds per point, 50 left and _sec of 400: 350 is left over, so 1800 -
            // 350 = 1450 becomes diffSec and 1 point is earned.
            if (diffSec >= raidLpRecoverySecCount)
            {
                diffSec = _sec - raidLpRecoverySecCount;
                if (raidLpRecoverySec > diffSec)
                {
                    diffSec = raidLpRecoverySec - diffSec;
                }
                raidLpRecoverySecCount = 0;
                getLp++;
            }
            else
            {
                // Not enough time passed. For example, with 50 left and _sec of 30, diffSec
                // becomes 20 and no point is added.
                diffSec = raidLpRecoverySecCount - _sec;
            }
        }

        // In the first case above, diffSec is already under 1800, so this adds nothing. With no
        // running countdown, _sec of 4000 gives 2 points and a 400-second remainder.
        int quotient = diffSec / raidLpRecoverySec;
        int remainder = diffSec - quotient * raidLpRecoverySec;
        getLp += quotient;

        if (getLp > 0)
        {
            // The gain is added as earned. The only check against 5 in this method is the early
            // return at the top.
            user.data.current_raid_lp += (ushort)getLp;

            // Both scene states are found by the GameObject name "SceneState". In MyPage and
            // World, that object must carry the matching component, or GetComponent returns null.
            if (SceneControl.NowScene == SceneType.MyPage)
            {
                GameObject mypageStateObj = GameObject.Find("SceneState");
                MyPageSceneState state = mypageStateObj.GetComponent<MyPageSceneState>();
                state.UpdateRaidLife();
            }

            if (SceneControl.NowScene == SceneType.World)
            {
                GameObject mapStateObj = GameObject.Find("SceneState");
                WorldSceneState state = mapStateObj.GetComponent<WorldSceneState>();
                state.UpdateRaidLife();
            }
        }

        // Passes the remainder as the next wait. SetRecoveryRaidLpTime stops the countdown instead
        // if raid LP is now at 5 or more.
        SetRecoveryRaidLpTime(remainder);
    }

    /// <summary>
    /// Returns the seconds until raid LP reaches 5. For example, 100 seconds left with 2 points
    /// held gives 100 + (5 - 3) × 1800 = 3700. The result is 0 when already at 5 or when there is
    /// no user data.
    /// </summary>
    public int GetMaxRaidLpRecoverySec()
    {
        if (user.data == null)
        {
            return 0;
        }

        if (user.data.current_raid_lp >= 5)
        {
            return 0;
        }

        int result = raidLpRecoverySecCount;
        int remainderCount = 5 - (user.data.current_raid_lp + 1);
        result += remainderCount * raidLpRecoverySec;
        return result;
    }

    /// <summary>
    /// Stops the countdown but keeps raidLpRecoverySecCount, so the timer can be resumed from the
    /// stored value.
    /// </summary>
    public void PauseRaidLpRecovery()
    {
        if (raidLpRecoveryCoroutine != null)
        {
            StopCoroutine(raidLpRecoveryCoroutine);
            raidLpRecoveryCoroutine = null;
        }
    }

    /// <summary>
    /// Zeroes the count and stops the coroutine. Unlike ResetRecoveryLpTime, it does not update any
    /// display.
    /// </summary>
    public void ResetRecoveryRaidLpTime()
    {
        if (user.data == null)
        {
            return;
        }
        raidLpRecoverySecCount = 0;

        if (raidLpRecoveryCoroutine != null)
        {
            StopCoroutine(raidLpRecoveryCoroutine);
            raidLpRecoveryCoroutine = null;
        }
    }

    /// <summary>
    /// Starts a countdown of _nextRaidLpSec seconds to the next raid LP, replacing any running one.
    /// At 5 or more, it clears the count and stops instead.
    /// </summary>
    public void SetRecoveryRaidLpTime(int _nextRaidLpSec)
    {
        if (user.data == null)
        {
            return;
        }

        if (user.data.current_raid_lp >= 5)
        {
            if (raidLpRecoveryCoroutine != null)
            {
                StopCoroutine(raidLpRecoveryCoroutine);
                raidLpRecoveryCoroutine = null;
            }
            raidLpRecoverySecCount = 0;
            return;
        }

        Debug.Log("++ SetRecoveryRaidLpTime _nextRaidLpSec: " + _nextRaidLpSec);
        Debug.Log(" now RaidLP : " + user.data.current_raid_lp);

        // Any earlier raid coroutine is stopped right after this assignment, so only one countdown
        // ever drives this field.
        raidLpRecoverySecCount = _nextRaidLpSec;

        if (raidLpRecoveryCoroutine != null)
        {
            StopCoroutine(raidLpRecoveryCoroutine);
            raidLpRecoveryCoroutine = null;
        }
        raidLpRecoveryCoroutine = StartCoroutine(IE_RecoveryRaidLp());
    }

    /// <summary>
    /// Same real-time loop as IE_RecoveryLp, but with no header countdown display. Each point
    /// updates the raid life shown in MyPage or World, and the loop ends at 5.
    /// </summary>
    private IEnumerator IE_RecoveryRaidLp()
    {
        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            float realtime = Time.realtimeSinceStartup - startTime;
            if (raidLpRecoverySecCount <= (int)realtime)
            {
                startTime = Time.realtimeSinceStartup;
                realtime = 0f;
                raidLpRecoverySecCount = 0;
            }

            if (raidLpRecoverySecCount <= 0)
            {
                // Raised by one with no cap. The check below ends the loop once 5 is reached.
                user.data.current_raid_lp++;

                if (SceneControl.NowScene == SceneType.MyPage)
                {
                    GameObject mypageStateObj = GameObject.Find("SceneState");
                    MyPageSceneState state = mypageStateObj.GetComponent<MyPageSceneState>();
                    state.UpdateRaidLife();
                }

                if (SceneControl.NowScene == SceneType.World)
                {
                    GameObject mapStateObj = GameObject.Find("SceneState");
                    WorldSceneState state = mapStateObj.GetComponent<WorldSceneState>();
                    state.UpdateRaidLife();
                }

                if (user.data.current_raid_lp < 5)
                {
                    // Below 5, another full period of raidLpRecoverySec starts from the startTime
                    // reset above.
                    raidLpRecoverySecCount = raidLpRecoverySec;
                }
                else
                {
                    break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield break;
    }

    #endregion


    #region ---- BP回復関連 ----

    /// <summary>
    /// The BP counterpart of UpdateRaidLpRecoverySec. It reads and writes arena.status.bp with a
    /// cap of 5 and returns early if the arena status has not been built.
    /// </summary>
    public void UpdateBpRecoverySec(int _sec)
    {
        if (_sec < 0)
        {
            return;
        }

        if (arena.status == null)
        {
            return;
        }

        if (arena.status.bp >= 5)
        {
            return;
        }

        int diffSec = _sec;
        int getBp = 0;
        if (bpRecoverySecCount > 0)
        {

            // Same settling as the raid version. For example, with 300 seconds per BP, 50 left and
            // _sec of 200: 150 is left over, so 300 - 150 = 150 becomes diffSec and 1 BP is
            // earned.
            if (diffSec >= bpRecoverySecCount)
            {
                diffSec = _sec - bpRecoverySecCount;
                if (bpRecoverySec > diffSec)
                {
                    diffSec = bpRecoverySec - diffSec;
                }
                bpRecoverySecCount = 0;
                getBp++;
            }
            else
            {
                diffSec = bpRecoverySecCount - _sec;
            }
        }

        // Adds whole periods only when no countdown was running. For example, _sec of 700 with a
        // count of 0 gives 2 BP and a remainder of 100.
        int quotient = diffSec / bpRecoverySec;
        int remainder = diffSec - quotient * bpRecoverySec;
        getBp += quotient;

        if (getBp > 0)
        {
            // The gain is added as earned. The only check against 5 in this method is the early
            // return at the top.
            arena.status.bp += (ushort)getBp;

            if (SceneControl.NowScene == SceneType.MyPage)
            {
                GameObject mypageStateObj = GameObject.Find("SceneState");
                MyPageSceneState state = mypageStateObj.GetComponent<MyPageSceneState>();
                state.UpdateArenaLife();
            }

            // Here the second screen refreshed is ArenaTop rather than World, and it too is found
            // through the "SceneState" object.
            if (SceneControl.NowScene == SceneType.ArenaTop)
            {
                GameObject arenaStateObj = GameObject.Find("SceneState");
                ArenaSceneState state = arenaStateObj.GetComponent<ArenaSceneState>();
                state.UpdateArenaLife();
            }
        }

        // SetRecoveryBpTime either restarts the countdown with the remainder or stops it when BP
        // is at 5.
        SetRecoveryBpTime(remainder);
    }

    /// <summary>
    /// Returns the seconds until BP reaches 5. For example, 120 left with 3 BP gives 120 + (5 - 4)
    /// × 300 = 420. The result is 0 when already at 5 or when the arena status is missing.
    /// </summary>
    public int GetMaxBpRecoverySec()
    {
        if (arena.status == null)
        {
            return 0;
        }

        if (arena.status.bp >= 5)
        {
            return 0;
        }

        int result = bpRecoverySecCount;
        int remainderCount = 5 - (arena.status.bp + 1);
        result += remainderCount * bpRecoverySec;
        return result;
    }

    /// <summary>
    /// Stops the countdown but keeps bpRecoverySecCount, so the timer can be resumed.
    /// </summary>
    public void PauseBpRecovery()
    {
        if (bpRecoveryCoroutine != null)
        {
            StopCoroutine(bpRecoveryCoroutine);
            bpRecoveryCoroutine = null;
        }
    }

    /// <summary>
    /// Zeroes the count and stops the coroutine without changing BP. It does nothing until the
    /// arena status exists.
    /// </summary>
    public void ResetRecoveryBpTime()
    {
        if (arena.status == null)
        {
            return;
        }
        bpRecoverySecCount = 0;

        if (bpRecoveryCoroutine != null)
        {
            StopCoroutine(bpRecoveryCoroutine);
            bpRecoveryCoroutine = null;
        }
    }

    /// <summary>
    /// Replaces any running BP countdown with one of _nextBpSec seconds. At 5 or more, it clears
    /// the count and stops instead.
    /// </summary>
    public void SetRecoveryBpTime(int _nextBpSec)
    {
        if (arena.status == null)
        {
            return;
        }

        if (arena.status.bp >= 5)
        {
            if (bpRecoveryCoroutine != null)
            {
                StopCoroutine(bpRecoveryCoroutine);
                bpRecoveryCoroutine = null;
            }
            bpRecoverySecCount = 0;
            return;
        }

        bpRecoverySecCount = _nextBpSec;

        if (bpRecoveryCoroutine != null)
        {
            StopCoroutine(bpRecoveryCoroutine);
            bpRecoveryCoroutine = null;
        }
        bpRecoveryCoroutine = StartCoroutine(IE_RecoveryBp());
    }

    /// <summary>
    /// Real-time loop like the other two. It adds one BP per period, refreshes MyPage or ArenaTop,
    /// and exits once BP reaches 5.
    /// </summary>
    private IEnumerator IE_RecoveryBp()
    {
        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            float realtime = Time.realtimeSinceStartup - startTime;
            if (bpRecoverySecCount <= (int)realtime)
            {
                startTime = Time.realtimeSinceStartup;
                realtime = 0f;
                bpRecoverySecCount = 0;
            }

            if (bpRecoverySecCount <= 0)
            {
                arena.status.bp++;

                if (SceneControl.NowScene == SceneType.MyPage)
                {
                    GameObject mypageStateObj = GameObject.Find("SceneState");
                    MyPageSceneState state = mypageStateObj.GetComponent<MyPageSceneState>();
                    state.UpdateArenaLife();
                }

                if (SceneControl.NowScene == SceneType.ArenaTop)
                {
                    GameObject arenaStateObj = GameObject.Find("SceneState");
                    ArenaSceneState state = arenaStateObj.GetComponent<ArenaSceneState>();
                    state.UpdateArenaLife();
                }


                if (arena.status.bp < 5)
                {
                    bpRecoverySecCount = bpRecoverySec;
                }
                else
                {
                    break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield break;
    }


    /// <summary>
    /// Returns the ID of the first unit-strength campaign whose start and end bracket the current
    /// server Unix time, or 0 when none is active. If periods overlap, list order decides which ID
    /// wins.
    /// </summary>
    public int GetUnitStrengthCampaign()
    {
        int result = 0;
        long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
        List<MasterCampaignPeriod.Param> campaignList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitStrengthCampaignList();
        foreach (var campaign in campaignList)
        {
            // Both ends are inclusive. A campaign from 1000 to 2000 matches at exactly 1000 and at
            // exactly 2000.
            if (campaign.started_at <= nowTime && campaign.ended_at >= nowTime)
            {
                result = campaign.campaign_id;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same first-match rule and 0 fallback, applied to the accessory-strength campaign list.
    /// </summary>
    public int GetAcceStrengthCampaign()
    {
        int result = 0;
        long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		List<MasterCampaignPeriod.Param> campaignList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceStrengthCampaignList();
        foreach (var campaign in campaignList)
        {
            if (campaign.started_at <= nowTime && campaign.ended_at >= nowTime)
            {
                result = campaign.campaign_id;
                break;
            }
        }

        return result;
    }
    /// <summary>
    /// Same first-match rule and 0 fallback, applied to the drop campaign list.
    /// </summary>
    public int GetDropCampaign()
    {
        int result = 0;
        long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
        List<MasterCampaignPeriod.Param> campaignList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDropCampaignList();
        foreach (var campaign in campaignList)
        {
            if (campaign.started_at <= nowTime && campaign.ended_at >= nowTime)
            {
                result = campaign.campaign_id;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same first-match rule and 0 fallback, applied to the stamina campaign list.
    /// </summary>
    public int GetStaminaCampaign()
    {
        int result = 0;
        long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
        List<MasterCampaignPeriod.Param> campaignList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStaminaCampaignList();
        foreach (var campaign in campaignList)
        {
            if (campaign.started_at <= nowTime && campaign.ended_at >= nowTime)
            {
                result = campaign.campaign_id;
                break;
            }
        }

        return result;
    }

    #endregion

    #region ---- チュートリアルステータスセットアップ ----

    /// <summary>
    /// Turns the server's tutorial_status into the arena and multi unlock flags. It needs user.data
    /// to be constructed, which ConstructionPlayerInfo does just before calling it.
    /// </summary>
    public void SetTutorialStatus()
    {
        Debug.Log("<color=lime>SetTutorialStatus</color>");
        // Status 1 opens arena, 2 opens multi, and 3 opens both. Other values change nothing. The
        // flags are only ever set true here, so a flag that is already open stays open.
        switch (this.user.data.tutorial_status)
        {
            case 0:
                
                break;
            case 1:
                // アリーナ解放
                this.isArenaOpen = true;
                break;
            case 2:
                // マルチ解放
                this.isMultiOpen = true;
                break;
            case 3:
                // どちらも解放
                this.isArenaOpen = true;
                this.isMultiOpen = true;
                break;
            default:
                
                break;
        }
    }

    #endregion

    #region ---- マルチ ----

    /// <summary>
    /// Set true by SetTutorialStatus. GoToMultiRoom refuses to open a room while this is false,
    /// unless its caller turns the check off.
    /// </summary>
    public bool isMultiOpen = false;

    /// <summary> マルチプレイヤー情報 </summary>
    public Dictionary<int, MultiPlayer> multiPlayers = new Dictionary<int, MultiPlayer>();
    /// <summary> マルチプレイヤーのユーザIDリスト </summary>
    public List<uint> multiPlayerUsersIds = new List<uint>();
    /// <summary> マルチプレイヤーのユニットIDリスト </summary>
    public List<int> multiPlayerUnitsIds = new List<int>();
    public int multiPlayerTTL = 1000;

    /// <summary> マルチルームへ遷移する </summary>
    public void GoToMultiRoom(string _roomId, Action _callback = null, bool _isCheckOpen = true)
    {
        // Decides what to do with a multi room ID from outside the current flow. On refusal it
        // clears the stored room ID. On Title or Load it only stores the ID. On MultiTop it forces
        // a reload, and on other allowed scenes it starts a normal switch.
        Debug.Log("++ GoToMultiRoom  roomId : " + _roomId);
        Debug.Log("UserId " + SingletonMonoBehaviour<GameDataManager>.Instance.UserId);
        Debug.Log("tutorialProgress " + SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress);

        if (string.IsNullOrEmpty(_roomId))
        {
            return;
        }

        // A user ID of 0 or a tutorial progress at or before END_BATTLE_FREPORT counts as
        // mid-tutorial. Any stored room ID is then blanked so it is not picked up later.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.UserId == 0
            || SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress <= TutorialProgress.END_BATTLE_FREPORT)
        {
            // チュートリアル途中の場合はキャンセル
            if (!string.IsNullOrEmpty(_roomId))
            {
                PlayerPrefs.SetString("GoToMultiRoomId", string.Empty);
                PlayerPrefs.Save();
            }
            return;
        }

		// Passing _isCheckOpen as false skips the multi-unlock check, so a caller can go to the
		// room before isMultiOpen is set.
		if (_isCheckOpen && !SingletonMonoBehaviour<GameDataManager>.Instance.isMultiOpen)
        {
            // マルチ未開放はキャンセル
            if (!string.IsNullOrEmpty(_roomId))
            {
                PlayerPrefs.SetString("GoToMultiRoomId", string.Empty);
                PlayerPrefs.Save();
            }
            return;
        }

        // On Title or Load, only the room id is stored, for the home screen to use. Only this branch
        // invokes _callback.
        if (SceneControl.NowScene == SceneType.Title || SceneControl.NowScene == SceneType.Load)
        {
            PlayerPrefs.SetString("GoToMultiRoomId", _roomId);
            PlayerPrefs.Save();
            if (_callback != null)
            {
                _callback();
            }
        }
        else if (SceneControl.NowScene == SceneType.Battle || SceneControl.NowScene == SceneType.GachaResultEffect ||
            SceneControl.NowScene == SceneType.GachaAcceResultEffect || SceneControl.NowScene == SceneType.MultiMatching)
        {
            // In these four scenes the request is dropped. The room ID is neither stored nor
            // cleared, so any earlier stored value stays.
            Debug.Log("++++ マルチルームに遷移できないシーンにいるのでスキップ");
        }
        else if (SceneControl.NowScene == SceneType.MultiTop)
        {
            // Already on MultiTop, a normal switch is not used. The current session is dropped and
            // the scene is reloaded with the new room ID.
            this.ForcedSceneChangeMulti(_roomId);
        }
        else
        {
            // Every other scene stores the ID and lets UrlSchemeMultiManager take over.
            this.SceneChangeMulti(_roomId);
        }
    }

    /// <summary>
    /// Stores and flushes the room ID before asking UrlSchemeMultiManager to set up, so that setup
    /// can read the ID back from PlayerPrefs.
    /// </summary>
    public void SceneChangeMulti(string _roomId)
    {
        PlayerPrefs.SetString("GoToMultiRoomId", _roomId);
        PlayerPrefs.Save();
        UrlSchemeMultiManager.Instance.SettingMultiMaster();
    }

    /// <summary>
    /// Saves the room ID first, then disconnects Photon, shows the connecting overlay and forces
    /// MultiTop to load. The reloaded scene can then read the ID from PlayerPrefs.
    /// </summary>
    public void ForcedSceneChangeMulti(string _roomId)
    {
        PlayerPrefs.SetString("GoToMultiRoomId", _roomId);
        PlayerPrefs.Save();
        // The disconnect comes before the forced load, so the reloaded MultiTop does not inherit
        // the old Photon connection.
        PhotonNetwork.Disconnect();
        SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
        SceneControl.ForcedLoad(SceneType.MultiTop);
    }
    #endregion

    #region ---- イベント開催判定 ----

    /// <summary>
    /// レイドイベントが開催中かどうか
    /// </summary>
    public bool IsRaidEventOpen()
    {
        // Master events with event_type 6 are treated as raid events. The result is true if any
        // one of them passes IsEventQuestOpen, and once one passes the rest are not checked.
        bool isOpen = false;
        List<MasterEvent.Param> raidEvents = SingletonMonoBehaviour<MasterDataManager>.Instance.master_event.param.FindAll(p => p.event_type == 6);
        foreach (var raidEvent in raidEvents)
        {
            int eventId = raidEvent.event_id;
            if (!isOpen)
            {
                isOpen = IsEventQuestOpen(eventId);
            }
        }
        return isOpen;
    }

    /// <summary>
    /// レイドイベントのIDを取得する
    /// </summary>
    public int GetRaidEventId()
    {
        // Returns the ID of the first event_type 6 entry in master order, or 0 when there is none.
        // It does not check whether that event is open.
        List<MasterEvent.Param> raidEvents = SingletonMonoBehaviour<MasterDataManager>.Instance.master_event.param.FindAll(p => p.event_type == 6);
        foreach (var raidEvent in raidEvents)
        {
            return raidEvent.event_id;
        }
        return 0;
    }

    /// <summary>
    /// イベントクエストが開放中かどうか
    /// </summary>
    /// <param name="_eventId"></param>
    public bool IsEventQuestOpen(int _eventId)
    {
        // Decides whether the event can be entered. It needs a server period status and a master
        // entry, an open state with enterable quests (except for category 2), a current time
        // inside the master start and close times, and time still left on the period clock.
        bool isOpen = false;
        EventPeriodStatus periodStatus = SingletonMonoBehaviour<GameDataManager>.Instance.eventPeriod.GetEventPeriodStatus(_eventId);
        if (periodStatus == null)
        {
            return isOpen;
        }

        MasterEvent.Param masterEvent = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvent(_eventId);
        if (masterEvent == null)
        {
            Debug.Log("eventId " + _eventId + " is No Data");
            return isOpen;
        }

        // Category 2 skips the status and quest checks and goes straight to the time checks.
        if (masterEvent.category_type != 2)
        {
            // 開催状態の確認
            if (periodStatus.event_status != 1 || periodStatus.open_time <= 0)
            {
                return isOpen;
            }

            // For progress_type 1, the event counts as closed when no linked progress quest is
            // enterable. An empty progress list also counts as closed, since closedCount 0 equals
            // Count 0.
            if (masterEvent.progress_type == 1)
            {
                // 進行先のクエストがすべて入場不可なら閉じている
                List<MasterEventProgressToEvent.Param> progressList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEventProgressToEventList(masterEvent.event_id);
                if (progressList != null)
                {
                    int closedCount = 0;
                    foreach (var progressEvent in progressList)
                    {
                        if (!SingletonMonoBehaviour<GameDataManager>.Instance.enterableQuest.IsEnterableQuest(progressEvent.event_id, progressEvent.world_id, progressEvent.dungeon_id, progressEvent.quest_id))
                        {
                            closedCount++;
                        }
                    }
                    // The event stays open as long as at least one linked quest is enterable. For
                    // example, 3 linked quests with 2 closed leaves it open.
                    if (closedCount == progressList.Count)
                    {
                        return isOpen;
                    }
                }
            }
            else
            {
                // 入場可能なクエストが無ければ閉じている
                int enterableCount = 0;
                // Any other progress type checks the event's own quests directly. An empty quest
                // list gives enterableCount 0 and closes the event.
                List<MasterQuest.Param> questList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuestEvent(_eventId);
                foreach (var quest in questList)
                {
                    if (SingletonMonoBehaviour<GameDataManager>.Instance.enterableQuest.IsEnterableQuest(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id))
                    {
                        enterableCount++;
                    }
                }
                if (enterableCount <= 0)
                {
                    return isOpen;
                }
            }
        }

        // The master start and close times are stored as strings of Unix seconds. Text that is not
        // a number would throw from long.Parse.
        long startedAt = long.Parse(masterEvent.started_at);
        long closedAt = long.Parse(masterEvent.closed_at);
        long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
        DateTime now = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime();
        // Both bounds are inclusive. A time equal to startedAt or closedAt still passes.
        if (startedAt > nowTime || closedAt < nowTime)
        {
            return isOpen;
        }

        // Events of type 2 use the combined rule below. Every other type is judged only by the
        // time left on the period clock.
        if (masterEvent.event_type == 2)
        {
            if (periodStatus.event_status == 1 || periodStatus.is_open_week == 1)
            {
                // The close moment is open_time added to eventPeriod.nowUnixTime. For example,
                // 3600 added to a nowUnixTime of 1,000,000 closes at 1,003,600.
                long closeUnixTime = periodStatus.open_time + SingletonMonoBehaviour<GameDataManager>.Instance.eventPeriod.nowUnixTime;
                DateTime closeTime = SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime(closeUnixTime);
                TimeSpan remaining = closeTime - now;
                // Open only when some whole day, hour, minute or second remains. Under one second
                // left, or a close time already past, leaves isOpen false.
                if (remaining.Days > 0 || remaining.Hours > 0 || remaining.Minutes > 0 || remaining.Seconds > 0)
                {
                    isOpen = true;
                }
            }
            // For categories other than 2, an open_time of 0 or less already returned closed
            // earlier. So this fallback, which opens on status 1 with no weekly opening and no
            // open time, can only apply to category 2 events.
            if (periodStatus.event_status == 1 && periodStatus.is_open_week == 0 && periodStatus.open_time <= 0)
            {
                isOpen = true;
            }
        }
        else
        {
            // Same close-time calculation as the type 2 branch, but applied without any status
            // condition.
            long closeUnixTime = periodStatus.open_time + SingletonMonoBehaviour<GameDataManager>.Instance.eventPeriod.nowUnixTime;
            DateTime closeTime = SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime(closeUnixTime);
            TimeSpan remaining = closeTime - now;
            if (remaining.Days > 0 || remaining.Hours > 0 || remaining.Minutes > 0 || remaining.Seconds > 0)
            {
                isOpen = true;
            }
        }

        return isOpen;
    }

    #endregion

    #region ---- gaias ----

    /// <summary>
    /// 接続先フィールドNo.
    /// </summary>
    public string fieldNo = "01";

    #endregion

    [Header("----- ゲーム設定 -----")]
    public int gameSpeedIndex = 4;
    public float gameSpeed = 1f;
    #region ---- ライフ、BP情報 ----

    /// <summary> ライフ回復時間までのカウント </summary>
    public int lpRecoverySecCount = 0;
    /// <summary> 回復中コルーチン </summary>
    Coroutine lpRecoveryCoroutine = null;

    /// <summary> レイドLP回復時間までのカウント </summary>
    public int raidLpRecoverySecCount = 0;
    /// <summary> 回復中コルーチン </summary>
    Coroutine raidLpRecoveryCoroutine = null;

    /// <summary> BP回復時間までのカウント </summary>
    public int bpRecoverySecCount = 0;
    /// <summary> 回復中コルーチン </summary>
    Coroutine bpRecoveryCoroutine = null;

    #endregion

    #region ---- その他データ ----

    /// <summary> 他画面へ移動前のマルチ空き家予告通知の継続時間(秒) </summary>
    public int multiEmptyTTL;

    /// <summary> マッチングした相手のユーザID </summary>
    public uint matchingUserId = 0;

    /// <summary> アリーナバトルの結果データ(送受信データ) </summary>
    public RespBattleResultArena btlResultArena;

    /// <summary> アリーナ対戦相手のユニットIDリスト </summary>
    public List<int> arenaEnemyUnitsId = new List<int>();
    /// <summary> アリーナ対戦相手のユニットリスト </summary>
    public List<UnitData> arenaEnemyUnits = new List<UnitData>();

    public List<ItemData> elements = new List<ItemData>();
    public List<ItemData> equips = new List<ItemData>();

    // 遷移時の更新用データ

	//　遷移時の取得するデータを把握しておくbool
    [Header("----- その他保持データ -----")]
    public bool isUpdateData = true;

    /// <summary> ダンジョン選択情報 </summary>
    public MasterDungeon.Param selectDungeon = null; // ポータルから必要



	// ユニットの選択情報
	private UnitData selectUnit = null; // ワールド画面から必要
	// ユニットのギア選択情報
	private UnitData selectUnitGear = null; // ワールド画面から必要
	// アクセサリーの選択情報
	private AccessoryData selectAcce = null; // 必要
	// アクセサリーのギア選択情報
	private AccessoryData selectAcceGear = null; // 必要





	// ガチャ選択情報
	public GachaListData selectGacha = null;
	// ガチャ選択グループID
	public int selectGachaGroupId = 0;
	// ガチャ選択タイプ
	public int selectGachaType = 0;
	// 引いたガチャID
	public int executeGachaId = 0;

	// ガチャチケットから出た限定ユニットかどうか
	public bool gachaTicketExUnit = false;

	/// <summary>
	/// Results of the latest gacha draw, split into units, accessories and items. Nothing in this
	/// class sets or clears them.
	/// </summary>
	public List<ResUserUnit> gachaUnits;
	public List<ResUserAccessory> gachaAcce;
	public List<GachaItem> gachaItem;

    #endregion

    #region ---- シナリオ進行 ----

    /// <summary> 選択した部屋のID(タイトルから必要) </summary>
    public int selectRoomId = 0;
    /// <summary> 選択した部屋のタイプ </summary>
    public int selectRoomType = 0;
	/// <summary>
	/// Neither this nor selectProgressId is reset by ClearAllData or Construction. They keep their
	/// values until a screen changes them.
	/// </summary>
	public int selectEventId = 0;
	public int selectProgressId = 0;
    /// <summary>
    /// 必要イベントチケットの枚数(ポータルから必要)
    /// </summary>
    public int needCost = 0;

    #endregion

    #region ---- バトル結果 ----

    /// <summary>バトル入場時にセットされたフレンド情報</summary>
    public List<FriendDetailData> loadBtlFriends;

    /// <summary>
    /// ワールドからバトルに遷移したかどうかの情報
    /// </summary>
    public bool
    isFromWorld,
    isFromWorldStory,
    isFromWorldBattleStory,
    isFromWorldBattle,
	isFromWorldEvent;
	
	/// <summary>
	/// Construction sets storyEndCallback to null but leaves storyEndCallbackSub untouched, so the
	/// sub callback survives a data rebuild.
	/// </summary>
	public Action storyEndCallback = null,
	storyEndCallbackSub = null;


	#endregion

	#region ---- ワールド情報 ----

	/// <summary> 選択中のアビリティ </summary>
	public AbilityData selectAbility;

	#endregion

    #region ---- データ保持用 ----

	public int storyStartId;
	public int storyEndId;

	public Action cbGoBattle;

   /// <summary>
   /// バトルパーティ編成で交換したアイテム(マイページで反映する必要がある)
   /// </summary>
	public List<RespBattleItem> resBattleItemEdit;

	// ユニット強化に選んだ素材
	public List<UpgradeMaterial> upgradeMaterials = new List<UpgradeMaterial> ();
	// ユニット強化結果レスポンス
	public ResUpgradeUnit upgradeResponse = null;
	// アクセサリー強化結果レスポンス
	public ResUpgradeAccessory upgradeAcceResponse = null;

	/// <summary>
	/// 選択したステータスタイプ
	/// </summary>
	public int selectStrengthType = 0;



	// 進化に選んだ素材
	public List<UpgradeMaterial> evolutionMaterials = new List<UpgradeMaterial> ();
	// 進化前の単体ユニットデータ
	public UnitData beforeEvolutionUnitData = null;
	// 進化結果レスポンス
	public ResEvolutionUnit evolutionUnitResponse = null;

    /// <summary>
    /// 選択したステータスタイプ
    /// </summary>
    public int selectEvolutionType = 0;

    /// <summary>
    /// 売却したユニット情報(結果のみ必須なので、クラス化はしない)
    /// </summary>
    public ReqSellUnit reqSellUnits;
	/// <summary>
	/// Unlike reqSellUnits, this accessory sale request is not cleared by ClearSellData.
	/// </summary>
	public ReqSallAcce reqSaleAcce;

	/// <summary>
	/// 合計経験値
	/// </summary>
	private int totalExp;
	public int TotalExp {
		get { return totalExp; }
		set { totalExp = value; }
	}

	/// <summary>
	/// 必要ゴールド
	/// </summary>
	private int needGold;
	public int NeedGold {
		get { return needGold; }
		set { needGold = value; }
	}

	/// <summary>
	/// アトラスの管理を行う
	/// </summary>
	public UIAtlas unitListAtlas;
	public UIAtlas itemListAtlas;
	public UIAtlas acceListAtlas;
	public UIAtlas skillListAtlas;
	public UIAtlas mypageBannerAtlas;

    public bool isScenarioBattle = false;

    public int endScenarioId;
    public int endBattleTurn = 0;


	public string scenarioName = string.Empty;

	#endregion

	#region ---- 処理スキップフラグ ----

    public bool 
    isTutorialSkip = false;

	/// <summary> OP演出を表示したかどうか </summary>
	public bool
    isOpning = false, // OP演出を表示した事がある場合はtrue; 演出表示中もfalse
    isArenaOpen = false;

	/// <summary> インフォメーションを一度表示したかどうか </summary>
	public bool isShowInformation = false;

	/// <summary> メニュー表示前のフレンドスクロール位置 </summary>
	public float menuScrollPosition = 0f;

	/// <summary> タイトルに戻るかどうか </summary>
	public bool isGoToTitle = false;

    /// <summary> アリーナシーンに移動したかどうか </summary>
    public bool isArenaScene = false;

    #endregion

}

/*
 * Runs the battle result panel. Set takes the user's current level and experience and fills the
 * trophy rows. It then loads the treasure-box bundle, plus any unit bundles needed by reward, drop
 * and bond-bonus entries, and in its load callback builds the reward boxes, starts the
 * ResultAction coroutine and fills the bonus rows. ResultAction animates the trophy stars, gold,
 * experience and the level gauge. SkipResultAction can jump straight to the end state. Either way
 * the flow goes to the level-up dialog or to NextActionToGetItem, which may chain raid windows
 * before PopGetItems opens every box in turn. Only after that does isOkButton let OnSkip forward
 * to OnOkButton and the callback given to Set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 戦闘リザルト情報ダイアログ
public class BattleResultInfoWindow : MonoBehaviour
{
    /// <summary>
    /// Turned on only in Set, for a guest in a multi battle, together with hiding the trophy and
    /// bonus groups.
    /// </summary>
    public GameObject imgMultiClear;                // マルチクリア
    [Header("----- トロフィー関連 -----")]
    public GameObject trophyGroup;                  // トロフィーグループ
	/// <summary>
	/// trophyStars, trophyItems and trophyClearValue are read by the same index: position i in each
	/// is the i-th trophy after Set sorts them by mission_id.
	/// </summary>
	public List<SwitchTabSetting> trophyStars;		// トロフィースター
    public UIGrid trophyStarGrid;                   // トロフィースターグリッド
    public List<GameObject> trophyItems;
    public List<UILabel> trophyNames;               // トロフィー名
    /// <summary>
    /// One clear_type per displayed trophy, in display order. ResultAction and SkipResultAction
    /// grow a star only where the value is 1.
    /// </summary>
    private List<int> trophyClearValue = new List<int>();// クリア判定

    [Header("----- 獲得データ関連 -----")]
	public UILabel lblGetSz;						// 獲得ゴールド
    public UILabel lblGetExp;					    // 獲得経験値

    [Header("----- ユーザーレベル関連 -----")]
	public UILabel lblLv;							// 現在のレベル
    public UILabel lblNeedExp;						// 次のレベルまでの必要経験値
    public UISprite sliderExp;						// 進捗

    [Header("----- 特別ボーナス関連 -----")]
    public GameObject getBonusGroup;                // 特別ボーナスグループ
    public GameObject rewardItemOrigin;             // 獲得アイテムオリジナル
    /// <summary>
    /// Filled in Set only for trophies whose clear_type is 1. It is read by the bundle collection
    /// and by SetRewardDrop.
    /// </summary>
    private List<MasterTrophyReward.Param> trophyGetRewards = new List<MasterTrophyReward.Param>();				// 獲得報酬情報
    public GameObject objBonusGroup;                // ボーナスグループ
    public UIGrid bonusGrid;                        // ボーナスグリッド
    /// <summary>
    /// Boxes built by SetRewardDrop under bonusGrid. PopGetItems opens them one by one.
    /// </summary>
    private List<BtlResultDropBox> trophyBoxList = new List<BtlResultDropBox>();
    public UIScrollView rewardScrollView;			// 獲得報酬スクロールビュー
    public BoxCollider rewardScrollBarColloder;		// 獲得報酬スクロールバー判定

    [Header("----- 獲得報酬関連 -----")]
    public Transform getRewardGroup;                // 獲得報酬グループ
    public GameObject objRewardGroup;               // 獲得報酬グループ
    public UIGrid rewardGrid;						// 獲得報酬グリッド
    /// <summary>
    /// Boxes built by SetRewardDrop under rewardGrid, one per drop unit or one per type-12 drop.
    /// </summary>
    private List<BtlResultDropBox> dropBoxList = new List<BtlResultDropBox>();
    public UIScrollView dropScrollView;				// 獲得報酬スクロールビュー
    public BoxCollider dropScrollBarColloder;		// 獲得報酬スクロールバー判定

    [Header("----- 覚醒ボーナス関連 -----")]
    public GameObject getTrustBonusGroup;           // 覚醒ボーナスグループ
    public List<BtlResultTrustBonusItem> getTrustBonusItems;
    /// <summary>
    /// Gathered from every bonus row filled in SetTrustBonusItems, so PopGetItems can open them
    /// after the drops.
    /// </summary>
    private List<BtlResultDropBox> trustBoxList = new List<BtlResultDropBox>();

    public GameObject objOkButton;                       // 決定ボタン
    /// <summary>
    /// Stays false until PopGetItems has opened everything and IE_WaitOkButton has waited 0.1 s.
    /// Until then OnSkip skips the animation instead of confirming.
    /// </summary>
    private bool isOkButton;

    [Header("----- ユーザーレベルアップダイアログ関連 -----")]
    public BattleResultUserLvUpWindow userLvUpWindow;

    [Header("----- レイドリザルト関連 -----")]
    public RaidResultInfoWindow raidResultInfoWindow;
    public RaidResultGetItemWindow raidResultGetItemWindow;

    private GameDataManager gdm;
    private RespBattleResult resultData;
    private int nowQuestAllTrophyCount;		// クエストのトロフィー総数
    /// <summary>
    /// Level captured in Set before any experience is added. ResultAction counts up from it when it
    /// labels each level-up step.
    /// </summary>
    private int beforeUserLevel;            // レベルアップ直前のレベル
    private System.Action callback;         // 閉じる時ボタン
    /// <summary>
    /// Experience still needed for the next level when Set ran. It is passed to ResultAction as the
    /// starting number of the gauge countdown.
    /// </summary>
    private int memFastExp;                 // ゲージ周りの処理用

    public BattleResultSceneState sceneState;
    private User userData;
    /// <summary>
    /// Kept so SkipResultAction can stop the animation part-way.
    /// </summary>
    private Coroutine resultActionCoroutine;          // リザルト演出
    /// <summary>
    /// The countdown coroutine for the needed-experience label. It is also stopped on skip.
    /// </summary>
    private Coroutine remainingExpMovingCoroutine;    // ゲージの余りの経験値
    /// <summary>
    /// True only while ResultAction runs, from its start until its final wait. SkipResultAction
    /// does nothing when it is false.
    /// </summary>
    private bool isPlayResultAction;                  // リザルト演出再生する事
    /// <summary>
    /// Set once ResultAction has added give_experience to userData, so SkipResultAction does not
    /// add it a second time.
    /// </summary>
    private bool isAddExp;                            // リザルト演出で経験値を追加する処理

    /// <summary>
    /// Index into resultData.raid_item for the chain of windows in ShowRaidGetItem.
    /// </summary>
    private int raidGetItemCount;           // レイドポイント報酬獲得数

    /// <summary>
    /// Makes the skip one-shot: the second and later presses before the OK state do nothing.
    /// </summary>
    private bool isSkip = false;

    // Use this for initialization
    void Start ()
    {
	}

    // Update is called once per frame
    void Update ()
    {
	}

    // 隠す
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 右側情報を設定する
    /// </summary>
    /// <param name="_data">戦闘リザルト情報</param>
    /// <param name="_atlas">アトラス</param>
    /// <param name="_callback">ボタン押下時コールバック</param>
    public void Set(RespBattleResult _data, UIAtlas _atlas, System.Action _callback)
    {
        // Stored here and invoked only from OnOkButton.
        callback = _callback;

        // ゲームデータマネージャ取得（アイテムデータなど使用しているため）
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        // 戦闘リザルト情報設定
        resultData = _data;

        // UserIconから値をカットしたものをスタートにする
        userData = new User();
        // userData is the object whose level and experience the gauge math reads. This class
        // raises both on it as the animation adds the battle's experience.
        userData.Construct(gdm.user.data);

        // 初期化
        lblGetSz.text = "0";
        lblGetExp.text = "0";
        beforeUserLevel = userData.data.level;
        // "D3" pads to three digits, so level 7 shows "007".
        lblLv.text = userData.data.level.ToString("D3");
        // The same number is later handed to ResultAction via memFastExp.
        memFastExp = userData.MathNextLvExp();
        lblNeedExp.text = memFastExp.ToString();

        // The gauge is the sprite's x scale. 1 means full, which is the value forced at max level.
        sliderExp.transform.localScale = new Vector3(userData.MathNextLvExpPer(), 1.0f, 1.0f);

        // 最大レベル時は必要経験値を表示しない
        if (userData.data.level >= userData.GetMaxLv()) {
            lblNeedExp.text = "---";
            sliderExp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        // マルチバトルクリアだったらトロフィー、獲得報酬非表示
        if (gdm.battleMode == GameDataManager.BattleMode.Multi && gdm.isMultiBattleGesut)
        {
            // Only the groups are hidden. The trophy loop below still runs and fills
            // trophyClearValue and trophyGetRewards.
            trophyGroup.SetActive(false);
            getBonusGroup.SetActive(false);
            imgMultiClear.SetActive(true);
        }

        // トロフィーデータをソート
        resultData.trophy.Sort((a, b) => a.mission_id - b.mission_id);

        // トロフィー
        int trophyCnt = 0;
		foreach (var trophy in resultData.trophy)
        {
            var traphyCondition = SingletonMonoBehaviour<MasterDataManager>.Instance.GetTrophyCondition(trophy.trophy_id, trophy.mission_id);
            var traphyType = SingletonMonoBehaviour<MasterDataManager>.Instance.GetTrophyType(traphyCondition.condition_type);

            var prog = new TrophyProgress();
            prog.event_id = trophy.event_id;
            prog.world_id = trophy.world_id;
            prog.dungeon_id = trophy.dungeon_id;
            prog.quest_id = trophy.quest_id;
            prog.trophy_id = trophy.trophy_id;
            prog.mission_id = trophy.mission_id;
            // is_clear is 0 only for clear_type 2. Both 0 and 1 become 1.
            prog.is_clear = (byte)((trophy.clear_type == 2) ? 0 : 1);
            prog.condition_type = (byte)traphyCondition.condition_type;
            prog.value = traphyCondition.value;
            prog.ability_type = traphyCondition.ability_type;
            trophyItems[trophyCnt].GetComponent<QuestMissionItem>().Set(prog);
            trophyItems[trophyCnt].SetActive(true);
            trophyStars[trophyCnt].gameObject.SetActive(true);

            // クリア達成
            if (trophy.clear_type == 1)
            {
                // The star is made visible but scaled to zero in x and y. ResultAction grows it to
                // 1 with iTween, and SkipResultAction sets it to one directly.
                trophyStars[trophyCnt].GetActiveObj().SetActive(true);
                trophyStars[trophyCnt].GetActiveObj().transform.localScale = new Vector3(0, 0, 1);
                trophyItems[trophyCnt].GetComponent<UIWidget>().alpha = 1.0f;

                // 報酬データ取得
                var traphyReward = SingletonMonoBehaviour<MasterDataManager>.Instance.GetTrophyReward(trophy.trophy_id, trophy.mission_id);
                // Only trophies cleared in this battle contribute rewards.
                trophyGetRewards.Add(traphyReward);
            }

            // クリア条件、達成条件なし
            if (trophy.clear_type == 2)
            {
                // clear_type 2 dims the row to half alpha and leaves the star object inactive.
                // Every other type activates it. For type 1 this repeats the activation above, and
                // the zero scale set there remains.
                trophyItems[trophyCnt].GetComponent<UIWidget>().alpha = 0.5f;
            }
            else
            {
                trophyStars[trophyCnt].GetActiveObj().SetActive(true);
            }
            // Recorded for every trophy, so its index matches trophyCnt.
            trophyClearValue.Add(trophy.clear_type);

            ++trophyCnt;
        }
        // Asks the NGUI grid to lay out the now-active stars again.
        trophyStarGrid.repositionNow = true;

        Debug.Log("<color=lime>===== 報酬、ドロップ関連素材のロード =====</color>");

        //********** 報酬BOX用のバンドルロード **********
        List<string> bundleNames = new List<string>();
        bundleNames.Add(AssetBundlePath.TreasureBox);
        // Loading is asynchronous, so everything that starts the result animation runs inside this
        // callback. On failure only the error is logged and no result animation is started from
        // here.
        AssetBundleManager.Instance.LoadAssetBundle(bundleNames.ToArray(), (bool _isSucces2, string _error2) => {
            if (_isSucces2)
            {
                // Collects unit bundle paths (item_type 1) from trophy rewards, drops and bond
                // bonuses, without duplicates. For example, the same unit in a reward and a drop
                // yields one path.
                List<string> aItemIdLst = new List<string>();

                // 報酬リストに含まれるユニットまたはアイテムのIDを取得
                foreach (var _reward in trophyGetRewards)
                {
                    //********** ユニット **********
                    if (_reward.item_type == 1)
                    {
                        // ユニットがまだ取得していないユニットならリストに追加
                        string _itemassetFullPath = AssetBundlePath.GetUnitPath(_reward.item_id);
                        if (aItemIdLst.Contains(_itemassetFullPath) == false)
                        {
                            aItemIdLst.Add(_itemassetFullPath);
                        }
                    }
                }

                // ドロップリストに含まれるユニットまたはアイテムのIDを取得
                foreach (var _drop in resultData.drop_item)
                {
                    //********** ユニット **********
                    if (_drop.item_type == 1)
                    {
                        // ユニットが取得していないユニットならリストに追加
                        string _itemassetFullPath = AssetBundlePath.GetUnitPath(_drop.item_id);
                        if (aItemIdLst.Contains(_itemassetFullPath) == false)
                        {
                            aItemIdLst.Add(_itemassetFullPath);
                        }
                    }
                }

                // 絆ボーナスリストに含まれるユニットまたはアイテムのIDを取得
                if (resultData.trust_bonus_items != null)
                {
                    foreach (var _bondBonus in resultData.trust_bonus_items)
                    {
                        foreach (var _bonus in _bondBonus.bonus_items)
                        {
                            //********** ユニット **********
                            if (_bonus.item_type == 1)
                            {
                                // ユニットが取得していないユニットならリストに追加
                                string _itemassetFullPath = AssetBundlePath.GetUnitPath(_bonus.item_id);
                                if (aItemIdLst.Contains(_itemassetFullPath) == false)
                                {
                                    aItemIdLst.Add(_itemassetFullPath);
                                }
                            }
                        }
                    }
                }

                // ユニット画像取得
                var unitAssetRequesCount = aItemIdLst.Count;
                // With no unit bundles to fetch, the second load is skipped and the same setup
                // runs at once in the else branch.
                if (unitAssetRequesCount > 0)
                {
                    //********** ロード開始 **********
                    SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

                    // ユニットのバンドルロード
                    AssetBundleManager.Instance.LoadAssetBundle(aItemIdLst.ToArray(), (bool _isSuccess, string _error) => {
                        if (_isSuccess)
                        {
                            SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();

                            // SetRewardDrop must run before ResultAction so that trophyBoxList and
                            // dropBoxList are filled before PopGetItems goes through it. SetTrustBonusItems can
                            // follow StartCoroutine because the coroutine only runs to its first
                            // 0.2 s wait before returning here.
                            SetRewardDrop();

                            // 経験値、ゴールド以外の情報を設定終わった後にリザルト演出開始
                            resultActionCoroutine = StartCoroutine(ResultAction(memFastExp));

                            //絆ボーナス素材アイテムを設定
                            SetTrustBonusItems();
                        }
                        else
                        {
                            Debug.Log("ロード失敗 : " + _error);
                            SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
                        }
                    } );
                }
                else
                {
                    // Same order as the success branch above, without the indicator.
                    SetRewardDrop();

                    // 経験値、ゴールド以外の情報を設定終わった後にリザルト演出開始
                    resultActionCoroutine = StartCoroutine(ResultAction(memFastExp));

                    //絆ボーナス素材アイテムを設定
                    SetTrustBonusItems();
                }
            }
            else
            {
                Debug.Log(_error2);
            }

            // Clears the name list after the load has reported back.
            bundleNames.Clear();
        });
    }

    /// <summary>
    /// 覚醒ボーナスアイテムの設定
    /// </summary>
    private void SetTrustBonusItems()
    {
        // Walks the battle units in order and matches each to the bonus entry whose user_id parses
        // to its userId. setedList lets a user fill at most one row, so two units with the same
        // userId share one row. setIndex counts filled rows. A user_id that is not a plain
        // unsigned number makes uint.Parse throw.
        var setedList = new List<uint>();
        var setIndex = 0;
        foreach (var gdmUnity in gdm.battleUnits)
        {
            if(resultData.trust_bonus_items != null)
            {
                foreach (var buff in resultData.trust_bonus_items)
                {
                    if (gdmUnity.userId == uint.Parse(buff.user_id))
                    {
                        if (setedList.Contains(gdmUnity.userId) == false)
                        {
                            getTrustBonusItems[setIndex].sceneState = sceneState;
                            getTrustBonusItems[setIndex].Set(gdmUnity, buff.bonus_items);
                            // Appended after Set on the row, so the row's boxes are ready to be
                            // opened by PopGetItems.
                            trustBoxList.AddRange(getTrustBonusItems[setIndex].trustBoxList);
                            ++setIndex;

                            setedList.Add(gdmUnity.userId);
                            // Stops scanning bonus entries for this unit after its first match.
                            break;
                        }
                    }
                }
            }
        }

        // バトル編成ユニットに絆ボーナスがあるか
        if (setIndex > 0)
        {
            // The bonus group appears only if at least one row was filled.
            getTrustBonusGroup.SetActive(true);
        }
    }

    /// <summary>
    /// 報酬・ドロップアイテムの表示
    /// </summary>
    private void SetRewardDrop()
    {
        // 獲得したトロフィー報酬表示
        foreach (var reward in trophyGetRewards)
        {
            // One box per trophy reward, showing its full item_count.
            GameObject obj = GameObject.Instantiate(rewardItemOrigin.gameObject, transform.position, Quaternion.identity) as GameObject;
            obj.transform.parent = bonusGrid.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);

            BtlResultDropBox rewardBox = obj.GetComponent<BtlResultDropBox>();
            rewardBox.sceneState = sceneState;
            rewardBox.Create(reward.item_type, reward.item_id, reward.item_count, rewardScrollView);

            trophyBoxList.Add(rewardBox);
        }

        // ドロップしたアイテム情報表示
        foreach (var item in resultData.drop_item)
        {
            // A drop other than type 12 is split into one box per unit: item_count 3 gives three
            // boxes, each created with count 1, and a count of 0 gives none. Type 12 gets a single
            // box with the whole count.
            if (item.item_type != 12)
            {
                for (int i = 0; i < item.item_count; ++i)
                {
                    // オリジナルからオブジェクトインスタンス生成
                    GameObject obj = GameObject.Instantiate(rewardItemOrigin.gameObject, transform.position, Quaternion.identity) as GameObject;

                    // グリッドの子にしてスケールや位置を初期化
                    obj.transform.parent = rewardGrid.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = new Vector3(0, 0, 0);

                    // 獲得アイテム設定
                    BtlResultDropBox dropBox = obj.GetComponent<BtlResultDropBox>();
                    dropBox.sceneState = sceneState;
                    dropBox.Create(item.item_type, item.item_id, 1, dropScrollView);

                    dropBoxList.Add(dropBox);
                }
            }
            else
            {
                // オリジナルからオブジェクトインスタンス生成
                GameObject obj = GameObject.Instantiate(rewardItemOrigin.gameObject, transform.position, Quaternion.identity) as GameObject;

                // グリッドの子にしてスケールや位置を初期化
                obj.transform.parent = rewardGrid.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 0, 0);

                // 獲得アイテム設定
                BtlResultDropBox dropBox = obj.GetComponent<BtlResultDropBox>();
                dropBox.sceneState = sceneState;
                dropBox.Create(item.item_type, item.item_id, item.item_count, dropScrollView);

                dropBoxList.Add(dropBox);
            }
        }

        // Only rewardGrid is laid out here. bonusGrid is laid out at the start of PopGetItems.
        rewardGrid.repositionNow = true;
    }

    /// <summary>
    /// リザルト演出スキップ
    /// </summary>
    private void SkipResultAction()
    {
        // Sets the panel to its final state at once, then continues the same way ResultAction
        // would at its end.
        if (isPlayResultAction)
        {
            isPlayResultAction = false;

            // コルーチン停止
            if (resultActionCoroutine != null)
            {
                StopCoroutine(resultActionCoroutine);
                resultActionCoroutine = null;
            }
            if (remainingExpMovingCoroutine != null)
            {
                StopCoroutine(remainingExpMovingCoroutine);
                remainingExpMovingCoroutine = null;
            }
            // Halts the gauge tween so it cannot overwrite the scale set below.
            iTween.Stop(sliderExp.gameObject);

            // トロフィー判定
            int aStarCnt = 0;
            // Stars of cleared trophies are forced to full scale. Others keep their state.
            foreach (var clearValue in trophyClearValue)
            {
                if (clearValue == 1)
                {
                    trophyStars[aStarCnt].GetActiveObj().transform.localScale = Vector3.one;
                }
                ++aStarCnt;
            }

            // 獲得ゴールド
            lblGetSz.text = resultData.give_gold.ToString();

            // 獲得経験値
            lblGetExp.text = resultData.give_experience.ToString();

            // ユーザーレベルアップ確認
            int levelUpCount = resultData.user_status.to_level - resultData.user_status.from_level;

            // The level jumps straight to the server's to_level.
            userData.data.level = (ushort)resultData.user_status.to_level;
            if (!isAddExp)
            {
                // Added only if ResultAction had not added it yet.
                userData.data.experience = userData.data.experience + (uint)resultData.give_experience;
            }

            lblLv.text = resultData.user_status.to_level.ToString("D3");
            // Gauge and label are recomputed from the updated userData.
            sliderExp.transform.localScale = new Vector3(userData.MathNextLvExpPer(), 1.0f, 1.0f);

            lblNeedExp.text = userData.MathNextLvExp().ToString();

            if (userData.data.level >= userData.GetMaxLv())
            {
                lblNeedExp.text = "---";
                sliderExp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }

            // Same branch as at the end of ResultAction.
            if (levelUpCount == 0)
            {
                NextActionToGetItem();
            }
            else
            {
                PopUserLevelUpDialog();
            }
        }
    }

    /// <summary>
    /// リザルト演出
    /// </summary>
    private IEnumerator ResultAction(int memoryFastExp)
    {
        // Marks the animation as skippable.
        isPlayResultAction = true;

        // トロフィー判定
        yield return new WaitForSeconds(0.2f);
        int count = 0;
        foreach (var value in trophyClearValue)
        {
            if (value == 1)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("mission_clear");
                iTween.ScaleTo(trophyStars[count].GetActiveObj(), iTween.Hash(
                    "x", 1,
                    "y", 1,
                    "time", 0.3f,
                    "islocal", true,
                    "easeType", iTween.EaseType.linear
                ));
                // Each cleared trophy plays a 0.3 s grow and then waits 0.4 s before the next one.
                yield return new WaitForSeconds(0.4f);
            }
            ++count;
        }
        yield return new WaitForSeconds(0.5f);

        // ゴールド演出
        int loopCnt = 18;
        int soundKey = 2;
        float resultGold = resultData.give_gold;
        float viewGold = 0.0f;
        for (int i = 1; i <= loopCnt; ++i)
        {
            viewGold = (resultGold / loopCnt) * i;
            lblGetSz.text = Mathf.FloorToInt(viewGold).ToString();

            if (i % soundKey == 0)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("item_get");
            }

            yield return new WaitForSeconds(0.05f);
        }
        // Writes the exact integer after the loop, so the final text does not depend on float
        // rounding in the last step.
        lblGetSz.text = resultData.give_gold.ToString();
        yield return new WaitForSeconds(0.5f);

        // 経験値演出
        float resultExp = resultData.give_experience;
        float viewExp = 0.0f;
        for (int i = 1; i <= loopCnt; ++i)
        {
            viewExp = (resultExp / loopCnt) * i;
            lblGetExp.text = Mathf.FloorToInt(viewExp).ToString();

            if (i % soundKey == 0)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("item_get");
            }

            yield return new WaitForSeconds(0.05f);
        }
        lblGetExp.text = resultData.give_experience.ToString();
        yield return new WaitForSeconds(0.5f);

        // ブレークポイント
        float actionTime = 0.5f;

        // ユーザーレベルアップ確認
        int levelUpCount = resultData.user_status.to_level - resultData.user_status.from_level;

        // レベルがMAXの場合ゲージはそのままにする
        if (userData.data.level < userData.GetMaxLv())
        {
            int fastExp = memoryFastExp;

            if (levelUpCount > 0)
            {
                // Used only to label each level reached during the loop.
                int nextUserLv = beforeUserLevel;

                // ゲージ上昇演出
                for (int i = 0; i < levelUpCount; ++i)
                {
                    // ゲージが満タンになるまで一旦加算
                    yield return null;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
                    // Fills the gauge to full over actionTime for each level gained.
                    iTween.ScaleTo(sliderExp.gameObject, iTween.Hash(
                                "x", 1,
                                "time", actionTime,
                                "islocal", true,
                                "easeType", iTween.EaseType.linear
                    ));
                    
                    // Counts the needed-experience label down from fastExp to 0 alongside the
                    // tween.
                    remainingExpMovingCoroutine = StartCoroutine(remainingExpMoving(fastExp, 0, actionTime, false));
                    yield return new WaitForSeconds(actionTime);

                    // レベルアップ音の後に鳴ってほしいので鳴らす音を変える
                    SingletonMonoBehaviour<SoundManager>.Instance.StopSE();
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("lvup");

                    // Stops the fill tween before the gauge is reset to empty for the next level.
                    iTween.Stop(sliderExp.gameObject);

                    // レベルアップ後のゲージの値設定
                    ++nextUserLv;

                    // 次のレベル
                    lblLv.text = nextUserLv.ToString("D3");

                    // 0からスタートじゃなければ駄目かも
                    sliderExp.gameObject.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);

                    // Becomes the starting number of the next countdown.
                    fastExp = userData.MathNextLvExp(nextUserLv, 0);
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
                // Real level and experience are applied only after all the full-gauge steps.
                // isAddExp then tells a later skip not to add the experience again.
                userData.data.level = (ushort)resultData.user_status.to_level;
                userData.data.experience = userData.data.experience + (uint)resultData.give_experience;
                isAddExp = true;

                // 増加演出
                iTween.ScaleTo(sliderExp.gameObject, iTween.Hash(
                    "x", userData.MathNextLvExpPer(),
                    "time", actionTime,
                    "islocal", true,
                    "easeType", iTween.EaseType.linear
                ));

                // Counts down from fastExp to the requirement left at the new level. isLast makes
                // the label end on that exact value.
                remainingExpMovingCoroutine = StartCoroutine(remainingExpMoving(fastExp, userData.MathNextLvExp(), actionTime, true));
            }
            else
            {
                // No level gained: the gauge moves from its current fill to the new fraction, and
                // the label counts down from memoryFastExp.
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("level_uping");
                userData.data.experience = userData.data.experience + (uint)resultData.give_experience;
                isAddExp = true;

                // 増加演出
                iTween.ScaleTo(sliderExp.gameObject, iTween.Hash(
                    "x", userData.MathNextLvExpPer(),
                    "time", actionTime,
                    "islocal", true,
                    "easeType", iTween.EaseType.linear
                ));

                remainingExpMovingCoroutine = StartCoroutine(remainingExpMoving(fastExp, userData.MathNextLvExp(), actionTime, true));
            }
        }

        // ブレークポイント
        yield return new WaitForSeconds(actionTime);

        // From here on, SkipResultAction does nothing.
        isPlayResultAction = false;

        // Cuts any gauge sound still playing.
        SingletonMonoBehaviour<SoundManager>.Instance.StopSE();

        // レベルアップが無いならそのまま進める
        if (levelUpCount == 0)
        {
            NextActionToGetItem();
        }
        else
        {
            // An extra pause before the level-up dialog replaces the panel's flow.
            yield return new WaitForSeconds(actionTime);
            PopUserLevelUpDialog();
        }
    }

    /// <summary>
    /// 獲得できるアイテムを獲得する行動
    /// </summary>
    private void NextActionToGetItem()
    {
        // レイドバトルの結果
        if (resultData.raid != null && resultData.raid.lv > 0 && resultData.raid.point > 0)
        {
            raidResultInfoWindow.Show(resultData.raid, () =>
            {
                // アイテム取得ウィンドウ
                if(resultData.raid_item.Count > 0)
                {
                    // Restarts the chain from the first raid item.
                    raidGetItemCount = 0;
                    ShowRaidGetItem(() =>
                    {
                        StartCoroutine(PopGetItems());
                    });
                }
                else
                {
                    StartCoroutine(PopGetItems());
                }
            });
        }
        else
        {
            // 獲得アイテムポップアップ
            StartCoroutine(PopGetItems());
        }
    }

    /// <summary>
    /// レイドポイント報酬情報を表示
    /// </summary>
    private void ShowRaidGetItem(System.Action _endCallback)
    {
        // Each window's close callback calls this again. The index is raised after Show, so the
        // next call reads the next item. With 2 items: item 0 is shown and the count becomes 1; on
        // close item 1 is shown and the count becomes 2; on close 2 ≥ 2 and _endCallback runs.
        if(raidGetItemCount >= resultData.raid_item.Count)
        {
            _endCallback();
            return;
        }

        var item = resultData.raid_item[raidGetItemCount];
        raidResultGetItemWindow.Show(item, () =>
        {
            ShowRaidGetItem(_endCallback);
        });

        raidGetItemCount++;
    }

    /// <summary>
    /// ゲージの増減演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator remainingExpMoving(int fast, int last, float time, bool isLast)
    {
        // 初期値代入
        lblNeedExp.text = fast.ToString();

        // 差
        int difference = fast - last;

        // Ten steps of time/10 each. Step i shows last + difference × (9 − i)/10. For fast 200 and
        // last 50: step 0 shows 185 and step 9 shows 50.
        for (int i = 0; i < 10; ++i)
        {
            float tmp = last + (difference * (10 - i - 1) * 0.1f);
            lblNeedExp.text = ((int)tmp).ToString();

            yield return new WaitForSeconds(time * 0.1f);
        }

        // 最大の状態に戻す
        if (isLast)
        {
            // Writes the exact target at the end of the final countdown.
            lblNeedExp.text = last.ToString();
        }
    }

    private IEnumerator PopGetItems()
    {
        // Waits one frame before bonusGrid is laid out and the boxes start opening.
        yield return null;

        bonusGrid.repositionNow = true;
        {
            // アイテム獲得
            int index = 0;
            foreach(var reward in trophyBoxList)
            {
                yield return new WaitForSeconds(0.25f);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("item_get");
                reward.Open();

                // From the fourth box on, each open scrolls the view by 1.2 so new boxes come into
                // sight.
                if (index >= 3)
                {
                    rewardScrollView.Scroll(1.2f);
                }

                ++index;
            }

            yield return new WaitForSeconds(0.5f);
        }
        rewardGrid.repositionNow = true;
        {
            // アイテム獲得
            int index = 0;
            foreach (var drop in dropBoxList)
            {
                yield return new WaitForSeconds(0.25f);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("item_get");
                drop.Open();

                if (index >= 3)
                {
                    dropScrollView.Scroll(1.2f);
                }

                ++index;
            }
            yield return new WaitForSeconds(0.5f);
        }

        // 絆ボーナス
        foreach (var drop in trustBoxList)
        {
            yield return new WaitForSeconds(0.25f);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("item_get");
            drop.Open();
        }
        yield return new WaitForSeconds(0.5f);

        // スクロールバー判定有効化
        rewardScrollBarColloder.enabled = true;
        dropScrollBarColloder.enabled = true;

        foreach (var reward in trophyBoxList)
        {
            reward.SetCollider(true);
        }
        foreach (var drop in dropBoxList)
        {
            drop.SetCollider(true);
        }
        foreach (var drop in trustBoxList)
        {
            drop.SetCollider(true);
        }
        // The OK state starts only after all three lists have been opened.
        StartCoroutine(IE_WaitOkButton());
    }

    /// <summary>
    /// 決定ボタンを表示するまで少し待つ
    /// </summary>
    private IEnumerator IE_WaitOkButton()
    {
        yield return new WaitForSeconds(0.1f);

        isOkButton = true;
    }

    /// <summary>
    /// ユーザーのレベルアップダイアログを表示
    /// </summary>
    private void PopUserLevelUpDialog()
    {
        // Passes PopCloseUserLevelUpDialog as the close handler, so closing the dialog continues
        // to NextActionToGetItem.
        int nowUserLv = resultData.user_status.to_level;
        int aMaxLp = resultData.user_status.max_lp;
        int friend_cap = resultData.user_status.friend_cap;
        userLvUpWindow.Set(resultData.user_status.from_level, nowUserLv, aMaxLp, friend_cap, PopCloseUserLevelUpDialog);
    }

    /// <summary>
    /// ユーザーのレベルアップダイアログを閉じる
    /// </summary>
    public void PopCloseUserLevelUpDialog()
    {
        NextActionToGetItem();
    }

    /// <summary>
    /// 決定ボタン押下
    /// </summary>
    public void OnOkButton()
    {
        // The sound plays even when no callback was given.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");
		if (callback != null)
		{
            callback();
		}
    }

    /// <summary>
    /// スキップされたら
    /// </summary>
    public void OnSkip()
    {
        // Before the OK state, the first press skips the animation. After PopGetItems has
        // finished, any press confirms.
        if (isOkButton)
        {
            OnOkButton();
        }
        else
        {
            if (isSkip == false)
            {
                SkipResultAction();
                isSkip = true;
            }
        }
    }
}

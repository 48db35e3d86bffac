/*
 * Runs the second tutorial battle, which explains element advantage, and prepares its fixed result
 * and end-of-battle handler. The list constructor records the result and greys out retire and
 * guard. Processing is then polled, and its first step holds back for a short count of calls.
 * Progress moves through dialog callbacks. WaitCase holds the script still between messages.
 * CheckCase polls the battle state until the third wave begins, then hands over to the closing
 * messages. The last message names the enemy's element and the element strong against it.
 */
using System.Collections.Generic;

/// <summary>
/// 第2戦チュートリアル 属性相関図について
/// </summary>
public class TutorialBattle2
{
    /// <summary>
    /// No case matches this value, so Processing does nothing while a dialog is open.
    /// </summary>
    const int WaitCase = 99;

    /// <summary>
    /// This is the only case that polls battle state rather than waiting for a callback.
    /// </summary>
    const int CheckCase = 100;

    // 管理クラス受け取り
    private TutorialManager tm = null;

    // チュートリアルテキスト
    private List<TutorialText.Param> textList = null;

    // チュートリアル進行状況
    private int progress = 0;

    // 時間計測
    private float time = 0.0f;

    // ウエイト
    private int wait = 0;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TutorialBattle2()
    {
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TutorialBattle2(List<TutorialText.Param> _list)
    {
        // マネージャ取得
        tm = SingletonMonoBehaviour<TutorialManager>.Instance;

        textList = _list;

        CreateResultData();

        // メニュー項目を非アクティブ
        BattleUIManager.Instance.menuDialog.InvalidRetireButton();

        // 戦闘行動ボタン非アクティブ
        ActiveGuardBtn(false);

        // Delay before the first message, counted in Processing calls; see Wait.
        wait = 10;
    }

    /// <summary>
    /// チュートリアル進行管理
    /// </summary>
    public void Processing()
    {
        switch (progress)
        {
            case 0:
                // Returns early on the first nine calls, and the step begins on the tenth.
                if(Wait())
                {
                    return;
                }
                MenuButtonInactive();
                tm.DialogEnable(false);
                tm.SetDialogMessage(textList[0], () =>
                {
                    progress = 1;
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                progress = WaitCase;
                break;

            case 1:
                // The diagram stays visible only while text 1 is open and is hidden again in its
                // callback.
                tm.ViewCorrelationDiagram(true);
                tm.SetDialogMessage(textList[1], () =>
                {
                    tm.ViewCorrelationDiagram(false);
                    tm.SetUiRoot(false);
                    // The UI is hidden so the player fights on their own until CheckCase sees wave
                    // 3 and moves to step 3.
                    progress = CheckCase;
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                progress = WaitCase;
                break;

            case 2:
                break;

            case 3:
                tm.SetUiRoot(true);
                tm.SetDialogMessage(textList[2], () =>
                {
                    progress = 4;
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                progress = WaitCase;
                break;

            case 4:
                tm.SetDialogMessage(textList[3], () =>
                {
                    progress = 5;
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                progress = WaitCase;
                break;

            case 5:
                // The callback hides the dialog and UI but sets no step, so progress stays at
                // WaitCase for the rest of the battle.
                tm.SetDialogMessage(GetEmenyElementToWeak(), () =>
                {
                    tm.DialogEnable(false);
                    tm.SetUiRoot(false);
                }, new UnityEngine.Vector2(0.0f, -400.0f), DialogMessage.Size.Normal);
                progress = WaitCase;
                break;

            case CheckCase:
            if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.ActionSelect && BattleSceneManager.Instance.wave == 3)
                {
                    progress = 3;
                }
                break;
        }
    }

    /// <summary>
    /// メニューボタンを非アクティブにする
    /// </summary>
    private void MenuButtonInactive()
    {
        UIButton btn = tm.GetObjComponent<UIButton>("UI Root/Menu/imgBtn");
        btn.enabled = false;

        UISprite sprite = tm.GetObjComponent<UISprite>("UI Root/Menu/imgBtn");
        sprite.material = null;
        sprite.color = UnityEngine.Color.gray;

        UISprite sprite2 = tm.GetObjComponent<UISprite>("UI Root/Menu/imgBtn/imgLabel");
        sprite2.color = UnityEngine.Color.gray;
    }

    /// <summary>
    /// 敵属性によって有利属性の説明文を返す
    /// </summary>
    /// <returns></returns>
    private TutorialText.Param GetEmenyElementToWeak()
    {
        // The text is chosen from the first enemy's element. The element value is taken as 1 to 6,
        // indexing both tables after subtracting one.
        BtlUnitControl tmp = SingletonMonoBehaviour<TutorialManager>.Instance.GetObjComponent<BtlUnitControl>("EnemyUnit (1)");
        string[] textEl = new string[6] { "火", "水", "風", "土", "光", "闇" };
        // textW holds, for each element, the 1-based number of the element listed as advantaged
        // against it.
        int[] textW = new int[6] { 2, 4, 1, 3, 6, 5 };

        int enemyEl = tmp.unitData.element - 1;
        // Example: for element 1, enemyEl is 0, textW[0] is 2, parEl is 1, and the two inserted
        // names are "火" and "水".
        int parEl = textW[enemyEl] - 1;

        string param = string.Format(textList[4].text, textEl[enemyEl], textEl[parEl]);

        // The formatted text replaces the stored template in textList[4], so the list entry itself
        // is changed.
        textList[4].text = param;

        return textList[4];
    }

    /// <summary>
    /// 結果情報を作成
    /// </summary>
    private void CreateResultData()
    {
        RespBattleResult preResult = SingletonMonoBehaviour<GameDataManager>.Instance.battleResultData;

        RespBattleResult result = new RespBattleResult();

        result.battle_item_edit = new List<RespBattleItem>();

        result.drop_item = new List<RespResultDropItem>();

        result.event_progress_status = new RespEvent();

        result.trophy = new List<RespTrophy>();

        result.trust = new List<RespBattleTrustGet>();

        result.unit_status = new List<RespUnitStatus>();

        result.user_status = new RespUserStatus();

        // 物置画面へ行くと落ちるので、仮で報酬コレクションの情報を埋める

        result.trophy = new List<RespTrophy>();
        RespTrophy tmp1 = new RespTrophy();
        tmp1.clear_type = 1;
        tmp1.mission_id = -4;
        tmp1.trophy_id = -4;

        result.trophy.Add(tmp1);

        tmp1 = new RespTrophy();
        tmp1.clear_type = 1;
        tmp1.mission_id = -5;
        tmp1.trophy_id = -5;

        result.trophy.Add(tmp1);

        tmp1 = new RespTrophy();
        tmp1.clear_type = 1;
        tmp1.mission_id = -6;
        tmp1.trophy_id = -6;

        result.trophy.Add(tmp1);

        RespUnitStatus tmp = new RespUnitStatus();

        UnitData unitData = new UnitData();
        unitData.ConstructSimpleData(11);
        int startEx = unitData.MathTotalExp(10);

        // ユニット
        tmp.unique_unit_id = 1; // nullの対策
        tmp.unit_id = 11;
        tmp.from_level = 10;
        tmp.to_level = 10;
        // Continues from the first battle, whose result ended unit 11 at startEx + 10. This battle
        // adds 15 more, the same as give_experience.
        tmp.from_experience = (startEx + 10);
        tmp.to_experience = (startEx + 10 + 15);

        result.unit_status.Add(tmp);

        tmp = new RespUnitStatus();
        tmp.unique_unit_id = 2; // nullの対策
        tmp.unit_id = 121;
        tmp.from_level = 1;
        // Units 121 and 151 resume at 10 experience, where the first battle left them, reach 25,
        // and go up from level 1 to level 2.
        tmp.to_level = 2;
        tmp.from_experience = 10;
        tmp.to_experience = 25;

        result.unit_status.Add(tmp);

        tmp = new RespUnitStatus();
        tmp.unique_unit_id = 3; // nullの対策
        tmp.unit_id = 151;
        tmp.from_level = 1;
        tmp.to_level = 2;
        tmp.from_experience = 10;
        tmp.to_experience = 25;

        result.unit_status.Add(tmp);

        // ドロップアイテム
        RespResultDropItem tmp2 = new RespResultDropItem();
        tmp2.unique_ids = "0"; // アイテムがユニークの場合 設定が必要。
        tmp2.item_type = 6;
        tmp2.item_id = 1;
        tmp2.item_count = 2;
        tmp2.is_new = 0;
        tmp2.is_unique = 0;

        result.drop_item.Add(tmp2);

        tmp2 = new RespResultDropItem();
        tmp2.unique_ids = "0"; // アイテムがユニークの場合 設定が必要。
        tmp2.item_type = 6;
        tmp2.item_id = 4;
        tmp2.item_count = 1;
        tmp2.is_new = 1;
        tmp2.is_unique = 0;

        result.drop_item.Add(tmp2);

        // 戦績
         // これ2はチュートリアルで決め打ちする（第一戦不利属性を味方に付け、14 + 14で28にする）
        result.give_gold = 14;
        result.give_experience = 15;

        result.user_status.from_level = 1;
        result.user_status.to_level = 1;
        // sz is fixed at 28, twice the first battle's 14, as the Japanese comment above explains.
        result.user_status.sz = 28;

        SingletonMonoBehaviour<GameDataManager>.Instance.battleResultData = result;
        BattleSceneManager.Instance.battleResultCallback = () =>
        {
            GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

            gdm.isFromWorld = false;
            // The count in formation slot 0 is read before that slot is replaced, so the item
            // placed below keeps the player's existing count.
            gdm.cureAidCount = gdm.itemFormation.formation[0].count;

            gdm.itemBox.AddItem(6, 1, 2);
            // Matches the two drop entries built above: item 6/1 times two and item 6/4 times one.
            gdm.itemBox.AddItem(6, 4, 1);

            ItemData tmp = new ItemData();
            tmp.count = gdm.cureAidCount;
            tmp.desc = null;
            tmp.editType = 1;
            tmp.effectName = null;
            tmp.formationId = 973;
            tmp.index = 0;
            tmp.itemId = 1;
            tmp.itemType = 6;
            tmp.name = null;
            tmp.no = 1;
            tmp.price = 0;
            tmp.rarity = 0;
            tmp.set_limit_num = 50;
            tmp.uniqueId = 0;
            tmp.userId = 0;

            // The same item, id 1 of type 6 with the saved count, is placed in slot 0 of both the
            // battle formation and the saved formation.
            gdm.itemFormation.battleFormation[0] = tmp;
            gdm.itemFormation.formation[0] = tmp;

            SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.TutorialBattle2);
            // Moves the tutorial stage on before saving, so the saved state points at the next
            // stage.
            SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress = TutorialProgress.MyPage;
            SingletonMonoBehaviour<GameDataManager>.Instance.Save();

            // The friend selections are cleared after the save and before the result scene loads.
            gdm.battleFriend = null;
            gdm.battleFriendDetail = null;

            SceneControl.Load(SceneType.BattleResult, true); 
        };
    }

    /// <summary>
    /// ガードボタンの有効状態を切り替え
    /// </summary>
    /// <param name="flag"></param>
    private void ActiveGuardBtn(bool flag)
    {
        UIButton btn = tm.GetObjComponent<UIButton>("GuardButton");
        btn.enabled = flag;

        UISprite sprite = tm.GetObjComponent<UISprite>("imgGuardBtn");
        float col = flag ? 1.0f : 0.5f;
        sprite.color = new UnityEngine.Color(col, col, col, 1.0f);

        TweenColor tween = tm.GetObjComponent<TweenColor>("imgGuardBtn");
        tween.enabled = flag;
    }

    /// <summary>
    /// ウエイト
    /// </summary>
    /// <returns></returns>
    private bool Wait()
    {
        // Decrement first, then test. Starting from 10, the calls return true as wait falls from 9
        // to 1, and false once it reaches 0. It keeps decreasing below zero if called again.
        wait--;
        return wait>0;
    }
}

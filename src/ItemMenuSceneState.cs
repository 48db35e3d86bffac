/*
 * Drives the item menu screen. Awake configures the shared header and footer, switches the ticker
 * to item mode and starts the menu background music. Start fills the equipped-slot buttons from
 * the item formation, shows the accessory strengthening campaign icon when one is active, and
 * starts the accessory or item-menu tutorial step the player has reached. Tapping a slot stores
 * its index as the formation's changeIndex and loads the formation list scene, and the reset and
 * recommend buttons change the formation and redraw the slots. The seven list and accessory
 * buttons share the isBtn latch, so only the first of them tapped loads a scene.
 */
using UnityEngine;

public class ItemMenuSceneState : MonoBehaviour
{

    /// <summary>
    /// Set by the first list or accessory button tapped and not cleared in this class, so later
    /// taps on any of those seven buttons return early while the next scene loads; BackButton does
    /// not check it.
    /// </summary>
    [SerializeField]
    private bool isBtn = false;

    // Use this for initialization
    void Awake()
    {
        // BackButton is handed to the header as its back handler.
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Item);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight(FooterType.ItemMenu);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(false);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");

        // Start and the button handlers read this cached reference, and Unity runs Awake before
        // Start, so it is set before first use.
        gdm = GameDataManager.Instance;
    }

   

    // Use this for initialization
    void Start()
    {
        // Slots are filled before the campaign icon and tutorial checks run.
        SetFormation();

        //初期装備強化チュートリアルは最初は非表示
        if (SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress < TutorialProgress.ItemMenu)
        {
            imgStupCamAcce.gameObject.SetActive(false);
        }
        else
        {
            var acceSp = SingletonMonoBehaviour<GameDataManager>.Instance.GetAcceStrengthCampaign();
            // A positive campaign value picks the sprite by appending the number, e.g. 2 gives
            // "stup_cam2"; zero or less leaves the icon as it was set up in the scene.
            if (acceSp > 0)
            {
                imgStupCamAcce.gameObject.SetActive(true);
                imgStupCamAcce.spriteName = "stup_cam" + acceSp;
            }
        }

        //チュートリアル
        if (gdm.tutorialProgress == TutorialProgress.ItemMenu)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.ItemMenu);
        }
        if (gdm.tutorialProgress == TutorialProgress.AcceUp)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.AcceUp);
        }
        if (gdm.tutorialProgress == TutorialProgress.AcceEvo)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.AcceEvo);
        }
        if (gdm.tutorialProgress == TutorialProgress.AcceGear)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.AcceGear);
        }
        if (gdm.tutorialProgress == TutorialProgress.AcceAwake)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.AcceAwake);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    // 装備中アイテムリスト
    public ItemEquipInfo[] itemEquips;
    // アクセサリ強化キャンペーンアイコン
    public UISprite imgStupCamAcce;



    GameDataManager gdm;

    /// <summary>
    /// Pairs each formation entry with the itemEquips slot at the same position, so the formation
    /// must not hold more entries than there are slots; slots past the formation's length keep what
    /// they showed before.
    /// </summary>
    private void SetFormation()
    {
        //GameDataManagerからデータ取得
        var gdm = GameDataManager.Instance;

        //formationのデータをボタンに設定
        var formation = gdm.itemFormation.formation;
        int idx = 0;
        foreach (var item in formation)
        {
            // The slot's callback receives its index, which is stored as changeIndex before the
            // formation list scene loads.
            itemEquips[idx].Set(item, _index =>
            {
                gdm.itemFormation.changeIndex = _index;
                SceneControl.Load(SceneType.ItemFormationList);
            });

            idx++;
        }
    }


    public void BackButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
        // ゲームメニューへ
        SceneControl.Load(SceneType.MyPage);
    }


    //　全装備を解除
    public void OnResetButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        // Reset and recommend both change the formation data, so SetFormation runs afterwards to
        // redraw the slots.
        gdm.itemFormation.RemoveItemFormationAll();
        SetFormation();
    }

    //　おすすめを装備
    public void OnAddButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        gdm.itemFormation.RepleItemFormation();
        SetFormation();
    }


    //アイテム一覧
    public void OnItemButton()
    {
        // Latch check: once any of these buttons has started a scene load, further taps do
        // nothing.
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.ItemList);
    }
    //素材一覧
    public void OnMaterialButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.PreparationMaterialList);
    }
    //アビリティ一覧
    public void OnSkillButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.AbilityList);
    }
    //アイテム錬成
    public void OnAlchemyButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.Alchemy);
    }
    //アクセサリ一覧
    public void OnAccessoryButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.AccessoryList);
    }
    //アクセサリ強化
    public void OnAccessoryStUpButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.AccessoryStrengtheningSelect);
    }
    //アクセサリ進化
    public void OnAccessoryEvoButton()
    {
        if (isBtn) return;
        isBtn = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        SceneControl.Load(SceneType.AccessoryEvolutionSelect);
    }

}

/*
 * Runs the unit info scene. On Awake it hides the header and footer, sets up the info window and
 * wires its back callback. On Start it launches the equip tutorial when that is the current
 * tutorial step. BackButton picks the return scene from flags on the data manager, clears the back
 * flag and the equip slot index, and then loads that scene.
 */
using UnityEngine;

public class UnitInfoSceneState : MonoBehaviour
{
    /// <summary>ユニット情報ウィンドウ</summary>
    public UnitInfoWindow window;
    
    void Awake()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
        this.window.Set(null, null, 0);

        this.window.backCallback = BackButton;
    }

	// Use this for initialization
	void Start ()
	{
		// ユニット詳細ウィンドウの魔具装着ボタンをチュートに
		if(SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress == TutorialProgress.Equip)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.Equip);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}

	/// <summary>前画面への戻りボタン</summary>
	public void BackButton()
	{
		// 一旦すっ飛ばすために作成
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SceneType sceneType = SceneType.UnitList;
		// The flags are checked in order: isFromWorld wins over IsDirectUnit, which wins over the
		// list branch below.
		if(gdm.isFromWorld)
		{
			sceneType = SceneType.World;
		}
		else if(gdm.IsDirectUnit)
		{ 
			// アリーナ編成からならアリーナに戻る
			if(gdm.isArenaFormation)
			{
				sceneType = SceneType.ArenaTop;
			}
			else
			{
				// ユニットSceneからならユニットSceneに戻る
				sceneType = SceneType.Unit;
			}
		}
		else
		{
			// 一覧、コラボシート、攻略

			// MultiMatchingので装着から戻ることで、装着中のUnit情報が消えた場合は、一覧に戻したかったが
			// 何故か入れ替わり前の先輩が出て来た、難しいのでボタンは作らない

			if(gdm.isMultiEquip)
			{
				Debug.Log("SceneType.MultiMatching へ");
				sceneType = SceneType.MultiMatching;

				// Cleared here so that later visits do not return to matching unless the flag is
				// set again.
				gdm.isMultiEquip = false;
			}
			else
			{
				sceneType = SceneType.UnitList;
			}

			// 倉庫関連はすぐ戻らない
			switch(gdm.unitInfoBackFlag)
			{
			// A set back flag overrides the choice made above, while Sell, Formation and None keep
			// it. For example, isMultiEquip false with Strength goes to UnitStrengtheningSelect.
			case GameDataManager.UnitInfoBackFlag.MultiEquip:
				// スキル装着でここから戻って来るパターン
				sceneType = SceneType.MultiMatching;
				break;
			case GameDataManager.UnitInfoBackFlag.Strength:
				sceneType = SceneType.UnitStrengtheningSelect;
				break;
			case GameDataManager.UnitInfoBackFlag.Evolution:
				sceneType = SceneType.UnitEvolutionSelect;
				break;
			case GameDataManager.UnitInfoBackFlag.Exp:
				sceneType = SceneType.UnitExpMaterialSelect;
				break;
			case GameDataManager.UnitInfoBackFlag.Sell:
				break;
			case GameDataManager.UnitInfoBackFlag.Formation:
				break;
			}
		}

		// Reset so that the next visit starts with no return target. Setting equipAbilityIndex to
		// -1 makes AbilityListWindow open in non-equip mode.
		gdm.unitInfoBackFlag = GameDataManager.UnitInfoBackFlag.None;
		gdm.equipAbilityIndex = -1;

		SceneControl.exclusionScenes.Add(sceneType);
		SceneControl.Load(sceneType);
	}

}

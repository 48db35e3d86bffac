using UnityEngine;

/// <summary>
/// The story scenes (Story, and PrologueScene at the start of the tutorial): loads the scenario
/// named by GameDataManager.scenarioName from its scenario bundle (Scenario/name, holding the
/// StoryScenario, StoryImage, StoryBg and StoryCutinImage tables), hands the tables to the story
/// window and plays it. The window's end runs gdm.storyEndCallback; the prologue's end moves the
/// tutorial on to its first battle. A tutorial taken up again past the prologue goes straight on
/// to its step.
/// </summary>
public class StorySceneState : MonoBehaviour
{
	public StoryWindow storyWindow;

	void Start()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		if (SceneControl.NowScene == SceneType.Prologue && gdm.tutorialProgress != TutorialProgress.Prologue) {
			SingletonMonoBehaviour<TutorialManager>.Instance.GoToNextTutorial();
			return;
		}
		if (SceneControl.NowScene == SceneType.Prologue) {
			gdm.scenarioName = "prologue_1";
			gdm.storyEndCallback = () => {
				gdm.tutorialProgress = TutorialProgress.Battle1;
				gdm.Save();
				SingletonMonoBehaviour<TutorialManager>.Instance.GoToNextTutorial();
			};
		}
		string bundle = "Scenario/" + gdm.scenarioName;
		AssetBundleManager.Instance.LoadAssetScenarioBundle(new string[] { bundle }, (bool _isSuccess, string _error) => {
			if (!_isSuccess) {
				Debug.Log("ロード失敗 : " + _error);
				return;
			}
			storyWindow.scenario = AssetBundleManager.Instance.GetAsset<StoryScenario>(bundle, "StoryScenario");
			storyWindow.images = AssetBundleManager.Instance.GetAsset<StoryImage>(bundle, "StoryImage");
			storyWindow.bgs = AssetBundleManager.Instance.GetAsset<StoryBg>(bundle, "StoryBg");
			storyWindow.cutins = AssetBundleManager.Instance.GetAsset<StoryCutinImage>(bundle, "StoryCutinImage");
			storyWindow.Init();
		});
	}
}

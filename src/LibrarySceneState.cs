/*
 * Library menu scene: the back button returns to the main menu. Five buttons open the shared list
 * scene for one library category, and two open the scenario and movie scenes directly; each of
 * these seven plays the normal click sound first.
 */
using UnityEngine;

public class LibrarySceneState : MonoBehaviour {

	void Start () {

		// Registers BackButton as the handler for the shared header's back button.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance
			.SetBackButton(BackButton);

	}

	void Update () {
		
	}

	public void BackButton()
	{
		SceneControl.Load (SceneType.Menu,true);
	}

	public void OnUnitButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		SceneMove(LibraryType.Unit);
	}

	public void OnMonsterButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		SceneMove(LibraryType.Monster);
	}

	public void OnAcceButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		SceneMove(LibraryType.Acce);
	}

	public void OnItemButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		SceneMove(LibraryType.Item);
	}

	public void OnSkillButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
		SceneMove(LibraryType.Skill);
	}

	public void OnScenarioButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");		SceneControl.Load (SceneType.LibraryScenario,true);
	}

	public void OnMovieButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");		SceneControl.Load (SceneType.LibraryMovie,true);
	}

	/// <summary>
	/// 遷移.
	/// </summary>
	/// <param name="_type">Type.</param>
	void SceneMove(LibraryType _type)
	{
		// The category is stored on GameDataManager before LibraryList loads; it is the only value
		// this scene hands to the list scene.
		SingletonMonoBehaviour<GameDataManager>.Instance.libraryType = _type;
		SceneControl.Load (SceneType.LibraryList,true);
	}
}

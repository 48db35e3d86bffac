/*
 * Builds the scenario library list from scenario-guide master data and sends a chosen scenario
 * into the story scene. Start registers the back handler, fills the grid in a coroutine and fades
 * the screen in. Clicking an unlocked row stores the scenario name and a return callback on
 * GameDataManager, hides the header/footer and fades into the Story scene; that callback restores
 * the mypage BGM and reloads this library scene. The back button fades out and loads the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LibraryScenarioSceneState : MonoBehaviour
{
	// ----------------------------
	// public member
	// ----------------------------

    public GameObject scrollSoundTring;

    public GameObject listItemOrigin;
    public UIGrid grid;

    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

	// ----------------------------
	// private member
	// ----------------------------
  
	// ----------------------------
	// accessor
	// ----------------------------


	// ----------------------------
	// unit methods
	// ----------------------------

	private void Awake()
	{
        // Here the scroll-sound object is deactivated as a whole and reactivated only after the
        // grid has had a frame to reposition.
        scrollSoundTring.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);
        CreateScenarioList();
        StartCoroutine (IE_WaitToShowStartAnimAlpha());
	}

	// Update is called once per frame
	void Update()
	{

	}

    private IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        fade.SetFadeAlpha(1.0f);
        yield return new WaitForSeconds(0.05f);
        fade.FadeIn(0.35f);
    }

    private void CreateScenarioList()
    {
        StartCoroutine(IE_CreateScenarioList());
    }

    private IEnumerator IE_CreateScenarioList()
    {
        // Each guide entry becomes one row; the row itself decides whether it is locked.
        List<MasterScenarioGuide.Param> _list = SingletonMonoBehaviour<MasterDataManager>.Instance.GetScenarioGuideList();

        foreach (MasterScenarioGuide.Param guide in _list)
        {
            GameObject newObj = (GameObject)Instantiate(listItemOrigin, Vector3.zero, Quaternion.identity);
            newObj.transform.SetParent(grid.transform);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localScale = Vector3.one;
            newObj.SetActive(true);
            ScenarioListItem item = newObj.GetComponent<ScenarioListItem>();
            // Rows receive the guide entry, but their click callback delivers the
            // MasterScenario.Param that the row resolved from it.
            item.Set(guide, OnClickListItem);
        }

        // The yield below gives the grid one frame to lay out the rows before the scroll sound and
        // the slide/alpha tweens start.
        grid.repositionNow = true;

        yield return null;

        scrollSoundTring.SetActive(true);

        yield return new WaitForSeconds(0.05f);
        
		tpListGroup.PlayForward();

        taWidgetView.PlayForward();

    }
	// ----------------------------
	// other method
	// ----------------------------
    private void OnClickListItem(MasterScenario.Param _param)
    {
        // Both values are written to the GameDataManager singleton before the scene change, so
        // they are set before Story loads.
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
        gameData.scenarioName = _param.scenario_name;
        // Returning from the story restarts the mypage BGM and reloads this library scene instead
        // of the menu.
        gameData.storyEndCallback = () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system","mypage");
            SceneControl.Load(SceneType.LibraryScenario,true);
        };
        // Header/footer are hidden before the fade so they are not shown over the transition.
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
		fade.FadeOut (0.35f, () => {
			SceneControl.Load(SceneType.Story, true);
		});
    }

	// event
	public void OnBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		// Same fade-then-load order as a scenario click, but the target is the menu scene.
		fade.FadeOut (0.35f,()=>{
            SceneControl.Load(SceneType.Menu, true);
		});

	}
}

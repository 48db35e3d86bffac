/*
 * Shows one scenario-guide row as locked or unlocked from the player's progress and, for unlocked
 * rows only, resolves the guide's scenario_id to full scenario data that a click passes to the
 * owning scene. Locked rows keep no callback or scenario and show a fixed label with the mask.
 */
using UnityEngine;
using System;

public class ScenarioListItem : MonoBehaviour
{
	// ----------------------------
	// public member
	// ----------------------------

    public UILabel lblTitle;
    public GameObject imgMask;

	// ----------------------------
	// private member
	// ----------------------------
    private bool isOpen = false;
    /// <summary>
    /// Assigned only for unlocked rows; locked rows never read it because OnButton returns first.
    /// </summary>
    private MasterScenario.Param scenario;
    private Action<MasterScenario.Param> callback;

	// ----------------------------
	// accessor
	// ----------------------------


	// ----------------------------
	// unit methods
	// ----------------------------


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

    public void Set(MasterScenarioGuide.Param _guide, Action<MasterScenario.Param> _callback)
    {
        MasterEventProgress.Param nowProgress = SingletonMonoBehaviour<GameDataManager>.Instance.progress.master;
        // Unlocked when the required id is at most the current one, e.g. required 3 with current 3
        // opens.
        if (_guide.progress_id <= nowProgress.progress_id)
        {
            // The scenario lookup runs only for unlocked rows, so locked guides never touch
            // GetScenarioData.
            var scenario = SingletonMonoBehaviour<MasterDataManager>.Instance.GetScenarioData(_guide.scenario_id);
            callback = _callback;
            this.scenario = scenario;
            lblTitle.text = this.scenario.title;
            imgMask.SetActive(false);
            isOpen = true;
        }
        else
        {
            isOpen = false;
            lblTitle.text = "ストーリー進行で開放";
            imgMask.SetActive(true);
        }



    }

    public void OnButton()
    {
        if (!isOpen)
            return;
        
        // Click sound plays before the callback, and only for unlocked rows.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        if (callback != null)
            callback(scenario);
    }

	// ----------------------------
	// other method
	// ----------------------------
	
}

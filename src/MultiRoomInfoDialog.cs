/*
 * Shows a room's quest title, difficulty, cost, wave count and boss and clear markers, then runs
 * the OK or cancel callback and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiRoomInfoDialog : MonoBehaviour {

	public UILabel lblTitle;
	public UILabel lblDifficultyValue;
	public UILabel lblCostValue;
	public UILabel lblWaveValue;

	public GameObject objBossImg;
	public GameObject objClearImg;
	
	public List<QuestMissionItem> questMissionItems = new List<QuestMissionItem>();
	
	public System.Action callback;
	public System.Action callbackCancel;
	
	/// <summary>
	/// Both buttons share this flag, so only the first press runs a callback. The sound plays on
	/// every press, because it comes before the check.
	/// </summary>
	bool isBtn;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Set only fills the display. Callers assign callback and callbackCancel separately.
	/// </summary>
	public void Set( 
	                string title
	                ,int difficultyValue
	                ,int costValue
	                ,int waveValue
	                ,bool isBoss
	                ,bool isClear
	                ) {

		lblTitle.text = title;
		
		lblDifficultyValue.text = difficultyValue.ToString();
		lblCostValue.text = costValue.ToString();
		lblWaveValue.text = waveValue.ToString();
		
		objBossImg.SetActive(isBoss);
		objClearImg.SetActive(isClear);
	}
	
	
	public void OnOkButton() {
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		
		if (isBtn) {
			return;
		}
		isBtn = true;
		
		if (callback != null) {
			callback();
		}

		Destroy (this.gameObject);
	}
	
	public void OnCancelButton() {
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		
		if (isBtn) {
			return;
		}
		isBtn = true;
		
		if (callbackCancel != null) {
			callbackCancel ();
		}

		Destroy (this.gameObject);
	}
	
}

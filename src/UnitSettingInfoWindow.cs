/*
 * Shows the stats, level, element and rarity stars of one unit, either the selected own unit or
 * the battle friend, and offers buttons that lead to formation change, strengthening, equipment,
 * skill board or friend detail. Set and SetFriend pick the source unit from the shared game data
 * and switch on the button set for that case. Most buttons set flags on the shared game data and
 * then load a scene, while the equip and friend-status buttons open a unit info window whose back
 * callback returns here. OnClose runs the stored callback and hides the window.
 */
using UnityEngine;
using System;

public class UnitSettingInfoWindow : MonoBehaviour {

	public UISprite imgType;
	public UILabel lblName;
	public UILabel lblLv;
	public UILabel lblExp;

	/// <summary>
	/// Indexed by StatusType, so the labels must be ordered HP, attack, defence, SP, magic, speed.
	/// </summary>
	public UILabel[] lblStatus;

	public UIGrid rarityGroup;
	public GameObject[] imgRaritys;
	
	public GameObject changeBtn;
	public GameObject equipBtn;
	public GameObject gearBtn;
	public GameObject friendStatusBtn;
	public UISprite imgStupCam;
	
	public GameObject unitInfoWindow;

	/// <summary>
	/// Stored by InitInfo, Set or SetFriend and run once each time the window is closed.
	/// </summary>
	private Action callback;
	/// <summary>
	/// The unit being shown: the selected unit after Set or UpdateStatus, or the battle friend
	/// after SetFriend.
	/// </summary>
	private UnitData unitData;
	
	public SwitchTabSetting switchTab;
	public Fade fade;
	
	public CRTControll crt;

	/// <summary>
	/// Copied to the unit info window opened from the equip button.
	/// </summary>
	public bool isShowEndAlpha;

	#region Statusementtype
	private enum StatusType {
		Hp = 0,
		Atk,
		Def,
		Sp,
		Mgi,
		Spd
	}
	#endregion
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}



	/// <summary>
	/// Shows only a name and a close callback, without loading any unit.
	/// </summary>
	public void InitInfo ( string _name, Action _callback = null ) {
		lblName.text = _name;
		callback = _callback;
		gameObject.SetActive( true );
	}

	// 情報セット
	public void Set ( Action _callback = null ) {

		var _userData = GameDataManager.Instance;
		// Reads the shared selected unit; UpdateStatus reads it again, so both stay on the same
		// unit.
		var _unitData = _userData.SelectUnit;
		unitData = _unitData;

		UpdateStatus();

		if( this.imgStupCam != null ){
			var num = SingletonMonoBehaviour<GameDataManager>.Instance.GetUnitStrengthCampaign();
			// The campaign icon shows whenever the strength campaign value is non-zero.
			this.imgStupCam.gameObject.SetActive(num != 0);
		}
		
		callback = _callback;
		
		if(this.changeBtn != null){
			this.changeBtn.SetActive(true);
		}
		if(this.gearBtn != null){
			this.gearBtn.SetActive(true);
		}
		if(this.equipBtn != null){
			this.equipBtn.SetActive(true);
		}
		if(this.friendStatusBtn != null){
			this.friendStatusBtn.SetActive(false);
		}
		
		gameObject.SetActive( true );

		
	}

	/// <summary>
	/// Refreshes every label from the shared selected unit. It is also run when the equip window
	/// closes, so changes made there appear.
	/// </summary>
	public void UpdateStatus () {

		var _userData = GameDataManager.Instance;
		var _unitData = _userData.SelectUnit;
		unitData = _unitData;

		lblName.text = unitData.name;
		lblLv.text = unitData.lv + "/" + unitData.maxLv;

		lblLv.color = Color.white;

		// A level such as 35 of 50 reads "35/50" in white; at the cap the text becomes "MAX" in
		// red.
		if( unitData.lv == unitData.maxLv ){ 
			lblLv.text = "MAX";
			lblLv.color = Color.red;
			
		}


		lblExp.text = this.unitData.exp.ToString();

		imgType.spriteName = "element_" + this.unitData.element;
		
		lblStatus[(int)StatusType.Hp].text = this.unitData.Hp.ToString();
		lblStatus[(int)StatusType.Sp].text = this.unitData.Sp.ToString();
		lblStatus[(int)StatusType.Atk].text = this.unitData.Power.ToString();
		lblStatus[(int)StatusType.Def].text = this.unitData.Defence.ToString();
		lblStatus[(int)StatusType.Mgi].text = this.unitData.Intelligence.ToString();
		lblStatus[(int)StatusType.Spd].text = this.unitData.Speed.ToString();
		
		// With max_rarity 5 and rare 3, stars 0 to 2 are filled and 3 to 4 show the empty back.
		// imgRaritys must hold at least max_rarity entries.
		for( int i = 0; i < unitData.max_rarity; ++i ){
			imgRaritys[i].SetActive( true );
			if(i < unitData.rare){
				imgRaritys[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
			}else{
				imgRaritys[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
			}
		}
		
		// Stars past the unit's maximum are hidden, so the grid lays out only the visible ones.
		for( int i = unitData.max_rarity; i < imgRaritys.Length; ++i ){
			imgRaritys[i].SetActive( false );
		}
		
		// Asks the grid to lay its children out again after stars are shown or hidden.
		rarityGroup.repositionNow = true;


	}

	/// <summary>
	/// Fills the same fields from the battle friend and shows only the friend-status button,
	/// because the own-unit actions do not apply to a friend.
	/// </summary>
	public void SetFriend (Action _callback = null) {

		var _userData = GameDataManager.Instance;
		var _unitData = _userData.battleFriend;
		unitData = _unitData;

		lblName.text = unitData.name;
		lblLv.text = unitData.lv + "/" + unitData.maxLv;
		
		lblLv.color = Color.white;
		
		if( unitData.lv == unitData.maxLv ){ 
			lblLv.text = "MAX";
			lblLv.color = Color.red;
			
		}
		
		
		lblExp.text = this.unitData.exp.ToString();
		
		imgType.spriteName = "element_" + this.unitData.element;
		
		lblStatus[(int)StatusType.Hp].text = this.unitData.Hp.ToString();
		lblStatus[(int)StatusType.Sp].text = this.unitData.Sp.ToString();
		lblStatus[(int)StatusType.Atk].text = this.unitData.Power.ToString();
		lblStatus[(int)StatusType.Def].text = this.unitData.Defence.ToString();
		lblStatus[(int)StatusType.Mgi].text = this.unitData.Intelligence.ToString();
		lblStatus[(int)StatusType.Spd].text = this.unitData.Speed.ToString();
		
		for( int i = 0; i < unitData.max_rarity; ++i ){
			imgRaritys[i].SetActive( true );
			if(i < unitData.rare){
				imgRaritys[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
			}else{
				imgRaritys[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
			}
		}
		
		for( int i = unitData.max_rarity; i < imgRaritys.Length; ++i ){
			imgRaritys[i].SetActive( false );
		}

		callback = _callback;

		if(this.changeBtn != null){
			this.changeBtn.SetActive(false);
		}
		if(this.gearBtn != null){
			this.gearBtn.SetActive(false);
		}
		if(this.equipBtn != null){
			this.equipBtn.SetActive(false);
		}
		if(this.friendStatusBtn != null){
			this.friendStatusBtn.SetActive(true);
		}
		
		gameObject.SetActive( true );
	}

	public void OnClose () {
		SoundManager.Instance.PlaySE ("button_back");

		if ( callback != null ) {
			callback();
		}
		gameObject.SetActive( false );
	}

	public void OnUnitChangeBtn() {
		SoundManager.Instance.PlaySE ("button_nomal");

		// Adds the formation list to the scene controller's exclusion set before loading it.
		SceneControl.exclusionScenes.Add(SceneType.UnitFormationList);
		SceneControl.Load ( SceneType.UnitFormationList, true );
		
		
		
	}
	
	/// <summary>
	/// Flags entry from a unit directly and loads strengthening after a 0.35 second fade-out.
	/// </summary>
	public void OnUnitStrengthBtn () {
		SoundManager.Instance.PlaySE ("button_nomal");
		
		SingletonMonoBehaviour<GameDataManager>.Instance.IsDirectUnit = true;
		
		fade.FadeOut(0.35f,() => {
			SceneControl.exclusionScenes.Add(SceneType.UnitStrengthening);
			SceneControl.Load ( SceneType.UnitStrengthening, true );
		});
		
	}

	public void OnUnitStrengthBtnInArena () {
		SoundManager.Instance.PlaySE ("button_nomal");
		
		// Unlike OnUnitStrengthBtn, this sets the arena-formation flag rather than the direct-unit
		// flag.
		SingletonMonoBehaviour<GameDataManager>.Instance.isArenaFormation = true;
		
		fade.FadeOut(0.35f,() => {
			SceneControl.exclusionScenes.Add(SceneType.UnitStrengthening);
			SceneControl.Load ( SceneType.UnitStrengthening, true );
		});

	}

	public void OnUnitEquipBtn() {
		SoundManager.Instance.PlaySE ("button_nomal");
		SingletonMonoBehaviour<GameDataManager>.Instance.IsDirectUnit = true;
		
		SingletonMonoBehaviour<GameDataManager>.Instance.UiType = UnitInfoType.Status;
		
		// The info window is created inside the fade callback. Its back callback refreshes the
		// stats, then plays CRT noise when one is assigned and otherwise fades back in.
		fade.FadeOutIn(0.35f,() => {
			GameObject g = Instantiate( unitInfoWindow, Vector3.zero, Quaternion.identity )as GameObject;
			g.transform.localScale = Vector3.one;
			
			var i = g.GetComponent<UnitInfoWindow>();
			i.isShowEndAlpha = this.isShowEndAlpha;
			// Opens the window with no unit list, so the index passed is 0.
			i.Set( unitData, null, 0 );
			i.backBtnCallback = () => {	
				UpdateStatus();
				
				if(crt != null){
					crt.Noise ();
				}else{
					fade.FadeIn(0.35f,() => {});
				}
			};
		});
	}
	
	public void OnUnitGearBtn() {
		SingletonMonoBehaviour<GameDataManager>.Instance.IsDirectUnit = true;
		
		SoundManager.Instance.PlaySE ("button_nomal");
		
		// スキルボードへ直遷移
		fade.FadeOut(0.35f,() => {
			// Copies the selected unit into the gear selection only when the fade ends, just
			// before the skill board loads.
			SingletonMonoBehaviour<GameDataManager>.Instance.SelectUnitGear = SingletonMonoBehaviour<GameDataManager>.Instance.SelectUnit;
			
			SceneControl.Load (SceneType.SkillBoard, true);
		});
		
		
	}
	
	/// <summary>
	/// Opens a detail window for the friend and hides this window until that window's back callback
	/// shows it again.
	/// </summary>
	public void OnUnitFriendStatus () {
		SoundManager.Instance.PlaySE ("button_nomal");
		
		GameObject g = Instantiate( unitInfoWindow, Vector3.zero, Quaternion.identity )as GameObject;
		g.transform.localScale = Vector3.one;
		
		var i = g.GetComponent<UnitInfoWindow>();
		
		i.SetFriend( unitData );
		
		i.backBtnCallback = () => {	
			gameObject.SetActive( true );
		};
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Tapping outside the frame closes the window the same way as the close button, sound and
	/// callback included.
	/// </summary>
	public void TapOutFrame(){
		OnClose();
	}

}

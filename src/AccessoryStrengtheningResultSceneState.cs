/*
 * Plays the result screen of an accessory upgrade from the server response and the selected
 * accessory held by GameDataManager. Set runs once from Awake: it shows the pre-upgrade values,
 * builds one status entry per gained level, marks stat gains and losses, writes the new level,
 * experience and trust to the accessory, then enables the state machine. Update then fills the
 * experience bar and calls LvUp once per gained level, fills to the final experience, shows any
 * trust gain and waits. A tap before the trust stage jumps to the final values; a tap at the end
 * clears the response and returns to the strengthening scene.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AccessoryStrengtheningResultSceneState : MonoBehaviour {
    #region オブジェクト
    [Header("----- 魔具 -----")]
	public UITexture	texAcce;
	public UILabel		lblName;
	public UILabel		lblNo;
	public UIGrid		rareStarGrid;
	/// <summary>
	/// Star objects in display order; Set activates the first rare entries and hides the rest, so
	/// the list needs at least as many entries as the highest rarity.
	/// </summary>
	public List<GameObject> rareStars;

	[Header("----- EXP -----")]
	public UILabel		lblLv;
	public UILabel		lblMaxLv;
	public GameObject	lvupArrow;
	public UILabel		lblExp;
	public UISprite		imgExpBar;
	public GameObject	imgSuccess;
	public GameObject	imgSuperSuccess;
	public GameObject	imgSuper2Success;

    [Header("----- 現在のステータス -----")]
    public UILabel		lblHp;
	public UILabel		lblAtk;
	public UILabel		lblDef;
	public UILabel		lblSp;
	public UILabel		lblMgi;
	public UILabel		lblSpd;
	public UILabel		lblTrust;

    [Header("----- Up後のステータス -----")]
    public GameObject	upHp;
	public UILabel		lblUpHp;
	public GameObject	upAtk;
	public UILabel		lblUpAtk;
	public GameObject	upDef;
	public UILabel		lblUpDef;
	public GameObject	upSp;
	public UILabel		lblUpSp;
	public GameObject	upMgi;
	public UILabel		lblUpMgi;
	public GameObject	upSpd;
	public UILabel		lblUpSpd;
	public GameObject	upTrust;
	public UILabel		lblUpTrust;

    [Header("----- Down後のステータス -----")]
    public GameObject	downHp;
	public UILabel		lblDownHp;
	public GameObject	downAtk;
	public UILabel		lblDownAtk;
	public GameObject	downDef;
	public UILabel		lblDownDef;
	public GameObject	downSp;
	public UILabel		lblDownSp;
	public GameObject	downMgi;
	public UILabel		lblDownMgi;
	public GameObject	downSpd;
	public UILabel		lblDownSpd;

	public GameObject levelUp;
	public TweenPosition  levelUpAnim;
	#endregion

	/// <summary>
	/// Current stage of the result animation; it is serialized, so the starting stage comes from
	/// the scene, and the enum default Awake adds a 0.5 second pause before the first fill.
	/// </summary>
	[SerializeField] private StagingType		type;
	/// <summary>
	/// Experience shown on the bar within the level being displayed; Set starts it at the
	/// experience already held, and each LvUp resets it to zero.
	/// </summary>
	private float								viewExp;
	/// <summary>
	/// Position in upList of the next level to display; LvUp reads the entry at it, then advances
	/// it.
	/// </summary>
	private int									index;
	private float								startExp;
	/// <summary>
	/// endExp is the bar's full value (the requirement of the level being shown), while
	/// endTargetExp is where the final fill stops; the final fill still measures the bar against
	/// endExp.
	/// </summary>
	private float								endExp;
	private float								endTargetExp;
	private GameDataManager						gdm;
	/// <summary>
	/// True once no further level-up remains, so the next fill is the final one toward endTargetExp
	/// instead of one that triggers LvUp.
	/// </summary>
	private bool								isEnd	= false;		// 終了時
	private bool								isAction;				// 動作中
	/// <summary>
	/// One status entry per gained level, in ascending order; left null when no level was gained,
	/// which LvUp and LvUpAfterInit treat as nothing to show.
	/// </summary>
	private List<AccessoryData>					upList;
	/// <summary>
	/// Once set, the gauge and the post-level-up coroutine stop changing the stage, so the Trust
	/// stage chosen by the skip is not overwritten.
	/// </summary>
	private bool								isTapEnd;				// リザルト画面表示中にスワイプで終了したかどうか
	public StrengthResultTrustGetWindow			trustGetWindow;

	public Fade fade;

	/// <summary>
	/// Set runs here, before the first frame, so the labels are filled before anything is drawn;
	/// the header and footer are hidden for this screen.
	/// </summary>
	void Awake () {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);

        gdm	= SingletonMonoBehaviour<GameDataManager>.Instance;

		Set ();
	}

    void Start () {
		StartCoroutine(IE_WaitToShowStartAnimAlpha());
	}

	/// <summary>
	/// Forces the fade overlay opaque first so the screen stays covered while it loads, then fades
	/// in over 0.35 seconds.
	/// </summary>
	IEnumerator IE_WaitToShowStartAnimAlpha()
    {
		fade.SetFadeAlpha(1);
		// 画面がロードするのを待ってからfadeInする
		yield return new WaitForSeconds(0.05f);
		fade.FadeIn(0.35f);
	}

	void Update () {
		// Nothing animates until Set has finished and enabled isAction.
		if (!isAction) {
			return;
		}

		switch (type) {
		case StagingType.Awake:
			// With no level gained, isEnd is already true and the first fill goes straight to the
			// final experience.
			if (WaitTime (0.5f)) {
				type = (isEnd) ? StagingType.EndGauge : StagingType.Gauge;
			}
			break;

		case StagingType.Start:
			type = StagingType.Gauge;
			break;

		case StagingType.Gauge:
			UpdateExpGauge ();
			break;

		// Idle while the level-up effect plays; IE_LvUpAfter moves on to the next fill.
		case StagingType.LvUp:
			break;

		case StagingType.EndGauge:
			EndExpGauge ();
			break;

		// TrustUp changes the stage in both of its branches, so it runs for one frame only.
		case StagingType.Trust:
			TrustUp ();
			break;

		case StagingType.Wait:
			// WaitTime shares the time counter with the Awake stage; TrustUp resets it before
			// entering this stage.
			if (WaitTime (0.5f)) {
				TrustEffEnd ();
			}
			break;

		case StagingType.End:
			// Final stage: only a tap in OnTouchWindow leaves it.
			break;
		}
	}


	void Set(){
        AccessoryData data = gdm.SelectAcce;

        acceData = data;
		ResUpgradeAccessory response	= gdm.upgradeAcceResponse;
		// Status at the level before the upgrade, rebuilt from the response, used as the base for
		// the stat change markers.
		AccessoryData beforeData = new AccessoryData ();
		beforeData.ConstructStatus (data.accessoryId,response.log.from_level, data.isEvo);

		data.isNewGet = false;

		// D3 pads the id to three digits, e.g. id 7 loads mg_007 from Images/Accessory/mg_007.
		string path = "Images/Accessory/mg_" + data.accessoryId.ToString ("D3");
		string resource	= "mg_" + data.accessoryId.ToString ("D3");
		texAcce.mainTexture	= AssetBundleManager.Instance.GetAsset<Texture> (path, resource);
		lblName.text		= data.name;

		GuideData guide	= gdm.userGuide.accessoryGuide.Find (p => p.item_id == data.accessoryId);
		lblNo.text			= "No." +guide.no.ToString ().PadLeft (3, '0');	//３桁に満たない場合は頭を0埋めする		

		// レア度
		for( int i = 0; i < data.rare; i++ ){
			rareStars[i].SetActive( true );
		}

		for( int i = data.rare; i < rareStars.Count; i++ ){
			rareStars[i].SetActive( false );
		}

		// Asks the grid to lay out the stars again now that some are hidden.
		rareStarGrid.repositionNow = true;
		// 経験値
		viewExp			= data.MathIncreasedExp ();		
		
		startExp		= 0;

		lblLv.text		= data.lv.ToString();
		lblMaxLv.text	= "/" +data.maxLv.ToString();

		// Shown values are base status plus the accessory's up* bonuses; LvUp and LvUpAfterInit
		// add the same bonuses to each level's base values.
		lblHp.text		= ( data.hp + acceData.upHp).ToString();
		lblAtk.text		= (data.power + acceData.upPower).ToString();
		lblDef.text		= ( data.defence + acceData.upDefence).ToString();
		lblSp.text		= (data.sp + acceData.upSp).ToString();
		lblMgi.text		= (data.intelligence + acceData.upIntelligence).ToString();
		lblSpd.text		= (data.speed + acceData.upSpeed).ToString();
		lblTrust.text	= data.trust.ToString("F1") + "%";

		lblExp.text		= data.MathNextLvExp().ToString();
		// gauge
		Vector3 scale	= imgExpBar.transform.localScale;
		// The ratio is clamped to 0..1; at maximum level the bar is then shown full with no
		// requirement.
		float per		= data.MathNextLvExpPer();
		if(per < 0 ){
			per			= 0;
		}
		if(per > 1 ){
			per			= 1;
		}
		scale.x			= per;
		imgExpBar.transform.localScale	= scale;

		if( data.lv >= data.maxLv ){
			lblExp.text		= "---";
			imgExpBar.transform.localScale	= new Vector3(1, 1, 1);
		}
			
		// Each gained level gets its own status entry counted up from the current level, e.g.
		// level 3 to 5 gives entries for levels 4 and 5.
		int upNum 							= response.log.to_level - response.log.from_level;
		if ( upNum > 0 ){
			upList = new List<AccessoryData> ();
			for( int i = 0; i < upNum; i++ ){
				ushort lv			= (ushort)(data.lv + (i+1));
				AccessoryData acce	= new AccessoryData();
				acce.ConstructStatus(data.accessoryId, lv, data.isEvo);
				upList.Add( acce );
			}
			// Requirement of the current level, used as the bar's full value for the first fill.
			endExp				= data.MathNextLvExp((int)data.lv );	// 要求経験値（数値だけ）
		}else{
			// With no level gained there is no level-up sequence; trust is shown at its final
			// value and the state machine goes to the final fill.
			lblTrust.text = gdm.upgradeAcceResponse.log.to_trust_per.ToString()+"%";
			isEnd = true;
		}

		// 基礎ステータスが上がる場合は、レベルアップ情報をset
		if( upList != null && upList.Count > 0 ){
			int lastIndex		= upList.Count - 1;			// 最後リストインデックス
			int hp	    		= upList[lastIndex].hp - beforeData.hp;
			int sp	    		= upList[lastIndex].sp - beforeData.sp;
			int atk	    		= upList[lastIndex].power - beforeData.power;
			int def	    		= upList[lastIndex].defence - beforeData.defence;
			int mgi		    	= upList[lastIndex].intelligence - beforeData.intelligence;
			int spd	    		= upList[lastIndex].speed - beforeData.speed;

			if( hp > 0 ){
				upHp.SetActive(true);
				lblUpHp.text	= hp.ToString();
			}
			if( hp < 0 ){
				// Losses are shown as positive numbers in the down marker.
				downHp.SetActive(true);
				lblDownHp.text	= Mathf.Abs( hp ).ToString();
			}
			if( sp > 0 ){
				upSp.SetActive(true);
				lblUpSp.text	= sp.ToString();
			}
			if( sp < 0 ){
				downSp.SetActive(true);
				lblDownSp.text	= Mathf.Abs( sp ).ToString();
			}
			if( atk > 0 ){
				upAtk.SetActive(true);
				lblUpAtk.text	= atk.ToString();
			}
			if( atk < 0 ){
				downAtk.SetActive(true);
				lblDownAtk.text	= Mathf.Abs( atk ).ToString();
			}
			if( def > 0 ){
				upDef.SetActive(true);
				lblUpDef.text	= def.ToString();
			}
			if( def < 0 ){
				downDef.SetActive(true);
				lblDownDef.text	= Mathf.Abs( def ).ToString();
			}
			if( mgi > 0 ){
				upMgi.SetActive(true);
				lblUpMgi.text	= mgi.ToString();
			}
			if( mgi < 0 ){
				downMgi.SetActive(true);
				lblDownMgi.text	= Mathf.Abs( mgi ).ToString();
			}
			if( spd > 0 ){
				upSpd.SetActive(true);
				lblUpSpd.text	= spd.ToString();
			}
			if( spd < 0 ){
				downSpd.SetActive(true);
				lblDownSpd.text	= Mathf.Abs( spd ).ToString();
			}
		}

		// A trust gain is marked here at once; TrustUp marks it again at the trust stage.
		if( response.log.from_trust_per  < response.log.to_trust_per ){
			lblUpTrust.text	= (response.log.to_trust_per - response.log.from_trust_per).ToString("F1") + "%";
			upTrust.SetActive(true);
		}

        // The success badge appears 0.2 seconds later, called by method name through Invoke.
        Invoke("SetSuccess", 0.2f);

		// Writes the upgrade result to the accessory; the final-experience values below and in
		// LvUp are read after this point, so they reflect the upgraded state.
		gdm.SelectAcce.UpdateStatus (response.log.to_level, response.log.to_experience, response.log.to_trust_per);

		// With no level gained, the final fill targets the new experience within the unchanged
		// level.
		if (isEnd) {
			endTargetExp	= data.MathIncreasedExp();
			endExp			= data.MathNextLvExp((int)data.lv);
		}
		
		// Set last so Update and OnTouchWindow act only on a fully prepared screen.
		isAction	= true;
	}

	/// <summary>
	/// 大成功・小成功情報をset
	/// </summary>
	void SetSuccess(){
		if (gdm.upgradeAcceResponse.log.bonus_scale > 1.5f) {
			imgSuccess.SetActive (false);
			imgSuperSuccess.SetActive (false);
			imgSuper2Success.SetActive (true);
		} else if (gdm.upgradeAcceResponse.log.bonus_scale > 1f) {
			imgSuccess.SetActive (false);
			imgSuperSuccess.SetActive (true);
			imgSuper2Success.SetActive (false);
		} else {
			imgSuccess.SetActive (true);
			imgSuperSuccess.SetActive (false);
			imgSuper2Success.SetActive (false);
		}
	}

	/// <summary>
	/// レベル上昇処理
	/// </summary>
	void LvUp(){
		if (upList == null) {
			return;
		}

		levelUp.SetActive (true);

		// Resetting first lets the tween replay for each level gained.
		levelUpAnim.ResetToBeginning ();
		levelUpAnim.PlayForward ();

		lblHp.text		= (upList [index].hp + acceData.upHp).ToString();
		lblSp.text		= (upList [index].sp + acceData.upSp).ToString();
		lblAtk.text		= (upList [index].power + acceData.upPower).ToString();
		lblDef.text		= (upList [index].defence + acceData.upDefence).ToString();
		lblMgi.text		= (upList [index].intelligence + acceData.upIntelligence).ToString();
		lblSpd.text		= (upList [index].speed + acceData.upSpeed).ToString();
		lblLv.text		= (upList [index].lv).ToString();

		// The level label turns green when the displayed level is above the accessory's stored
		// level.
		if (gdm.SelectAcce.lv < upList [index].lv) {
			lblLv.color = new Color (54 / 255.0f, 1, 72 / 255.0f);
		}

		lblMaxLv.text	= "/" + (upList [index].maxLv).ToString();
		lvupArrow.SetActive (true);

		int viewIndex	= index + 1;
		// E.g. with two entries, the call at index 1 gives viewIndex 2 and is the last level-up.
		if (viewIndex >= upList.Count) {
			// 最終レベルアップ時
			AccessoryData data 			= gdm.SelectAcce;
			endTargetExp				= data.MathIncreasedExp ();
			endExp = data.MathNextLvExp ((int)data.lv);
			// At maximum level there is no next requirement, so the remainder reads 0.
			if (data.lv >= data.maxLv) {
				lblExp.text = "0";
			} else {
				lblExp.text = endExp.ToString();
			}
			isEnd 						= true;
			lblTrust.text = gdm.upgradeAcceResponse.log.to_trust_per.ToString("F1")+"%";
		} else {
			endExp						= upList [index].MathNextLvExp ((int)upList [index].lv);
			lblExp.text					= endExp.ToString();
		}

		// The next fill starts from an empty bar.
		viewExp							= 0;
		index++;
		StartCoroutine (IE_LvUpAfter ());
    }

    /// <summary>
    /// Plays the level-up sound 0.1 seconds in and moves to the next fill 0.5 seconds after LvUp,
    /// unless a tap has already jumped to the trust stage.
    /// </summary>
    IEnumerator IE_LvUpAfter(){
		yield return new WaitForSeconds (0.1f);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("lvup");
		yield return new WaitForSeconds (0.4f);
		if (!isTapEnd) {
			type = isEnd ? StagingType.EndGauge : StagingType.Gauge;
		}
	}

	/// <summary>
	/// 獲得EXPゲージ
	/// </summary>
	float gaugeTime	= 0;
	void UpdateExpGauge(){
		if (isTapEnd) {
			return;
		}

		// A non-positive full value gives the bar no ratio, so the fill does not advance.
		if (endExp <= 0) {
			return;
		}

		if (gaugeTime == 0) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("level_uping");
		}

		// Each frame adds Lerp(0, endExp, gaugeTime) to viewExp, so the steps grow as the fill
		// goes on; e.g. endExp 100 at 60 fps adds about 0.33 on the first frame.
		gaugeTime		+= 0.2f * Time.deltaTime;
		float value		= Mathf.Lerp (startExp, endExp, gaugeTime);
		viewExp			+= value;
		if (viewExp >= endExp) {
			viewExp = endExp;
		}

		float per = viewExp / endExp;
		if (per < 0) {
			per = 0;
		}
		if (per > 1) {
			per = 1;
		}

		imgExpBar.transform.localScale	= new Vector3 (per, 1, 1);
		// Remaining experience to the next level, truncated to a whole number.
		int num							= (int)(endExp - viewExp);
		lblExp.text						= num.ToString();


		// Reaching the full value resets the timer and runs LvUp, which sets up either the next
		// fill or the final one.
		if( viewExp >= endExp ) {
			gaugeTime	= 0;
			type		= StagingType.LvUp;
			LvUp ();
		}
	}

	/// <summary>
	/// Final fill: same growth as UpdateExpGauge but toward endTargetExp, with the bar still
	/// measured against endExp, and it ends in the trust stage instead of a level-up.
	/// </summary>
	void EndExpGauge() {
		if (gaugeTime == 0) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("level_uping");
		}

		gaugeTime	+= 0.2f * Time.deltaTime;
		// Each step is rounded, so small targets stall until a step reaches half a point; e.g.
		// endTargetExp 40 adds nothing until gaugeTime reaches 0.0125.
		float value		= Mathf.RoundToInt( Mathf.Lerp (startExp, endTargetExp, gaugeTime) );		
		viewExp			+= value;
		
		if( viewExp >= endTargetExp ){
			viewExp = endTargetExp;
		}
		
		float per			= viewExp / endExp;
		if(per < 0 ){
			per				= 0;
		}
		if(per > 1 ){
			per				= 1;
		}
		imgExpBar.transform.localScale	= new Vector3 (per, 1, 1);
		
		int num							= (int)(endExp - viewExp);
		lblExp.text						= num.ToString();
		
		
		if( viewExp >= endTargetExp ) {
			gaugeTime = 0;
			// At maximum level the bar is shown full with no remainder.
			if( gdm.SelectAcce.lv >= gdm.SelectAcce.maxLv ){
				imgExpBar.transform.localScale	= new Vector3 (1, 1, 1);
				lblExp.text	= "---";
			}

			type		= StagingType.Trust;
			lblTrust.text = gdm.upgradeAcceResponse.log.to_trust_per.ToString("F1")+"%";
		}
	}

	/// <summary>
	/// Runs for one frame in the trust stage: shows the trust gain and waits 0.5 seconds, or ends
	/// at once if trust did not rise. A granted trust ability also opens trustGetWindow with an
	/// empty callback.
	/// </summary>
	public void TrustUp(){
		ResUpgradeAccessory response = gdm.upgradeAcceResponse;
		if (response.log.from_trust_per < response.log.to_trust_per) {
			lblUpTrust.text	= (response.log.to_trust_per - response.log.from_trust_per).ToString("F1")+"%";
			upTrust.SetActive(true);

			type = StagingType.Wait;
			// Restarts the shared timer so the Wait stage counts a full 0.5 seconds.
			time = 0;
		} else {
			type = StagingType.End;
		}

		if (response.log.is_give_trust == 1) {
			trustGetWindow.Set (1, gdm.SelectAcce.accessoryId, () => {});//レアリティ1を提示
		}
	}

	public void TrustEffEnd(){
		type			= StagingType.End;
	}

    /// <summary>
    /// Jumps the display to the last gained level for the skip: status, level and maximum, no
    /// arrow, empty bar, badges hidden, final trust. Returns before any of this when no level was
    /// gained.
    /// </summary>
    void LvUpAfterInit(){
        AccessoryData data          = gdm.SelectAcce;
		ResUpgradeAccessory response	= gdm.upgradeAcceResponse;

		if (upList == null) {
			return;
		}

		int lastIndex				= upList.Count - 1;			// 最後リストインデックス
		lblHp.text					= (upList [lastIndex].hp + acceData.upHp).ToString();
		lblSp.text					= (upList [lastIndex].sp + acceData.upSp).ToString();
		lblAtk.text					= (upList [lastIndex].power + acceData.upPower).ToString();
		lblDef.text					= (upList [lastIndex].defence + acceData.upDefence).ToString();
		lblMgi.text					= (upList [lastIndex].intelligence + acceData.upIntelligence).ToString();
		lblSpd.text					= (upList [lastIndex].speed + acceData.upSpeed).ToString();
		lblLv.text					= (upList [lastIndex].lv).ToString();

		if( gdm.SelectAcce.lv < upList [lastIndex].lv ){
			lblLv.color	= new Color (54/255.0f, 1, 72/255.0f);
		}

		lblMaxLv.text				= "/"+(upList [lastIndex].maxLv).ToString();
		lvupArrow.SetActive (false);

		viewExp						= 0;
		startExp					= 0;
		imgExpBar.transform.localScale	= new Vector3(0, 1, 1);

		levelUp.SetActive (false);
		imgSuccess.SetActive (false);
		imgSuperSuccess.SetActive (false);
		lblTrust.text = gdm.upgradeAcceResponse.log.to_trust_per.ToString("F1")+"%";
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void OnTapResultEnd(){
		// The comparison relies on the enum order, so taps during Trust, Wait or End do nothing
		// here.
		if (type >= StagingType.Trust) {
			return;
		}

        // Set before anything else so the gauge and IE_LvUpAfter stop changing the stage.
        isTapEnd	= true;
		LvUpAfterInit();

		AccessoryData data 						= gdm.SelectAcce;
		endTargetExp							= data.MathIncreasedExp ();
		endExp									= data.MathNextLvExp ((int)data.lv);
		if (data.lv >= data.maxLv) {
			lblExp.text							= "0";
		} else {
			lblExp.text							= endExp.ToString();
		}
		isEnd									= true;

		// The bar jumps straight to the final experience, e.g. endExp 200 and endTargetExp 50 give
		// a quarter bar and a remainder of 150.
		viewExp 								= endTargetExp;

		// The zero check keeps a zero requirement from being used as a divisor.
		float per								= endExp == 0 ? 0 : viewExp / endExp;
		if(per < 0 ){
			per									= 0;
		}
		if(per > 1 ){
			per									= 1;
		}
		imgExpBar.transform.localScale			= new Vector3 (per, 1, 1);				
		int num									= (int)(endExp - viewExp);	
		// Overwrites the requirement text set above with the remainder.
		lblExp.text								= num.ToString();
		gaugeTime								= 0;
		
		if( gdm.SelectAcce.lv >= gdm.SelectAcce.maxLv ){
			imgExpBar.transform.localScale		= new Vector3 (1, 1, 1);
			lblExp.text							= "0";
		}
		
        // The next Update runs TrustUp, which shows any trust gain.
        type 									= StagingType.Trust;
    }

	public void ResultEnd(){
		// Drops the stored response once the result has been shown.
		gdm.upgradeAcceResponse	= null;
    }

    /// <summary>
    /// Adds the frame time to the shared time field and returns true once _wait seconds have
    /// passed, resetting the counter so the next wait starts from zero.
    /// </summary>
    private bool WaitTime(float _wait) {
        time += Time.deltaTime;
        if (time >= _wait) {
            time = 0;
            return true;
        }
        return false;
    }

	#region Event
    public void OnTouchWindow() {
		// Taps before Set finishes are ignored.
		if (!isAction) {
			return;
		}
        // At the end stage a tap leaves the screen; at any earlier stage it skips to the final
        // values, which OnTapResultEnd ignores from the trust stage on.
        if (type == StagingType.End) {            
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_nomal");
            ResultEnd();
			fade.FadeOut(0.35f, () => {
				SceneControl.Load (SceneType.AccessoryStrengthening);
			});
        } else {
            OnTapResultEnd();
        }
    }
	#endregion

    #region 変数
    /// <summary>
    /// Holds the accessory read from gdm.SelectAcce in Set; its up* bonuses are added to every
    /// displayed status.
    /// </summary>
    private AccessoryData       acceData;
    private float               time;
    /// <summary>
    /// Declaration order matters: OnTapResultEnd compares stages with &gt;=.
    /// </summary>
    private enum StagingType    {Awake, Start, Gauge, LvUp, EndGauge, Trust, Wait, End};
    #endregion
}

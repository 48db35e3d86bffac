/*
 * Builds the detail screen for one gacha group and runs a draw from it. Setup loads the banner and
 * pickup banners, then SetFreeGachaTime finds any free zeny draw for this group, and SetGachaView
 * decides which summon panels, prices, currency icons and button sprites to show from the limit
 * type and the entries in gachaDatas. The single and continuous buttons share the isBtn lock,
 * check for a day change, and open a confirmation dialog that stores selectGacha. Confirming calls
 * ExecuteGacha, which checks the player's currency locally. ConnectExecuteGacha then posts the
 * draw, writes the returned balances, units, accessories and items into GameDataManager, rebuilds
 * gachaListData and fades into a result scene. A coroutine counts down to the next free draw and
 * calls SetFreeGachaTime again when it reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GachaView : MonoBehaviour
{
	/// <summary> 当選回数表示の種類  </summary>
	public enum GachaDischargeCountType {
		/// <summary>
		/// Each member's number is written next to it, so casts to and from int stay stable if
		/// members are reordered.
		/// </summary>
		None = 0, // ゼロ
		Once = 1, // １回
		Tenth = 2,// 10回
		Eleventh = 3, // 11回（1回景品）
	}

	/// ガチャバナー
	public UITexture texBanner;
	/// ガチャ情報
	public GameObject btnDischargePer;

	/// 1回ガチャ画像
	public UISprite imgBtnSingle;
	/// <summary>
	/// The UIButton for the single draw. SetBtnSpriteName copies imgBtnSingle's sprite name into
	/// all of its state sprites, and its enabled flag is turned off whenever the single panel is
	/// hidden.
	/// </summary>
	public UIButton imgBtnSingleBtn; 
	/// 11回ガチャ画像
	public UISprite imgBtnContinuous;
	/// <summary>
	/// The UIButton for the continuous draw. It is kept in step with imgBtnContinuous the same way
	/// and is disabled when that panel shows "summon_btn_none".
	/// </summary>
	public UIButton imgBtnContinuousBtn;

	/// 景品画像
	public GameObject imgBonusBack;
	/// <summary>
	/// Set to "acce_logo" when the 10+1 draw gives accessories and to "unit_logo" otherwise. Its
	/// parent imgBonusBack is only activated for the 10+1 form.
	/// </summary>
	public UISprite imgBonusSprite;

	/// 1回ガチャ情報
	public GameObject summonInfoSingleGroup;
	/// 11回ガチャ情報
	public GameObject summonInfoContinuousGroup;
	/// 1回ガチャ費用
	public UILabel lblSingleValue;
	/// 1回ガチャ内容
	public UILabel lblSingleCountValue;
	/// 1回通貨
	public UISprite imgSingleMoney;
	/// <summary>
	/// Shown instead of imgSingleMoney for limited gachas. Its sprite is "ticket_" plus the icon_id
	/// of the ticket master entry for the draw's ticket_id.
	/// </summary>
	public UISprite imgSingleTicket;
	/// 11回ガチャ費用
	public UILabel lblContinuousValue;
	/// 11回ガチャ内容
	public UILabel lblContinuousCountValue;
	/// 11回通貨
	public UISprite imgContinuousMoney;
	/// <summary>
	/// The continuous-draw counterpart of imgSingleTicket, used the same way for limited gachas.
	/// </summary>
	public UISprite imgContinuousTicket;

	/// 10連ボタン
	public GameObject sgButton;


	/// データベース
	private GameDataManager gdm;

	/// <summary>
	/// Working copy of the group shown on screen. gachaDatas[0] feeds the single panel and
	/// gachaDatas[1], when present, feeds the continuous panel. After a successful draw
	/// UpdateGachaData replaces it.
	/// </summary>
	private GachaListData gachaListData;

	/// <summary>
	/// The object passed to Setup. The free-time expiry code writes the zero-cost entry into this
	/// object as well as into the working copy, so the caller's data sees the change too.
	/// </summary>
	private GachaListData originalGachaListData;

	/// <summary>
	/// Parsed execute-time records of the free zeny draws of this group, one for units (Zeny) and
	/// one for accessories (ZenyMagu). The search in SetFreeGachaTime stops at the first match, so
	/// at most one of the two is non-null after it runs.
	/// </summary>
	private GachaExecuteTime gachaExecuteTimeZeny;
	private GachaExecuteTime gachaExecuteTimeZenyMagu;

	/// <summary>
	/// Drives both the visibility of freeTimeParent and the loop in IE_CountDownFreeTimer; setting
	/// it false lets that loop end after its current wait.
	/// </summary>
	private bool isShowFreeTime;
	/// <summary>
	/// Handle of the running countdown. SetFreeGachaTime stops it before deciding whether to start
	/// a new one, so only one countdown runs at a time.
	/// </summary>
	private Coroutine gachaFreeTimerCoroutine;

	/// 確認ダイアログ
	public GameObject confirmationDialog;

	/// フリータイム
	public GameObject freeTimeParent;
	public UILabel lblFreeTime;

	/// ガチャPickUpバナー
	public GachaPickupScrollBanner pickupScrollBanner;

	/// フェードインアウト
	public Fade fade;

	/// <summary>
	/// Set by CreateConfirmation. It is read later by ExecuteGacha's log line, by the request built
	/// in ConnectExecuteGacha and by UpdateGachaAdjust.
	/// </summary>
	private MasterGacha.Param selectGacha;

	/// <summary>
	/// Invoked by BackButton inside the fade so the caller can return to the gacha list; it may be
	/// null.
	/// </summary>
	public System.Action callbackBack;

	/// ボタン処理中
	private bool isBtn = false;

	/// Use this for initialization
	private void Start() {
		
	}

	/// Update is called once per frame
	private void Update() {

	}

	/// Gachaviewのセットアップ
	public void Setup(GachaListData _listData) {

		// gdm must be assigned before SetFreeGachaTime and SetGachaView run, because both read
		// gdm.playerInfo and gdm.isPurchase through it.
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
 
		// Showpanelを有効化
		gameObject.SetActive(true);

		// Both the given object and a new GachaListData built from it are kept; the display code
		// reads only the new one.
		originalGachaListData = _listData;
		gachaListData = new GachaListData(_listData);
		
		// Banner
		// バナー名を取得
		string bannerLoadpass = "gacha_banner_" + gachaListData.banner_id.ToString();
		// バナーのパス
		string bannertexPath = "Images/BannerGacha/" + bannerLoadpass;

		// With banner_id 5, the asset name is "gacha_banner_5" and the path is
		// "Images/BannerGacha/gacha_banner_5".
		texBanner.GetComponent<UITexture>().mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bannertexPath, bannerLoadpass);

		// The pickup banner ids were collected per group from the pickup master table, as
		// UpdateGachaData shows.
		pickupScrollBanner.Setup(gachaListData.pickup_banner_ids);

		// 担当ガチャのフリータイムセット
		SetFreeGachaTime();
		// ガチャを見た目をセットアップ
		SetGachaView();
	}
	/// <summary>
	/// ガチャを見た目をセットアップ
	/// </summary>
	private void SetGachaView() {
		// 限定ガチャ
		if (gachaListData.limit_type == (int)MasterGacha.Param.LimitType.LimitGacha) {
			// Gachabtnの初期化
			btnDischargePer.SetActive(false);
			// Limited gachas hide the rate information button and sgButton, and they pay with
			// tickets rather than gold or zeny.
			sgButton.SetActive(false);
			// 通常・魔具の表示
			if (gachaListData.gachaDatas.Count > 1) {
				// With two or more entries, entry 0 is always the single draw and entry 1 is
				// always the continuous draw, so both panels are shown.
				var param1 = gachaListData.gachaDatas[0];
				var param2 = gachaListData.gachaDatas[1];
				summonInfoSingleGroup.SetActive(true);
				summonInfoContinuousGroup.SetActive(true);
				// param2のdischarge_count_typeで連続召喚の表示を決める
				if (param2.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Tenth) {
					// Entry 1 is a 10-draw: the label reads "10連" and the bonus logo is hidden.
					Debug.Log("10連");
					lblContinuousCountValue.text = "10連"; 
					lblContinuousValue.text = param2.value.ToString();
					imgContinuousMoney.gameObject.SetActive(false);
					imgContinuousTicket.gameObject.SetActive(true);
					imgContinuousTicket.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
					imgContinuousTicket.spriteName = "ticket_" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(param2.ticket_id).icon_id;
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_10";
					// The sprite name is copied into the UIButton after each change; otherwise the
					// button's normal, hover and pressed states would keep showing the previous
					// image.
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(false);
				} else {
					// 11回
					Debug.Log("11連");
					// Any count type other than Tenth on entry 1 is shown as the 10+1 form, with
					// the bonus logo chosen by discharge_item_type.
					lblContinuousCountValue.text = "10連+1";
					lblContinuousValue.text = param2.value.ToString();
					imgContinuousMoney.gameObject.SetActive(false);
					imgContinuousTicket.gameObject.SetActive(true);
					imgContinuousTicket.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
					imgContinuousTicket.spriteName = "ticket_" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(param2.ticket_id).icon_id;
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_11";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(true);
					imgBonusSprite.spriteName = param2.discharge_item_type == (int)MasterGacha.Param.DischargeItemType.Accessory ? "acce_logo" : "unit_logo";
				}
				// The single panel is filled from entry 0 after the continuous panel, whichever
				// continuous form was chosen.
				lblSingleCountValue.text = "1回"; 
				lblSingleValue.text = param1.value.ToString();
				imgSingleMoney.gameObject.SetActive(false);
				imgSingleTicket.gameObject.SetActive(true);
				imgSingleTicket.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
				imgSingleTicket.spriteName = "ticket_" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(param1.ticket_id).icon_id;
				imgBtnSingle.spriteName = "summon_btn_1";
				SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				imgBtnSingleBtn.enabled = true;
			} else {
				// 1回否か
				var data = gachaListData.gachaDatas[0];
				// With one entry, its discharge_count_type decides which panel is visible. The
				// other panel is hidden and its button is disabled with the "summon_btn_none"
				// sprite.
				if (data.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Once)
				{
					summonInfoSingleGroup.SetActive(true);
					summonInfoContinuousGroup.SetActive(false);
					imgBtnContinuous.spriteName = "summon_btn_none";
					imgBtnContinuousBtn.enabled = false;
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					lblSingleCountValue.text = "1回"; 
					lblSingleValue.text = data.value.ToString();
					imgSingleMoney.gameObject.SetActive(false);
					imgSingleTicket.gameObject.SetActive(true);
					imgSingleTicket.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
					imgSingleTicket.spriteName = "ticket_" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(data.ticket_id).icon_id;
					imgBtnSingle.spriteName = "summon_btn_1";
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					imgBtnSingleBtn.enabled = true;
				}
				// 10回否か
				else if (data.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Tenth)
				{
					summonInfoSingleGroup.SetActive(false);
					summonInfoContinuousGroup.SetActive(true);
					imgBtnSingle.spriteName = "summon_btn_none";
					imgBtnSingleBtn.enabled = false;
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					lblContinuousCountValue.text = "10連"; 
					lblContinuousValue.text = data.value.ToString();
					imgContinuousMoney.gameObject.SetActive(false);
					imgContinuousTicket.gameObject.SetActive(true);
					imgContinuousTicket.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
					imgContinuousTicket.spriteName = "ticket_" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(data.ticket_id).icon_id;
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_10";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(false);
				}
				// 11回否か
				else
				{
					// This else catches every count type that is neither Once nor Tenth and shows
					// it as 10+1.
					summonInfoSingleGroup.SetActive(false);
					summonInfoContinuousGroup.SetActive(true);
					imgBtnSingle.spriteName = "summon_btn_none";
					imgBtnSingleBtn.enabled = false;
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					lblContinuousCountValue.text = "10連+1"; 
					lblContinuousValue.text = data.value.ToString();
					imgContinuousMoney.gameObject.SetActive(false);
					imgContinuousTicket.gameObject.SetActive(true);
					imgContinuousTicket.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
					imgContinuousTicket.spriteName = "ticket_" + SingletonMonoBehaviour<MasterDataManager>.Instance.GetTicket(data.ticket_id).icon_id;
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_11";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(true);
					imgBonusSprite.spriteName = data.discharge_item_type == (int) MasterGacha.Param.DischargeItemType.Accessory ? "acce_logo" : "unit_logo";
				}
			}
		} else if (gachaListData.limit_type == (int)MasterGacha.Param.LimitType.DayGachaZeny) {
			// ゼニーガチャ
			// ガチャの初期化
			btnDischargePer.SetActive(false);
			// Daily zeny gacha: only the single panel is used, and the cost icon is the "zeny"
			// sprite.
			sgButton.SetActive(false);
			if (gachaListData.gachaDatas.Count > 0) {
				var data = gachaListData.gachaDatas[0];
				summonInfoSingleGroup.SetActive(true);
				summonInfoContinuousGroup.SetActive(false);
				imgBtnContinuous.spriteName = "summon_btn_none";
				imgBtnContinuousBtn.enabled = false;
				SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
				lblSingleCountValue.text = "1回"; 
				lblSingleValue.text = data.value.ToString();
				imgSingleMoney.spriteName = "zeny";
				imgSingleMoney.gameObject.SetActive(true);
				imgSingleTicket.gameObject.SetActive(false);
				lblSingleCountValue.gameObject.SetActive(true);
				// A cost of 0 switches the button to the "summon_btn_0" sprite. That entry is the
				// one SetFreeGachaTime swaps in once the free time has passed.
				if (data.value == 0) {
					imgBtnSingle.spriteName = "summon_btn_0";
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				} else {
					imgBtnSingle.spriteName = "summon_btn_1";
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				}
				imgBtnSingleBtn.enabled = true;
			} else {
				// With no entries left, the single panel shows "終了" and its button stays enabled.
				// SingleButton then finds Count 0 and opens the finished-for-today dialog instead
				// of a confirmation.
				summonInfoContinuousGroup.SetActive(false);
				imgBtnContinuous.spriteName = "summon_btn_none";
				imgBtnContinuousBtn.enabled = false;
				SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
				imgBtnSingle.spriteName = "summon_btn_1";
				SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				imgBtnSingleBtn.enabled = true;
				lblSingleValue.text = "終了";
				imgSingleMoney.gameObject.SetActive(false);
				lblSingleCountValue.gameObject.SetActive(false);
			}
		} else if (gachaListData.limit_type == (int) MasterGacha.Param.LimitType.DayGachaGold)
		{
			// ゴールドガチャ (魔具ガチャが混じってた場合対応)
			// ガチャの初期化
			btnDischargePer.SetActive(true);
			// Daily gold gacha shows the rate button and sgButton (unless isPurchase hides it
			// later). Entry 0 alone decides between the single, 10 and 10+1 panels.
			sgButton.SetActive(true);
			if (gachaListData.gachaDatas.Count > 0)
			{
				var data = gachaListData.gachaDatas[0];
				// 1回否か
				if (data.discharge_count_type == (int) MasterGacha.Param.DischargeCountType.Once)
				{
					summonInfoSingleGroup.SetActive(true);
					summonInfoContinuousGroup.SetActive(false);
					imgBtnContinuous.spriteName = "summon_btn_none";
					imgBtnContinuousBtn.enabled = false;
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					lblSingleCountValue.text = "1回"; 
					lblSingleValue.text = data.value.ToString();
					imgSingleMoney.spriteName = "gold";
					imgSingleMoney.gameObject.SetActive(true);
					imgSingleTicket.gameObject.SetActive(false);
					lblSingleCountValue.gameObject.SetActive(true);
					if (data.value == 0) {
						imgBtnSingle.spriteName = "summon_btn_0";
						SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					} else {
						imgBtnSingle.spriteName = "summon_btn_1";
						SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					}
					imgBtnSingleBtn.enabled = true;
				}
				else
				{
					summonInfoSingleGroup.SetActive(false);
					summonInfoContinuousGroup.SetActive(true);
					imgBtnSingle.spriteName = "summon_btn_none";
					imgBtnSingleBtn.enabled = false;
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					// 10回否か
					if (data.discharge_count_type == (int) MasterGacha.Param.DischargeCountType.Tenth)
					{
						Debug.Log("10連");
						lblContinuousCountValue.text = "10連"; 
						lblContinuousValue.text = data.value.ToString();
						imgContinuousMoney.spriteName = "gold";
						imgContinuousMoney.gameObject.SetActive(true);
						imgContinuousTicket.gameObject.SetActive(false);
						lblContinuousCountValue.gameObject.SetActive(true);
						imgBtnContinuous.spriteName = "summon_btn_10";
						SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
						imgBtnContinuousBtn.enabled = true;
						imgBonusBack.SetActive(false);
					}
					// 11回否か
					else
					{
						Debug.Log("11連");
						lblContinuousCountValue.text = "10連+1"; 
						lblContinuousValue.text = data.value.ToString();
						imgContinuousMoney.spriteName = "gold";
						imgContinuousMoney.gameObject.SetActive(true);
						imgContinuousTicket.gameObject.SetActive(false);
						lblContinuousCountValue.gameObject.SetActive(true);
						imgBtnContinuous.spriteName = "summon_btn_11";
						SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
						imgBtnContinuousBtn.enabled = true;
						imgBonusBack.SetActive(true);
						imgBonusSprite.spriteName = data.discharge_item_type == (int) MasterGacha.Param.DischargeItemType.Accessory ? "acce_logo" : "unit_logo";
					}
				}
			}
			else if (gachaListData.discharge_count_type == (int) MasterGacha.Param.DischargeCountType.Once)
			{
				// With no entries, the group-level discharge_count_type picks which panel carries
				// the "終了" label. The matching button stays enabled so the button handler can show
				// the finished dialog.
				summonInfoSingleGroup.SetActive(true);
				summonInfoContinuousGroup.SetActive(false);
				imgBtnContinuous.spriteName = "summon_btn_none";
				imgBtnContinuousBtn.enabled = false;
				SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
				imgBtnSingle.spriteName = "summon_btn_1";
				SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				imgBtnSingleBtn.enabled = true;
				lblSingleValue.text = "終了";
				imgSingleMoney.gameObject.SetActive(false);
				lblSingleCountValue.gameObject.SetActive(false);
			}
			else
			{
				summonInfoSingleGroup.SetActive(false);
				summonInfoContinuousGroup.SetActive(true);
				imgBtnSingle.spriteName = "summon_btn_none";
				imgBtnSingleBtn.enabled = false;
				SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				// Only the button sprite differs between Tenth and the 10+1 form here, since no
				// price is shown.
				if (gachaListData.discharge_count_type == (int) MasterGacha.Param.DischargeCountType.Tenth)
				{	
					imgBtnContinuous.spriteName = "summon_btn_10";
				}
				else
				{
					imgBtnContinuous.spriteName = "summon_btn_11";
				}

				SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
				imgBtnContinuousBtn.enabled = true;
				lblContinuousValue.text = "終了";
				imgContinuousMoney.gameObject.SetActive(false);
				lblContinuousCountValue.gameObject.SetActive(false);
			}
		} else {
			// 通常ガチャ (魔具ガチャが混じってた場合対応)
			// ガチャの初期化
			btnDischargePer.SetActive(true);
			// Normal gold gacha: the same layout rules as the limited branch, but with the "gold"
			// icon instead of ticket icons.
			sgButton.SetActive(true);
			// Two or more entries give both panels, with entry 1 deciding between the 10 and 10+1
			// forms.
			if (gachaListData.gachaDatas.Count > 1) {
				var param1 = gachaListData.gachaDatas[0];
				var param2 = gachaListData.gachaDatas[1];
				summonInfoSingleGroup.SetActive(true);
				summonInfoContinuousGroup.SetActive(true);
				// param2のdischarge_count_typeで連続召喚の表示を決める
				if (param2.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Tenth) {
					Debug.Log("10連");
					lblContinuousCountValue.text = "10連"; 
					lblContinuousValue.text = param2.value.ToString();
					imgContinuousMoney.spriteName = "gold";
					imgContinuousMoney.gameObject.SetActive(true);
					imgContinuousTicket.gameObject.SetActive(false);
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_10";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(false);
				} else {
					// 11回
					Debug.Log("11連");
					lblContinuousCountValue.text = "10連+1"; 
					lblContinuousValue.text = param2.value.ToString();
					imgContinuousMoney.spriteName = "gold";
					imgContinuousMoney.gameObject.SetActive(true);
					imgContinuousTicket.gameObject.SetActive(false);
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_11";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(true);
					imgBonusSprite.spriteName = param2.discharge_item_type == (int) MasterGacha.Param.DischargeItemType.Accessory ? "acce_logo" : "unit_logo";
				}
				lblSingleCountValue.text = "1回"; 
				lblSingleValue.text = param1.value.ToString();
				imgSingleMoney.spriteName = "gold";
				imgSingleMoney.gameObject.SetActive(true);
				imgSingleTicket.gameObject.SetActive(false);
				imgBtnSingle.spriteName = "summon_btn_1";
				SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
				imgBtnSingleBtn.enabled = true;
			} else {
				// 1回否か
				var data = gachaListData.gachaDatas[0];
				if (data.discharge_count_type == (int) MasterGacha.Param.DischargeCountType.Once)
				{
					summonInfoSingleGroup.SetActive(true);
					summonInfoContinuousGroup.SetActive(false);
					imgBtnContinuous.spriteName = "summon_btn_none";
					imgBtnContinuousBtn.enabled = false;
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					lblSingleCountValue.text = "1回"; 
					lblSingleValue.text = data.value.ToString();
					imgSingleMoney.spriteName = "gold";
					imgSingleMoney.gameObject.SetActive(true);
					imgSingleTicket.gameObject.SetActive(false);
					imgBtnSingle.spriteName = "summon_btn_1";
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					imgBtnSingleBtn.enabled = true;
				}
				// 10回否か
				else if (data.discharge_count_type == (int) MasterGacha.Param.DischargeCountType.Tenth)
				{
					summonInfoSingleGroup.SetActive(false);
					summonInfoContinuousGroup.SetActive(true);
					imgBtnSingle.spriteName = "summon_btn_none";
					imgBtnSingleBtn.enabled = false;
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					lblContinuousCountValue.text = "10連"; 
					lblContinuousValue.text = data.value.ToString();
					imgContinuousMoney.spriteName = "gold";
					imgContinuousMoney.gameObject.SetActive(true);
					imgContinuousTicket.gameObject.SetActive(false);
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_10";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(false);
				}
				// 11回否か
				else
				{
					summonInfoSingleGroup.SetActive(false);
					summonInfoContinuousGroup.SetActive(true);
					imgBtnSingle.spriteName = "summon_btn_none";
					imgBtnSingleBtn.enabled = false;
					SetBtnSpriteName(imgBtnSingleBtn, imgBtnSingle.spriteName);
					lblContinuousCountValue.text = "10連+1"; 
					lblContinuousValue.text = data.value.ToString();
					imgContinuousMoney.spriteName = "gold";
					imgContinuousMoney.gameObject.SetActive(true);
					imgContinuousTicket.gameObject.SetActive(false);
					lblContinuousCountValue.gameObject.SetActive(true);
					imgBtnContinuous.spriteName = "summon_btn_11";
					SetBtnSpriteName(imgBtnContinuousBtn, imgBtnContinuous.spriteName);
					imgBtnContinuousBtn.enabled = true;
					imgBonusBack.SetActive(true);
					imgBonusSprite.spriteName = data.discharge_item_type == (int) MasterGacha.Param.DischargeItemType.Accessory ? "acce_logo" : "unit_logo";
				}
			}

			// Until the tutorial reaches GachaConectEnd, both prices are forced to "0" with gold
			// icons, overriding whatever the entries say. CreateConfirmation uses the same test to
			// call SetTutorial.
			if (SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress < TutorialProgress.GachaConectEnd) {
				lblSingleCountValue.text = "1回"; 
				lblSingleValue.text = "0";
				imgSingleMoney.spriteName = "gold";
				imgSingleMoney.gameObject.SetActive(true);
				imgSingleTicket.gameObject.SetActive(false);
				lblContinuousCountValue.text = "10連+1"; 
				lblContinuousValue.text = "0";
				imgContinuousMoney.spriteName = "gold";
			}
		}

		// Runs after every branch, so sgButton stays hidden whenever gdm.isPurchase is false, even
		// in the gold branches that showed it.
		if (gdm.isPurchase == false)
		{
			sgButton.SetActive(false);
		}
	}
	
    /// <summary>
    /// Btnの表示を設定(enabled=失敗のbugがあるため)
    /// </summary>
    /// <param name="button">Button.</param>
    /// <param name="name">Name.</param>
    private void SetBtnSpriteName(UIButton button, string name) {
        // Normal, hover and pressed sprites all get the same name, so pressing the button never
        // swaps in a different image.
        button.normalSprite = name;
        button.hoverSprite = name;
        button.pressedSprite = name;
    }
	
	/// <summary>
	/// 担当ガチャのフリータイムセット
	/// </summary>
	private void SetFreeGachaTime() {
		
		// 各フリータイムガチャの初期化
		gachaExecuteTimeZeny = null;
		// Both records are reset on every call, so a record found on an earlier call cannot start
		// a countdown after the player data has changed.
		gachaExecuteTimeZenyMagu = null;
		// フリータイムガチャを検索
		if (gdm.playerInfo.execute_time_by_gacha_id != null && gdm.playerInfo.execute_time_by_gacha_id.Length > 0) {
			string[] datas = gdm.playerInfo.execute_time_by_gacha_id.Split ('\u0001');
			foreach(var str in datas) {
				GachaExecuteTime exeTime = new GachaExecuteTime();
				exeTime.Set (str);
				// ガチャ検索
				var gachaData = SingletonMonoBehaviour<MasterDataManager>.Instance.master_gacha.param.Find(p => p.gacha_id == exeTime.gachaId);
				if (gachaData != null) {
					// 現在のガチャグループIDと同じ
					if (gachaData.gacha_group_id == gachaListData.group_id) {
						// ゼニーガチャ
						if (gachaData.limit_type == (int)MasterGacha.Param.LimitType.DayGachaZeny) {
							// Only zero-cost zeny draws of the current group count. The first unit
							// or accessory match ends the search with break, so a later record in
							// the string is never considered.
							if (gachaData.value == 0) {
								if (gachaData.discharge_item_type == (int) MasterGacha.Param.DischargeItemType.Unit) {
									Debug.Log("++ 無料ゼニー魔者ガチャ");
									gachaExecuteTimeZeny = exeTime;
									break;
								} else if (gachaData.discharge_item_type == (int) MasterGacha.Param.DischargeItemType.Accessory)  {
									Debug.Log("++ 無料ゼニー魔具ガチャ");
									gachaExecuteTimeZenyMagu = exeTime;
									break;
								}
							}
						}
					}
				}
			}
		}

		// 毎日ガチャ
		isShowFreeTime = false;
		// The old countdown is stopped before the new state is decided. This matters because
		// IE_CountDownFreeTimer itself calls this method when it reaches zero.
		if (gachaFreeTimerCoroutine != null) {
			StopCoroutine (gachaFreeTimerCoroutine);
			gachaFreeTimerCoroutine = null;
		}

		// ゼニーガチャ画面表示
		if (gachaExecuteTimeZeny != null) {
			// The next free draw opens at 00:00 on the day after the recorded draw. A draw
			// recorded at 14:30 gives a next time 9 h 30 m later, counted against
			// GameTimeManager's time.
			DateTime next = new DateTime (gachaExecuteTimeZeny.dateTime.Year, gachaExecuteTimeZeny.dateTime.Month, gachaExecuteTimeZeny.dateTime.Day);
			next = next.AddDays (1);
			var ts = next - SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime ();
			// Time still remains, so the label is filled at once and the coroutine keeps it
			// current every second.
			if (ts.TotalSeconds > 0) {
				int h = ts.Hours;
				int m = ts.Minutes;
				int s = ts.Seconds;
				SetFreeTimeLabel (h, m, s);
				isShowFreeTime = true;
				gachaFreeTimerCoroutine = StartCoroutine (IE_CountDownFreeTimer ());
			} else {
				// 残り時間終了->0Gold
				var masterGachaParam = SingletonMonoBehaviour<MasterDataManager>.Instance.master_gacha.param;
				// The free time has passed. The group's first entry is replaced by the zero-cost
				// master entry (or the entry is appended if the list is empty), and then the
				// panels are redrawn.
				var svMasterGachaParam = masterGachaParam.Find(p => p.gacha_id == gachaExecuteTimeZeny.gachaId);
				if(svMasterGachaParam.value == 0) {
					if(gachaListData.gachaDatas.Count > 0) {
						gachaListData.gachaDatas[0] = svMasterGachaParam;
						originalGachaListData.gachaDatas[0] = svMasterGachaParam;
					} else {
						gachaListData.gachaDatas.Add(svMasterGachaParam);
						originalGachaListData.gachaDatas.Add(svMasterGachaParam);
					}
					SetGachaView();
				}
				// Cleared so that IE_CountDownFreeTimer, if started later, does not count toward
				// an expired time.
				gachaExecuteTimeZeny = null;
			}
		}
		// 魔具ゼニーガチャ画面表示
		if( gachaExecuteTimeZenyMagu != null) {
			// The same handling for the free accessory draw, using gachaExecuteTimeZenyMagu.
			DateTime next = new DateTime (gachaExecuteTimeZenyMagu.dateTime.Year, gachaExecuteTimeZenyMagu.dateTime.Month, gachaExecuteTimeZenyMagu.dateTime.Day);
			next = next.AddDays (1);
			var ts = next - SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime ();
			if (ts.TotalSeconds > 0) {
				int h = ts.Hours;
				int m = ts.Minutes;
				int s = ts.Seconds;
				SetFreeTimeLabel (h, m, s);
				isShowFreeTime = true;
				gachaFreeTimerCoroutine = StartCoroutine (IE_CountDownFreeTimer ());
			} else {
				// 残り時間終了->0Gold
				var masterGachaParam = SingletonMonoBehaviour<MasterDataManager>.Instance.master_gacha.param;
				// The same replacement as the unit case: the zero-cost master entry takes slot 0
				// in both lists and the view is redrawn.
				var svMasterGachaParam = masterGachaParam.Find(p => p.gacha_id == gachaExecuteTimeZenyMagu.gachaId);
				if(svMasterGachaParam.value == 0) {
					if(gachaListData.gachaDatas.Count > 0) {
						gachaListData.gachaDatas[0] = svMasterGachaParam;
						originalGachaListData.gachaDatas[0] = svMasterGachaParam;
					} else {
						gachaListData.gachaDatas.Add(svMasterGachaParam);
						originalGachaListData.gachaDatas.Add(svMasterGachaParam);
					}
					SetGachaView();
				}
				// Cleared for the same reason as gachaExecuteTimeZeny above.
				gachaExecuteTimeZenyMagu = null; 
			}
		}

		// 毎日ガチャ
		freeTimeParent.gameObject.SetActive(isShowFreeTime);
	}	
	
	
	/// <summary>
	/// 未使用フリータイムをセット 
	/// </summary>
	/// <param name="hours"></param>
	/// <param name="minutes"></param>
	/// <param name="seconds"></param>
	private void SetFreeTimeLabel(int hours, int minutes, int seconds)	{
		// Each part is padded to two digits, so 9, 5 and 3 give "09:05:03".
		lblFreeTime.text = hours.ToString().PadLeft(2, '0') + ":" + minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0'); 
	}

	/// <summary>
	/// カウントダウンの処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator IE_CountDownFreeTimer() {
			
		// Starts from a default DateTime and is then set from whichever record is non-null. Only
		// one can be set after the search, so the order of the two ifs does not matter.
		DateTime dateTime = new DateTime();
		// ゼニーガチャ画面表示
		if (gachaExecuteTimeZeny != null) {
			dateTime = new DateTime (gachaExecuteTimeZeny.dateTime.Year, gachaExecuteTimeZeny.dateTime.Month, gachaExecuteTimeZeny.dateTime.Day);
			dateTime = dateTime.AddDays (1);
		}
		if (gachaExecuteTimeZenyMagu != null) {
			dateTime = new DateTime (gachaExecuteTimeZenyMagu.dateTime.Year, gachaExecuteTimeZenyMagu.dateTime.Month, gachaExecuteTimeZenyMagu.dateTime.Day);
			dateTime = dateTime.AddDays (1);
		}
		// The remaining time is recomputed from the game clock on each pass, so a late frame does
		// not cause drift in the label.
		while (isShowFreeTime) {
			TimeSpan ts = dateTime - SingletonMonoBehaviour<GameTimeManager>.Instance.GetTime ();
			int h = ts.Hours;
			int m = ts.Minutes;
			int s = ts.Seconds;

			SetFreeTimeLabel (h, m, s);

			// At zero the flag ends this loop, and SetFreeGachaTime re-reads the player's records.
			// That call may swap in the zero-cost entry or start a fresh countdown.
			if (ts.TotalSeconds <= 0) {
				isShowFreeTime = false;
				SetFreeGachaTime();
			}
			// Waits one second of game time between label updates.
			yield return new WaitForSeconds(1f);
			
		}

	}

	/// <summary>
	/// 確認ダイアログ作成
	/// </summary>
	/// <param name="_data">Data.</param>
	private void CreateConfirmation(MasterGacha.Param _data) {
		
		// The dialog is a fresh instance each time. Its scale is reset to one so the parent
		// transform does not shrink or stretch it.
		GameObject prefab = (GameObject)Instantiate (confirmationDialog, Vector3.zero, Quaternion.identity);
		prefab.transform.localScale = Vector3.one;
		GachaConfirmation gachaConfirmation = prefab.GetComponent<GachaConfirmation>();
		// Tutorial players get SetTutorial instead of the real entry's details, matching the zero
		// prices shown by SetGachaView.
		if (SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress < TutorialProgress.GachaConectEnd) {
			gachaConfirmation.SetTutorial();
		} else {
			gachaConfirmation.Set(_data);
		}
		// Confirming passes the entry to ExecuteGacha. Cancelling only clears isBtn, which lets
		// the screen's buttons respond again.
		gachaConfirmation.callback = ExecuteGacha;
		gachaConfirmation.cancelCallback = () => {
			isBtn = false;
		};
		prefab.SetActive (true);
		// Stored after the callbacks are wired; the callbacks only fire on a later user action,
		// and by then selectGacha holds this entry.
		selectGacha = _data;

	}

    /// <summary>
    /// ガチャ情報のアジャスト
    /// </summary>
    private void UpdateGachaAdjust() {
        // Sends one adjust token chosen by currency (gold family or zeny), item type (unit or
        // accessory) and count (Once versus anything else). Ticket draws and other amount types
        // send nothing.
        if (selectGacha != null) {
            switch (selectGacha.amount_type) {
                // スカイゴールド
                case (int)MasterGacha.Param.AmountType.SkyGold:
                // フリースカイゴールド
                case (int)MasterGacha.Param.AmountType.FreeSkyGold:
                // スカイゴールド＋フリースカイゴールド
                case (int)MasterGacha.Param.AmountType.SkyGoldAndFreeSkyGold:
                    if (selectGacha.discharge_item_type == (int)MasterGacha.Param.DischargeItemType.Unit) {
                        if (selectGacha.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Once) {
                            // Example: a SkyGold unit draw with count type Once sends
                            // GachaGoldUnitSingle; the same draw as a 10-draw sends
                            // GachaGoldUnitMultiple.
                            gdm.UpdateAdjust(AdjustTokenType.GachaGoldUnitSingle);
                        } else {
                            gdm.UpdateAdjust(AdjustTokenType.GachaGoldUnitMultiple);
                        }
                    }
                    if (selectGacha.discharge_item_type == (int)MasterGacha.Param.DischargeItemType.Accessory) {
                        if (selectGacha.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Once) {
                            gdm.UpdateAdjust(AdjustTokenType.GachaGoldAccessorySingle);
                        } else {
                            gdm.UpdateAdjust(AdjustTokenType.GachaGoldAccessoryMultiple);
                        }
                    }
                    break;
                // ゼニー
                case (int)MasterGacha.Param.AmountType.Zeny:
                    if (selectGacha.discharge_item_type == (int)MasterGacha.Param.DischargeItemType.Unit) {
                        if (selectGacha.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Once) {
                            // Zeny draws map the same way, to the GachaZeny tokens.
                            gdm.UpdateAdjust(AdjustTokenType.GachaZenyUnitSingle);
                        } else {
                            gdm.UpdateAdjust(AdjustTokenType.GachaZenyUnitMultiple);
                        }
                    }
                    if (selectGacha.discharge_item_type == (int)MasterGacha.Param.DischargeItemType.Accessory) {
                        if (selectGacha.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Once) {
                            gdm.UpdateAdjust(AdjustTokenType.GachaZenyAccessorySingle);
                        } else {
                            gdm.UpdateAdjust(AdjustTokenType.GachaZenyAccessoryMultiple);
                        }
                    }
                    break;
                // ガチャチケット
                case (int)MasterGacha.Param.AmountType.Ticket:
                    break;
            }
        }
    }

	/// <summary>
	/// ガチャ実行
	/// </summary>
	/// <param name="_data">Data.</param>
	private void ExecuteGacha(MasterGacha.Param _data) {

        // ガチャチケット使わないからfalseに初期化する
        gdm.gachaTicketExUnit = false;

		// isBtn is cleared before the currency checks, so every early return below leaves the
		// buttons usable.
		isBtn = false;

		// スカイゴールドの場合
		if (_data.amount_type == (int)MasterGacha.Param.AmountType.SkyGold) {
            // スカイゴールドが足りない場合
            if (_data.value > gdm.user.data.stone_count) {
                // スカイゴールド購入画面
                SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(() => {} , () => {});
				// Not enough paid gold: the purchase window opens with no-op callbacks and the
				// draw is abandoned.
				return;
			}
		// フリースカイゴールドの場合
		} else if (_data.amount_type == (int)MasterGacha.Param.AmountType.FreeSkyGold) {
            // 要求フリースカイゴールドが保有フリースカイゴールドよりも大きい場合
            if (_data.value > gdm.user.data.free_stone_count) {
                // スカイゴールド購入画面
                SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(() => {} , () => {});
				// For FreeSkyGold, only the free balance is compared with the price.
				return;
			}
		// スカイゴールド+フリースカイの場合
		} else if (_data.amount_type == (int)MasterGacha.Param.AmountType.SkyGoldAndFreeSkyGold) {
			// スカイゴールド＋フリースカイゴールド
            int skyGold = gdm.user.data.stone_count + gdm.user.data.free_stone_count;
            //　要求スカイゴールドが保有スカイゴールドよりも大きい場合
            if (_data.value > skyGold) {
                // スカイゴールド購入画面
                SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(() => {} , () => {});
				// For the combined type, paid and free are summed; for example 3 paid and 5 free
				// cover a price of 8 but not 9.
				return;
			}
		// ゼニーの場合
		} else if (_data.amount_type == (int)MasterGacha.Param.AmountType.Zeny) {
			// A zeny price is checked against user.data.gold, the same field the server response
			// later fills from its first resource column.
			if (_data.value > gdm.user.data.gold) {
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("スカイゼニーが足りません。", () => {});
				return;
			}
		// ガチャチケットの場合
		} else if (_data.amount_type == (int)MasterGacha.Param.AmountType.Ticket) {
			// Ticket draws look up the held ticket of the entry's ticket_id. A missing item or a
			// count of zero or less stops the draw with a dialog.
			ItemData itemData = SingletonMonoBehaviour<GameDataManager>.Instance.itemBox.GetItemData ((int)ItemType.Ticket, _data.ticket_id);
			if (itemData == null || (itemData != null && itemData.count <= 0)) {
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("チケットが足りません。", () => {});
				return;
			}
			// チケット使用で交換対象はユニットか判定
			if (itemData != null) {
				// gachaTicketExUnit is reset to false at the top of every call and only set here,
				// when the held ticket's itemId equals ItemType.Ind or ItemType.Ex.
				if (itemData.itemId == (int)ItemType.Ind ||
                    itemData.itemId == (int)ItemType.Ex) {
                    // ガチャチケット使用で交換対象がユニットならtrue
                    gdm.gachaTicketExUnit = true;
                }
			}
		}
		Debug.Log("ガチャ実行 id " + selectGacha.gacha_id);
		// The request reads selectGacha, which CreateConfirmation stored, rather than _data.
		ConnectExecuteGacha();
	}

	/// <summary>
	/// ガチャ実行（接続用）
	/// </summary>
	private void ConnectExecuteGacha() {
		// Header and footer buttons are locked for the request. They are unlocked on a stint
		// status or a failure, but stay locked on success while the result scene loads.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(true);
		// ゲームデータマネージャー(ガチャ情報)にユーザーの選択した、実行ガチャのIDを代入
		gdm.executeGachaId = selectGacha.gacha_id;
		// ゲームデータマネージャー(ガチャ情報)にユーザーの選択した、ガチャ種別を代入
		gdm.selectGachaType = gachaListData.gacha_type;
		// PostConnect takes four callbacks: the body builder, the response handler, the failure
		// handler, and a connect-error handler that simply calls this method again to retry.
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResGachaExecute>("gacha/execute/", () => {
			ReqGachaExecute param = new ReqGachaExecute();
			param.user_id = gdm.UserId;
			// The request field is a byte, so gacha ids are only sent unchanged within 0 to 255.
			param.gacha_id = (byte)selectGacha.gacha_id;
			return JsonUtility.ToJson(param);
		}, (_res) => {
			// ステータスチェック
			if((NetworkErrorCheck.StatusCode.GachaStint & (NetworkErrorCheck.StatusCode)_res.status) != 0) {	// ガチャ制限内
				// The status is tested as a bit flag, so the stint dialog appears whenever the
				// GachaStint bit is set, whatever other bits are present.
				Debug.Log("statusCode = ガチャ制限");
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("ガチャ制限", () => {});
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(false);
				return;
			}
			if (_res.error != null && _res.error.code == 400) {
				// ガチャ終了 ⇒ 起動中の場合
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("ガチャの開催期間が終了しています。\nタイトルに戻ります。",　() => {
					// Error code 400 means the event period has ended: after the dialog the header
					// and footer are hidden, all data is cleared and the title scene loads.
					SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
					// データクリア
					SingletonMonoBehaviour<GameDataManager>.Instance.ClearAllData();
					//Title画面
					SceneControl.Load(SceneType.Title, true);
				});
			} else {

				// データを用意
				string[] userParam = _res.resource.Split('\t');
				// ゼニー
				int gold = int.Parse(userParam[0]);
				// フリースカイゴールド
				int free_stone_count = int.Parse(userParam[1]);
				// スカイゴールド
				int stone_count = int.Parse(userParam[2]);

				// ユーザーステータス更新
				gdm.user.data.gold = gold;
				// resource is tab-separated as gold, free stone, paid stone. For example
				// "1200\t30\t5" gives gold 1200, free_stone_count 30 and stone_count 5.
				gdm.user.data.stone_count = stone_count;
				gdm.user.data.free_stone_count = free_stone_count;

				// The header labels are refreshed after the new balances are written, so they show
				// the values after the draw.
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
				// チケット情報の確認
				if (!string.IsNullOrEmpty(_res.ticket_info)) {
					// データを用意
					string[] ticketParam = _res.ticket_info.Split(',');
					// チケットのスロット番号
					int slotFlag = int.Parse(ticketParam[0]);
					// アイテムタイプ
					int itemType = int.Parse(ticketParam[1]);
					// アイテムID
					int itemID = int.Parse(ticketParam[2]);
					// アイテム所持個数
					int itemCount = int.Parse(ticketParam[3]);

					// 所持しているはずのチケットのデータ取得
					ItemData itemData = gdm.itemBox.GetItemData(itemType, itemID);

					// ticket_info holds four comma-separated fields: slot, item type, item id and
					// new count. The held ticket takes the server's count and is removed from
					// itemBox at zero or below.
					if (itemData != null) {
						// アイテムを更新
						itemData.count = itemCount;
						// 所持数が０以下の場合は
						if (itemData.count <= 0) {
							// 削除
							gdm.itemBox.items.Remove(itemData);
						}
					}
				}

                // ガチャアジャスト
                UpdateGachaAdjust();

                // The server's open gacha ids and execute times are stored first, because
                // UpdateGachaData reads gdm.openGacha and the next SetFreeGachaTime reads
                // execute_time_by_gacha_id.
                gdm.playerInfo.enable_gacha_ids = _res.enable_gacha_ids;
                gdm.openGacha = _res.enable_gacha_ids;
                gdm.playerInfo.execute_time_by_gacha_id = _res.execute_time_by_gacha_id;

                // ガチャデータを更新
                UpdateGachaData();

                // ユニット
                gdm.gachaUnits = new List<ResUserUnit>();
                // Each unit string has twelve comma fields in this order: unique id, user id, unit
                // id, level, experience, lock flag, trust cost, update time, create time, new
                // flag, rarity and premium.
                if (_res.user_units.Count > 0) {
                    foreach (var str in _res.user_units) {

                        var param = str.Split (',');

                        ResUserUnit user_units = new ResUserUnit ();
                        user_units.unique_id = int.Parse (param [0]);
                        user_units.user_id = uint.Parse (param [1]);
                        user_units.unit_id = int.Parse (param [2]);
                        user_units.level = ushort.Parse (param [3]);
                        user_units.experience = uint.Parse (param [4]);
                        user_units.unit_lock_flag = byte.Parse (param [5]);
                        user_units.current_trust_cost = float.Parse (param [6]);
                        // The ability frame count is not in the response and is always set to 1.
                        user_units.abilityFrameCnt = 1;//id=01のアビリティーを解放
                        user_units.update_time = long.Parse (param [7]);
                        user_units.create_time = long.Parse (param [8]);
                        // Only the exact string "1" marks the unit as new.
                        user_units.isNew = param [9] == "1" ? true : false;
                        user_units.rarity = int.Parse (param [10]);
                        user_units.is_premium = int.Parse (param [11]);
                        gdm.gachaUnits.Add (user_units);
                    }
                    // 新規重複の処理
                    List<int> newList = new List<int>();
                    // Only the first pulled copy of each unit_id keeps isNew. Pulled ids 7, 7, 3
                    // all marked new end as true, false, true. Every unit is still added to
                    // userUnit.
                    foreach(var unit in gdm.gachaUnits) {
                        if (unit.isNew) {                        
                            if (newList.Contains(unit.unit_id)) {
                                unit.isNew = false;
                            } else {
						        newList.Add(unit.unit_id);
					        }
				        }
						gdm.userUnit.AddData (unit, true);

                    }

                }

                // アクセサリー
                gdm.gachaAcce = new List<ResUserAccessory>();
                if (_res.user_accessories.Count > 0) {
                    foreach (var str in _res.user_accessories) {

                        // Accessory strings have eleven fields. The lock flag is true only for
                        // "1", while the evolution flag is true only for the text "True".
                        var param = str.Split (',');

                        ResUserAccessory user_accessories = new ResUserAccessory ();
                        user_accessories.accessory_unique_id = int.Parse (param [0]);
                        user_accessories.user_id = uint.Parse (param [1]);
                        user_accessories.accessory_id = int.Parse (param [2]);
                        user_accessories.level = ushort.Parse (param [3]);
                        user_accessories.experience = int.Parse (param [4]);
                        user_accessories.unit_lock_flag = param [5] == "1" ? true : false;
                        user_accessories.current_trust_cost = float.Parse (param [6]);
                        user_accessories.evolution_flag = param [7] == "True" ? true : false;
                        user_accessories.create_time = long.Parse (param [8]);
                        user_accessories.update_time = long.Parse (param [9]);
                        user_accessories.isNew = param [10] == "1" ? true : false;
                        gdm.gachaAcce.Add (user_accessories);
                    }
                    // 新規重複の処理
                    List<int> newList = new List<int>();
                    // The same first-copy rule as for units, keyed by accessory_id, before each
                    // accessory is added to userAccessory.
                    foreach(var acce in gdm.gachaAcce) {
                        if (acce.isNew) {
						    if (newList.Contains(acce.accessory_id)) {
							    acce.isNew = false;
						    } else {
							    newList.Add(acce.accessory_id);
						    }
					    }
					    gdm.userAccessory.AddData (acce, true);    
                    }
  
                }

                // アイテム
				gdm.gachaItem = new List<GachaItem>();
                if (_res.item_box_for_view.Count > 0) {
                    foreach (var str in _res.item_box_for_view) {

                        // Item strings carry item id, item type, count, unique id and new flag, in
                        // that order.
                        string[] param = str.Split (',');

                        GachaItem data = new GachaItem ();
                        data.itemId = int.Parse (param [0]);
						data.itemType = int.Parse (param [1]);
						data.cnt = int.Parse (param [2]);
						data.uniqueId = int.Parse (param [3]);
						data.isNew = param [4] == "1" ? true : false;
                        gdm.gachaItem.Add (data);
                    }
					// アイテムボックスに通信したデータを追加する
					foreach (var item in gdm.gachaItem) {
						// Item types are narrowed to byte for itemBox.AddData.
						gdm.itemBox.AddData (item.uniqueId, item.itemId, (byte)item.itemType, item.cnt, 0);
					}
                }

                // 選択したガチャ情報を保存
                gdm.selectGacha = new GachaListData(gachaListData);
				// After a 0.2 s fade, any pulled unit leads to the unit result scene. Otherwise
				// any accessory leads to the accessory scene, and item-only results use the unit
				// scene.
				fade.FadeOut(0.2f, () => {
					if (gdm.gachaUnits.Count > 0) {
						SceneControl.Load(SceneType.GachaResultEffect, true);		
					} else if(gdm.gachaAcce.Count > 0){
						SceneControl.Load(SceneType.GachaAcceResultEffect, true);	
					} else {
                        SceneControl.Load(SceneType.GachaResultEffect, true);
					}
				});
			}
		}, (_error) => {
			// 失敗
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(false);
		}, () => {
			// コネクトエラー。再通信
			ConnectExecuteGacha();
		});
	}

    /// <summary>
    /// Rebuilds gachaListData from every master entry whose start and end times enclose the current
    /// Unix time. Entries are grouped by gacha_group_id, and an entry is added to its group only
    /// when its id is in gdm.openGacha.
    /// </summary>
    private void UpdateGachaData() {

        // 現在時刻
        long localTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();

        var openGacha = gdm.openGacha;
        var gachaParams = SingletonMonoBehaviour<MasterDataManager>.Instance.master_gacha.param;

        Dictionary<int, GachaListData> gachaData = new Dictionary<int, GachaListData>();
        foreach (var param in gachaParams) {
            // 開催期間内のガチャのみ
            if (param.start_time <= localTime && param.end_time >= localTime) {
                // The first in-period entry of a group, in master order, sets the group-level
                // fields, even if that entry itself is not open.
                int groupId = param.gacha_group_id;
                if (gachaData.ContainsKey(groupId)) {
                    // データがある場合は追加
                    var data = gachaData[groupId];
                    // A linear check against the open ids. break stops after the first match, so a
                    // repeated id is not added twice.
                    foreach (var open in openGacha) {
                        if (open == param.gacha_id) {
                            data.gachaDatas.Add (param);
                            break;
                        }
                    }

                } else {
                    // A new group starts with an empty entry list, its pickup banner ids and, when
                    // a banner row exists, its banner id, limit flag and sort priority.
                    GachaListData data = new GachaListData ();

                    data.group_id = groupId;
                    data.amount_type = param.amount_type;
                    data.currency_type = param.currency_type;
                    data.ticket_id = param.ticket_id;
                    data.limit_type = param.limit_type;
                    data.discharge_item_type = param.discharge_item_type;
                    data.discharge_count_type = param.discharge_count_type;
                    data.start_time = param.start_time;
                    data.end_time = param.end_time;
                    data.gachaDatas = new List<MasterGacha.Param> ();
                    foreach (var open in openGacha) {
                        if (open == param.gacha_id) {
                            data.gachaDatas.Add (param);
                            break;
                        }
                    }
                    data.pickup_banner_ids = new List<int>();
                    List<MasterGachaPickup.Param> pickupList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaPickup(groupId);
                    foreach(var pickup in pickupList) {
                        data.pickup_banner_ids.Add (pickup.pickup_banner_id);
                    }
                    // バナーを取得
                    var banner = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaBanner(groupId);
                    // With no banner row, banner_id, limitDisp and sort_priority keep their
                    // defaults.
                    if (banner != null) {
                        data.banner_id = banner.banner_id;
                        data.limitDisp = banner.is_limit_disp;
                        data.sort_priority = banner.sort_priority;
                    }
                    // Ends with the indexer lookup below, which throws KeyNotFoundException if no
                    // entry of the current group is inside its period.
                    gachaData.Add (groupId, data);
                }

            }

        }
        // 取得データ
        gachaListData = gachaData [gachaListData.group_id];

    }

	/// <summary>
	/// 日付変更があるかチェック
	/// </summary>
	/// <returns><c>true</c>, if day change was checked, <c>false</c> otherwise.</returns>
	public bool CheckDayChange() {
		
		// チュートリアルだったら、何もしない
		if (SingletonMonoBehaviour<GameDataManager>.Instance.tutorialProgress < TutorialProgress.GachaConectEnd) {
			// Tutorial players never get the day-change return to the title.
			return false;
		}
		
		// 日付変更をチェック
		int tmpDay = PlayerPrefs.GetInt("NextDayToTitleTime");
		// The current game time is taken as Unix seconds and cast to int to compare with the
		// stored PlayerPrefs value.
		int now = (int)SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
		// PlayerPrefs.GetInt returns 0 for a missing key, so with no stored value this test is
		// always true.
		if (tmpDay <= now) {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("日付が変わりました。\nタイトルに戻ります。", () => {
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.DestroyHF();
				// データクリア
				SingletonMonoBehaviour<GameDataManager>.Instance.ClearAllData();
				// Title画面
				SceneControl.Load(SceneType.Title, true);
			});
			// Callers return on true without clearing isBtn, so the screen stays locked while the
			// dialog leads back to the title.
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void BackButton() {
		// 連続押し防止
		if (isBtn) {
			// Every button handler below takes the same isBtn lock; it is released only by a
			// dialog, fade or confirmation callback.
			return;
		}
		// 遷移中
		isBtn = true;

		// The sound plays before the day-change check, so it is heard even when the title return
		// follows.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		
		if (CheckDayChange()) {
			return;
		}
		
		// ガチャ一覧へ戻る
		fade.FadeOutIn(0.4f, () => {
			// ガチャ一覧へ戻る
			if (callbackBack != null) {
				// isBtn is cleared inside the fade callback, after callbackBack, so the screen
				// cannot be used again until the return has finished.
				callbackBack();
			}
			// 戻りが終わったら
			isBtn = false;	
		}, null);
	}

	/// <summary>
	/// スカイゴールドボタン
	/// </summary>
	public void SkyGoldButton() {
		// 連続押し防止
		if (isBtn) {
			return;
		}
		// 遷移中
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // Both the completion and the cancel callback release the lock, so closing the shop either
        // way returns control to this screen.
        SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(() => {
			// ガチャ画面に戻る
			isBtn = false;		
		}, () => {
			// ガチャ画面に戻る
			isBtn = false;		
		});
	}

	/// <summary>
	/// 排出確率上げ
	/// </summary>
	public void DischargePerButton() {
		// 連続押し防止
		if (isBtn) {
			return;
		}
		// 遷移中
		isBtn = true;

		// Opens the gacha rate page as GachaRate info; closing it releases the lock. The sound is
		// played after the window is requested.
		SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb (InfoType.GachaRate, "http://info.example/games/info/gacha", () => {
			// ガチャ画面に戻る
			isBtn = false;	
		});
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
	}

	/// <summary>
	/// １回ガチャボタン
	/// </summary>
	public void SingleButton() {
		// 連続押し防止
		if (isBtn) {
			return;
		}
		// 遷移中
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if (CheckDayChange()) {
			return;
		}

		// The single draw always uses entry 0. An empty list shows the finished-for-today dialog,
		// which releases the lock when closed.
		if (gachaListData.gachaDatas.Count > 0) {
			CreateConfirmation(gachaListData.gachaDatas[0]);	
		} else {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("本日の召喚は終了しました。", () => {
				// ガチャ画面に戻る
				isBtn = false;	
			});
		}
	}

	/// <summary>
	/// 11回ガチャ
	/// </summary>
	public void ContinuingButton() {
		// 連続押し防止
		if (isBtn) {
			return;
		}
		// 遷移中
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		if (CheckDayChange()) {
			return;
		}
		
		// The continuous draw uses entry 1 when two entries exist. Otherwise it uses entry 0,
		// which covers groups whose only entry is a 10 or 10+1 draw.
		if (gachaListData.gachaDatas.Count > 1) {
			CreateConfirmation( gachaListData.gachaDatas[1]);
		} else if (gachaListData.gachaDatas.Count > 0) {
			CreateConfirmation( gachaListData.gachaDatas[0] );
		} else {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("本日の召喚は終了しました。", () => {
				// ガチャ画面に戻る
				isBtn = false;	
			});
		}
	}
}

/*
 * Runs the panel that prices learning a sphere together with every unlearned ancestor on its path
 * toward the root. Set walks up the parent chain, highlights those spheres, totals the five
 * material slots and the gold needed, checks them against the item box, and enables the record and
 * sky-gold buttons to match. IsPossibleGoldLearn works out a second cost, where spheres with a
 * gold price are paid in gold and the others in materials. The buttons hand the chain and the
 * payment mode to callback, and the owner then calls LearnSuccess to deduct the matching cost. An
 * Animator drives opening and closing, and isBtn blocks input until OpenEnd or CloseEnd runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SphereLearnWindow : MonoBehaviour 
{
	// Inspectorからセットする項目.
	public UILabel lblTitle;							// タイトルテキスト.
	/// <summary>
	/// Each of these arrays is indexed by material id minus one, for ids 1 to 5.
	/// </summary>
	public GameObject[] needItem;						// 必要アイテム枠(5つ).
	public UISprite[] imgItem;							// アイテム画像(5つ).
	public UILabel[] lblNeedCnt;						// アイテム必要数量のラベル(5つ).
	public UILabel[] lblHasCnt;							// アイテム所持数のラベル(5つ).
	public UILabel[] lblItemRank;						// アイテムの品位.
	public UIGrid needItemGrid;
	public UILabel lblNeedZeny;							// ゼニーが必要数のラベル(0以上の場合表示).
	public UILabel lblHasZeny;							// ゼニー所持数のラベル.
	public UILabel lblNeedGold;							// スカイゴールド.
	public GameObject learnBtnMask;						// 習得するボタン用のマスク.
	public GameObject learnGoldBtnMask;					// スカイゴールドで習得するボタン用のマスク.

	// Inspectorからセットしない項目.
	public System.Action<List<Sphere>, int, int> callback;

	/// <summary>
	/// Updated by Set. When false, OnLearnButton does nothing and the record button is masked.
	/// </summary>
	private bool isPossible;							// アイテムが所持額足りているかどうか.
	private bool isPossibleGold;						// ゴールドで足りてるかどうか.
	private LearnAcceSphere learnAcceData;				// 装備のパラメータさん.

	/// <summary>
	/// The chosen sphere first, then its unlearned ancestors in order up the tree.
	/// </summary>
	private List<Sphere> releaseSphere = null;			// 習得するスフィア.
	private List<int> hasItemCnts;						// アビリティアイテム所持数
	private List<int> needItemCnts;						// アビリティアイテム必要数
	private int needGold;								// 必要なゴールド
	/// <summary>
	/// Cost for the gold path: materials for ancestors with no gold price, and the summed gold of
	/// the rest.
	/// </summary>
	private List<int> needItemCnts_G;					// アビリティアイテム必要数(ゴールド)
	private int needGold_G;								// 必要なゴールド(ゴールド)
	private bool isAcceFlag;							// アイテムを判断するためのフラグ.

	private Color hasCntColor;                          //	所持アイテム数のデフォルトカラー

	public System.Action inCallback;

	private Sphere targetSphere = null;
	public Animator anim;

	public bool isDialog;

	public System.Action callbackClose;

	private string hasTemple = "所持{0}個";

	private bool isOpen = false;
	/// <summary>
	/// Starts true, so no button responds until an open or close finishes and clears it.
	/// </summary>
	private bool isBtn = true;					// 連打対策.

	// Use this for initialization
	void Start() 
	{
		// アイテム画像をセットしておく.
		foreach(UISprite sp in imgItem) {
			sp.atlas = GameDataManager.Instance.itemListAtlas;
		}

		//	オリジナルのカラーをセットしておく
		hasCntColor = lblHasCnt [0].color;
	}
	
	// Update is called once per frame
	void Update() 
	{
	}

	public bool GetIsBtn
	{
		get{ return isBtn;
		}
	}

	#region セットメソッド.

	/// <summary>
	/// アイテムの必要数所持数、画像をセットする
	/// </summary>
	public void Set(Sphere _sphere, bool isAcce = false)
	{
		// Picking a different sphere while one is targeted gives the old sphere its button back
		// before the new target is stored.
		if(targetSphere != null && targetSphere != _sphere) {
			//以前のスフィアのボタンを戻す
			ResetSphereBtn();
		}
		targetSphere = _sphere;

		// Item box type and sprite prefix depend on whether a unit (8, rune_u) or a gear (9,
		// rune_a) is being set up.
		int t = isAcce ? 9 : 8;	// ユニットとギアのアイテム取得条件切り替え.
		string prefix = isAcce ? "rune_a" : "rune_u";		// ユニットとギアのプレハブの取得名切り替え.
			
		// アイテムの品位を設定する.
		for (int i = 0; i < 5; i++) {
			// Slot i shows material id i+1, so slot 2 of a unit uses sprite rune_u3 and the rarity
			// of material 3.
			int id = i + 1;
			imgItem[id - 1].spriteName = prefix + id;

			// アイテムの種類（ユニットかギアか）とIDに設定されている価値レベルをセットする.
			MasterRuneMaterial.Param param = MasterDataManager.Instance.GetRuneMaterial(t, id);
			lblItemRank[id - 1].text = param.rarity.ToString();
		}
			
		// 現在のアイテムの数をセットする.
		GameDataManager gdm = GameDataManager.Instance;		
		long tmpZeny = gdm.user.data.gold;
		int tmpStone = gdm.user.data.stone_count + gdm.user.data.free_stone_count;
		// Starts true and can only be turned false by the check after the totals.
		isPossible = true; 

		needItemCnts = new List<int>();
		for (int i = 0; i < 5; i++) {
			needItemCnts.Add(0);
		}
		needGold = 0;
		
		isAcceFlag = isAcce;

		// Highlights from the previous selection are removed before the new chain is built.
		if(releaseSphere != null) {			
			foreach(Sphere _sp in releaseSphere) {
				_sp.SelectDisp(false);
			}
			releaseSphere.Clear();
		}
		releaseSphere = new List<Sphere>();
		releaseSphere.Add(_sphere); //習得する自身もリストにぶち込む
		Sphere nowSelect = _sphere;
		while(true) {
			if(nowSelect.parentSphere == null)
				break; //スフィアの習得台(親がいなくなる)まで検索

			//習得済みは飛ばすぞー
			if(nowSelect.parentSphere.isLearning == false) {
				// Learned ancestors are skipped, but the walk carries on past them to the root.
				// Only the unlearned spheres are priced and highlighted.
				releaseSphere.Add(nowSelect.parentSphere);
			}

			nowSelect = nowSelect.parentSphere;
		}

		// Holdings must be loaded before the affordability checks below.
		SetHasItem(isAcceFlag);

		foreach(Sphere _sp in releaseSphere) {
			if(isAcceFlag) {
				foreach(SphereUseItem item in _sp.dataAcce.use_items) {
					// iid is used as a 1-based slot index, so it has to lie between 1 and 5.
					needItemCnts[item.iid - 1] += item.ic;
				}
				needGold += _sp.dataAcce.gold;
					
			} else {
				foreach(SphereUseItem item in _sp.data.use_items) {
					needItemCnts[item.iid - 1] += item.ic;
				}
				needGold += _sp.data.gold;
			}
			
			_sp.SelectDisp(true);
		}
			
		// Every one of the five slots must be covered; once one falls short, the result stays
		// false.
		for (int i = 0; i < 5; i++) {
			if(isPossible) {
				isPossible = (hasItemCnts[i] >= needItemCnts[i]);
			}
		}

		// 習得するボタン.
		learnBtnMask.SetActive(!isPossible);
			
		// The gold check reuses the chain and hasItemCnts that Set has just filled.
		isPossibleGold = IsPossibleGoldLearn(releaseSphere);
		// スカイゴールド習得するボタン.
		learnGoldBtnMask.SetActive(!isPossibleGold);

		// タイトルテキスト.
		lblTitle.text = isPossible ? "ギアをセットアップできます": "[ff0000]素材が足りません[-]";

		// アビリティアイテム必要数.
		for (int i = 0; i < 5; i++) {
			lblNeedCnt[i].text = "x" + needItemCnts[i];
			// Slots that need nothing are hidden, and the grid is repositioned to close the gaps.
			needItem[i].SetActive(needItemCnts[i] == 0? false: true);
		}

		needItemGrid.repositionNow = true;

		// 所持アイテム数.
		for (int i = 0; i < 5; i++) {
			lblHasCnt[i].text = string.Format(hasTemple, hasItemCnts[i]);
		}

		//アイテムの所持数が足りていない場合赤文字に変更する
		for (int i = 0; i < 5; i++) {
			// Holdings are red where short and go back to the colour stored in Start otherwise, so
			// a slot that was short on an earlier selection recovers.
			if(hasItemCnts[i] < needItemCnts[i]) {
				lblHasCnt[i].color = Color.red;
			} else {
				lblHasCnt[i].color = hasCntColor;
			}
		}

		lblNeedGold.text = "を消費して習得";

		//閉じるアニメーション中に再度開いた場合
		//閉じるアニメーションを中止し、可能な限り早く開いた状態に戻す
		if(gameObject.GetComponent<TweenPosition>() != null) {
			Destroy(gameObject.GetComponent<TweenPosition>());
		}

		// If the window is already open, the open animation is not replayed. OpenEnd runs after
		// 0.1 s and the buttons are enabled at once.
		if(anim.GetBool("Open")) {
			//すでにウィンドウが出ている場合は開き終わりの処理を呼ぶ
			anim.SetBool("Close", false);
			Invoke("OpenEnd", 0.1f);
			isBtn = false;
		} else {
			anim.SetBool("Close", false);
			anim.SetBool("Open", true);
		}
		isOpen = true;
	}

	private void SetSphereBtn()
	{
		// Replaces the target sphere's click handlers, so tapping the same sphere again closes the
		// window.
		UIButton btn = targetSphere.gameObject.GetComponent<UIButton>();
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, delegate() {
			OnCloseButton();
		}, false);
	}

	//ゴールドで習得できるかどうかのチェック
	private bool IsPossibleGoldLearn(List<Sphere> _spheres)
	{
		// 現在のアイテムの数をセットする.
		GameDataManager gdm = GameDataManager.Instance;		
		long tmpZeny = gdm.user.data.gold;
		int tmpStone = gdm.user.data.stone_count + gdm.user.data.free_stone_count;
			
		// Computed again on every call; these totals are what UpdateHasItemToGold and LearnSuccess
		// deduct later.
		needItemCnts_G = new List<int>();
		for (int i = 0; i < 5; i++) {
			needItemCnts_G.Add(0);
		}
		needGold_G = 0;
			
		//リストにアイテム内容を一回足しこむ

		//ゴールドで習得できるかどうかの判定と
		//足りていない場合に赤表示にするためにこのようなことしてます
		//なんかごめんね
		foreach(Sphere _sp in _spheres) {
			int pp = (isAcceFlag) ? _sp.dataAcce.gold : _sp.data.gold;
			// A sphere with a gold price is paid wholly in gold; one with price 0 still needs its
			// materials. Example: ancestor A (gold 0, 3 of material 2) and target B (gold 50) need
			// 3 of slot 2 plus 50 gold.
			if(pp == 0) {
				if(isAcceFlag) {
					foreach(SphereUseItem item in _sp.dataAcce.use_items) {
						needItemCnts_G[item.iid - 1] += item.ic;
					}
				} else {
					foreach(SphereUseItem item in _sp.data.use_items) {
						needItemCnts_G[item.iid - 1] += item.ic;
					}
				}
			}
			// The gold is checked against the paid and free stone counts added together.
			needGold_G += pp;
		}

		//習得できるかどうかの判定
		bool isFlag = true;
		// The materials that remain must be fully held before the gold is checked.
		for (int i = 0; i < 5; i++) {
			if(isFlag) {
				isFlag = (hasItemCnts[i] >= needItemCnts_G[i]);
			}
		}
		if(isFlag) {
			isFlag = (tmpStone >= needGold_G);
		}

		//必要なゴールドが1以上の場合のみOKとする
		if(needGold_G == 0)
			isFlag = false;
		
		return isFlag;
	}

	/// <summary>
	/// アイテムを所有しているかどうかの事前チェック
	/// </summary>
	/// <param name="isAcce">If set to <c>true</c> is acce.</param>
	private void SetHasItem(bool isAcce) 
	{
		//条件を代入する
		int t = isAcce ? 9 : 8;
		// Every slot starts at 0 and is then overwritten by the count of each item the box holds,
		// so missing materials read as zero.
		List<ItemData> itemData = GameDataManager.Instance.itemBox.GetItemList((byte)t);
		hasItemCnts = new List<int>();

		for (int i = 0; i < 5; i++) {
			hasItemCnts.Add(0);
		}
		foreach(ItemData _d in itemData) {
			hasItemCnts[_d.itemId - 1] = _d.count;
		}
	}
	#endregion

	#region アイテムの更新

	/// <summary>
	/// アイテムの更新 上のSetHasItemで取得したデータと、itemBox内のデータを合致させる
	/// </summary>
	/// <param name="isAcce">If set to <c>true</c> is acce.</param>
	private void UpdateHasItem(bool isAcce) 
	{
		GameDataManager gdm = GameDataManager.Instance;
		int t = isAcce ? 9 : 8;
		List<ItemData> itemData = gdm.itemBox.GetItemList((byte)t);

		foreach(ItemData _d in itemData) {
			// Only materials present in the box are decreased, each by its slot's total from Set.
			gdm.itemBox.DecreaseItem(_d.itemType, _d.itemId, needItemCnts[_d.itemId - 1]);
		}
	}
	//	オリジナルとほとんど同じなので同じのにしてます
	private void UpdateHasItemToGold(bool isAcce) 
	{
		GameDataManager gdm = GameDataManager.Instance;
		int t = isAcce ? 9 : 8;
		List<ItemData> itemData = gdm.itemBox.GetItemList((byte)t);

		foreach(ItemData _d in itemData) {
			// Same deduction, using the gold-path material totals.
			gdm.itemBox.DecreaseItem(_d.itemType, _d.itemId, needItemCnts_G[_d.itemId - 1]);
		}
	}
	#endregion
	
	#region ボタンイベント.

	/// <summary>
	/// 閉じるボタンイベント.
	/// </summary>
	public void OnCloseButton()
	{
		// Ignored unless the window is open and no other press or animation is still pending.
		if(!isOpen)
			return;
		if(isBtn)
			return;
		isBtn = true;
		Debug.Log("++ OnCloseButton");

		SoundManager.Instance.PlaySE("dialog_ng");
		anim.SetBool("Close", true);
		anim.SetBool("Open", false);

		// Highlights are cleared and the chain is emptied before callbackClose runs.
		foreach(Sphere _sphere in releaseSphere) {
			_sphere.SelectDisp(false);
		}
		releaseSphere.Clear();

		if(callbackClose != null) {
			callbackClose();
		}
		isOpen = false;
	}

	//	習得ボタンは選択用なのでリセットしておく
	public void ResetSphere()
	{
		// Clears highlights and the chain without closing the window or changing isBtn.
		foreach(Sphere _sphere in releaseSphere) {
			_sphere.SelectDisp(false);
		}
		releaseSphere.Clear();
	}

	/// <summary>
	/// 選択ボタン押せます
	/// </summary>
	private void ResetSphereBtn()
	{
		// SetBtnOwn is called on the previous target and the reference is dropped, so this has no
		// effect when nothing is targeted.
		if(targetSphere == null) return;
		targetSphere.SetBtnOwn ();
		targetSphere = null;
	}

	/// <summary>
	/// 習得するボタンイベント.
	/// </summary>
	public void OnLearnButton()
	{
		//習得できない場合弾く
		if(!isPossible)
			return;
		// isBtn stays true here until CloseEnd clears it.
		if(isBtn)
			return;
		isBtn = true;
		SoundManager.Instance.PlaySE("button_nomal");
		anim.SetBool("Close", true);
		anim.SetBool("Open", false);
		// Mode 0 means paying with materials; no gold amount is passed.
		callback(releaseSphere, 0, 0);
		isOpen = false;
	}

	/// <summary>
	/// スカイゴールド習得するボタンイベント.
	/// </summary>
	public void OnGoldLearnButton()
	{
		//習得できない場合弾く
		if(!isPossibleGold)
			return;
		if(isBtn)
			return;
		isBtn = true;
		SoundManager.Instance.PlaySE("button_nomal");
		anim.SetBool("Close", true);
		anim.SetBool("Open", false);
		// Mode 1 passes the gold total from IsPossibleGoldLearn.
		callback(releaseSphere, 1, needGold_G);
		// Unlike the record path, input is unlocked at once here.
		isBtn = false;
		isDialog = false;
		isOpen = false;
	}


	/// <summary>
	/// 習得したので所持数を減らします
	/// </summary>
	public void LearnSuccess(int use_sg)
	{
		SoundManager.Instance.PlaySE("gear_get");
		// The mode has to match the one sent through callback, so the matching material totals are
		// deducted.
		if(use_sg == 0) {
			// アビリティアイテムの所持数を更新.
			UpdateHasItem(isAcceFlag);	
		} else {
			// ゴールド習得時に必要なアビリティアイテムの所持数を更新.
			UpdateHasItemToGold(isAcceFlag);
			// 引き去る.
			GameDataManager.Instance.user.ConsumptionGold(needGold_G);
			// 画面の更新.
			HeaderFooterManager.Instance.UpdateGold();
		}
		// The chain is emptied without clearing highlights.
		releaseSphere.Clear();
	}

	/// <summary>
	/// Does the same as the gold button but skips the isPossibleGold and isBtn checks.
	/// </summary>
	public void DialogOk()
	{
		SoundManager.Instance.PlaySE("gear_get");
		anim.SetBool("Close", true);
		anim.SetBool("Open", false);
		callback(releaseSphere, 1, needGold_G);
		isBtn = false;
		isDialog = false;
		isOpen = false;
	}

	public void DialogCancel()
	{
		// Unlocks input and clears isDialog without closing the window.
		isBtn = false;
		isDialog = false;
	}
	#endregion

	/// <summary>
	/// アニメーション終了時に走ります
	/// </summary>
	public void OpenEnd()
	{
		if(inCallback != null)
			inCallback();
		// Input is enabled only after the sphere's button has been switched to close the window.
		SetSphereBtn();
		isBtn = false;
	}

	//	閉じる時
	public void CloseEnd()
	{
		// Hands the sphere's button back and unlocks input once closing has finished.
		ResetSphereBtn();
		isBtn = false;
	}
}

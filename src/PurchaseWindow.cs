/*
 * Runs the paid-stone shop screen. Start builds the list from the "sg" package master and keeps
 * only the packages found in buyableShop, both as store products for Purchaser and as tappable
 * rows. A row tap is checked with the server first and then bought through Purchaser. After the
 * store succeeds, the receipt is posted, and the server's reply replaces the user's stone and gold
 * counts and the buyable list before the list is rebuilt. The isBtn flag makes the guarded buttons
 * ignore taps while one of them, or a server check, is in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PurchaseWindow : MonoBehaviour {
	//リスト関連
	[Header("----- リスト関連 -----")]
	#region List
	/// <summary>
	/// リストのオリジン
	/// </summary>
	public GameObject listItemOrigin;
	/// <summary>
	/// テーブル
	/// </summary>
	public UITable table;
	/// <summary>
	/// スクロールビュー
	/// </summary>
	public UIScrollView scrollView;
	/// <summary>
	/// 所持ゴールド確認ウィンドウ
	/// </summary>
	public GameObject haveGoldWindow;

	#endregion
	/// <summary>
	/// 選択パッケージ情報
	/// </summary>
	MasterPackageDeal.Param selectPackageData;
	/// <summary>
	/// 売却中
	/// </summary>
	bool isBtn = false;
	/// <summary>
	/// 購入中
	/// </summary>
	bool isPurchase = false;

	// 購入関連
	public GameObject uiRoot;
	/// <summary>
	/// Hooks set by the owning scene. addStoneCallback runs after a granted server reply so stone
	/// displays can refresh, and backCallback runs from BackButton before the window hides.
	/// </summary>
	public System.Action addStoneCallback;
	public System.Action reduceStoneCallback;
	public System.Action backCallback;



	//商品IDの文字列なので今はこれ
	string  productId;
	//この商品の値段
	double price;

	// Use this for initialization
	void Start () {
		GameDataManager gm = SingletonMonoBehaviour<GameDataManager>.Instance;

		//商品生成
		CreateList();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// 購入リストを開いているシーンから使うメソッド。
	/// 必要そうな課金の準備メソッドを整理しつつ、コールする。
	/// </summary>
	public void OpenPurchaseWindow(){
		//初期化の通信中くるくるを表示
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw ();
		//初期化完了時に呼ぶ。
		Purchaser.Instance.initializeCallback = (List<UnityEngine.Purchasing.Product> _products) => {
			//くるくる削除
			SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			// The window becomes visible only when Purchaser reports that initialization is done,
			// and the spinner drawn before InitializePurchasing is removed in that same callback.
			UnityEngine.Debug.Log("++ Purchaser.Instance.initializeCallback");
			//リストウィンドウ表示
			ViewPurchaseWindow(true);
		};

		//ここで課金の初期化をする
		Purchaser.Instance.InitializePurchasing ();
	}

	/// <summary>
	/// アイテム一覧を生成
	/// </summary>
	void CreateList(){
		// Purchaser's consumable product list is replaced with a new one on every call, so a
		// package dropped from buyableShop after a purchase is also dropped from the store
		// products.
		Debug.Log ("商品リスト生成");
		//Keyの生成
		Purchaser.Instance.consumableProducts = new List<PurchaseProduct>();
		//リストを作る前に確認 
		List<MasterPackageDeal.Param> gachaNormalList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDealList ("sg");
		foreach(MasterPackageDeal.Param _param in gachaNormalList){
			//販売リストに存在するかのチェック
			if (!SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.IsShopPackageData (_param.package_type, _param.package_id)) {
				continue;
			}
			// The master product_id is used unchanged as the generic, editor, Apple and Google
			// Play name, so every store must register the product under that same ID.
			PurchaseProduct pp = new PurchaseProduct ();
			//プロダクトID
			pp.UnityProductId = _param.product_id;
			//各ストア別ID
			pp.UnityEditorName = _param.product_id;	
			pp.AppleName = _param.product_id;
			pp.GooglePlayName = _param.product_id;			
			//消費型として追加
			Purchaser.Instance.consumableProducts.Add(pp);
		}

		//購入可能状態のものだけを表示する
		StartCoroutine(IE_CreateList());
	}
	/// <summary>
	/// アイテムリスト生成
	/// </summary>
	IEnumerator IE_CreateList()
	{
		//全消し
		foreach (Transform t in table.transform)
		{
			Destroy(t.gameObject);
		}

		// Destroy takes effect at the end of the frame, so waiting one frame lets the old rows
		// leave the table before the new rows are added.
		yield return null;

		//データ取得
		List<MasterPackageDeal.Param> list = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDealList("sg");

		// Sorts by sort_priority ascending, then by package_id for ties. For example, priorities
		// 2, 1, 1 with ids 5, 9, 3 come out as ids 3, 9, 5.
		list.Sort((a,b)=>{
			int res = a.sort_priority - b.sort_priority;
			return res != 0 ? res : a.package_id - b.package_id;
		});
		
		//リストの生成
		foreach (MasterPackageDeal.Param packageParam in list)
		{
			//販売リストに存在するかのチェック
			if (!SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.IsShopPackageData (packageParam.package_type, packageParam.package_id)) {
				continue;
			}

			//受け取ったオブジェクトにテーブルの子要素にして位置とかを初期化とかして表示する
			GameObject obj;
			obj = Instantiate(listItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(table.transform);
			// SetParent keeps world values by default, so the local position and scale are reset
			// to zero and one after reparenting.
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);

			//アイテムリストオブジェクトの設定を行う
			PurchaseListItem item = obj.GetComponent<PurchaseListItem>();
			item.Set(packageParam, ListCallback);
		}
		
		//位置調整
		table.repositionNow = true;

		// The extra frame lets UITable apply repositionNow before the scroll view goes back to its
		// start.
		yield return null;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// リストから来るコールバック
	/// </summary>
	/// <param name="_data">Data.</param>
	public void ListCallback(MasterPackageDeal.Param _data)
	{
		//連続追加を抑止
		if (isBtn)
		{
			return;
		}
		// isBtn stays true during the server check and is cleared by either callback, so taps on
		// other rows are ignored until the check answers.
		isBtn = true;
	
		selectPackageData = _data;

		//課金に必要な部分
		productId = _data.product_id;
		price = _data.price;

		// When the check passes, the purchase starts with PurchaseResult as the success handler
		// and PurchaseFailedDialog as the failure handler. A rejected or failed check only unlocks
		// the buttons.
		ConnectCheckPackage(() =>
		{
			isBtn = false;
			isPurchase = true;

			//コールバックから購入の指示を出す
			Purchaser.Instance.BuyProductID( productId, PurchaseResult, PurchaseFailedDialog );
		},
		() =>
		{
			isBtn = false;
		});
	}

	/// <summary>
	/// 所持しているゴールドを確認する
	/// </summary>
	void CreateHaveWindow(System.Action _callback)
	{
		// Show runs before the window is activated, so its scale and labels are already set when
		// it appears.
		haveGoldWindow.GetComponent<HaveGoldWindow>().Show(_callback);
		haveGoldWindow.SetActive(true);
	}

	/// <summary>
	/// アプリ経由でSGを増やす準備
	/// </summary>
	/// <param name="_callback">コールバック</param>
	void ConnectShopAddStone(UnityEngine.Purchasing.Product product, System.Action _callback){
		// Grants a store product that is already paid for, outside the row-tap flow. The package
		// is looked up by the product's store ID and the product's own receipt is posted.
		// _callback runs after any reply or error, and a retry rebuilds the whole request.
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager> .Instance;

		//サーバーへ送るデータ
		MasterPackageDeal.Param packageParam = SingletonMonoBehaviour<MasterDataManager> .Instance .GetPackageDeal ( product.definition.id );
		//サーバーの情報送る
		SingletonMonoBehaviour<NetworkManager> .Instance .PostConnect<ResShopPackage> (
			"shop/package/",()=>{
				ReqShopPackage data = new ReqShopPackage();
				data.user_id = gdm.UserId;
				data.package_type = packageParam.package_type;
				data.package_id = packageParam.package_id;

				//Base64にエンコード
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes( product.receipt );
				// The receipt is UTF-8 encoded and then Base64 encoded. For example, "ab" becomes
				// "YWI=".
				string result = System.Convert.ToBase64String( bytes );
				//レシート送ります
				data.receipt = result;
				return JsonUtility.ToJson(data);
			},(ResShopPackage _res) => {
				//ステータスを獲得
				NetworkErrorCheck.StatusCode status = (NetworkErrorCheck.StatusCode)_res.status;
				//ステータスチェック
				if ((status & NetworkErrorCheck.StatusCode.SgPurchaseStint) != 0)
				{
					// Status is tested as a bit flag, so the purchase-limit branch is taken
					// whenever that bit is set, whatever other bits the status has.
					Debug.Log("statusCode = SG購入制限");
					//ダイアログ開いて処理止める
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", ()=>
					{
					});
				}
				else{
					//----- 返ってきたデータを反映させる -----
					//ユーザ情報更新
					gdm.user.data.free_stone_count = _res.has_free_sg;
					// Server values overwrite the local counts instead of adding to them, so the
					// balances afterwards are exactly what the server returned.
					gdm.user.data.stone_count = _res.has_paid_sg;
					gdm.user.data.gold = _res.has_sz;

					//ショップのSG表示を更新
					if (addStoneCallback != null) {
						addStoneCallback();
					}
				
					//-----　返ってきた情報からAdjustの情報を送る
					UpdateShopAdjust(packageParam);

					//再構成
					SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.Construct (_res.buyable_shop_list);
					// ConfirmPurchase follows only a granted reply. After a purchase-limit status
					// or a network error, the store transaction is left unconfirmed.
					CreateList ();
					// 消費で決済終了させる
					Purchaser.Instance.ConfirmPurchase (product);

				}
				//-----
				_callback();
			},(ResStatus _error) =>{
				_callback();
			},()=>{
				//リトライ時の再帰処理
				ConnectShopAddStone(product, _callback);
			}
		);
		
	}

	/// <summary>
	/// ここで何かの理由で購入できない商品購入をできないようにする
	/// </summary>
	/// <param name="_callback">コールバック</param>
	void ConnectCheckPackage(System.Action _callback,System.Action _errorCallback){
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// The request reads selectPackageData when it is built, also on a retry, so the selection
		// must be set first. Status 0 runs _callback; any other status shows a dialog and runs
		// _errorCallback. A network error runs only _errorCallback.
		SingletonMonoBehaviour<NetworkManager> .Instance .PostConnect<ResShopCheckPackage> (
			//リクエスト先
			"shop/check_package/",
			//リクエストデータ
			()=>{
				string json = string.Empty;
				ReqShopCheckPackage data = new ReqShopCheckPackage();
				data.user_id = gdm.UserId;
				data.package_type = selectPackageData.package_type;
				data.package_id = selectPackageData.package_id;
				return JsonUtility.ToJson( data );
			},
			//通信成功時のコールバック
			(ResShopCheckPackage _res) => {
				//サーバーに接続完了。
				if(_res.status == 0){
					_callback();

				}
				else
				{
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入できない商品になります。",()=>{});
					_errorCallback();
				}
			},
			//エラー時のコールバック
			(ResStatus _error) => {
				_errorCallback();
			},
			//リトライ時のコールバック
			()=>{
				ConnectCheckPackage(_callback, _errorCallback);
			}
		);
	}

	/// <summary>
	/// 購入ボタンを押して成功した場合の処理
	/// </summary>
	/// <param name="_callback">コールバック</param>
	void PurchaseResult(System.Action _callback){
		// Purchaser calls this after a store purchase succeeds, and it posts
		// Purchaser.Instance.receipt with the selected package. A granted reply updates the
		// balances, reports the package, closes the window through BackButton, rebuilds
		// buyableShop and the list, and shows a done dialog. isPurchase is cleared after any reply
		// or error, but _callback runs only after a reply.
		UnityEngine.Debug.Log ("++ PurchaseResult");
		//レシートをサーバーに送る Base64にエンコードして送る事

		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		
		SingletonMonoBehaviour<NetworkManager> .Instance .PostConnect<ResShopPackage> (
			"shop/package/",()=>{
				string json = string.Empty;
				ReqShopPackage data = new ReqShopPackage();
				data.user_id = gdm.UserId;
				data.package_type = selectPackageData.package_type;
				data.package_id = selectPackageData.package_id;
				//Base64にエンコード
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes( Purchaser.Instance.receipt );
				string result = System.Convert.ToBase64String( bytes );
				//レシート送ります
				data.receipt = result;
				return JsonUtility.ToJson(data);
			},(ResShopPackage _res) => {
				//ステータスを獲得
				NetworkErrorCheck.StatusCode status = (NetworkErrorCheck.StatusCode)_res.status;
				//ステータスチェック
				if ((status & NetworkErrorCheck.StatusCode.SgPurchaseStint) != 0)
				{
					Debug.Log("statusCode = SG購入制限");
					//ダイアログ開いて処理止める
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", ()=>{
					});
				}
				else{
					//----- 返ってきたデータを反映させる -----
					//ユーザ情報更新
					gdm.user.data.free_stone_count = _res.has_free_sg;
					gdm.user.data.stone_count = _res.has_paid_sg;
					gdm.user.data.gold = _res.has_sz;

					//ショップのSG表示を更新
					if (addStoneCallback != null) {
						addStoneCallback();
					}

					//-----　返ってきた情報からAdjustの情報を送る
					UpdateShopAdjust(selectPackageData);

					//ウィンドウを閉じる→戻る
					BackButton();
					
					SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.Construct (_res.buyable_shop_list);
					CreateList ();

					//完了というだけのダイアログ
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入しました", ()=>{
						
					});
				}

				isPurchase = false;
				_callback();
			},(ResStatus _error) =>{
				isPurchase = false;

				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入に失敗しました", ()=>{
				});
			},()=>{
				//リトライ時の再帰処理
				PurchaseResult(_callback);
			}
		);
	}

	/// <summary>
	///　購入失敗時の処理
	/// </summary>
	/// <param name="_mes">Message.</param>
	void PurchaseFailedDialog(string _mes){
		// Only isPurchase is cleared here. isBtn was already cleared before BuyProductID, so the
		// list can still be used after the error dialog.
		isPurchase = false;

		//エラーを出す
		SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(_mes,()=>{
		});
	}

	//----------------

	/// <summary>
	/// 所持ゴールドボタン
	/// </summary>
	public void OnPossessionButton()
	{
		//連打防止
		if (isBtn)
		{
			return;
		}
		// The lock is released only when the gold window's OK button runs the callback passed
		// through CreateHaveWindow.
		isBtn = true;
		//効果音
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		//ウィンドウを開く
		CreateHaveWindow(()=>{
			isBtn = false;
		});
	}
		
	//決済法
	public void OnFundSettlementMethod()
	{
		if (isBtn)
		{
			return;
		}
		isBtn = true;

		// 効果音
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// 決済法のページを表示
		SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(
			InfoType.FundSettlementMethod,
			"http://publisher.example/games/info/shikin",
			()=>{
				// isBtn stays set until DialogManager runs this callback. The law page button
				// below uses the same pattern.
				isBtn = false;
			}
		);
	}

	//特商法
	public void OnSpecifiedCommercialTransactionLaw()
	{
		if (isBtn)
		{
			return;
		}
		isBtn = true;

		//効果音
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		//特商法のページを表示
		SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(
			InfoType.SpecifiedCommercialTransactionLaw,
			"http://publisher.example/games/info/tokushou",
			()=>{
				isBtn = false;
			}
		);
	}

	/// <summary>
	/// 外部呼出からのビュー見る見ないを決める
	/// </summary>
	/// <param name="_isView">If set to <c>true</c> is view.</param>
	public void ViewPurchaseWindow(bool _isView){
		//見える状態にする
		uiRoot.SetActive(_isView);
		// Showing the window unlocks the buttons and hiding it locks them. For example,
		// ViewPurchaseWindow(false) leaves isBtn true.
		isBtn = !_isView;
	}
	/// <summary>
	/// 課金完了の合図をもらったら処理
	/// </summary>
	/// <param name="_masterPackage">Master package.</param>
	private void UpdateShopAdjust(MasterPackageDeal.Param _masterPackage){
		//取得する課金情報
		string adjust_key = _masterPackage.adjust_key;
		// The key and the master price are passed on only when adjust_key is non-empty, so
		// packages without a key are not reported.
		double adjust_price = _masterPackage.price;
		if (!string.IsNullOrEmpty (adjust_key)) {
			SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjustToPackage( adjust_key, adjust_price);
		}
	}
	/// <summary>
	/// ショップ画面へもどります
	/// </summary>
	public void BackButton()
	{
		if (isBtn)
		{
			return;
		}
		isBtn = true;

		if (backCallback != null) {
			backCallback ();
		}

		ViewPurchaseWindow(false);
		
		// ViewPurchaseWindow(false) has just set isBtn to true, and this line sets it back to
		// false. So after going back the buttons are unlocked even though the window is hidden.
		isBtn = false;
		
	}
}

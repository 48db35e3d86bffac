using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using LitJson;

/// <summary>
/// The game's front of the store. A purchase the store reports is saved (PlayerPrefs) until the
/// server has taken its receipt, so a purchase cut off midway is sent again at the next title.
/// </summary>
public class Purchaser : SingletonMonoBehaviour<Purchaser>, IStoreListener {

	private const string SaveKey = "ProductSaveData";

	private IStoreController storeController;

	/// <summary> Products to register at InitializePurchasing. </summary>
	public List<PurchaseProduct> consumableProducts = new List<PurchaseProduct>();
	/// <summary> The store's products, or null when the store could not start. </summary>
	public Action<List<Product>> initializeCallback;
	/// <summary> A purchase that arrives without BuyProductID (one left over from before). </summary>
	public Action<Product> resultProductCallback;

	/// <summary> Receipt and product id of the last purchase the store reported. </summary>
	public string receipt;
	public string productId;

	private Action<Action> buyCallback;
	private Action<string> buyFailedCallback;

	[Serializable]
	private class StoreReceipt {
		public string TransactionID;
	}

	private void Awake() {
		if (this != Purchaser.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	#region 初期化
	/// <summary>
	/// Starts the store with consumableProducts on the next frame (a purchase window fills the list in
	/// its Start, after it asks); a started store that knows them all only answers initializeCallback.
	/// </summary>
	public void InitializePurchasing() {
		if (storeController != null && consumableProducts.TrueForAll(p => storeController.products.WithID(p.UnityProductId) != null)) {
			OnInitializedCallback();
			return;
		}
		StartCoroutine(IE_InitializePurchasing());
	}

	private IEnumerator IE_InitializePurchasing() {
		yield return null;
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (PurchaseProduct product in consumableProducts) {
			builder.AddProduct(product.UnityProductId, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions) {
		storeController = _controller;
		OnInitializedCallback();
	}

	public void OnInitializeFailed(InitializationFailureReason _error) {
		Debug.Log("<color=red>Purchasing Initialize Failed</color> " + _error);
		if (initializeCallback != null) { initializeCallback(null); }
	}

	private void OnInitializedCallback() {
		if (initializeCallback != null) { initializeCallback(new List<Product>(storeController.products.all)); }
	}
	#endregion

	#region 購入
	/// <summary>
	/// Asks the store to buy. When paid, _resultCallback gets the action that finishes the purchase
	/// (to call once the server has the receipt); otherwise _failedCallback gets the message.
	/// </summary>
	public void BuyProductID(string _productId, Action<Action> _resultCallback, Action<string> _failedCallback) {
		Product product = storeController != null ? storeController.products.WithID(_productId) : null;
		if (product == null || !product.availableToPurchase) {
			Debug.Log("<color=red>BuyProductID Failed</color> " + _productId);
			_failedCallback("購入できない商品です。");
			return;
		}
		buyCallback = _resultCallback;
		buyFailedCallback = _failedCallback;
		storeController.InitiatePurchase(product);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args) {
		Product product = _args.purchasedProduct;
		productId = product.definition.id;
		receipt = product.receipt;
		SaveProductData(product);

		Action<Action> callback = buyCallback;
		buyCallback = null;
		buyFailedCallback = null;
		if (callback != null) {
			callback(() => { ConfirmPurchase(product); });
		} else if (resultProductCallback != null) {
			resultProductCallback(product);
		}
		// Stays pending with the store until ConfirmPurchase.
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason) {
		Debug.Log("<color=red>Purchase Failed</color> " + _product.definition.id + " " + _reason);
		Action<string> callback = buyFailedCallback;
		buyCallback = null;
		buyFailedCallback = null;
		if (callback != null) { callback("購入に失敗しました。"); }
	}

	/// <summary>
	/// Finishes the purchase with the store and forgets its saved receipt.
	/// </summary>
	public void ConfirmPurchase(Product _product) {
		if (storeController != null) {
			storeController.ConfirmPendingPurchase(_product);
		}
		DeleteSaveProductData(_product.definition.id, _product.receipt);
	}
	#endregion

	#region 未送信レシート
	public List<ProductSaveData> GetSaveProductData() {
		string json = PlayerPrefs.GetString(SaveKey, string.Empty);
		return string.IsNullOrEmpty(json) ? new List<ProductSaveData>() : JsonMapper.ToObject<List<ProductSaveData>>(json);
	}

	public void DeleteSaveProductData(string _productId, string _receipt) {
		List<ProductSaveData> list = GetSaveProductData();
		list.RemoveAll(d => d.productId == _productId && d.receipt == _receipt);
		WriteSaveProductData(list);
	}

	private void SaveProductData(Product _product) {
		MasterPackageDeal.Param package = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDeal(_product.definition.id);
		List<ProductSaveData> list = GetSaveProductData();
		list.Add(new ProductSaveData() {
			transactionId = TransactionId(_product.receipt),
			productId = _product.definition.id,
			receipt = _product.receipt,
			packageType = package != null ? package.package_type : string.Empty,
			packageId = package != null ? package.package_id : 0,
		});
		WriteSaveProductData(list);
	}

	private void WriteSaveProductData(List<ProductSaveData> _list) {
		PlayerPrefs.SetString(SaveKey, JsonMapper.ToJson(_list));
		PlayerPrefs.Save();
	}

	/// <summary> The store's receipt is a JSON object carrying TransactionID. </summary>
	private string TransactionId(string _receipt) {
		if (string.IsNullOrEmpty(_receipt) || !_receipt.TrimStart().StartsWith("{")) {
			return string.Empty;
		}
		StoreReceipt r = JsonUtility.FromJson<StoreReceipt>(_receipt);
		return r != null && r.TransactionID != null ? r.TransactionID : string.Empty;
	}
	#endregion
}

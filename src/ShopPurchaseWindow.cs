using System;
using UnityEngine;

/// <summary>
/// スカイゴールド購入ウィンドウ: opens the purchase list (PurchaseWindow) over the screen. When
/// stones are bought buy_callback runs; going back runs close_callback and closes the window.
/// </summary>
public class ShopPurchaseWindow : MonoBehaviour
{
	public PurchaseWindow purchaseWindow;
	public Action buy_callback;
	public Action close_callback;

	public void Show()
	{
		// The callbacks are read when they fire: the caller sets them after Show.
		purchaseWindow.addStoneCallback = () => {
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
			if (buy_callback != null) { buy_callback(); }
		};
		purchaseWindow.backCallback = () => {
			if (close_callback != null) { close_callback(); }
			Destroy(gameObject);
		};
		purchaseWindow.OpenPurchaseWindow();
	}
}

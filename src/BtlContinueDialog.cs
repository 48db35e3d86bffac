/*
 * Runs the continue-or-retire dialog for a battle, keeping exactly one of six pages visible at a
 * time. ContinueInit stores the continue and retire callbacks, shows the first page and caches the
 * user's gold value to decide whether the 100-stone continue cost can be paid. The page buttons
 * hide every page and then enable one; ToRecoveryConfirmation chooses between the confirm page and
 * one of two shortage pages. Continuing posts a reduce-stone request, deducts locally on success
 * and runs the continue callback, while retiring sets BattleUIManager flags and runs the retire
 * callback; both then call HideContinueDialog. PurchaseAction sets the store up with a single
 * product taken from the first package deal, buys it once the store has initialized, and sends the
 * receipt to the server.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 撤退確認、復活のダイアログ
/// </summary>
public class BtlContinueDialog : MonoBehaviour
{
    /// <summary>
    /// 復活に掛かるジュエル数
    /// </summary>
    const int continueNeedStoneCount = 100;

    /// <summary>
    /// 復活やめるページ
    /// </summary>
    [SerializeField]
    private GameObject continuePage;

    /// <summary>
    /// 復活ページ
    /// </summary>
    [SerializeField]
    private GameObject recoveryConfirmationPage;

    /// <summary>
    /// 足りるミッシングページ
    /// </summary>
    [SerializeField]
    private GameObject stoneMissingPage;

    /// <summary>
    /// 足りないミッシングページ
    /// </summary>
    [SerializeField]
    private GameObject stoneMissingPage2;

    /// <summary>
    /// 足りないからの購入確認ページ
    /// </summary>
    [SerializeField]
    private GameObject purchaseConfirmationPage;

    /// <summary>
    /// 撤退ダイアログ
    /// </summary>
    [SerializeField]
    private GameObject retireConfirmationPage;

    /// <summary>
    /// フリージュエルのオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject freeStoneCountObject;

    /// <summary>
    /// フリージュエルの数
    /// </summary>
    [SerializeField]
    private UILabel freeStoneCountLabel;

    /// <summary>
    /// フリージュエルの足りるの数
    /// </summary>
    [SerializeField]
    private UILabel freeStoneCountAfterLabel;

    /// <summary>
    /// 購入ジュエルのオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject payStoneCountObject;

    /// <summary>
    /// 購入ジュエルの数
    /// </summary>
    [SerializeField]
    private UILabel payStoneCountLabel;

    /// <summary>
    /// 購入ジュエルの足りるの数
    /// </summary>
    [SerializeField]
    private UILabel payStoneCountAfterLabel;

    /// <summary>
    /// 現在のジュエル数
    /// </summary>
    public List<UILabel> nowStoneCount;

    /// <summary>
    /// 購入後のジュエル数
    /// </summary>
    public List<UILabel> afterStoneCount;
    
    /// <summary>
    /// 復活可能か
    /// </summary>
    private bool isContinuePossible;

    /// <summary>
    /// 復活できる石数
    /// </summary>
    private int haveGold;

    /// <summary>
    /// 復活処理中か（多重送信防止）
    /// </summary>
    private bool isContinueAction;

    /// <summary>
    /// 購入処理中か（多重送信防止）
    /// </summary>
    private bool isPurchaseAction;

    /// <summary>
    /// バトル再開処理のデリゲート
    /// </summary>
    System.Action ContinueActionCallback;

    /// <summary>
    /// 撤退処理のデリゲート
    /// </summary>
    System.Action RetireActionCallback;

    /// <summary>
    /// 自分で購入する時のセレクトデータ
    /// </summary>
    private MasterPackageDeal.Param selectPackageData;

    /// <summary>
    /// 自分で課金したときの
    /// </summary>
    public PurchaseWindow purchaseWindow;

    /// <summary>
    /// The aty.
    /// </summary>
    private static System.Action aty;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start ()
    {
	}

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update ()
    {
	}

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="_continueCallback">VSモード再開処理／ミッション再開処理</param>
    /// <param name="_retireCallback">撤退処理</param>
    public void ContinueInit(System.Action _continueCallback, System.Action _retireCallback)
    {
        Debug.Log("<color=lime>ContinueInit</color>");

        // Returning while the object is active means a second call during an open dialog keeps the
        // callbacks, busy flags and page already in place. A fresh setup only happens after the
        // object has been deactivated.
        if(gameObject.activeSelf == true)
        {
            return;
        }

        // ContinueAction invokes the stored continue callback and RetireAction invokes the stored
        // retire callback. Either may be null, and both methods check for that before calling.
        ContinueActionCallback = _continueCallback;
        RetireActionCallback = _retireCallback;

        // Clearing both busy flags lets the continue button accept input again on each new
        // opening.
        isContinueAction = false;
        isPurchaseAction = false;

		gameObject.SetActive(true);

        //最初は継続するげーむ
        AllSetActiveFalse();
        continuePage.SetActive(true);

        // This is a snapshot taken at opening; ToRecoveryConfirmation reads only the flag and does
        // not re-read it. For example, a value of 150 gives true and 99 gives false against the
        // cost of 100.
        haveGold = SingletonMonoBehaviour<GameDataManager>.Instance.user.GetGoldValue();
        isContinuePossible = (haveGold >= continueNeedStoneCount) ? true : false;
    }

    /// <summary>
    /// すべて非表示にする
    /// </summary>
    private void AllSetActiveFalse()
    {
        // Each navigation method calls this first and then enables a single page, so two pages are
        // never left visible together.
        continuePage.SetActive(false);
        recoveryConfirmationPage.SetActive(false);
        stoneMissingPage.SetActive(false);
        stoneMissingPage2.SetActive(false);
        purchaseConfirmationPage.SetActive(false);
        retireConfirmationPage.SetActive(false);
    }

    /// <summary>
    /// 復活を中断するページを次ページを返す
    /// </summary>
    public void ReturnContinueFastPage()
    {
        // Takes the user back from any page to the first page, with the back sound.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
        AllSetActiveFalse();
        continuePage.SetActive(true);
    }

    /// <summary>
    /// 撤退確認ページを次ページへ
    /// </summary>
    public void ToRetireConfirmation()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        Debug.Log ("ToRetireConfirmation");

        // Retiring needs this extra confirmation page; RetireAction runs only from there.
        AllSetActiveFalse();
        retireConfirmationPage.SetActive(true);
    }
    /// <summary>
    /// 購入確認ページを次へのページへ送る。足りているとき以外
    /// </summary>
    public void ToPurchaseConfirmation()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        AllSetActiveFalse();

        // Re-reads gold and recomputes the flag so that a purchase made in the shop window is
        // taken into account. It is handed to the shop window together with
        // ToRecoveryConfirmation, which then picks its page from the refreshed flag.
        System.Action tmpMissCallback = () =>
        {
            haveGold = SingletonMonoBehaviour<GameDataManager>.Instance.user.GetGoldValue();
            isContinuePossible = (haveGold >= continueNeedStoneCount) ? true : false;
        };

        // The labels are filled from the cached haveGold before the shop window opens.
        SetLabelAfterPurchase();
        SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(tmpMissCallback, ToRecoveryConfirmation);
    }

    /// <summary>
    /// 復活確認ページへ送る。足りていた場合のみ
    /// </summary>
    public void ToRecoveryConfirmation()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        AllSetActiveFalse();

        // Uses the flag as last set by ContinueInit or by the shop callback in
        // ToPurchaseConfirmation.
        if (isContinuePossible == true)
        {
            SetLabelAfterResurrection();
            recoveryConfirmationPage.SetActive(true);
        }
        else
        {
            // GameDataManager.isPurchase decides which of the two shortage pages appears when the
            // stones are not enough.
            if (SingletonMonoBehaviour<GameDataManager>.Instance.isPurchase == true)
            {
                stoneMissingPage.SetActive(true);
            }
            else
            {
                stoneMissingPage2.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 撤退処理
    /// </summary>
    public void RetireAction()
    {
        // The three BattleUIManager flags are set before the callback runs, so the callback
        // already sees the retire state.
        BattleUIManager.Instance.isRetireMenu = false;
        BattleUIManager.Instance.isRetireContinue = true;
        BattleUIManager.Instance.isRetireSelf = true;
        // The button sound plays only when a retire callback exists, but the dialog is hidden in
        // either case.
        if (RetireActionCallback != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
            RetireActionCallback();
        }

        BattleUIManager.Instance.HideContinueDialog();
    }

    /// <summary>
    /// 購入処理 数を増やし詳細処理は渡す 内部でコールバック行うのはレビュー再指摘のため
    /// </summary>
    public void PurchaseAction()
    {
        // This connecting indicator is closed by Destroy in the null-products branch, in
        // PurchaseFailedDialog, or in PurchaseResult's success or error handler.
        SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

        //ストアからもらってくる情報 復活ダイアログはSGだけ表示する
        selectPackageData = SingletonMonoBehaviour < MasterDataManager >.Instance.GetPackageDealList("sg")[0];

        //処理初期化
        Purchaser.Instance.consumableProducts = new List<PurchaseProduct>();
        // The store's consumable list was just replaced, so it now holds only this one product. It
        // uses the package's product_id for the Unity, editor, Apple and Google Play names alike.
        PurchaseProduct tmpProduct = new PurchaseProduct();
        tmpProduct.UnityProductId = selectPackageData.product_id;
        tmpProduct.UnityEditorName = selectPackageData.product_id;
        tmpProduct.AppleName = selectPackageData.product_id;
        tmpProduct.GooglePlayName = selectPackageData.product_id;
        Purchaser.Instance.consumableProducts.Add(tmpProduct);

        // The callback is assigned before InitializePurchasing is called, so it is already in
        // place when initialization reports back. A null product list only closes the indicator
        // and no purchase starts.
        Purchaser.Instance.initializeCallback = (List<UnityEngine.Purchasing.Product> _products) =>
            {
                if (_products == null)
                {
                    SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
                }
                else
                {
                    Debug.Log("++ Purchaser.Instance.initializeCallback");
                    // On success PurchaseResult posts the receipt; on failure PurchaseFailedDialog
                    // shows the message it is given.
                    Purchaser.Instance.BuyProductID(selectPackageData.product_id, PurchaseResult, PurchaseFailedDialog);
                }
            }
        ;

        Purchaser.Instance.InitializePurchasing();
    }

    /// <summary>
    /// 購入成功リザルト
    /// </summary>
    /// <param name="_callback">Callback.</param>
    private void PurchaseResult(System.Action _callback)
    {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        // PostConnect takes four delegates in order: a request-body builder, a success handler, an
        // error handler, and a retry handler that re-runs this method with the same callback.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResShopPackage>(
            "shop/package/", () =>
                {
                    ReqShopPackage req = new ReqShopPackage();
                    req.user_id = gdm.UserId;
                    req.package_type = selectPackageData.package_type;
                    req.package_id = selectPackageData.package_id;

                    // The store receipt string is UTF-8 encoded and then Base64 encoded before
                    // sending. For example, "ab" becomes the bytes 0x61 0x62 and is sent as
                    // "YWI=".
                    byte[] receiptData;
                    receiptData = System.Text.Encoding.UTF8.GetBytes(Purchaser.Instance.receipt);
                    string encodedReceipt = System.Convert.ToBase64String(receiptData);

                    req.receipt = encodedReceipt;

                    return JsonUtility.ToJson(req);
                }, (ResShopPackage _res) =>
                {
                    SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();

                    // The status is tested as a bit flag, so the purchase-limit case is detected
                    // even when other bits are also set.
                    NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
                    if ((statusCode & NetworkErrorCheck.StatusCode.SgPurchaseStint) != 0)
                    {
                        //購入制限数エラーの処理
                        Debug.Log("statusCode = SG購入制限");

                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", () => { });
                    }
                    else
                    {
                        // The server's totals for free stones, paid stones and gold overwrite the
                        // local values, and the header display is refreshed from them.
                        gdm.user.data.free_stone_count = _res.has_free_sg;
                        gdm.user.data.stone_count = _res.has_paid_sg;
                        gdm.user.data.gold = _res.has_sz;
                        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
                        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
                        SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.Construct(_res.buyable_shop_list);
                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入しました\n", () => { });
                    }
                    // The callback passed in by Purchaser is called on the limit branch, on the
                    // success branch and in the error handler, so it runs whatever the outcome.
                    _callback();
                }, (ResStatus _error) =>
                {
                    SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入に失敗しました\n", () => { });
                    _callback();
                }, () =>
                {
                    // A retry sends the whole request again, building a new body from the same
                    // stored receipt.
                    PurchaseResult(_callback);
                }
            );
    }

    /// <summary>
    /// 購入失敗した時
    /// </summary>
    /// <param name="_mes">The mes.</param>
    private void PurchaseFailedDialog(string _mes)
    {
        // Closes the indicator opened in PurchaseAction and shows the store's failure text.
        SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(_mes, () => { });
    }

    /// <summary>
    /// 復活処理　API使って復活アクションへ送る
    /// </summary>
    public void ContinueActionUserProcessing()
    {
        ///多重送信防止
        if (isContinueAction == true)
        {
            // Ignores repeated taps while a reduce-stone request is still in flight.
            return;
        }
        isContinueAction = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSgReduceStone>(
            "sg/reduce_stone/", () =>
                {
                    return JsonUtility.ToJson(new ReqSgReduceStone { user_id = gdm.UserId, reduce_type = 1 });
                }, (ResSgReduceStone _res) =>
                {
                    //ゴールド消費して戦闘へ
                    SingletonMonoBehaviour<GameDataManager>.Instance.user.ConsumptionGold(continueNeedStoneCount);

                    // The local deduction of 100 is applied only after the server succeeds, and
                    // haveGold is then re-read from the updated user data.
                    haveGold = SingletonMonoBehaviour<GameDataManager>.Instance.user.GetGoldValue();
                    // Runs the continue callback and hides the dialog.
                    ContinueAction();

                    //ADJUST計測
                    SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.BattleContinue);

                    isContinueAction = false;
                }, (ResStatus _error) =>
                {
                    isContinueAction = false;
                    // Only error code 133 shows a dialog, built from the server message and the
                    // code. Other errors just clear the busy flag so the user can tap again.
                    if (_error.error.code == 133)
                    {
                        string mess = _error.error.message;
                        mess += "\ncode : " + _error.error.code;
                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(mess, () => { });
                    }
                }, () =>
                {
                    // The flag must be cleared before the retry, otherwise the guard at the top
                    // would return at once.
                    isContinueAction = false;
                    ContinueActionUserProcessing();
                }
            );
    }

    /// <summary>
    /// 復活（おまけ）終了処理
    /// </summary>
    public void ContinueAction()
    {
        // The continue callback is optional, but the dialog is hidden in every case.
        if (ContinueActionCallback != null)
        {
            ContinueActionCallback();
        }

        BattleUIManager.Instance.HideContinueDialog();
    }


    /// <summary>
    /// 購入後に出てくるダイアログの石の数
    /// </summary>
    private void SetLabelAfterPurchase()
    {
        // Every label in nowStoneCount shows haveGold, and every label in afterStoneCount shows
        // haveGold plus 120. For example, 80 is shown as 80 and 200.
        foreach (UILabel label in nowStoneCount)
        {
            label.text = haveGold.ToString();
        }

        foreach (UILabel label in afterStoneCount)
        {
            int price = haveGold + 120;
            label.text = price.ToString();
        }
    }

    /// <summary>
    /// 復活時のダイアログの石の表示
    /// </summary>
    private void SetLabelAfterResurrection()
    {
        // Adds the free and paid stones and shows the sum before and after the cost on the paid
        // labels only. For example, 30 free and 90 paid show as 120 and 20; the free-stone object
        // is hidden.
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        int freeStoneCount = gdm.user.data.free_stone_count;
        int payStoneCount = gdm.user.data.stone_count;

        int num = (freeStoneCount + payStoneCount);

        payStoneCountLabel.text = num.ToString();
        payStoneCountAfterLabel.text = (num - continueNeedStoneCount).ToString();

        freeStoneCountObject.SetActive(false);
        payStoneCountObject.SetActive(true);

    }
}

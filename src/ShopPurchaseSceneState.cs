using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopPurchaseSceneState : MonoBehaviour
{
    [Header("----- リスト関連 -----")]
    public GameObject listItemOrigin;// Instantiateの元となるオブジェクト

    public UITable table;
    public UIScrollView scrollView;

    public GameObject haveGoldWindow;

    private MasterPackageDeal.Param selectPackageData;  // 初回パッケージの情報

    private bool isPurchase = false;    // 購入済みフラグ


    public Fade fade;

    public UIWidget widgetViewGroup;

    public TweenAlpha taWidgetView;

    public Transform listGroup;

    public TweenPosition tpListGroup;

    bool isInitialize = false;

    private string productId = string.Empty;
    private double price = 0;

    private bool isBtn = false;

    private void ConnectShopAddStone(Product product, System.Action _callback)
    {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        MasterPackageDeal.Param packageParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDeal(product.definition.id);
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResShopPackage>("shop/package/",
            () =>
            {
                string json = string.Empty;
                ReqShopPackage req = new ReqShopPackage();
                req.user_id = gdm.UserId;
                req.package_type = packageParam.package_type;
                req.package_id = packageParam.package_id;
                byte[] buf = System.Text.Encoding.UTF8.GetBytes(product.receipt);
                string base64Receipt = System.Convert.ToBase64String(buf);
                req.receipt = base64Receipt;
                json = JsonUtility.ToJson(req);
                return json;
            },

            (ResShopPackage _res) =>
            {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.SgPurchaseStint) != NetworkErrorCheck.StatusCode.Success)
                {
#if UNITY_DEBUG
                    Debug.Log("statusCode = SG購入制限");
#endif
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", () => { });
                }
                else
                {
                    gdm.user.data.free_stone_count = _res.has_free_sg;
                    gdm.user.data.stone_count = _res.has_paid_sg;
                    gdm.user.data.gold = _res.has_sz;
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

                    SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.Construct(_res.buyable_shop_list);

                    CreateList();

                    Purchaser.Instance.ConfirmPurchase(product);
                    _callback();
                }
            },

            (ResStatus _error) =>
            {
            },

            () =>
            {
                ConnectShopAddStone(product, _callback);
            }
        );
    }


    private void Start()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetBackButton(BackButton);

        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        CreateList();
        SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

        Purchaser.Instance.initializeCallback = (List<Product> _products) =>
        {
            SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
#if UNITY_DEBUG
            Debug.Log("++ Purchaser.Instance.initializeCallback");
#endif
        };

        Purchaser.Instance.resultProductCallback = (Product _product) =>
        {
            SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

            isPurchase = true;

            MasterPackageDeal.Param packageParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDeal(Purchaser.Instance.productId);
            productId = packageParam.product_id;
            ConnectShopPackage(packageParam, Purchaser.Instance.receipt, (ResShopPackage _response) =>
            {
                isPurchase = false;

                SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();

                if (_response != null)
                {
                    NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_response.status;
                    if ((statusCode & NetworkErrorCheck.StatusCode.SgPurchaseStint) != NetworkErrorCheck.StatusCode.Success)
                    {
#if UNITY_DEBUG
                        Debug.Log("statusCode = SG購入制限");
#endif
                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", () => { });
                    }
                    else
                    {
                        gdm.user.data.free_stone_count = _response.has_free_sg;
                        gdm.user.data.stone_count = _response.has_paid_sg;
                        gdm.user.data.gold = _response.has_sz;

                        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
                        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

                        UpdateShopAdjust(packageParam);

                        SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.Construct(_response.buyable_shop_list);

                        CreateList();

                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入処理が完了しました。", () => { });
                    }
                    Purchaser.Instance.DeleteSaveProductData(Purchaser.Instance.productId, Purchaser.Instance.receipt);
                }
                else
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入処理に失敗しました。", () => { });
                }
            });
        };

        Purchaser.Instance.InitializePurchasing();
    }

    private void Update()
    {
    }


    private void CreateList()
    {
#if UNITY_DEBUG
        Debug.Log("商品リスト生成");
#endif
        Purchaser.Instance.consumableProducts = new List<PurchaseProduct>();

        List<MasterPackageDeal.Param> packageDealList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDealList("sg");
        foreach(var package in packageDealList)
        {
            if (!SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.IsShopPackageData(package.package_type, package.package_id))
                continue;

            PurchaseProduct p = new PurchaseProduct();
            p.UnityProductId = package.product_id;
            p.UnityEditorName = package.product_id;
            p.AppleName = package.product_id;
            p.GooglePlayName = package.product_id;
            Purchaser.Instance.consumableProducts.Add(p);
        }

        StartCoroutine(IE_CreateList());
    }

    private IEnumerator IE_CreateList()
    {
        foreach(Transform item in table.transform)
        {
            Destroy(item.gameObject);
        }

        // 複数のコルーチンを並行して走らせるとたくさんスタックしてサーバーの仕様上よろしくないので、１フレーム待機する
        yield return null;

        //ソート
        List<MasterPackageDeal.Param> sortPackageList = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPackageDealList("sg");
        sortPackageList.Sort((a, b) =>
        {
            int result = a.sort_priority - b.sort_priority;
            return result != 0 ? result : a.package_id - b.package_id;
        });

        foreach (MasterPackageDeal.Param package in sortPackageList)
        {
            //packageTypeがpackageのデータは購入できるリストにあるか確認する
            if (!SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.IsShopPackageData(package.package_type, package.package_id))
                continue;

            GameObject obj = Instantiate(listItemOrigin, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(table.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            obj.SetActive(true);

            PurchaseListItem item = obj.GetComponent<PurchaseListItem>();
            item.Set(package, ListCallback);

        }
        table.repositionNow = true;
        yield return null;
        scrollView.ResetPosition();

        if(!isInitialize)
        {
            yield return new WaitForSeconds(0.05f);

            taWidgetView.PlayForward();
            tpListGroup.PlayForward();

            isInitialize = true;
        }
    }

    public void ListCallback(MasterPackageDeal.Param _data)
    {
        if (isBtn)
            return;
        isBtn = true;

        selectPackageData = _data;
        productId = _data.product_id;
        price = _data.price;


        ConnectCheckPackage(() =>
        {
            isBtn = false;

            SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

            isPurchase = true;

            Purchaser.Instance.BuyProductID(productId, PurchaseResult, PurchaseFailedDialog);
        },
        () =>
        {
            isBtn = false;
        });
    }

    private void CreateHaveWindow(System.Action _callback)
    {
        haveGoldWindow.GetComponent<HaveGoldWindow>().Show(_callback);
        haveGoldWindow.SetActive(true);
    }

    //PUSH戻るボタン
    public void BackButton()
    {
        if (isBtn)
            return;
        isBtn = true;

        if (SceneControl.OldScene == SceneType.GachaResult)
        {
            SceneControl.Load(SceneType.Gacha, true);
        }
        else
        {
            SceneControl.Load(SceneControl.OldScene, true);
        }
    }

    //=================================================
    //通信
    //=================================================
    private void ConnectCheckPackage(System.Action _callback, System.Action _errorCallback)
    {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResShopCheckPackage>("shop/check_package/",
            () =>
            {
                string json = string.Empty;
                ReqShopCheckPackage req = new ReqShopCheckPackage();
                req.user_id = gdm.UserId;
                req.package_type = selectPackageData.package_type;
                req.package_id = selectPackageData.package_id;
                json = JsonUtility.ToJson(req);
                return json;
            },

            (ResShopCheckPackage _res) =>
            {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.SgPurchaseStint) != NetworkErrorCheck.StatusCode.Success)
                {
#if UNITY_DEBUG
                    Debug.Log("statusCode = SG購入制限");
#endif
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", () => { });
                    _errorCallback();
                }
                else
                {
                    _callback();
                }
            },

            (ResStatus _error) =>
            {
                _errorCallback();
            },

            () =>
            {
                ConnectCheckPackage(_callback, _errorCallback);
            }
        );
    }

    //購入処理シーケンスのスタート
    private void PurchaseResult(System.Action _callback)
    {
#if UNITY_DEBUG
        Debug.Log("++ PurchaseResult");
#endif

        SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();

        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        ConnectShopPackage(selectPackageData, Purchaser.Instance.receipt, (ResShopPackage _response) =>
        {
            isPurchase = false;

            if (_response != null)
            {
                NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_response.status;
                if ((statusCode & NetworkErrorCheck.StatusCode.SgPurchaseStint) != NetworkErrorCheck.StatusCode.Success)
                {
#if UNITY_DEBUG
                    Debug.Log("statusCode = SG購入制限");
#endif
                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("SG購入制限", () => { });
                }
                else
                {
                    gdm.user.data.free_stone_count = _response.has_free_sg;
                    gdm.user.data.stone_count = _response.has_paid_sg;
                    gdm.user.data.gold = _response.has_sz;

                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

                    UpdateShopAdjust(selectPackageData);

                    SingletonMonoBehaviour<GameDataManager>.Instance.buyableShop.Construct(_response.buyable_shop_list);

                    CreateList();

                    SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入しました", () => { });
                }
                _callback();
            }
            else
            {
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("購入に失敗しました。", () => { });
            }
        });
    }

    private void ConnectShopPackage(MasterPackageDeal.Param _package, string _receipt, System.Action<ResShopPackage> _callback)
    {
        GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResShopPackage>("shop/package/",
            () =>
            {
                string json = string.Empty;
                ReqShopPackage req = new ReqShopPackage();
                req.user_id = gdm.UserId;
                req.package_type = _package.package_type;
                req.package_id = _package.package_id;
                byte[] buf = System.Text.Encoding.UTF8.GetBytes(_receipt);
                string base64Receipt = System.Convert.ToBase64String(buf);
                req.receipt = base64Receipt;
                json = JsonUtility.ToJson(req);
                return json;
            },

            (ResShopPackage _res) =>
            {
                _callback(_res);
            },

            (ResStatus _error) =>
            {
                _callback(null);
            },

            () =>
            {
                ConnectShopPackage(_package, _receipt, _callback);
            });
    }

    //購入失敗
    private void PurchaseFailedDialog(string _mes)
    {
        isPurchase = false;
        SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle(_mes, () => { });
    }

    #region ボタンイベント
    public void OnPossessionButton()
    {
        if (isBtn)
            return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateHaveWindow(() =>
        {
            isBtn = false;
        });
    }

    public void OnFundSettlementMethod()
    {
        if (isBtn)
            return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(InfoType.FundSettlementMethod, "http://publisher.example/games/info/shikin", () =>
        {
            isBtn = false;
        });
    }

    public void OnSpecifiedCommercialTransactionLaw()
    {
        if (isBtn)
            return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(InfoType.SpecifiedCommercialTransactionLaw, "http://publisher.example/games/info/tokushou", () =>
        {
            isBtn = false;
        });
    }

    #endregion

    private void UpdateShopAdjust(MasterPackageDeal.Param _masterPackage)
    {
        string adjustKey = _masterPackage.adjust_key;
        double price = _masterPackage.price;

        if(!string.IsNullOrEmpty(adjustKey))
        {
            SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjustToPackage(adjustKey, price);
        }
    }
}

/*
 * Runs the accessory sale screen. It builds a sorted and filtered list of the player's accessories
 * into a FreeScrollGrid, and taps toggle items into a numbered selection of at most 50, with a
 * running count and total price. Confirming a sale adds the picked items to the shared request on
 * GameDataManager, removes their rows from the grid and credits gold locally at once. The server
 * post runs later, either through SceneControl.callback or before a long-tap detail view opens. A
 * shared isBtn flag blocks overlapping input, and each handler clears it in its completion or
 * cancel path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AccessorySaleSceneState : MonoBehaviour
{
    /// <summary>
    /// Unique ids of the selected accessories in tap order; a row's position here plus one becomes
    /// its selectIndex badge.
    /// </summary>
    List<int>        saleAcceList     = new List<int>();
    /// <summary>
    /// Ids already added to a sale request in this scene. IE_UpdateAllAcceList leaves them out on
    /// rebuild, because userAccessory still holds them until ConnectSellAccessory removes them
    /// after a successful response.
    /// </summary>
    List<int>        compSaleAcceList = new List<int>();
    /// <summary>
    /// Selected accessory objects, added and removed together with saleAcceList; CreateReqSaleData
    /// reads id, accessory id and level from these.
    /// </summary>
    List<AccessoryData> saleAcceData     = new List<AccessoryData>();
    /// <summary>
    /// Row data behind the grid, rebuilt on each sort or filter change; this list and a row's
    /// listIndex are passed to AccessoryInfo.Set.
    /// </summary>
    List<AcceListData>  acceList         = new List<AcceListData>();

    /// <summary>
    /// Sum of prices for the current selection, recomputed from scratch by UpdateSaleInfo and added
    /// to gold by CreateReqSaleData.
    /// </summary>
    private int totalZeny;
    /// <summary>
    /// Gold at the time the scene opened or the last sale was accepted. It is put back if the server refuses or the request
    /// fails, which undoes the local credit added in CreateReqSaleData.
    /// </summary>
    private long nowZeny;
    /// <summary>
    /// Cap on selected items; UpdateSellInfo refuses new picks once this many are selected.
    /// </summary>
    private readonly int sellLimitNum = 50;
    private GameDataManager gdm;
    /// <summary>
    /// Input lock shared by the buttons, cell taps and dialogs; set on entry and cleared in the
    /// matching completion or cancel callback.
    /// </summary>
    private bool isBtn;

    public Fade fade;
    public GameObject uiRoot;
    public GameObject resetButton;
    public UILabel lblCnt;
    public UILabel lblSelectCnt;
    public UILabel lblTotalZeny;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;

    public FreeScrollGrid grid;

    [Header("----- ソート関連 -----")]
    public GameObject prefabAcceSortDialog;
    public UILabel    lblSort;
    public UISprite   imgOrderType;

    [Header("----- フィルター関連 -----")]
    public GameObject prefabAcceFilterDialog;
    public UISprite   btnFilter;

    public GameObject accessoryInfoWindow;

    /// <summary>
    /// Registers BackButton as the header's back action and records the starting gold, which
    /// ConnectSellAccessory restores if a sale fails.
    /// </summary>
    void Awake()
    {
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(() => BackButton());
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);

        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        nowZeny = gdm.user.data.gold;
    }

    void Start()
    {
        // A short tap toggles selection and a long tap opens the detail view.
        grid.SetupItemCallback(UpdateSellInfo);
        grid.SetupItemCallbackLongTap(OnListItemLongTap);

        grid.InitData();

        InitNormalType();

        // Starts greyed out because nothing is selected yet.
        SetClearButton(0);

        StartCoroutine(IE_WaitToShowStartAnimAlpha());
    }

    void Update()
    {

    }

    /// <summary>
    /// Covers the screen fully, waits 0.05 s, then fades in over 0.35 s.
    /// </summary>
    IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        fade.SetFadeAlpha(1.0f);

        yield return new WaitForSeconds(0.05f);

        fade.FadeIn(0.35f);
    }

    /// <summary>
    /// Enables the clear button at full opacity when num is positive; zero or a negative count
    /// disables it at half opacity.
    /// </summary>
    private void SetClearButton(int num)
    {
        if (num    > 0)
        {
            resetButton.GetComponent<UIButton>().enabled = true;
            resetButton.GetComponent<UISprite>().alpha  = 1.0f;
        }
        else
        {
            resetButton.GetComponent<UIButton>().enabled = false;
            resetButton.GetComponent<UISprite>().alpha  = 0.5f;
        }
    }

    /// <summary>
    /// 通常アクセ売却
    /// </summary>
    private void InitNormalType()
    {
        StartCoroutine(IE_CreateAllAcceList(gdm.sortFilter.SortTypeAcceSell));
    }

    /// <summary>
    /// First fill of the grid: sorts by the saved sale sort, applies the sale filter, wraps each
    /// accessory in an AcceListData and appends it. After 0.05 s it plays the fade and slide-in
    /// tweens. It appends without clearing the grid, and only InitNormalType calls it.
    /// </summary>
    private IEnumerator IE_CreateAllAcceList(ListSortData _sortData)
    {
        lblSort.text                  = _sortData.GetSortName();
        imgOrderType.spriteName       = _sortData.GetOrderSpriteName();
        // The active sprite shows whenever any filter flag is on, and it is also set as the
        // button's normal sprite.
        btnFilter.spriteName          = gdm.sortFilter.FilterAcceSale.CheckFlagOn()   == false    ? "filter_base"  : "filter_base_active";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        var sortedList  = gdm.userAccessory.GetAcceList(_sortData.sortType, _sortData.orderType);
        var newListData = gdm.userAccessory.GetListWithFilter(sortedList, gdm.sortFilter.FilterAcceSale);

        // The count is taken after filtering and shown against the owned cap, for example 12/200.
        lblCnt.text     = newListData.Count + "/" + gdm.user.data.max_accessory_count;

        acceList.Clear();

        foreach (var data in newListData)
        {
            AcceListData newItemData = new AcceListData();

            newItemData.acceData  = data;
            newItemData.listType  = AcceListData.AcceListType.AcceSale;
            newItemData.price     = data.GetSalePrice();
            // listIndex equals the row's position in acceList, because Count is read before Add.
            newItemData.listIndex = acceList.Count;
            newItemData.sortData  = _sortData;

            acceList.Add(newItemData);
        }

        foreach (var data in acceList)
        {
            grid.AddItem(data);
        }

        grid.UpdateAllCellData();

        yield return new WaitForSeconds(0.05f);

        taWidgetView.PlayForward();
        tpListGroup.PlayForward();
    }

    /// <summary>
    /// Rebuild after a sort or filter change. It skips ids already sold in this scene, restores
    /// selection badges and clears the grid before refilling it.
    /// </summary>
    private IEnumerator IE_UpdateAllAcceList(ListSortData _sortData)
    {
        lblSort.text                  = _sortData.GetSortName();
        imgOrderType.spriteName       = _sortData.GetOrderSpriteName();
        btnFilter.spriteName          = gdm.sortFilter.FilterAcceSale.CheckFlagOn()   == false    ? "filter_base"  : "filter_base_active";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;

        var sortedList  = gdm.userAccessory.GetAcceList(_sortData.sortType, _sortData.orderType);
        var newListData = gdm.userAccessory.GetListWithFilter(sortedList, gdm.sortFilter.FilterAcceSale);

        lblCnt.text     = newListData.Count + "/" + gdm.user.data.max_accessory_count;

        acceList.Clear();

        foreach (var data in newListData)
        {
            // List<int>.Find returns 0 when there is no match, so a row is skipped only when a
            // positive id is found in compSaleAcceList.
            var compInt = compSaleAcceList.Find(p => p == data.uniqueId);

            if (compInt > 0)
                continue;

            AcceListData newItemData = new AcceListData();

            newItemData.acceData  = data;
            newItemData.listType  = AcceListData.AcceListType.AcceSale;
            newItemData.price     = data.GetSalePrice();
            newItemData.listIndex = acceList.Count;
            newItemData.sortData  = _sortData;

            acceList.Add(newItemData);
        }

        // Reapplies badges in tap order. For example, saleAcceList [42, 7] gives id 42 badge 1 and
        // id 7 badge 2. A selected id that the new filter hides gets no row but stays selected.
        int listCnt = 0;
        foreach (var data in saleAcceList)
        {
            listCnt++;

            foreach (var acceData in acceList)
            {
                if (acceData.acceData.uniqueId == data)
                {
                    acceData.selectIndex = listCnt;
                    break;
                }
            }
        }

        grid.ClearItem();

        foreach (var data in acceList)
        {
            grid.AddItem(data);
        }

        grid.UpdateAllCellData();

        yield return null;
    }

    /// <summary>
    /// Toggles an accessory in or out of the selection. A tap on a selected item removes it and
    /// renumbers the rest. A tap on an unselected item adds it at the end unless the cap is
    /// reached.
    /// </summary>
    public void UpdateSellInfo(FreeCellData _data)
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        var listData = _data as AcceListData;

        if (listData == null)
        {
            isBtn = false;
            return;
        }

        bool isAdd = true;

        foreach (var acceID in saleAcceList)
        {
            if (acceID == listData.acceData.uniqueId)
            {
                isAdd = false;

                // Removing from saleAcceList inside its own foreach works only because break
                // follows at once; advancing the enumerator after the change would throw.
                saleAcceData.Remove(listData.acceData);
                saleAcceList.Remove(acceID);

                // Clears the deselected row's badge, since SetSaleNumber only renumbers rows that
                // are still selected.
                var updateData = acceList.Find(p => p.acceData.uniqueId == acceID);

                if (updateData != null)
                {
                    updateData.selectIndex = 0;
                    updateData.isUpdate    = true;
                }

                SetSaleNumber();
                UpdateSaleInfo();

                break;
            }
        }

        // This check runs after a possible removal, so deselecting at the cap still works: 50
        // selected minus one leaves 49, which passes with isAdd already false. At 50, a new pick
        // returns here with no change.
        if (saleAcceList.Count >= sellLimitNum)
        {
            isBtn = false;
            return;
        }

        if (isAdd)
        {
            saleAcceData.Add(listData.acceData);
            saleAcceList.Add(listData.acceData.uniqueId);

            SetSaleNumber();
            UpdateSaleInfo();
        }

        grid.UpdateAllCellData();
        isBtn = false;
    }

    /// <summary>
    /// Opens the detail view on a long tap. If a sale request is still queued, it is posted first
    /// and the view opens from its completion, on either a response or an error.
    /// </summary>
    public void OnListItemLongTap(FreeCellData _data)
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        var acceData = _data as AcceListData;

        if (acceData == null)
            return;

        if (gdm.reqSaleAcce != null && gdm.reqSaleAcce.accessories != null && gdm.reqSaleAcce.accessories.Count > 0)
        {
            ConnectSellAccessory(() =>
            {
                ShowAcceInfo(acceData);
            });

            return;
        }

        ShowAcceInfo(acceData);
    }

    /// <summary>
    /// Behind a fade, hides the list (alpha 0, moved 700 units right) and creates an AccessoryInfo
    /// window for the row. Its back callback unlocks input, marks every row for redraw, then fades,
    /// destroys the window and replays the entry tweens.
    /// </summary>
    private void ShowAcceInfo(AcceListData data)
    {
        fade.FadeOutIn(0.35f, () =>
        {
            widgetViewGroup.alpha = 0.0f;

            listGroup.transform.localPosition = new Vector3(700.0f, 0.0f, 0.0f);

            var window = Instantiate(accessoryInfoWindow, Vector3.zero, Quaternion.identity);
            window.transform.localScale = Vector3.one;

            var accessoryInfo = window.GetComponent<AccessoryInfo>();
            accessoryInfo.Set(data.acceData, acceList, data.listIndex);
            accessoryInfo.isNonDestroy = true;
            accessoryInfo.backBtnCallback = () =>
            {
                isBtn = false;

                gdm.SetUpdateDataWithTown();

                foreach (var list in acceList)
                {
                    // A selected row whose accessory is now locked is taken out of the selection
                    // and its badge cleared; the break after Remove keeps the inner foreach valid.
                    if (list.acceData.isLock)
                    {
                        foreach (var saleAcc in saleAcceList)
                        {
                            if (saleAcc == list.acceData.uniqueId)
                            {
                                saleAcceData.Remove(list.acceData);
                                saleAcceList.Remove(saleAcc);

                                list.selectIndex = 0;
                                list.isUpdate = true;
                                SetSaleNumber();
                                UpdateSaleInfo();
                                break;
                            }
                        }
                    }

                    list.isUpdate = true;
                }

                grid.UpdateAllCellData();
                
                fade.FadeOutIn(0.35f, () =>
                {
                    Destroy(accessoryInfo.gameObject);
                },
                () =>
                {
                    StartCoroutine(IE_WaitToShowAnim());
                });
            };
        });
    }

    /// <summary>
    /// After 0.05 s, replays the list slide (0.3 s) and fade (0.6 s) from their start, bringing
    /// back the list that ShowAcceInfo hid.
    /// </summary>
    private IEnumerator IE_WaitToShowAnim()
    {
        yield return new WaitForSeconds(0.05f);

        tpListGroup.ResetToBeginning();
        tpListGroup.duration = 0.3f;
        tpListGroup.PlayForward();

        taWidgetView.ResetToBeginning();
        taWidgetView.duration = 0.6f;
        taWidgetView.PlayForward();
    }

    /// <summary>
    /// 売却数の設定
    /// </summary>
    private void SetSaleNumber()
    {
        int listCnt = 0;
        foreach (var data in saleAcceList)
        {
            listCnt++;

            foreach (var acceData in acceList)
            {
                if (acceData.acceData.uniqueId == data)
                {
                    acceData.selectIndex = listCnt;
                    acceData.isUpdate    = true;
                    break;
                }
            }
        }

        SetClearButton(saleAcceList.Count);
    }

    /// <summary>
    /// 売却枚数と合計金額表示
    /// </summary>
    private void UpdateSaleInfo()
    {
        lblSelectCnt.text = saleAcceList.Count.ToString();

        totalZeny = 0;

        foreach (var acceId in saleAcceList)
        {
            var acceData      = gdm.userAccessory.GetAccessoryData(acceId);
            var accEvoMod     = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessorySaleEvoMod(acceData.isEvo, 1);
            // Price is the base sale price × level × evolution modifier, rounded up. For example,
            // base 100, level 3 and modifier 1.5 give 450. A nonzero master price for this
            // accessory id replaces the computed value.
            var calc_price    = Mathf.CeilToInt((float)acceData.GetSalePrice() * (float)acceData.lv * accEvoMod);
            int price         = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessorySaleByHm(acceData.accessoryId);
            calc_price        = price == 0 ? calc_price : price;

            totalZeny += calc_price;
        }

        lblTotalZeny.text = totalZeny.ToString();
    }

    /// <summary>
    /// 送信データの作成
    /// </summary>
    void CreateReqSaleData()
    {
        if (gdm.reqSaleAcce == null)
        {
            gdm.reqSaleAcce = new ReqSallAcce();
        }

        if (gdm.reqSaleAcce.accessories == null)
        {
            gdm.reqSaleAcce.accessories = new List<ReqSallAcce.SellInfo>();
        }

        gdm.reqSaleAcce.user_id         = gdm.UserId;

        foreach (var acceId in saleAcceData)
        {
            ReqSallAcce.SellInfo addNewItem = new ReqSallAcce.SellInfo();
            addNewItem.unique_accessory_id  = acceId.uniqueId;
            addNewItem.accessory_id         = acceId.accessoryId;
            addNewItem.level                = acceId.lv;

            gdm.reqSaleAcce.accessories.Add(addNewItem);
        }

        foreach (var data in saleAcceList)
        {
            // Recorded so that later rebuilds leave these rows out before the server response
            // removes them from userAccessory.
            compSaleAcceList.Add(data);

            var updateData = acceList.Find(p => p.acceData.uniqueId == data);

            if (updateData != null)
            {
                grid.RemoveItem(updateData);
            }
        }

        grid.UpdateAllCellData();

        // Gold is credited before the server answers, and ConnectSellAccessory restores nowZeny on
        // refusal or error. This must run before totalZeny is zeroed below.
        gdm.user.data.gold = gdm.user.data.gold + totalZeny;
        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

        totalZeny = 0;
        saleAcceList.Clear();
        saleAcceData.Clear();
        SetSaleNumber();
        UpdateSaleInfo();

        if (gdm.reqSaleAcce.accessories.Count > 0)
        {
            SceneControl.callback = ConnectSellAccessory;
        }
        else
        {
            SceneControl.callback = null;
        }
    }

    /// <summary>
    /// Posts the queued sale inside the callback given to ConnectUpdateAcceLock. On a response,
    /// _callback runs first; on an error, it runs last. Both responses clear the request and
    /// SceneControl.callback. The last delegate calls this method again with the same callback.
    /// </summary>
    private void ConnectSellAccessory(Action _callback)
    {
        SingletonMonoBehaviour<GameDataManager>.Instance.ConnectUpdateAcceLock(() =>
        {
            gdm.reqSaleAcce.user_id = gdm.UserId;

            SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSaleItem>("sell_accessory/sell/",
                () => { return JsonUtility.ToJson(gdm.reqSaleAcce); },
                (ResSaleItem _res) =>
                {
                    _callback();

                    NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;

                    // Status is read as bit flags; a set AcceSaleStint bit counts as refusal
                    // whatever other bits are set.
                    if ((statusCode & NetworkErrorCheck.StatusCode.AcceSaleStint) != 0)
                    {
                        Debug.Log("statusCode = 魔具売却制限");

                        SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔具売却制限", () =>
                        {

                        });

                        gdm.user.data.gold = nowZeny;
                        SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();
                    }
                    else
                    {
                        // On acceptance, each sold accessory leaves the local data and the current
                        // gold becomes the new rollback point.
                        foreach (var item in gdm.reqSaleAcce.accessories)
                        {
                            gdm.userAccessory.RemoveData(item.unique_accessory_id);
                        }

                        gdm.UpdateAdjust(AdjustTokenType.AccessorySale);

                        nowZeny = gdm.user.data.gold;
                    }

                    isBtn = false;
                    gdm.reqSaleAcce.accessories.Clear();
                    gdm.reqSaleAcce = null;
                    SceneControl.callback = null;
                },
                (ResStatus _error) =>
                {
                    // On error, the request and SceneControl.callback stay as they are, so the
                    // sale stays queued; only gold is rolled back.
                    isBtn = false;

                    gdm.user.data.gold = nowZeny;
                    SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateZeny();

                    _callback();
                },
                () =>
                {
                    ConnectSellAccessory(_callback);
                });
        });
    }

    /// <summary>
    /// ソートダイアログを開く
    /// </summary>
    public void CreateAcceSortDialog()
    {
        var       accessorySortDialogGo = Instantiate(prefabAcceSortDialog, Vector3.zero, Quaternion.identity);
        accessorySortDialogGo.transform.localScale = Vector3.one;

        var       sortData    = gdm.sortFilter.SortTypeAcceSell;
        AllSortDialog sortDialog  = accessorySortDialogGo.GetComponent<AllSortDialog>();
        sortDialog.Set(sortData, AllSortDialog.AllSortType.SortAcce);
        sortDialog.callback       = (_sortData) =>
        {
            // ここで情報更新
            isBtn = false;

            if (gdm.sortFilter.SortTypeAcceSell.CheckChangeData(_sortData))
            {
                gdm.sortFilter.SortTypeAcceSell = _sortData;
                StartCoroutine(IE_UpdateAllAcceList(gdm.sortFilter.SortTypeAcceSell));
            }
        };
        sortDialog.callbackCancel = () =>
        {
            isBtn = false;
        };

        accessorySortDialogGo.SetActive(true);
    }

    /// <summary>
    /// フィルターダイアログを開く
    /// </summary>
    private void CreateAcceFilterDialog()
    {
        var       accessoryFilterDialogGo = Instantiate(prefabAcceFilterDialog, Vector3.zero, Quaternion.identity);
        accessoryFilterDialogGo.transform.localScale = Vector3.one;

        var       filterData   = gdm.sortFilter.FilterAcceSale;
        AllFilterDialog filterDialog = accessoryFilterDialogGo.GetComponent<AllFilterDialog>();
        filterDialog.Set(filterData, AllFilterDialog.FilterType.FilterAcce);
        filterDialog.callback        = (_filter) =>
        {
            // ここで情報更新
            isBtn = false;

            if (gdm.sortFilter.FilterAcceSale.CheckChangeFlags(_filter))
            {
                gdm.sortFilter.FilterAcceSale = _filter;
                StartCoroutine(IE_UpdateAllAcceList(gdm.sortFilter.SortTypeAcceSell));
            }
        };
        filterDialog.callbackCancel  = () =>
        {
            isBtn = false;
        };

        accessoryFilterDialogGo.SetActive(true);
    }

    /// <summary>
    /// True if any selected accessory has rarity 3 or higher; the sale prompt uses this for its
    /// warning.
    /// </summary>
    private bool CheckMaterialAcceRank()
    {
        foreach (var id in saleAcceList)
        {
            AccessoryData acceData = gdm.userAccessory.GetAccessoryData(id);
            if (acceData.rare >= 3)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True if any selected accessory is evolved; the sale prompt uses this for its warning.
    /// </summary>
    private bool CheckMaterialAcceEvo()
    {
        foreach (var id in saleAcceList)
        {
            AccessoryData acceData = gdm.userAccessory.GetAccessoryData(id);
            if (acceData.isEvo == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Locks input, plays the back sound and loads the accessory list scene after a 0.35 s fade.
    /// The lock is not released here, because the scene changes.
    /// </summary>
    public void BackButton()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        fade.FadeOut(0.35f, () =>
        {
            SceneControl.Load(SceneType.AccessoryList);
        });
    }

    /// <summary>
    /// With an empty selection, shows a notice and unlocks when it closes. Otherwise it picks a
    /// confirm prompt by whether the selection holds rank-3-or-higher items, evolved items, both or
    /// neither. Confirming queues the sale and shows a notice that unlocks on close; cancelling
    /// unlocks at once.
    /// </summary>
    public void OnSaleButton()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        if (saleAcceList.Count <= 0)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("売却する魔具が選択されていません。", () =>
            {
                isBtn = false;
            });
            return;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        var       title      = "売却してよろしいですか?";
        var       isHormalAcce  = CheckMaterialAcceRank();
        var       isEvoAcce  = CheckMaterialAcceEvo();
        if (isHormalAcce && isEvoAcce)
        {
            title = "星3以上、進化済みの魔具が\n選択されています。"
                    + "\n\n売却してよろしいですか?";
        }
        else if (isHormalAcce)
        {
            title = "星3以上の魔具が\n選択されています。"
                    + "\n\n売却してよろしいですか?";
        }
        else if (isEvoAcce)
        {
            title = "進化済みの魔具が\n選択されています。"
                    + "\n\n売却してよろしいですか?";
        }

        SingletonMonoBehaviour<DialogManager>.Instance.Open(title, () =>
        {
            CreateReqSaleData();

            SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("売却しました。", () =>
            {
                isBtn = false;
            });
        }, () =>
        {
            isBtn = false;
        });
    }

    /// <summary>
    /// Clears every badge, empties both selection lists, zeroes the total and greys out the clear
    /// button.
    /// </summary>
    public void OnClearButton()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        if (saleAcceList.Count <= 0)
        {
            return;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ng");

        foreach (var saleAcc in saleAcceList)
        {
            foreach(var acceData in acceList)
            {
                if(acceData.acceData.uniqueId == saleAcc)
                {
                    acceData.selectIndex = 0;
                    acceData.isUpdate    = true;
                    break;
                }
            }
        }

        grid.UpdateAllCellData();

        saleAcceList.Clear();
        saleAcceData.Clear();

        UpdateSaleInfo();
        SetClearButton(0);

        isBtn = false;
    }

    /// <summary>
    /// Locks input until the sort dialog's confirm or cancel callback releases it.
    /// </summary>
    public void OnSortButton()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateAcceSortDialog();
    }

    /// <summary>
    /// Locks input until the filter dialog's confirm or cancel callback releases it.
    /// </summary>
    public void OnFilterButton()
    {
        if (isBtn)
        {
            return;
        }

        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateAcceFilterDialog();
    }
}

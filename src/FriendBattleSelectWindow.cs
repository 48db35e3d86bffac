/*
 * Shows a modal list of battle-support friends, lets the player pick one, and reports the outcome
 * through caller-supplied callbacks. Show either reuses the friend list cached on GameDataManager
 * or, behind a fade, requests it from the server; ConstructFriends then parses the '@'- and
 * comma-packed response, and ResponceAction caches it and builds the rows. CreateList orders the
 * entries by the saved friend-battle sort setting and puts friend-status entries first, and
 * IE_CreateList instantiates one row per entry that has a unit. The isBtn flag is shared by every
 * handler so that only one action runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendBattleSelectWindow : MonoBehaviour
{
    public Fade fade;
    public UIWidget dialog;
    public GameObject multiButton;
    public GameObject listItemOrigin;
    public UIGrid grid;
    public UIScrollView scrollView;
    private UIAtlas atlas;

    /// <summary>
    /// Run when a friend is picked successfully or when OnButton is pressed; Show and Set both
    /// overwrite it.
    /// </summary>
    public System.Action callback;
    /// <summary>
    /// Run from OnRemoveButton inside the fade, just after the dialog is hidden.
    /// </summary>
    public System.Action callbackRemove;
    public System.Action callbackMulti;
    /// <summary>
    /// Invoked only by OnBackButton, just before the window is destroyed.
    /// </summary>
    public System.Action endCallback;
    /// <summary>
    /// Run just before the dialog becomes visible, in both the cached and the fetched path of Show.
    /// </summary>
    public System.Action callbackShow;

    public GameObject unitInfoWindow;

    public GameObject prefabDialogFriendSort;
    public UILabel lblSortType;
    public UISprite imgOrderType;

    public GameObject multiSettingPanel;

    private GameDataManager gdm;
    /// <summary>
    /// Working list of friend entries; ConstructFriends appends to it, and the sort dialog rebuilds
    /// the rows from it.
    /// </summary>
    private List<FriendDetailData> friends;
    /// <summary>
    /// Shared latch: each handler returns at once while it is set. It is released by a failed asset
    /// load, the sort dialog's confirm or cancel, the unit info window's back button, or
    /// MultiBattleCancel.
    /// </summary>
    private bool isBtn = false;

    /// <summary>
    /// Show activates the object before it reads gdm, so Awake has already run and cached the
    /// instance even when the window starts inactive.
    /// </summary>
    void Awake() {
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// With a cached list, the rows are built at once and the dialog is revealed inside the fade.
    /// Otherwise the screen fades out, ConnectFriendBattle fetches the list, and ResponceAction
    /// fades back in.
    /// </summary>
    public void Show(System.Action _callback, System.Action _callbackRemove, System.Action _callbackShow = null) {
        gameObject.SetActive(true);
        callback = _callback;
        callbackRemove = _callbackRemove;
        callbackShow = _callbackShow;

        // マルチの可不可
        if(gdm.selectQuest.multi_flag == 0 || !(SingletonMonoBehaviour<MasterDataManager>.Instance.IsMultiRelease())) {
            // Dims and disables the multi button when the selected quest has multi_flag 0 or
            // multiplayer is not released.
            multiButton.GetComponent<UISprite>().alpha = 0.5f;
            multiButton.GetComponent<UIButton>().enabled = false;
        }

        if (this.gdm.loadBtlFriends != null)
        {
            // The cache is copied because GetFriendData sorts in place, so sorting friends leaves
            // gdm.loadBtlFriends in its stored order.
            this.friends = new List<FriendDetailData>(this.gdm.loadBtlFriends);

            Set(this.friends, this.callback, this.callbackRemove);

            // Kept hidden until the fade's callback sets alpha back to 1.
            this.dialog.alpha = 0;
            this.fade.gameObject.SetActive(true);

            this.fade.FadeOutIn(
                    _duration: 0.4f
                    , _callback: () =>
                    {
                        if (this.callbackShow != null)
                        {
                            this.callbackShow();
                        }

                        this.dialog.alpha = 1;
                    },
                    _fadeInCallback: null);
        }
        else {
            this.dialog.alpha = 0;
            // The dialog stays at alpha 0 until ResponceAction runs after the fetch.
            this.fade.FadeOut(
                    _duration: 0.4f
                    , _callback: () =>
                    {
                        this.ConnectFriendBattle();
                    }
                    );
        }
    }

    private void ConnectFriendBattle() {
        // Posts the user id to friend/battle; on success the response is parsed into friends and
        // ResponceAction finishes the display. The error delegate does nothing, and the last
        // delegate calls this method again to resend the same request whenever NetworkManager
        // invokes it.
        SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect <ResFriendDetails>("friend/battle"
            , () => UnityEngine.JsonUtility.ToJson(new ReqFriendList(){ user_id = this.gdm.UserId })
            , (ResFriendDetails _res) =>
            {
                this.ConstructFriends(_details: _res, _callback: this.ResponceAction);
            }
            , (ResStatus _error) =>
            {
            }
            , () =>
            {
                this.ConnectFriendBattle();
            });
    }

    public void ResponceAction()
    {
        // A copy is stored as the cache, so a later Show skips the request, and the in-place sort
        // done by Set next does not reorder the cache.
        this.gdm.loadBtlFriends = new List<FriendDetailData>(this.friends);

        this.Set(this.friends, this.callback, this.callbackRemove);

        if (this.callbackShow != null)
        {
            this.callbackShow();
        }

        this.dialog.alpha = 1;
        this.fade.FadeIn(
            _duration: 0.4f
            , _callback: () =>
            {
            }
        );
    }

    /// <summary>
    /// The response carries parallel data: the name list, an optional comment list, and four
    /// '@'-separated strings holding one record per name at the same index. Entries are appended to
    /// friends, which is not cleared first, and _callback runs after the last one.
    /// </summary>
    public void ConstructFriends(ResFriendDetails _details, Action _callback)
    {
        if (this.friends == null)
        {
            this.friends = new List<FriendDetailData>();
        }

        List<string[]> temp = new List<string[]>();
        List<string[]> skill = new List<string[]>();
        List<string[]> unitSp = new List<string[]>();
        List<string[]> accessorySp = new List<string[]>();
        // A name with no record at its index throws when temp[i] or the other lists are read
        // below.
        string[] values = _details.values.Split('@');
        string[] options = _details.options.Split('@');
        string[] unitSps = _details.unit_sp.Split('@');
        string[] accessorySps = _details.accessory_sp.Split('@');
        
        foreach (string value in values)
        {
            string[] _value = value.Split(',');
            temp.Add(_value);
        }

        foreach (string opt in options)
        {
            string[] _opt = opt.Split(',');
            skill.Add(_opt);
        }

        foreach (string us in unitSps)
        {
            string[] _us = us.Split(',');
            unitSp.Add(_us);
        }

        foreach (string acs in accessorySps)
        {
            string[] _acs = acs.Split(',');
            accessorySp.Add(_acs);
        }

        int i = 0;
        foreach (string name in _details.name)
        {
            FriendDetailData _data = new FriendDetailData();
            _data.name = name;
            // An empty comment list gives every entry an empty comment; a non-empty one needs an
            // element for each name.
            _data.comment = (_details.comment.Count > 0 ? _details.comment[i] : string.Empty);

            string[] tempArray = temp[i];
            // Fields of the values record, in order: unit id, unit level, user id, user level,
            // playtime, status, s_id, and an optional eighth trust value that defaults to 0. Any
            // non-numeric field throws FormatException.
            _data.unitId = int.Parse(tempArray[0]);
            _data.unitLv = int.Parse(tempArray[1]);
            _data.userId = UInt32.Parse(tempArray[2]);
            _data.userLv = int.Parse(tempArray[3]);
            _data.playtime = Int64.Parse(tempArray[4]);
            _data.status = byte.Parse(tempArray[5]);
            _data.s_id = Int64.Parse(tempArray[6]);
            _data.trust = (tempArray.Length > 7 ? float.Parse(tempArray[7]) : 0);

            Debug.Log("userid: " + _data.userId + " s_id: " + _data.s_id + " status: " + _data.status);


            // The options record holds the skill count, four skill entries each split on U+0001
            // into type and id, then accessory id, accessory level and an optional accessory trust
            // that defaults to 0.
            string[] skillArray = skill[i];
            _data.skillNum = int.Parse(skillArray[0]);
            string[] skill1 = skillArray[1].Split('\u0001');
            _data.skillType1 = int.Parse(skill1[0]);
            _data.skillId1 = int.Parse(skill1[1]);
            string[] skill2 = skillArray[2].Split('\u0001');
            _data.skillType2 = int.Parse(skill2[0]);
            _data.skillId2 = int.Parse(skill2[1]);
            string[] skill3 = skillArray[3].Split('\u0001');
            _data.skillType3 = int.Parse(skill3[0]);
            _data.skillId3 = int.Parse(skill3[1]);
            string[] skill4 = skillArray[4].Split('\u0001');
            _data.skillType4 = int.Parse(skill4[0]);
            _data.skillId4 = int.Parse(skill4[1]);
            _data.accessoryId = int.Parse(skillArray[5]);
            _data.accessoryLv = int.Parse(skillArray[6]);
            _data.accessoryTrust = (skillArray.Length > 7 ? float.Parse(skillArray[7]) : 0);

            string[] unitSphere = unitSp[i];
            _data.unitSphere = new List<int>();
            // Sphere ids are read until the first empty field or 0; for the record "12,5,0,7" the
            // list becomes [12, 5] and 7 is ignored.
            foreach (var us in unitSphere)
            {
                if (us == string.Empty) break;
                var sp_id = int.Parse(us);
                if (sp_id == 0) break;

                _data.unitSphere.Add(sp_id);
            }

            string[] accessorySphere = accessorySp[i];
            _data.acceSphere = new List<int>();
            // Same stop rule as the unit sphere list.
            foreach (var acc in accessorySphere)
            {
                if (acc == string.Empty) break;
                var id = int.Parse(acc);
                if (id == 0) break;

                _data.acceSphere.Add(id);
            }

            this.friends.Add(_data);
            
            ++i;
        }

        _callback();
    }

    /// <summary>
    /// Sorts the given list in place and returns the same instance. Ties on the chosen key are
    /// broken by userId in the same direction, e.g. descending user level puts (lv 30, id 9) before
    /// (lv 30, id 4). Sort types not handled here leave the order unchanged.
    /// </summary>
    private List<FriendDetailData> GetFriendData(List<FriendDetailData> list, ListSortData _sortData) {
        SortType type = _sortData.sortType;
        SortOrderType _order = _sortData.orderType;

        switch(type) {
            case SortType.LoginTime: // ログイン時間順
                list.Sort((FriendDetailData a, FriendDetailData b) => {
                    if(_order == SortOrderType.Ascending) {
                        // Ascending subtracts b from a; the descending branch swaps the operands.
                        int compare = (int)a.playtime - (int)b.playtime;
                        return compare != 0 ? compare : (int)((int)a.userId - (int)b.userId);
                    }
                    else {
                        int compare = (int)b.playtime - (int)a.playtime;
                        return compare != 0 ? compare : (int)((int)b.userId - (int)a.userId);
                    }
                });
                break;
            case SortType.UserLv: // ユーザーlv順
                list.Sort((FriendDetailData a, FriendDetailData b) => {
                    if(_order == SortOrderType.Ascending) {
                        int compare = (int)a.userLv - (int)b.userLv;
                        return compare != 0 ? compare : (int)((int)a.userId - (int)b.userId);
                    }
                    else {
                        int compare = (int)b.userLv - (int)a.userLv;
                        return compare != 0 ? compare : (int)((int)b.userId - (int)a.userId);
                    }
                });
                break;
            case SortType.UnitLv:  // ユニットlv順
                list.Sort((FriendDetailData a, FriendDetailData b) => {
                    if(_order == SortOrderType.Ascending) {
                        int compare = (int)a.unitLv - (int)b.unitLv;
                        return compare != 0 ? compare : (int)((int)a.userId - (int)b.userId);
                    }
                    else {
                        int compare = (int)b.unitLv - (int)a.unitLv;
                        return compare != 0 ? compare : (int)((int)b.userId - (int)a.userId);
                    }
                });
                break;
        }

        return list;
    }

    public void Set(List<FriendDetailData> _list, System.Action _callback, System.Action _callbackRemove) {
        gameObject.SetActive(true);
        callback = _callback;
        callbackRemove = _callbackRemove;

        CreateList(_list);
    }

    private void CreateList(List<FriendDetailData> _list) {
        //リストの作成
        ListSortData _sortData = gdm.sortFilter.SortTypeFriendBtl;
        // Shows the active sort name and order icon so the header matches the order applied below.
        lblSortType.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();

        List<FriendDetailData> list = GetFriendData(_list, _sortData);

        List<FriendDetailData> listOne = new List<FriendDetailData>();
        List<FriendDetailData> listMulti = new List<FriendDetailData>();
        // Stable partition of the sorted list: entries whose status equals FRIENDS come first and
        // all others after, each group keeping its sorted order.
        foreach(FriendDetailData data in list) {
            if(data.status == (int)GameDataEnum.FriendState.FRIENDS) {
                listMulti.Add(data);
            }
            else {
                listOne.Add(data);
            }
        }

        List<FriendDetailData> sortList = new List<FriendDetailData>();
        sortList.AddRange(listMulti);
        sortList.AddRange(listOne);

        // Rows are built in a coroutine so the old rows can be destroyed before the new ones are
        // laid out.
        StartCoroutine(IE_CreateList(sortList));
    }

    private IEnumerator IE_CreateList(List<FriendDetailData> _list) {
        //要素のクリア
        foreach (Transform n in grid.transform) {
            // Destroy takes effect at the end of the frame, so the yield below lets the old rows
            // disappear before new children are added and the grid repositions.
            Destroy(n.gameObject);
        }
        yield return null;

        int index = 0;
        foreach (FriendDetailData d in _list) {
            // Entries without a unit (unitId 0 or below) get no row; index counts only the rows
            // created, so row names stay consecutive.
            if(d.unitId > 0) {
                GameObject obj = Instantiate (listItemOrigin, Vector3.zero, Quaternion.identity) as GameObject;
                obj.transform.SetParent (grid.transform);
                obj.transform.localScale = Vector3.one;
                obj.name = obj.name + index;
                obj.SetActive (true);
                BtlFriendListItem item = obj.GetComponent<BtlFriendListItem> ();
                // A tap routes to OnClickFriend and a long press to OnLongClickFriend.
                item.Set (d, OnClickFriend);
                item.formationCallbackLong = OnLongClickFriend;

                index++;
            }
        }

        // Repositioning applies on the grid's next update, so the frame wait lets the layout
        // settle before the scroll view resets to its start.
        grid.repositionNow = true;
        yield return null;
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Destroys this window after the delay. Callers pass 0.6 s when a 0.4 s fade has been started,
    /// and OnButton uses the 0.1 s default.
    /// </summary>
    private IEnumerator IE_WaitEnd(float _wait = 0.1f) {
        yield return new WaitForSeconds(_wait);
        Destroy(gameObject);
    }

    #region ソート

    /// <summary>
    /// Opens the sort dialog on the current friend-battle setting. On confirm, the setting is saved
    /// and the rows are rebuilt from friends only when CheckChangeData reports a change. Confirm
    /// and cancel both release the isBtn latch taken by OnSortButton.
    /// </summary>
    public void CreateFriendSortDialog() {
        GameObject obj = Instantiate (prefabDialogFriendSort, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        ListSortData _sortData = gdm.sortFilter.SortTypeFriendBtl;
        AllSortDialog dialog = obj.GetComponent<AllSortDialog>();
        dialog.Set(_sortData, AllSortDialog.AllSortType.SortFriend);
        dialog.callback = (ListSortData sortData) => {
            if(gdm.sortFilter.SortTypeFriendBtl.CheckChangeData(sortData)) {
                gdm.sortFilter.SortTypeFriendBtl = sortData;
                CreateList(friends);
            }
            isBtn = false;
        };
        dialog.callbackCancel = () => {
            isBtn = false;
        };

        obj.SetActive(true);
    }

    #endregion

    #region ボタン

    private void OnClickFriend(UnitData _data, FriendDetailData _detail) {
        if(isBtn) return;
        isBtn = true;

        // The chosen unit and its detail are stored on GameDataManager before the unit's asset
        // bundle is requested; a failed load leaves them set.
        gdm.battleFriend = _data;
        gdm.battleFriendDetail = _detail;

        // The connecting indicator stays up until the load callback removes it.
        SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();

        string bundlePath = AssetBundlePath.GetUnitPath(gdm.battleFriend.unitId);
        AssetBundleManager.Instance.LoadAssetBundle (
            bundlePath,
            (bool _isSuccess, string _error) => {
                if (_isSuccess) {
                    UnityEngine.Debug.Log ("ロード成功");

                    // The fade and the 0.6 s destroy start only on a successful load. The
                    // connecting indicator is removed either way, and a failure releases isBtn.
                    fade.FadeOutIn(
                            _duration: 0.4f
                            , _callback: () => {
                                dialog.alpha = 0;
                                if(callback != null)
                                    callback();
                            }
                            , _fadeInCallback: null);

                    StartCoroutine(IE_WaitEnd(0.6f));
                } else {
                    UnityEngine.Debug.Log ("ロード失敗 : " + _error);
                    isBtn = false;
                }
                SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy ();
            }
        );
    }

    /// <summary>
    /// Hides this window while a unit info window shows the friend's unit; that window's back
    /// button reactivates this one and releases isBtn.
    /// </summary>
    private void OnLongClickFriend(UnitData _data, FriendDetailData _detail) {
        if(isBtn) return;
        isBtn = true;

        GameObject obj = Instantiate (unitInfoWindow, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.localScale = Vector3.one;
        UnitInfoWindow infoWindow = obj.GetComponent<UnitInfoWindow>();
        infoWindow.SetFriend(_data);
        infoWindow.backBtnCallback = () => {
            isBtn = false;

            gameObject.SetActive(true);
        };

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs callback right away without a fade and destroys the window after the default 0.1 s.
    /// </summary>
    public void OnButton() {
        if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        if(callback != null)
            callback();
        
        StartCoroutine(IE_WaitEnd());
    }

    public void OnRemoveButton() {
        if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // Same close pattern as a successful friend pick: inside the fade the dialog is hidden and
        // callbackRemove runs, and the window is destroyed after 0.6 s.
        fade.FadeOutIn(
                _duration: 0.4f
                , _callback: () => {
                    dialog.alpha = 0;
                    if(callbackRemove != null)
                    callbackRemove();
                }
                , _fadeInCallback: null);

        StartCoroutine(IE_WaitEnd(0.6f));
    }

    /// <summary>
    /// Leaves isBtn set while the multi battle setting panel is open; MultiBattleCancel closes the
    /// panel and releases the latch.
    /// </summary>
    public void OnMultiButton() {
        if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        //マルチバトル設定パネル表示
        multiSettingPanel.SetActive(true);

        gdm.isFromWorldBattle = true;
    }

    /// <summary>
    /// Undoes OnMultiButton by closing the panel, clearing isFromWorldBattle and releasing isBtn;
    /// it does not check isBtn first.
    /// </summary>
    public void MultiBattleCancel() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        //マルチバトル設定パネルを閉じる
        multiSettingPanel.SetActive(false);

        gdm.isFromWorldBattle = false;

        isBtn = false;
    }

    public void OnSortButton() {
        if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        CreateFriendSortDialog();
    }

    /// <summary>
    /// Closes immediately with no fade: clears isFromWorld, runs endCallback, then destroys the
    /// window.
    /// </summary>
    public void OnBackButton() {
        if(isBtn) return;
        isBtn = true;
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

        gdm.isFromWorld = false;

        if(endCallback != null) endCallback();

        Destroy(gameObject);
    }

    #endregion
}

/*
 * Manages equipment slots and an item picker dialog on a setup screen. Start wires the scroll
 * grid's tap handler and fills the slot buttons from the formation. Tapping a slot stores its
 * index in selectIndex and the formation's changeIndex, highlights only that slot, rebuilds the
 * owned-item list with items in other slots marked, and opens the dialog. Tapping a listed item
 * either removes a formation entry when that item is already equipped or opens a quantity window
 * whose callback equips it; both paths refresh the slots, flag the data for update and close the
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;


public class SingleSetupItem : MonoBehaviour
{
    // 装備中アイテムリスト
    public ItemEquipInfo[] itemEquips;

    string[] sortName = new string[]{
        "No",
        "アイテム名",
        "レアリティ"
    };

    /// <summary>
    /// Index of the slot being edited; a slot tap sets it, and closing resets it to -1 so that no
    /// slot stays highlighted.
    /// </summary>
    private int selectIndex;

    //今所持しているアイテムリスト
    private List<ItemListData> itemListData = new List<ItemListData>();
    public FreeScrollGrid grid;

    public GameObject itemSettingDialog;

    public Animation startAnim;

    public GameObject selectNumWindow;

    private Dictionary<int, ItemListData> battleItems;
    public GameObject mask;//　オーバーレイ用

    public GameObject BackSpace;

    GameDataManager gdm;

    void Awake()
    {
        gdm = GameDataManager.Instance;
    }

    // Use this for initialization
    void Start()
    {
        grid.SetupItemCallback(OnListItem);
        grid.InitData();
        InitEquipItems();
        // BackSpace is optional and is shown only while the dialog is open.
        if (BackSpace != null)
            BackSpace.SetActive(false);
    }


    /// <summary>
    /// Rebinds each formation entry to the slot at its position, and runs again after every equip
    /// or removal to refresh the slots; the formation must not be longer than itemEquips.
    /// </summary>
    private void InitEquipItems()
    {
        List<ItemData> equipItems = GameDataManager.Instance.itemFormation.formation;
        int idx = 0;
        foreach (var item in equipItems)
        {
            itemEquips[idx].Set(item, _index =>
            {
                // Slot taps are ignored while either dialog animation is playing, so a new
                // selection cannot start mid-transition.
                if (startAnim.IsPlaying("SetItemDialogEnd") || startAnim.IsPlaying("SetItemDialogStart"))
                    return;

                itemEquips[_index].SelectImage();

                GameDataManager.Instance.itemFormation.changeIndex = _index;
                selectIndex = _index;
                SelectOffFormationButton();
                // The list rebuild runs as a coroutine, so it fills in while the dialog opens.
                InitNormalType();
                mask.SetActive(true);
                ShowSetItemDialog();
            });

            idx++;
        }
    }


    private void SelectOffFormationButton()
    {
        for (int i = 0; i < itemEquips.Length; i++)
        {
            if (i != selectIndex)
                itemEquips[i].NonSelectImage();
        }
    }


    private void InitNormalType()
    {
        StartCoroutine(IE_CreateAllList());
    }

    /// <summary>
    /// Collects item ids equipped in every slot except the one being edited, then builds one entry
    /// per owned item, sorted by number ascending, and flags as isFormation those whose id is in
    /// that list. With slots holding items 5, 8 and 12 and slot 1 selected, items 5 and 12 are
    /// flagged but 8 is not.
    /// </summary>
    private IEnumerator IE_CreateAllList()
    {
        var gdm = GameDataManager.Instance;

        //装備中の取得
        var equipItemIds = new List<int>();
        var formation = gdm.itemFormation.formation;
        for (int i = 0; i < formation.Count; i++)
        {
            if (i == selectIndex)
                continue;

            equipItemIds.Add(formation[i].itemId);
        }

        //種類でソート
        var itemList = gdm.itemFormation.GetItemList(SortType.No, SortOrderType.Ascending);
        this.itemListData.Clear();
        foreach (var item in itemList)
        {
            var newItem = new ItemListData();
            newItem.itemData = item;
            newItem.listType = ItemListData.ItemListType.ItemFormation;
            newItem.isShowStart = true;

            if (equipItemIds.Contains(item.itemId))
                newItem.isFormation = true;
            else
                newItem.isFormation = false;

            itemListData.Add(newItem);
        }

        grid.ClearItem();
        foreach (var item in itemListData)
        {
            grid.AddItem(item);
        }
        grid.UpdateAllCellData();

        yield return null;

        //DestroyObj(List<ItemListItem>)が効かないのでResetPositionの呼び出しを少し遅らせる
        grid.m_ReuseScrollView.ResetPosition();

        yield return null;
    }




    /// <summary>
    /// Cell data that is not ItemListData is ignored; otherwise the library popup opens for the
    /// item's type and id.
    /// </summary>
    public void ClickItemInfo(FreeCellData _data)
    {
        var data = _data as ItemListData;

        if (data == null)
            return;

        DialogManager.Instance.OpenLibraryPopup(data.itemData.itemType, data.itemData.itemId);
    }


    public void BackButton()
    {
        SoundManager.Instance.PlaySE("button_back");
        SceneControl.Load(SceneType.World);
    }

    private void ShowSetItemDialog()
    {
        // Places the dialog at y -35, plays its opening animation and starts the follow-up
        // coroutine.
        grid.m_ReuseScrollView.ResetPosition();
        itemSettingDialog.SetActive(true);
        Vector3 pos = itemSettingDialog.transform.localPosition;
        pos.y = -35;
        itemSettingDialog.transform.localPosition = pos;
        startAnim.Play("SetItemDialogStart");
        StartCoroutine(IE_ShowItemDialog());
        if (BackSpace != null)
            BackSpace.SetActive(true);
    }

    /// <summary>
    /// After 0.02 s it moves the dialog to y -35.1 and sets the panel alpha to 0.1; after 0.4 s
    /// more it plays FallMove on each entry that has a receiveItem, then raises inCallback.
    /// </summary>
    IEnumerator IE_ShowItemDialog()
    {
        yield return new WaitForSeconds(0.02f);
        Vector3 pos = itemSettingDialog.transform.localPosition;
        pos.y = -35.1f;
        itemSettingDialog.transform.localPosition = pos;
        itemSettingDialog.GetComponent<UIPanel>().alpha = 0.1f;
        yield return new WaitForSeconds(0.4f);
        foreach (var item in itemListData)
        {
            if (item.receiveItem != null)
                item.receiveItem.FallMove();
        }
        if (inCallback != null)
            inCallback();

    }

    public void OnListItem(FreeCellData data)
    {
        ItemListData _data = data as ItemListData;
        if (data == null)
            return;

        var gdm = GameDataManager.Instance;

        // An item whose id is already in the formation is removed on tap; any other item opens the
        // quantity window.
        var hasItem = gdm.itemFormation.formation.Find(p => p.itemId == _data.itemData.itemId);
        if (hasItem != null)
        {
            gdm.itemFormation.RemoveItemFormation();
            gdm.itemFormation.UpdateFormationItemList();
            InitEquipItems();
            gdm.SetUpdateData();
            OnSelectDialogClose();
        }
        else
        {
            // The quantity window is made from the selectNumWindow prefab at zero position and
            // unit scale; its endCallback receives the chosen count and equips that many of the
            // item.
            GameObject obj = GameObject.Instantiate(selectNumWindow, Vector3.zero, Quaternion.identity) as GameObject;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            DialogItemNumber item = obj.GetComponent<DialogItemNumber>();
            item.Set(_data.itemData, false);
            item.endCallback = _cnt =>
            {
                gdm.itemFormation.SetItemFormation(_data.itemData, _cnt, false);
                gdm.itemFormation.UpdateFormationItemList();
                InitEquipItems();
                gdm.SetUpdateData();
                OnSelectDialogClose();
            };
            obj.SetActive(true);
        }
    }


    /// <summary>
    /// Shared close path for equip, removal and frame taps: with selectIndex at -1 every slot is
    /// unhighlighted, then the closing animation plays, the mask and BackSpace hide, and
    /// outCallback is raised.
    /// </summary>
    public void OnSelectDialogClose()
    {
        selectIndex = -1;
        SelectOffFormationButton();
        startAnim.Play("SetItemDialogEnd");
        mask.SetActive(false);
        if (BackSpace != null)
            BackSpace.SetActive(false);
        if (outCallback != null)
            outCallback();
    }

    /// <summary>
    /// inCallback fires when the opening sequence ends and outCallback on every close; either may
    /// be null.
    /// </summary>
    public Action inCallback;
    public Action outCallback;


    public void TapOutFrame()
    {
        OnSelectDialogClose();
    }

}

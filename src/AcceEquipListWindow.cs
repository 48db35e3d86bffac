/*
 * Lists the player's accessories so one unit can equip or remove one. The list is sorted and then
 * filtered using settings kept in GameDataManager.sortFilter, and those settings are rebuilt
 * whenever the sort or filter dialogs report a change. Tapping a cell opens EquipChangeWindow. Its
 * OK callback comes back to EquipConfirmation, which may first strip the accessory from another
 * unit, then equips it, fades out, runs selectCallback and destroys this window. A long tap hides
 * the list behind an AccessoryInfo window until that window's back button restores it. Every equip
 * check picks the arena slot or the normal slot from gdm.isArenaScene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AcceEquipListWindow : MonoBehaviour
{
    /// <summary>
    /// Shows the filtered count against the account cap, e.g. 12 listed with a cap of 50 gives
    /// "12/50".
    /// </summary>
    public UILabel lblCnt;
    public FreeScrollGrid grid;
    [Header( "----- ソート関連 -----" )]
    public GameObject prefabAcceSortDialog;
    public UILabel lblSort;
    public UISprite imgOrderType;
    [Header( "----- フィルター関連 -----" )]
    public GameObject prefabAcceFilterDialog;
    public UISprite btnFilter;
    public EquipChangeWindow changeWindow;
    public GameObject removeAcceBtn;
    public GameObject accessoryInfoWindow;

    /// <summary>
    /// Run by OnBackButton once the fade-out ends, just before this object is destroyed.
    /// </summary>
    public Action backBtnCallback;
    /// <summary>
    /// Run after a remove or an equip has been applied and the fade-out has ended.
    /// </summary>
    public Action selectCallback;
    private GameDataManager gdm;
    /// <summary>
    /// The unit whose accessory slot is being edited, stored by Set and used by every equip check.
    /// </summary>
    private UnitData selectUnitData;

    public Fade fade;
    public UIWidget widgetViewGroup;
    public TweenAlpha taWidgetView;
    public Transform listGroup;
    public TweenPosition tpListGroup;
    public bool isNoDestroy = false;

    /// <summary>
    /// Shared guard against double taps. Back and remove leave it set because the window is then
    /// destroyed. The change window's close callback and the replace dialog's cancel clear it.
    /// </summary>
    private bool isBtn = false;
    /// <summary>
    /// Cells for the current sorted, filtered list. The same list object is handed to AccessoryInfo
    /// together with the tapped cell's listIndex.
    /// </summary>
    private List<AcceListData> acceList = new List<AcceListData>();

    //------------------------------------------------------------------
    private void Awake()
    {
        // Cached here, and read by Set and every later step, so Set has to run after Awake.
        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
    }
    
    //------------------------------------------------------------------
    private void Start()
    {
        StartCoroutine( IE_WaitToShowStartAnimAlpha() );
    }
    
    //------------------------------------------------------------------
    private void Update()
    {
    }
    
    //------------------------------------------------------------------
    private IEnumerator IE_WaitToShowStartAnimAlpha()
    {
        // The fade starts at alpha 1 and fades in over 0.35 s after a 0.05 s wait.
        fade.SetFadeAlpha( 1.0f );
        
        yield return new WaitForSeconds( 0.05f );
        
        fade.FadeIn( 0.35f );
    }

    //------------------------------------------------------------------
    public void Set( UnitData _data )
    {
        selectUnitData = _data;

        grid.SetupItemCallback( ClickAcceInfo );
        grid.SetupItemCallbackLongTap( OnListItemLongTap );
        grid.InitData();

        InitNormalType();
    }

    private void InitNormalType()
    {
        // Uses the stored sort setting, so the list opens with the sort chosen last time.
        StartCoroutine( IE_CreateAllAcceList( gdm.sortFilter.SortTypeAcceEquip ) );
    }

    //------------------------------------------------------------------
    private IEnumerator IE_CreateAllAcceList( ListSortData _sortData )
    {
        // The remove button is only ever switched on here, when the unit's slot for the current
        // mode holds a non-zero unique id; otherwise it keeps its prefab state.
        if( gdm.isArenaScene == true )
        {
            if( selectUnitData.equipArenaAcceUniqueId != 0 )
            {
                removeAcceBtn.SetActive( true );
            }
        }
        else
        {
            if( selectUnitData.equipAcceUniqueId != 0 )
            {
                removeAcceBtn.SetActive( true );
            }
        }
        
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        
        // The active sprite shows when any filter flag is on. It is also written to the parent
        // UIButton's normalSprite so that the button's normal state keeps the same sprite.
        btnFilter.spriteName = !gdm.sortFilter.FilterAcceEquipList.CheckFlagOn() ? "filter_base" : "filter_base_active";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
        
        // The list is sorted first and the sorted list is then filtered, so the count label
        // reflects only the accessories that pass the filter.
        var list = gdm.userAccessory.GetAcceList( _sortData.sortType, _sortData.orderType );
        list = gdm.userAccessory.GetListWithFilter( list, gdm.sortFilter.FilterAcceEquipList );
        lblCnt.text = list.Count + "/" + gdm.user.data.max_accessory_count;
        
        acceList.Clear();
        for( int i = 0; i < list.Count; i++ )
        {
            var _acceData = list[i];
            AcceListData acceListData = new AcceListData();
            acceListData.acceData = _acceData;
            acceListData.listType = AcceListData.AcceListType.AcceEquip;
            // Read before Add, so it equals the cell's position in the filtered list, e.g. 0, 1, 2
            // in order.
            acceListData.listIndex = acceList.Count;
            acceListData.sortData = _sortData;
            acceList.Add( acceListData );
        }
        
        foreach( var acceListData in acceList )
        {
            grid.AddItem( acceListData );
        }

        // Cells are added first and then redrawn together.
        grid.UpdateAllCellData();

        //ウィンドウ表示演出、リスト表示演出開始
        yield return new WaitForSeconds( 0.05f );
        taWidgetView.PlayForward();
        tpListGroup.PlayForward();
    }
    
    //------------------------------------------------------------------
    private IEnumerator IE_UpdateAllAcceList( ListSortData _sortData )
    {
        lblSort.text = _sortData.GetSortName();
        imgOrderType.spriteName = _sortData.GetOrderSpriteName();
        
        btnFilter.spriteName = !gdm.sortFilter.FilterAcceEquipList.CheckFlagOn() ? "filter_base" : "filter_base_active";
        btnFilter.GetComponentInParent<UIButton>().normalSprite = btnFilter.spriteName;
        
        var list = gdm.userAccessory.GetAcceList( _sortData.sortType, _sortData.orderType );
        list = gdm.userAccessory.GetListWithFilter( list, gdm.sortFilter.FilterAcceEquipList );
        lblCnt.text = list.Count + "/" + gdm.user.data.max_accessory_count;
        
        acceList.Clear();
        for( int i = 0; i < list.Count; i++ )
        {
            var _acceData = list[i];
            AcceListData acceListData = new AcceListData();
            acceListData.acceData = _acceData;
            acceListData.listType = AcceListData.AcceListType.AcceEquip;
            acceListData.listIndex = acceList.Count;
            acceListData.sortData = _sortData;
            acceList.Add( acceListData );
        }

        // Without this clear the new cells would be appended after the old ones.
        grid.ClearItem();

        foreach( var acceListData in acceList )
        {
            grid.AddItem( acceListData );
        }
        
        grid.UpdateAllCellData();

        yield return null;
    }
    
    //------------------------------------------------------------------
    public void CreateAcceSortDialog()
    {
        var dialog = Instantiate( prefabAcceSortDialog, Vector3.zero, Quaternion.identity );
        dialog.transform.localScale = Vector3.one;

        var sortData = gdm.sortFilter.SortTypeAcceEquip;
        var sortDialog = dialog.GetComponent<AllSortDialog>();
        sortDialog.Set( sortData, AllSortDialog.AllSortType.SortAcce );
        sortDialog.callback = ( ListSortData _sortData ) =>
        {
            // Stores the setting and rebuilds only when CheckChangeData reports a difference, so
            // closing without changes costs no rebuild.
            if( gdm.sortFilter.SortTypeAcceEquip.CheckChangeData( _sortData ) == true )
            {
                gdm.sortFilter.SortTypeAcceEquip = _sortData;
                StartCoroutine( IE_UpdateAllAcceList( gdm.sortFilter.SortTypeAcceEquip ) );
            }
        };

        dialog.SetActive( true );
    }
    
    //------------------------------------------------------------------
    private void CreateAcceFilterDialog()
    {
        var dialog = Instantiate( prefabAcceFilterDialog, Vector3.zero, Quaternion.identity );
        dialog.transform.localScale = Vector3.one;

        var filterData = gdm.sortFilter.FilterAcceEquipList;
        var filterDialog = dialog.GetComponent<AllFilterDialog>();
        filterDialog.Set( filterData, AllFilterDialog.FilterType.FilterAcce );
        filterDialog.callback = ( ListFilterData _filter ) =>
        {
            // On a changed filter the list is rebuilt with the new filter and the current sort
            // setting.
            if( gdm.sortFilter.FilterAcceEquipList.CheckChangeFlags( _filter ) == true )
            {
                gdm.sortFilter.FilterAcceEquipList = _filter;
                StartCoroutine( IE_UpdateAllAcceList( gdm.sortFilter.SortTypeAcceEquip ) );
            }
        };

        dialog.SetActive( true );
    }
    
    //------------------------------------------------------------------
    private void EquipAcce( AccessoryData _data )
    {
        if( gdm.isArenaScene == true )
        {
            if( selectUnitData.equipArenaAcceUniqueId != 0 )
            {
                var acceData = gdm.userAccessory.GetAccessoryData( selectUnitData.equipArenaAcceUniqueId );
                acceData.equipArenaUnitId = 0;
            }
        
            _data.equipArenaUnitId = selectUnitData.uniqueId;
            selectUnitData.equipArenaAcceUniqueId = _data.uniqueId;
            selectUnitData.equipArenaAcceId = _data.accessoryId;
        }
        else
        {
            if( selectUnitData.equipAcceUniqueId != 0 )
            {
                var acceData = gdm.userAccessory.GetAccessoryData( selectUnitData.equipAcceUniqueId );
                acceData.equipUnitId = 0;
            }
        
            _data.equipUnitId = selectUnitData.uniqueId;
            selectUnitData.equipAcceUniqueId = _data.uniqueId;
            selectUnitData.equipAcceId = _data.accessoryId;
        }
        
        selectUnitData.MathUpStatus();
        selectUnitData.isNewGet = false;
    }
    
    //------------------------------------------------------------------
    private void RemoveAcce( UnitData _unit = null )
    {
        var unit = selectUnitData;
        if( _unit != null )
        {
            unit = _unit;
        }

        if( gdm.isArenaScene == true )
        {
            var acceData = gdm.userAccessory.GetAccessoryData( unit.equipArenaAcceUniqueId );
            acceData.equipArenaUnitId = 0;
            unit.equipArenaAcceUniqueId = 0;
            unit.equipArenaAcceId = 0;
        }
        else
        {
            var acceData = gdm.userAccessory.GetAccessoryData( unit.equipAcceUniqueId );
            acceData.equipUnitId = 0;
            unit.equipAcceUniqueId = 0;
            unit.equipAcceId = 0;
        }
        

        unit.MathUpStatus();
    }

    //------------------------------------------------------------------
    public void ClickAcceInfo( FreeCellData _data )
    {
        var data = _data as AcceListData;
        if( data == null )
        {
            return;
        }

        if( gdm.isArenaScene == true )
        {
            // The non-zero check keeps an unequipped accessory, whose unit id is 0, from ever
            // counting as a match.
            if( data.acceData.equipArenaUnitId != 0 && selectUnitData.uniqueId == data.acceData.equipArenaUnitId )
            {
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "既に装備しています", () => { } );
                return;
            }
        }
        else
        {
            if( data.acceData.equipUnitId != 0 && selectUnitData.uniqueId == data.acceData.equipUnitId )
            {
                SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "既に装備しています", () => { } );
                return;
            }
        }

        //装備変更ウィンドウ表示
        changeWindow.Set( selectUnitData, data.acceData, EquipConfirmation, () =>
        {
            isBtn = false;
        } );
    }

    //------------------------------------------------------------------
    public void OnListItemLongTap( FreeCellData _data )
    {
        var data = _data as AcceListData;
        if( data == null )
        {
            return;
        }

        //魔具所持一覧描画が2重描画されてしまうため非表示にしてしまう
        fade.FadeOut( 0.35f, () =>
        {
            gameObject.GetComponent<UIPanel>().alpha = 0;
            widgetViewGroup.alpha = 0;
            // The list group is pushed to x=700. IE_WaitToShowAnim later restarts tpListGroup from
            // its beginning to bring it back.
            listGroup.transform.localPosition = new Vector3( 700, 0, 0 );

            GameObject obj = Instantiate( accessoryInfoWindow, Vector3.zero, Quaternion.identity ) as GameObject;
            obj.transform.localScale = Vector3.one;
            AccessoryInfo window = obj.GetComponent<AccessoryInfo>();
            window.isShowAlphaAnim = true;
            window.isNonDestroy = true;
            window.Set( data.acceData, acceList, data.listIndex );
            window.backBtnCallback = () =>
            {
                //魔具所持一覧を再表示
                gdm.SetUpdateDataWithTown();
                foreach( var item in acceList )
                {
                    item.isUpdate = true;
                }
                grid.UpdateAllCellData();

                gameObject.GetComponent<UIPanel>().alpha = 1;
                Destroy( window.gameObject );

                fade.FadeIn( 0.35f, () =>
                {
                    StartCoroutine( IE_WaitToShowAnim() );
                } );
            };
        } );
    }

    //------------------------------------------------------------------
    private IEnumerator IE_WaitToShowAnim()
    {
        yield return new WaitForSeconds( 0.05f );

        tpListGroup.ResetToBeginning();
        tpListGroup.duration = 0.3f;
        tpListGroup.PlayForward();
        taWidgetView.ResetToBeginning();
        taWidgetView.duration = 0.6f;
        taWidgetView.PlayForward();
    }

    //------------------------------------------------------------------
    public void OnBackButton()
    {
        if( isBtn == true )
        {
            return;
        }
        isBtn = true;

        var soundMgr = SingletonMonoBehaviour<SoundManager>.Instance;
        soundMgr.PlaySE( "button_back" );

        fade.FadeOut( 0.35f, () =>
        {
            if( backBtnCallback != null )
            {
                backBtnCallback();
            }

            Destroy( gameObject );
        } );
    }
    
    //------------------------------------------------------------------
    public void RemoveButton()
    {
        if( isBtn == true )
        {
            return;
        }
        isBtn = true;

        var soundMgr = SingletonMonoBehaviour<SoundManager>.Instance;
        soundMgr.PlaySE( "button_nomal" );

        RemoveAcce();

        fade.FadeOut( 0.35f, () =>
        {
            if( selectCallback != null )
            {
                selectCallback();
            }
            
            Destroy( gameObject );
        } );
    }
    
    //------------------------------------------------------------------
    private void EquipConfirmation( AccessoryData _data )
    {
        int equipUnitId = gdm.isArenaScene ? _data.equipArenaUnitId : _data.equipUnitId;
        if( equipUnitId != 0 )
        {
            string mes = "この魔具は、\n他の魔者が装備しています。\n付け替えますか?";
            SingletonMonoBehaviour<DialogManager>.Instance.Open( mes, () =>
            {
                var unit = gdm.userUnit.GetUnitData( equipUnitId );
                RemoveAcce( unit );
                EquipAcce( _data );

                fade.FadeOut( 0.35f, () =>
                {
                    if( selectCallback != null )
                    {
                        selectCallback();
                    }

                    Destroy( gameObject );
                });
            }, () =>
            {
                isBtn = false;
            } );
        }
        else
        {
            EquipAcce( _data );

            fade.FadeOut( 0.35f, () =>
            {
                if( selectCallback != null )
                {
                    selectCallback();
                }

                Destroy( gameObject );
            } );
        }
    }
    
    //------------------------------------------------------------------
    public void OnSortButton()
    {
        if( isBtn == true )
        {
            return;
        }
        isBtn = true;

        var soundMgr = SingletonMonoBehaviour<SoundManager>.Instance;
        soundMgr.PlaySE( "button_nomal" );
        CreateAcceSortDialog();
        isBtn = false;
    }
    
    //------------------------------------------------------------------
    public void OnFilterButton()
    {
        if( isBtn == true )
        {
            return;
        }
        isBtn = true;

        var soundMgr = SingletonMonoBehaviour<SoundManager>.Instance;
        soundMgr.PlaySE( "button_nomal" );
        CreateAcceFilterDialog();
        isBtn = false;
    }
}

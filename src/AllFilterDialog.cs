/*
 * Shows a filter dialog in which each toggle button flips one ListFilter flag in a working
 * ListFilterData and repaints its sprite. Set must be called first. It fills a saved copy and a
 * working copy from the caller's data, paints every button from the working copy, shows only the
 * groups the FilterType needs and plays an opening scale tween. Each group's sprite array maps
 * onto a run of ListFilter values through a fixed offset, and the toggle handlers and
 * SetFilterView use the same offsets. OK hands the working data to callback, cancel calls
 * callbackCancel, and both shrink and destroy the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
////////////////////////////////////////////////////////////////////////////////

public class AllFilterDialog : MonoBehaviour {

    //----------------------------------------------------------------------
    #region 変数
    //----------------------------------------------------------------------

    public enum FilterType {
        /// <summary>
        /// Chooses which option groups ChangeView shows; the rarity group is shown for every value.
        /// </summary>
        FilterUnit,
        FilterAcce,
        FilterItem,
        FilterMaterial,
        FilterSkill,
        FilterLibraryUnit,
        FilterLibraryAcce,
    }

    /// <summary>
    /// Root that is scaled on open and close; when the closing tween ends, the whole GameObject of
    /// this component is destroyed, not only this object.
    /// </summary>
    public GameObject dialogObj;
    public UIScrollView scrollView;
    public UITable table;
    
    [Header("----- レアリティ関連 -----")]
    public GameObject rareGroup;
    /// <summary>
    /// imgRares[i] shows ListFilter value i. Each later array is read with its own offset, for
    /// example imgTypes[i] with i + 6, so the order of each array must follow the ListFilter order.
    /// </summary>
    public UISprite[] imgRares;
    
    [Header("----- タイプ関連 -----")]
    public GameObject typesGroup;
    public UISprite[] imgTypes;

    [Header("----- 属性関連 -----")]
    public GameObject elementsGroup;
    public UISprite[] imgElements;

    [Header("----- 種族関連 -----")]
    public GameObject broodsGroup;
    public UISprite[] imgBroods;

    [Header("----- 属性耐性関連 -----")]
    public GameObject resistElesGroup;
    public UISprite[] imgResistEles;

    [Header("----- 状態異常耐性関連 -----")]
    public GameObject resistsGroup;
    public UISprite[] imgResists;
    
    [Header("----- 覚醒関連 -----")]
    public GameObject trustsGroup;
    public UISprite[] imgTrusts;

    [Header("----- 装備関連 -----")]
    public GameObject equipsGroup;
    public UISprite[] imgEquips;

    [Header("----- スキル装備枠関連 -----")]
    public GameObject skillEquipsGroup;
    public UISprite[] imgSkillEquips;

    [Header("----- アイテムタイプ関連 -----")]
    public GameObject itemTypesGroup;
    public UISprite[] imgItemTypes;

    [Header("----- 素材タイプ関連 -----")]
    public GameObject materialTypesGroup;
    public UISprite[] imgMaterialTypes;
    
    [Header("----- スキルタイプ関連 -----")]
    public GameObject skillTypesGroup;
    public UISprite[] imgSkillTypes;

    /// <summary>
    /// Receives the dialog's own filterData object, not a copy, when OK is pressed.
    /// </summary>
    public Action<ListFilterData> callback;
    public Action callbackCancel;

    /// <summary>
    /// Guards the reset, select-all, OK and cancel handlers. OK and cancel leave it true, so once
    /// the dialog starts closing those buttons are ignored. The per-group toggle handlers do not
    /// read it.
    /// </summary>
    private bool isBtn = false;
    /// <summary>
    /// Flags as they were when Set was called; the reset button copies them back into filterData.
    /// </summary>
    private ListFilterData oldFilter = new ListFilterData();
    /// <summary>
    /// Working flags changed by the toggles and handed to callback on OK.
    /// </summary>
    private ListFilterData filterData = new ListFilterData();

    #endregion

    //----------------------------------------------------------------------
    #region メソッド
    //----------------------------------------------------------------------

    void Start() {
        
    }
    void Update() {
        
    }

    // 設定
    public void Set( ListFilterData _data, FilterType _type ) {

        // Fresh instances are made on every Set, so the dialog's flags live in its own objects
        // rather than in _data or in leftovers from an earlier call.
        oldFilter = new ListFilterData();
        filterData = new ListFilterData();
        oldFilter.CopyAllFlag( _data );
        filterData.CopyAllFlag( _data );
        // Sprites are painted for every group, including groups that ChangeView then hides.
        SetFilterView();
        
        ChangeView(_type);

        // The scroll view stays hidden while the dialog grows and is re-enabled only in the
        // tween's finish handler.
        scrollView.gameObject.SetActive( false );

        // Starting from a y scale of 0, the tween grows the dialog to full size over 0.1 seconds.
        dialogObj.transform.localScale = new Vector3(1.0f,0f,1.0f);
		TweenScale ts = TweenScale.Begin( dialogObj, 0.1f, Vector3.one );
        // EventDelegate.Set replaces any existing finish handlers on the tween with this one.
        EventDelegate.Set(ts.onFinished, ()=>{ 
            
            Destroy(ts);
            scrollView.gameObject.SetActive( true );
            // Re-enabling the view and resetting its position happen one frame apart, through the
            // coroutine.
            StartCoroutine( IE_WaitToSetScrollView() );
            
        });

    }

    /// <summary>
    /// Waits one frame after the scroll view is re-activated. It then keeps the table inside the
    /// panel and returns the scroll view to its start position, repeating what ChangeView did while
    /// the view was inactive.
    /// </summary>
    IEnumerator IE_WaitToSetScrollView() {
        
        yield return null;

        table.keepWithinPanel = true;
        scrollView.ResetPosition();
    }

    // 表示切り替え
    void ChangeView( FilterType _type ) {

        // Each case sets all twelve groups explicitly, so the result does not depend on what an
        // earlier Set left visible; an unlisted value changes none of them.
        switch ( _type ) {
            case FilterType.FilterUnit :

                rareGroup.SetActive(true);
                typesGroup.SetActive(true);
                elementsGroup.SetActive(true);
                broodsGroup.SetActive(true);
                resistElesGroup.SetActive(true);
                resistsGroup.SetActive(true);
                trustsGroup.SetActive(true);
                equipsGroup.SetActive(true);
                skillEquipsGroup.SetActive(true);
                itemTypesGroup.SetActive(false);
                skillTypesGroup.SetActive(false);
                materialTypesGroup.SetActive(false);
                
                break;

            case FilterType.FilterAcce :

                rareGroup.SetActive(true);
                typesGroup.SetActive(false);
                elementsGroup.SetActive(false);
                broodsGroup.SetActive(false);
                resistElesGroup.SetActive(true);
                resistsGroup.SetActive(true);
                trustsGroup.SetActive(true);
                equipsGroup.SetActive(false);
                skillEquipsGroup.SetActive(false);
                itemTypesGroup.SetActive(false);
                skillTypesGroup.SetActive(false);
                materialTypesGroup.SetActive(false);

                break;
            
            case FilterType.FilterItem :

                rareGroup.SetActive(true);
                typesGroup.SetActive(false);
                elementsGroup.SetActive(false);
                broodsGroup.SetActive(false);
                resistElesGroup.SetActive(false);
                resistsGroup.SetActive(false);
                trustsGroup.SetActive(false);
                equipsGroup.SetActive(false);
                skillEquipsGroup.SetActive(false);
                itemTypesGroup.SetActive(true);
                skillTypesGroup.SetActive(false);
                materialTypesGroup.SetActive(false);

                break;

            case FilterType.FilterMaterial :

                rareGroup.SetActive(true);
                typesGroup.SetActive(false);
                elementsGroup.SetActive(false);
                broodsGroup.SetActive(false);
                resistElesGroup.SetActive(false);
                resistsGroup.SetActive(false);
                trustsGroup.SetActive(false);
                equipsGroup.SetActive(false);
                skillEquipsGroup.SetActive(false);
                itemTypesGroup.SetActive(false);
                skillTypesGroup.SetActive(false);
                materialTypesGroup.SetActive(true);

                break;

            case FilterType.FilterSkill :

                rareGroup.SetActive(true);
                typesGroup.SetActive(false);
                elementsGroup.SetActive(true);
                broodsGroup.SetActive(false);
                resistElesGroup.SetActive(false);
                resistsGroup.SetActive(false);
                trustsGroup.SetActive(false);
                equipsGroup.SetActive(false);
                skillEquipsGroup.SetActive(false);
                itemTypesGroup.SetActive(false);
                skillTypesGroup.SetActive(true);
                materialTypesGroup.SetActive(false);

                break;

            // The library variants match FilterUnit and FilterAcce except that they hide the trust
            // group, and for units also the equip and skill-equip groups.
            case FilterType.FilterLibraryUnit :

                rareGroup.SetActive(true);
                typesGroup.SetActive(true);
                elementsGroup.SetActive(true);
                broodsGroup.SetActive(true);
                resistElesGroup.SetActive(true);
                resistsGroup.SetActive(true);
                trustsGroup.SetActive(false);
                equipsGroup.SetActive(false);
                skillEquipsGroup.SetActive(false);
                itemTypesGroup.SetActive(false);
                skillTypesGroup.SetActive(false);
                materialTypesGroup.SetActive(false);
                
                break;

            case FilterType.FilterLibraryAcce :

                rareGroup.SetActive(true);
                typesGroup.SetActive(false);
                elementsGroup.SetActive(false);
                broodsGroup.SetActive(false);
                resistElesGroup.SetActive(true);
                resistsGroup.SetActive(true);
                trustsGroup.SetActive(false);
                equipsGroup.SetActive(false);
                skillEquipsGroup.SetActive(false);
                itemTypesGroup.SetActive(false);
                skillTypesGroup.SetActive(false);
                materialTypesGroup.SetActive(false);

                break;
        }

        // Runs for every type value, after the visibility changes, so the table and scroll view
        // are laid out for the new set of groups.
        table.keepWithinPanel = true;
        scrollView.ResetPosition();
    }

    // ボタンの設定
    void SetFilterView() {
        // Every loop skips empty array slots, so a group may leave gaps without throwing. Each
        // other slot gets the yellow sprite when its flag is set and the green one otherwise.
        for ( int i = 0; i < imgRares.Length; i++ ) {
            if ( imgRares[i] == null ) {
                continue;
            }
            imgRares[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)i ) );
        }
        for ( int i = 0; i < imgTypes.Length; i++ ) {
            if ( imgTypes[i] == null ) {
                continue;
            }
            // Offset 6 must equal the one in OnFilterWithType; for example, imgTypes[1] reads
            // ListFilter 7.
            imgTypes[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 6) ) );
        }
        for ( int i = 0; i < imgElements.Length; i++ ) {
            if ( imgElements[i] == null ) {
                continue;
            }
            imgElements[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 9) ) );
        }
        for ( int i = 0; i < imgBroods.Length; i++ ) {
            if ( imgBroods[i] == null ) {
                continue;
            }
            imgBroods[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 15) ) );
        }
        for ( int i = 0; i < imgResistEles.Length; i++ ) {
            if ( imgResistEles[i] == null ) {
                continue;
            }
            imgResistEles[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 23) ) );
        }
        for ( int i = 0; i < imgResists.Length; i++ ) {
            if ( imgResists[i] == null ) {
                continue;
            }
            imgResists[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 29) ) );
        }
        for ( int i = 0; i < imgTrusts.Length; i++ ) {
            if ( imgTrusts[i] == null ) {
                continue;
            }
            // Trust sprites read from 39 and equip sprites from 41, so only two trust slots fit
            // before the equip range begins.
            imgTrusts[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 39) ) );
        }
        for ( int i = 0; i < imgEquips.Length; i++ ) {
            if ( imgEquips[i] == null ) {
                continue;
            }
            imgEquips[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 41) ) );
        }
        for ( int i = 0; i < imgSkillEquips.Length; i++ ) {
            if ( imgSkillEquips[i] == null ) {
                continue;
            }
            imgSkillEquips[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 43) ) );
        }

        for ( int i = 0; i < imgItemTypes.Length; i++ ) {
            if ( imgItemTypes[i] == null ) {
                continue;
            }
            imgItemTypes[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 47) ) );
        }

        for ( int i = 0; i < imgMaterialTypes.Length; i++ ) {
            if ( imgMaterialTypes[i] == null ) {
                continue;
            }
            // An array longer than the gap to the next offset would read the next group's flags.
            // For example, a sixth material sprite would read 56, the first skill-type value.
            imgMaterialTypes[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 51) ) );
        }

        for ( int i = 0; i < imgSkillTypes.Length; i++ ) {
            if ( imgSkillTypes[i] == null ) {
                continue;
            }
            imgSkillTypes[i].spriteName = GetBtnPath( filterData.IsFlag( (ListFilter)(i + 56) ) );
        }
    }

    // 終了
    void End() {
        // Shrinks the y scale to 0 over 0.1 seconds, then destroys this component's GameObject.
        // Callbacks are invoked by the button handlers before this, not here.
        TweenScale ts = TweenScale.Begin( dialogObj, 0.1f, new Vector3(1.0f,0f,1.0f) );
        EventDelegate.Set(ts.onFinished, ()=>{ 
            Destroy(gameObject) ;
        });

    }

    // BtnLevelInfoから選択
    public void OnFilterWithRare( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        // levelNo is both the ListFilter value and the index into imgRares, so a button's levelNo
        // must be its position in the array. Otherwise the wrong sprite changes or an
        // IndexOutOfRangeException is thrown.
        ListFilter flag = (ListFilter)info.levelNo;

        // nextFlag is the inverse of the current state. The same value is stored by SetFlag and
        // picks the sprite, so the data and the image stay in step.
        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgRares[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithType( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        // Example: levelNo 2 toggles ListFilter 8 and repaints imgTypes[2].
        ListFilter flag = (ListFilter)(info.levelNo + 6);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgTypes[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithElement( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        // Offset 9 matches SetFilterView's element loop; levelNo 0 toggles ListFilter 9.
        ListFilter flag = (ListFilter)(info.levelNo + 9);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgElements[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithBrood( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        // Offset 15 matches the brood loop; levelNo 3 toggles ListFilter 18.
        ListFilter flag = (ListFilter)(info.levelNo + 15);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgBroods[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithResistEle( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        // Offset 23 matches the element-resistance loop in SetFilterView.
        ListFilter flag = (ListFilter)(info.levelNo + 23);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgResistEles[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithResist( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        ListFilter flag = (ListFilter)(info.levelNo + 29);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgResists[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithTrust( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        // Offset 39 matches the trust loop; levelNo 1 toggles ListFilter 40.
        ListFilter flag = (ListFilter)(info.levelNo + 39);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgTrusts[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithEquip( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        ListFilter flag = (ListFilter)(info.levelNo + 41);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgEquips[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithSkillEquip( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        // Offset 43 matches the skill-equip loop in SetFilterView.
        ListFilter flag = (ListFilter)(info.levelNo + 43);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgSkillEquips[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }

    public void OnFilterWithItemType( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        // Offset 47 matches the item-type loop in SetFilterView.
        ListFilter flag = (ListFilter)(info.levelNo + 47);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgItemTypes[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithMaterialType( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        ListFilter flag = (ListFilter)(info.levelNo + 51);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgMaterialTypes[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    public void OnFilterWithSkillType( BtnLevelInfo info ) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        // Offset 56 is the highest offset in this class; levelNo 0 toggles ListFilter 56.
        ListFilter flag = (ListFilter)(info.levelNo + 56);

        bool nextFlag = (filterData.IsFlag( flag ) == false);
        
        filterData.SetFlag( flag, nextFlag );

        // Imageの設定
        UISprite img = imgSkillTypes[info.levelNo];
        img.spriteName = GetBtnPath( nextFlag );
    }
    
    // リセット
    public void OnFilterResetButton() {
        
        // Reset restores the flags saved by Set, not an empty filter, and then repaints every
        // button.
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        filterData.CopyAllFlag( oldFilter );
        SetFilterView();

        isBtn = false;
    }
    
    // 全ての項目を選択 
    public void OnAllSelectResetButton() {
        
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        // ResetAllFlag decides the resulting flags, and SetFilterView then repaints every button
        // from them.
        filterData.ResetAllFlag();
        SetFilterView();

        isBtn = false;
    }
    
    //// ＯＫ
    public void OnOkButton() {
        // Once set here, isBtn is never cleared, so a second OK or cancel during the closing tween
        // does nothing.
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        if ( callback != null ) {
            // The dialog's own filterData object is passed, and the caller keeps that reference
            // after the dialog is destroyed.
            callback( filterData );
        }

        End();
    }
    
    //// Backボタン
    public void OnCancelButton() {
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;

        // callbackCancel receives no data; oldFilter and filterData are simply dropped with the
        // dialog.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_back" );

        if ( callbackCancel != null ) {
            callbackCancel();
        }

        End();
    }

    /// <summary>
    /// Maps a flag to a button sprite name: set flags get the yellow sprite and clear flags the
    /// green one.
    /// </summary>
    private string GetBtnPath( bool flag ) {
        return (flag ? "common_yellow_btn_light" : "common_green_btn_lignt");
    }

    #endregion
}

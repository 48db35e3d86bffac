/*
 * Shows a sort dialog in which one button per sort type and a pair of order buttons pick a sort
 * field and a direction. Set copies the caller's sortType and orderType into sortData and oldData
 * and paints every button. ChangeView then hides the buttons the AllSortType does not use, and an
 * opening scale tween plays. A button's position in btns equals the SortType value it selects. OK
 * passes sortData to callback, cancel calls callbackCancel, and both shrink and destroy the
 * dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
////////////////////////////////////////////////////////////////////////////////

public class AllSortDialog : MonoBehaviour {

    //----------------------------------------------------------------------
    #region 変数
    //----------------------------------------------------------------------

    public enum AllSortType {
        SortUnit,
        SortAcce,
        SortItem,
        SortMaterial,
        SortSkill,
        SortLibraryUnit,
        SortLibraryAcce,
        SortFriend
    }

    public GameObject dialogObj;
    public UIScrollView scrollView;
    public UITable table;
    /// <summary>
    /// Indexed by SortType value. ChangeView reads indices 0 to 15 directly, so the list needs at
    /// least 16 entries.
    /// </summary>
    public List<GameObject> btns;
    public UISprite imgBtnAscending;
    public UISprite imgBtnDescending;

    public Action<ListSortData> callback;
    public Action callbackCancel;
    
    private bool isBtn = false;
    /// <summary>
    /// The selection that OK hands to callback.
    /// </summary>
    private ListSortData sortData; // 選択したソートの情報
    /// <summary>
    /// After the first change of selection, this holds the last highlighted sort type rather than
    /// the starting one. SelectSort uses it to turn the previous button back to green.
    /// </summary>
    private ListSortData oldData; // 元々のソートの情報

    #endregion

    //----------------------------------------------------------------------
    #region メソッド
    //----------------------------------------------------------------------

    void Start() {
        
    }

    void Update() {
        
    }

    // 設定
    public void Set( ListSortData _data, AllSortType _type ) {

        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;

        sortData = new ListSortData();
        // Only the two fields are copied, so sortData and oldData are separate objects from _data
        // and from each other.
        sortData.sortType = _data.sortType;
        sortData.orderType = _data.orderType;

        oldData = new ListSortData();
        oldData.sortType = _data.sortType;
        oldData.orderType = _data.orderType;
        
        SetSortView();
        
        ChangeView(_type);
        

        scrollView.gameObject.SetActive( false );

        dialogObj.transform.localScale = new Vector3(1.0f,0f,1.0f);
		TweenScale ts = TweenScale.Begin( dialogObj, 0.1f, Vector3.one );
        EventDelegate.Set(ts.onFinished, ()=>{ 
            
            // TableのkeepWithinPanelを有効にし、リストリセット
            scrollView.gameObject.SetActive( true );
            // Performs the same deferred one-frame reset as the coroutine below; the opening tween
            // component is left on dialogObj.
            StartCoroutine( IE_WaitToSetScrollView() );

        });
    }

    IEnumerator IE_WaitToSetScrollView() {
        
        yield return null;

        table.keepWithinPanel = true;
        scrollView.ResetPosition();
    }

    // 表示切り替え
    void ChangeView( AllSortType _type ) {

        // Each case starts from all buttons on or all off and then overrides single indices. For
        // example, SortItem shows only buttons 0, 2 and 11, and SortFriend shows only 12, 13 and
        // 14.
        switch ( _type ) {
            case AllSortType.SortUnit :
                // 全オンにしておいて、不要な分だけオフにする
                for ( int i = 0; i < btns.Count; i++ ) {
                    btns[i].SetActive( true );
                }
                btns[12].SetActive( false );
                btns[13].SetActive( false );
                btns[14].SetActive( false );
                // Button 15 is shown only for SortUnit and SortLibraryUnit.
                btns[15].SetActive( true );

                break;

            case AllSortType.SortAcce :

                for ( int i = 0; i < btns.Count; i++ ) {
                    btns[i].SetActive( true );
                }
                btns[12].SetActive( false );
                btns[13].SetActive( false );
                btns[14].SetActive( false );
                btns[15].SetActive( false );
                
                break;
            
            case AllSortType.SortItem :
            case AllSortType.SortMaterial :
            case AllSortType.SortSkill :

                for ( int i = 0; i < btns.Count; i++ ) {
                    btns[i].SetActive( false );
                }
                btns[0].SetActive( true );
                btns[2].SetActive( true );
                btns[11].SetActive( true );
                btns[15].SetActive( false );
                
                break;
            case AllSortType.SortLibraryUnit :
                // 全オンにしておいて、不要な分だけオフにする
                for ( int i = 0; i < btns.Count; i++ ) {
                    btns[i].SetActive( true );
                }
                // Library lists also hide buttons 1, 9 and 10.
                btns[1].SetActive( false );
                btns[9].SetActive( false );
                btns[10].SetActive( false );
                btns[12].SetActive( false );
                btns[13].SetActive( false );
                btns[14].SetActive( false );
                btns[15].SetActive( true );
                
                break;
            case AllSortType.SortLibraryAcce :
                for ( int i = 0; i < btns.Count; i++ ) {
                    btns[i].SetActive( true );
                }
                btns[1].SetActive( false );
                btns[9].SetActive( false );
                btns[10].SetActive( false );
                btns[12].SetActive( false );
                btns[13].SetActive( false );
                btns[14].SetActive( false );
                btns[15].SetActive( false );
                
                break;
            case AllSortType.SortFriend :

                for ( int i = 0; i < btns.Count; i++ ) {
                    btns[i].SetActive( false );
                }

                btns[12].SetActive( true );
                btns[13].SetActive( true );
                btns[14].SetActive( true );
                btns[15].SetActive( false );

                break;
        }

        table.keepWithinPanel = true;
        scrollView.ResetPosition();
    }
    
    private void SetSortView() {
        
        for ( int i = 0; i < btns.Count; i++ ) {
            SetSortBtn( i );
        }
        SetOrderBtn();
    }

    // ソートボタンのアクティブをセットする
    private void SetSortBtn( int _index ) {
        
        // A button is highlighted when its index equals sortType cast to int.
        bool flag = ( _index == ( (int)sortData.sortType ) );

        UIButton btn = btns[_index].GetComponent<UIButton>();
        UISprite img = btns[_index].GetComponentInChildren<UISprite>();
        
        img.spriteName = GetBtnPath( flag );
        // normalSprite is set too, so the UIButton shows the same sprite when it returns to its
        // normal state.
        btn.normalSprite = img.spriteName;
    }

    // オーダーボタンのアクティブをセットする
    private void SetOrderBtn() {
        
        // Exactly one order button is highlighted: the ascending one when orderType is Ascending,
        // and the descending one for any other value.
        bool flag = ( sortData.orderType == SortOrderType.Ascending );

        imgBtnAscending.spriteName = GetBtnPath( flag );
        imgBtnAscending.GetComponentInParent<UIButton>().normalSprite = imgBtnAscending.spriteName;
        imgBtnDescending.spriteName = GetBtnPath( ( flag == false ) );
        imgBtnDescending.GetComponentInParent<UIButton>().normalSprite = imgBtnDescending.spriteName;
    }

    private string GetBtnPath( bool flag ) {
        return (flag ? "common_yellow_btn_light" : "common_green_btn_lignt");
    }

    // 終了
    private void End() {
        TweenScale ts = TweenScale.Begin( dialogObj, 0.1f, new Vector3(1.0f,0f,1.0f) );
        EventDelegate.Set(ts.onFinished, ()=>{ 
            Destroy(gameObject) ;
        });
    }

    private void SelectSort( int _index ) {
        
        // Reselecting the current type does nothing.
        if ( sortData.sortType == (SortType)_index ) {
            return;
        }

        sortData.sortType = (SortType)_index;
        SetSortBtn( _index );
        // Only two buttons are repainted: the new one and the one recorded in oldData. Example:
        // with sortType 3, pressing 5 turns button 5 yellow and button 3 green, and
        // oldData.sortType becomes 5.
        SetSortBtn( (int)( oldData.sortType ) );
        oldData.sortType = sortData.sortType;
    }
    private void SelectOrder( int _index ) {
        
        if ( sortData.orderType == (SortOrderType)_index ) {
            return;
        }

        sortData.orderType = (SortOrderType)_index;
        
        SetOrderBtn();
    }

    //--------------------------------------------------
    #region ボタン

    public void OnButton( BtnLevelInfo _info ) {
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        // levelNo is the button's SortType value and must match its index in btns.
        int num = _info.levelNo;	// 選択したオブジェクトのLevel
        
        SelectSort( num );

        // Cleared again because nothing here is asynchronous; only OK and cancel leave isBtn set.
        isBtn = false;
                
    }
    public void OnBtnAscending() {
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        // Passes 0 cast to SortOrderType; SetOrderBtn highlights the ascending button only if that
        // value equals Ascending.
        SelectOrder( 0 );

        isBtn = false;
                
    }
    public void OnBtnDescending() {
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );

        SelectOrder( 1 );

        isBtn = false;
                
    }
    public void OnBtnOk() {
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
        
        if ( callback != null ) {
            // sortData itself is passed, not a copy.
            callback( sortData );
        }

        End();
    }
    public void OnBtnCancel() {
        if ( isBtn ) {
            return;
        }
        
        isBtn = true;
                
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_back" );

        if ( callbackCancel != null ) {
            callbackCancel();
        }

        End();
    }

    #endregion

    #endregion
}

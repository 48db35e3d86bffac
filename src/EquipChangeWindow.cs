/*
 * Compares the accessory a unit has equipped in the current mode's slot with a candidate
 * accessory. For each accessory it shows stats and rarity stars, then shows signed per-stat
 * differences. Set fills everything, stores the two callbacks and slides the panel in. OK passes
 * the candidate to the OK callback without closing the panel. Close runs the close callback,
 * slides the panel back and stops the arrow animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquipChangeWindow : MonoBehaviour
{
    [Header( "----- 現在の装備 -----" )]
    public UISprite imgNowAcce;
    public UILabel lblNowAcceName;
    public GameObject lvGroup;
    public UILabel lblNowLv;
    public UILabel lblNowHp;
    public UILabel lblNowSp;
    public UILabel lblNowPow;
    public UILabel lblNowDef;
    public UILabel lblNowInt;
    public UILabel lblNowSpd;
    [Header( "----- 変更予定の装備 -----" )]
    public UISprite imgNewAcce;
    public UILabel lblNewAcceName;
    public UILabel lblNewLv;
    public UILabel lblNewHp;
    public UILabel lblNewSp;
    public UILabel lblNewPow;
    public UILabel lblNewDef;
    public UILabel lblNewInt;
    public UILabel lblNewSpd;
    [Header( "----- 変更予定の装備 増減値 -----" )]
    public UISprite[] imgStUpList;
    public UILabel[] lblChangeParamList;
    [Header( "----- 各レア -----" )]
    public UIGrid nowRareGrid;
    public List<GameObject> nowRares;
    public UIGrid newRareGrid;
    public List<GameObject> newRares;
    public TweenPosition tp;
    public Animation arrowRightAnim;
    private Action<AccessoryData> okCallback;
    private Action closeCallback;
    private AccessoryData newAcce;
    public GameObject blockCurtain;

    //----------------------------------------------------------------------------
    void Start()
    {
    
    }
    
    //----------------------------------------------------------------------------
    void Update()
    {
    
    }
    
    //----------------------------------------------------------------------------
    public void Set( UnitData _unitData, AccessoryData _data, Action<AccessoryData> _okCb, Action _closeCb )
    {
        var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        // Looks up the arena slot or the normal slot depending on the scene. A null result is
        // handled below as an empty slot.
        var acceData = gdm.userAccessory.GetAccessoryData( gdm.isArenaScene ? _unitData.equipArenaAcceUniqueId : _unitData.equipAcceUniqueId );
        newAcce = _data;

        // 現在装備しているやつ
        if( acceData != null )
        {
            imgNowAcce.atlas = gdm.acceListAtlas;
            imgNowAcce.spriteName = "mg_" + acceData.accessoryId.ToString("D3");
            lblNowAcceName.text = acceData.name;
            lvGroup.SetActive( true );
            lblNowLv.text = acceData.lv.ToString();
            lblNowHp.text = acceData.Hp.ToString();
            lblNowSp.text = acceData.Sp.ToString();
            lblNowPow.text = acceData.Power.ToString();
            lblNowDef.text = acceData.Defence.ToString();
            lblNowInt.text = acceData.Intelligence.ToString();
            lblNowSpd.text = acceData.Speed.ToString();

            // レア
            for( int i = 0; i < acceData.rare; i++ )
            {
                nowRares[i].SetActive( true );
            }
            for( int i = acceData.rare; i < nowRares.Count; i++ )
            {
                nowRares[i].SetActive( false );
            }
            nowRareGrid.repositionNow = true;
        }
        else
        {
            // The empty branch clears the sprite and hides the level and stats group.
            imgNowAcce.spriteName = string.Empty;
            lvGroup.SetActive( false );

            // レア
            foreach( var rare in nowRares )
            {
                rare.SetActive( false );
            }
            nowRareGrid.repositionNow = true;
        }

        // 次に装備するやつ
        imgNewAcce.atlas = gdm.acceListAtlas;
        imgNewAcce.spriteName = "mg_" + newAcce.accessoryId.ToString("D3");
        lblNewAcceName.text = newAcce.name;
        lblNewLv.text = newAcce.lv.ToString();
        lblNewHp.text = newAcce.Hp.ToString();
        lblNewSp.text = newAcce.Sp.ToString();
        lblNewPow.text = newAcce.Power.ToString();
        lblNewDef.text = newAcce.Defence.ToString();
        lblNewInt.text = newAcce.Intelligence.ToString();
        lblNewSpd.text = newAcce.Speed.ToString();

        // レア
        for( int i = 0; i < newAcce.rare; i++ )
        {
            newRares[i].SetActive( true );
        }
        for( int i = newAcce.rare; i < newRares.Count; i++ )
        {
            newRares[i].SetActive( false );
        }
        newRareGrid.repositionNow = true;

        // 各ステータス
        int hpUp = acceData != null ? newAcce.Hp - acceData.Hp : newAcce.Hp;
        ChangeParameter( 0, hpUp );
        int spUp = acceData != null ? newAcce.Sp - acceData.Sp : newAcce.Sp;
        ChangeParameter( 1, spUp );
        int atkUp = acceData != null ? newAcce.Power - acceData.Power : newAcce.Power;
        ChangeParameter( 2, atkUp );
        int defUp = acceData != null ? newAcce.Defence - acceData.Defence : newAcce.Defence;
        ChangeParameter( 3, defUp );
        int intUp = acceData != null ? newAcce.Intelligence - acceData.Intelligence : newAcce.Intelligence;
        ChangeParameter( 4, intUp );
        int speedUp = acceData != null ? newAcce.Speed - acceData.Speed : newAcce.Speed;
        ChangeParameter( 5, speedUp );

        okCallback = _okCb;
        closeCallback = _closeCb;

        tp.PlayForward();
        arrowRightAnim.Play();
    }

    //----------------------------------------------------------------------------
    private void ChangeParameter( int type, int change )
    {
        var imgUp = imgStUpList[type];
        var lblUp = lblChangeParamList[type];
        if( change == 0 )
        {
            imgUp.gameObject.SetActive( false );
            lblUp.gameObject.SetActive( false );
        }
        else
        {
            imgUp.gameObject.SetActive( true );
            lblUp.gameObject.SetActive( true );
            var color = change > 0 ? Color.green : Color.red;
            imgUp.color = color;
            lblUp.color = color;
            string sign = change > 0 ? "+" + change : change.ToString();
            lblUp.text = sign;
            float angle = change > 0 ? 0 : 180;
            imgUp.transform.localRotation = Quaternion.Euler( 0, 0, angle );
        }
    }

    //----------------------------------------------------------------------------
    public void OnOkButton()
    {
        var soundMgr = SingletonMonoBehaviour<SoundManager>.Instance;
        soundMgr.PlaySE( "button_nomal" );

        if( okCallback != null )
        {
            okCallback( newAcce );
        }
    }
    
    //----------------------------------------------------------------------------
    public void OnCloseButton()
    {
        var soundMgr = SingletonMonoBehaviour<SoundManager>.Instance;
        soundMgr.PlaySE( "button_back" );

        if( closeCallback != null )
        {
            closeCallback();
        }

        tp.PlayReverse();
        arrowRightAnim.Stop();
    }
}

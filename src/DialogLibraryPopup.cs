/*
 * Shows a popup for one reward entry. Set builds a RewardItemData from a type, an id and a count
 * and fills the name and description. It then chooses which image to show, and from which atlas,
 * by the item type, along with a row of rarity stars. Start opens the popup through the base class
 * and routes outFrameMethod to OnOkButton, so that path and the OK button run the same code.
 * OnOkButton plays a sound, runs the optional callback and calls End.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

////////////////////////////////////////////////////////////////////////////////

public class DialogLibraryPopup : DialogCommon {

    //----------------------------------------------------------------------
    #region 変数
    //----------------------------------------------------------------------

    public UISprite imgItem;
    public UISprite imgSkill;
    public UISprite imgOther;
    public UISprite imgRecipeBg;
    public UILabel lblName;
    public UILabel lblDescription;
    public UILabel lblItemInfo;
    public GameObject starsGroup;
    public List<GameObject> stars;
    public UIGrid starGrid;
    public Action callback;

    #endregion

    //----------------------------------------------------------------------
    #region メソッド
    //----------------------------------------------------------------------

    void Start() {
		Open(()=>{});
        
        // outFrameMethod gets the same handler as the OK button.
        outFrameMethod = OnOkButton;

    }
    
    // 設定
    public void Set( int type, int id, System.Action _callback = null, int count = 0 ) {
        
        callback = _callback;

        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;

        // 報酬アイテムデータ作成
        RewardItemData data = new RewardItemData();
        data.Set( type, id, count );

        lblName.text = data.name;
        lblDescription.text = data.short_desc;

        // Types 10 and 11 use the skill atlas and image and hide the other two images.
        if ( data.item_type == 10 || data.item_type == 11 ) {
            imgSkill.gameObject.SetActive(true);
            imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
            imgSkill.spriteName = data.file_name;
            imgItem.gameObject.SetActive(false);
            imgOther.gameObject.SetActive(false);

            SetStars( data.rare );
        } else if ( data.item_type == 12 ) { // ゼニーorゴールド

            // SetStars is not called in this branch, so starsGroup keeps whatever state it already
            // had. The description becomes the count; for example, an item_count of 500 gives
            // x500.
            imgSkill.gameObject.SetActive(false);
            imgItem.gameObject.SetActive(false);
            imgOther.gameObject.SetActive(true);
            
            // Only item_id 2 picks the zeny sprite; every other id falls through to gold.
            if ( data.item_id == 2 ) { // 1 -> ゴールド 2 -> ゼニー
                imgOther.spriteName = "zeny";
            } else {
                imgOther.spriteName = "gold";
            }

            lblDescription.text = "x" + data.item_count.ToString();
            lblDescription.fontSize = 30;
        } else { // 通常アイテム
            
            imgItem.gameObject.SetActive(true);

            
            // キャラ画像
            if ( data.item_type == 1 ) {
                imgItem.atlas = imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
                // Character images are named by the id argument itself rather than by
                // data.file_name.
                imgItem.spriteName = id.ToString();

                SetStars( data.rare );

            } else if ( data.item_type == 2 ) { // アクセサリ画像

                imgItem.atlas = imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
                imgItem.spriteName = data.file_name;

                SetStars( data.rare );

            } else if ( data.item_type == 14 ) { // 調合レシピ

                // The recipe background is shown first and is hidden again for skill recipes.
                imgRecipeBg.gameObject.SetActive(true);

                imgSkill.gameObject.SetActive(false);
                imgOther.gameObject.SetActive(false);

                // 調合レシピのマスタ取得
                MasterPreparationRecipe.Param param_recipe = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPreparationRecipe( data.item_id );

                // If the recipe master has no entry, imgItem keeps whatever atlas and sprite it
                // already had, and the description stays short_desc.
                if ( param_recipe != null ) {

                    Debug.Log("RecipeMaster");

                    if ( param_recipe.item_type == 2 ) { // アクセサリ
                        imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
                        imgItem.spriteName = data.file_name;
                    } else if ( param_recipe.item_type == 10 ) { // スキル

                        imgSkill.gameObject.SetActive(true);
                        imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
                        imgSkill.spriteName = data.file_name;

                        imgItem.gameObject.SetActive(false);
                        imgOther.gameObject.SetActive(false);

                        imgRecipeBg.gameObject.SetActive(false);

                    } else if ( param_recipe.item_type == 11 ) { // スキル

                        imgSkill.gameObject.SetActive(true);
                        imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
                        imgSkill.spriteName = data.file_name;

                        imgItem.gameObject.SetActive(false);
                        imgOther.gameObject.SetActive(false);

                        imgRecipeBg.gameObject.SetActive(false);

                    } else {
                        imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
                        imgItem.spriteName = data.file_name;
                    }

                    // 調合レシピ説明がマスタにある
                    lblDescription.text = param_recipe.description;
                }

                // Stars are set whether or not the recipe was found.
                SetStars( data.rare );

            } else { // その他素材
                imgItem.atlas = imgItem.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
                imgItem.spriteName = data.file_name;

                SetStars( data.rare );
            }
        }

        
    }

    // 星リストの設定
    void SetStars( int rare ) {
        
        starsGroup.SetActive(true);

        // rare must be between 0 and stars.Count: a larger value throws in the first loop and a
        // negative one in the second. Example: rare 3 with five stars shows stars 0 to 2 and hides
        // 3 and 4.
        for ( int i = 0; i < rare; i++ ) {
            stars[i].SetActive(true);
        }
        for ( int i = rare; i < stars.Count; i++ ) {
            stars[i].SetActive(false);
        }

        // Asks the grid to lay out its children again so that the visible stars close up.
        starGrid.repositionNow = true;
    }

    // OKボタンを押した
    public void OnOkButton() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "button_nomal" );

        if ( callback != null ) {
            callback();
        }

        // The callback has already run before End is called.
        End();
    }

    #endregion
}

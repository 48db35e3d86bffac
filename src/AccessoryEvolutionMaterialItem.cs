/*
 * Fills one evolution-material slot with an icon, a name, the owned count and the required count,
 * tinted by whether enough are owned. When item_type is 2 the material is an accessory: its
 * texture comes from an asset bundle and only unequipped copies are counted. Any other type is
 * looked up in the item box and drawn as an atlas sprite. hasCnt is reset on every Set.
 */
using UnityEngine;

public class AccessoryEvolutionMaterialItem : MonoBehaviour
{
    public GameObject materialGroup;
    public GameObject emptyGroup;
    public UISprite imgBase;
    public UISprite imgBaseLight;
    public UISprite imgMaterial;
    public UITexture texMaterial;
    public UILabel lblName;
    public UILabel lblPosiNum;
    public UILabel lblNeedNum;
    /// <summary>
    /// Stays 0 when the item box has no entry for the material.
    /// </summary>
    public int hasCnt = 0; //所持数

    private string[] baseImages = { "item_select_base_0", "item_select_base_1", "item_select_base_2" };
    private string[] lightImages = { "item_select_light_0", "item_select_light_1", "item_select_light_2" };

    //-----------------------------------------------------------
    void Start()
    {
        // The material sprite draws from the shared item atlas held by GameDataManager.
        imgMaterial.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
    }

    //-----------------------------------------------------------
    void Update()
    {

    }

    //-----------------------------------------------------------
    public void Set( MasterEvolutionAccessoryMaterialMap.Param _material )
    {
        var gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
        materialGroup.SetActive( true );
        emptyGroup.SetActive( false );
        hasCnt = 0;

        // 進化素材は魔具
        if( _material.item_type == 2 )
        {
            var mData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessory( _material.item_id );

            // 魔具テクスチャ
            var path = "Images/Accessory/mg_" + _material.item_id.ToString( "D3" );
            string name = "mg_" + mData.accessory_id.ToString( "D3" );
            texMaterial.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>( path, name );
            imgMaterial.gameObject.SetActive( false );
            texMaterial.gameObject.SetActive( true );
            
            // 名前
            lblName.text = mData.name;
            
            // 在庫
            hasCnt = gdm.userAccessory.GetCountNonEquip( _material.item_id );
            
            // 素材の在庫が足りているか
            if( _material.item_count > hasCnt )
            {
                // A light red built from 255, 92, 92 out of 255; the icon is also greyed out.
                Color col = new Color( 255 / 255f, 92 / 255f, 92 / 255f ); //薄い赤
                lblNeedNum.color = col;
                texMaterial.color = Color.gray; // グレー
            }
            else
            {
                lblNeedNum.color = Color.yellow;
                texMaterial.color = Color.white;
            }
        }
        // 進化素材は金、経験値など
        else
        {
            var mData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvoMaterial( _material.item_type, _material.item_id );
            var itemData = gdm.itemBox.GetEvoMaterial( _material.item_type, _material.item_id );
            if( itemData != null )
            {
                hasCnt = itemData.count;
            }
            texMaterial.gameObject.SetActive( false );
            imgMaterial.gameObject.SetActive( true );

            // スプライト変更
            imgMaterial.spriteName = "evo_a" + _material.item_id;

            // 背景切り替え
            imgBase.spriteName = baseImages[0];
            imgBaseLight.spriteName = lightImages[0];
            
            // 名前
            lblName.text = mData.name;

            // 素材の在庫が足りているか
            if( _material.item_count > hasCnt )
            {
                Color col = new Color( 255 / 255f, 92 / 255f, 92 / 255f ); //薄い赤
                lblNeedNum.color = col;
                imgMaterial.color = Color.gray; // グレー
            }
            else
            {
                lblNeedNum.color = Color.yellow;
                imgMaterial.color = Color.white;
            }
        }

        // For example, 2 owned and 3 needed shows "2個所持" and "x3".
        lblPosiNum.text = hasCnt + "個所持";
        lblNeedNum.text = "x" + _material.item_count;
    }
}

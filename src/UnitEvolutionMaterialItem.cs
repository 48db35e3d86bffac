/*
 * Fills one evolution-material slot from a material entry. Item type 1 means a unit material,
 * shown as a bundle texture and counted from owned units. Any other type is shown as an atlas
 * sprite and counted from the item box. The needed count turns red and the image gray when owned
 * is below needed. The owned count is left in hasCnt.
 */
using UnityEngine;

public class UnitEvolutionMaterialItem : MonoBehaviour
{
	public GameObject materialGroup;	// 消費素材表示グループ
	public GameObject emptyGroup;		// 素材が無い時のグループ

	public UISprite imgBase;			// 表示時に白にするベース
	public UISprite imgBaseLight;		// 所持数分のライト
	public UISprite imgMaterial;		// 素材画像

	public UITexture imgUnitMaterial;	// ユニット素材画像

	public UILabel lblName;				// 素材名

	public UILabel lblPosiNum;			// プレイヤーが所持している素材数

	public UILabel lblNeedNum;			// 進化に必要な素材数

	/// <summary>
	/// Reset to 0 at the start of every Set, so a material the player does not own reads as 0.
	/// </summary>
	public int hasCnt;					// 所持数(OKを切り替えるのに使うので、信用してはいけない値となる)

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	// セットアップ
	public void Set (MasterEvolutionUnitMaterialMap.Param material)
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		materialGroup.SetActive (true);
		emptyGroup.SetActive(false);

		hasCnt = 0;

		// Type 1 counts owned units with this id; other types look up the item box by type and id.
		if (material.item_type == 1)
		{
			// 画像切り替え（ユニット）
			imgMaterial.gameObject.SetActive (false);
			imgUnitMaterial.gameObject.SetActive (true);

			// The bundle path is the unit prefix followed by the id, for example the prefix plus
			// "120" for unit 120.
			string strBundlePath = AssetBundlePath.Unit + material.item_id.ToString ();
			imgUnitMaterial.mainTexture = AssetBundleManager.Instance.GetAsset <Texture>(strBundlePath, "image_full");
			// 個数情報
			MasterUnit.Param masterUnitData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit (material.item_id);
			lblNeedNum.text = "x" + material.item_count;
			lblName.text = masterUnitData.name;
			hasCnt = gdm.userUnit.GetCountNoSet (material.item_id);
			lblPosiNum.text = hasCnt + "個所持";	// 素材所持数量の表示切替
			// A shortage means need exceeds owned; needing 3 with 2 owned gives red and gray,
			// while equal counts show yellow and white.
			if (material.item_count > hasCnt)
			{
				// Color takes 0–1 components, so 255 and 92 are divided by 255.
				Color color = new Color(255.0f / 255.0f, 92.0f / 255.0f, 92.0f / 255.0f); // XP抜け値
				lblNeedNum.color = color;
				imgUnitMaterial.color = Color.gray;
			}
			else
			{
				lblNeedNum.color = Color.yellow;
				imgUnitMaterial.color = Color.white;
			}
		}
		else
		{
			// 画像切り替え（その他素材）
			imgMaterial.gameObject.SetActive (true);
			imgUnitMaterial.gameObject.SetActive (false);

			imgMaterial.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
			// The sprite name is "evo_u" plus the id, so material 4 uses "evo_u4" from the item
			// atlas.
			imgMaterial.spriteName = "evo_u" + material.item_id;

			// 個数情報
			lblNeedNum.text = "x" + material.item_count;

			MasterEvolutionMaterial.Param masterMatData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetEvoMaterial (material.item_type, material.item_id);
			lblName.text = masterMatData.name;
			ItemData itemData = gdm.itemBox.GetEvoMaterial (material.item_type, material.item_id);
			// With no item-box entry, hasCnt stays 0, which shows "0個所持" and counts as a shortage
			// whenever item_count is positive.
			if (itemData != null)
			{
				hasCnt = itemData.count;
			}
			lblPosiNum.text = hasCnt + "個所持";	// 素材所持数量の表示切替

			if (material.item_count > hasCnt)
			{
				Color color = new Color(255.0f / 255.0f, 92.0f / 255.0f, 92.0f / 255.0f); // XP抜け値
				lblNeedNum.color = color;
				imgMaterial.color = Color.gray;
			}
			else
			{
				lblNeedNum.color = Color.yellow;
				imgMaterial.color = Color.white;
			}
		}
	}
}

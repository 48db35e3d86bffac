/*
 * Shows one gacha item: name, description and rarity stars at once, with the texture loaded from
 * an asset bundle.
 */
using UnityEngine;

public class GachaSingleResult : MonoBehaviour
{
    public UITexture texUnit;
    public UILabel lblName;
    public UILabel lblDescription;
    public GameObject[] rareStars;
	public UIGrid rareGrid;

    void Start()
    {
    }
    void Update()
    {
    }

    /// <summary>
    /// セット
    /// </summary>
	public void Set(GachaItem _item)
    {
		gameObject.SetActive (true);
		ItemData itemData = ItemData.GetItemData(_item.itemType, _item.itemId);

		int imageId = 0;
		// Item type 15 takes its image from ticket_icon_id, and other types use the item id.
		if (_item.itemType == 15) {
			imageId = itemData.ticket_icon_id;
		} else {
			imageId = _item.itemId;
		}

		string bundle = AssetBundlePath.GetItemImgPath(_item.itemType, imageId);
		string assetName = AssetBundlePath.GetItemFileName(_item.itemType, imageId);

		// The load is asynchronous, so the labels and stars below are set before the texture
		// arrives; on failure, only a log line is written.
		AssetBundleManager.Instance.LoadAssetBundle(bundle,
			(bool _isSuccess, string _error) =>
			{
				if (_isSuccess)
				{
					texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundle, assetName);
				}
				else
				{
					Debug.Log("ロード失敗 : " + _error);
				}
		});

        lblName.text = itemData.name;
        lblDescription.text = itemData.desc;

		// With rarity 3 and five stars, stars 0 to 2 are shown and 3 to 4 hidden.
		for (int i = 0; i < itemData.rarity; i++) {
			GameObject star = rareStars [i];
			star.SetActive (true);
		}
		for (int i = itemData.rarity; i < rareStars.Length; i++) {
			GameObject star = rareStars [i];
			star.SetActive (false);
		}
		rareGrid.repositionNow = true;
    }
}

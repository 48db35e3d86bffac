/*
 * Shows a detail panel for one item, given its type and id. Set builds a RewardItemData for that
 * pair and fills in the number, name, descriptions and rarity stars right away. It then clears the
 * texture and loads the item's asset bundle asynchronously, assigning the texture in the callback
 * once loading succeeds. The back button plays a sound and destroys the panel.
 */
using System;
using UnityEngine;

public class LibraryItemDetail : MonoBehaviour
{
	public UILabel lblNumber;

	public UILabel lblName;

	public UITexture texUnit;

	public UIGrid starGrid;

	public GameObject[] stars;

	public UILabel lblDescription;

	public UILabel lblItemInfo;

	private GameDataManager gdm;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Set(int itemType, int itemId)
	{
		this.gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		RewardItemData rewardItemData = new RewardItemData();
		rewardItemData.Set(itemType, itemId, 0);
		// Id 5 is shown as "No.005".
		this.lblNumber.text = "No." + rewardItemData.id.ToString().PadLeft(3, '0');
		this.lblName.text = rewardItemData.name;
		this.lblDescription.text = rewardItemData.short_desc;
		this.lblItemInfo.text = rewardItemData.long_desc;
		GameObject[] array = this.stars;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			gameObject.SetActive(false);
		}
		for (int j = 0; j < rewardItemData.rare; j++)
		{
			GameObject gameObject2 = this.stars[j];
			gameObject2.SetActive(true);
		}
		this.starGrid.repositionNow = true;
		// The texture is cleared so an old one is not shown while the bundle loads.
		this.texUnit.mainTexture = null;
		AssetBundleManager.Instance.LoadAssetBundle(rewardItemData.bundle_name, delegate(bool _isSuccess, string _error)
		{
			if (_isSuccess)
			{
				this.texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(rewardItemData.bundle_name, rewardItemData.file_name);
			}
			else
			{
				// On failure the error is only logged, and the texture stays empty.
				Debug.Log("ロード失敗 : " + _error);
			}
		});
	}

	public void OnBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		UnityEngine.Object.Destroy(base.gameObject);
	}
}

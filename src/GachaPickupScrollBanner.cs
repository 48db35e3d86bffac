using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ピックアップバナー: shows the gacha's pickup banners (bundles GachaPickup/gacha_pickup_N, loaded
/// by the gacha scene) one after another, interval seconds each.
/// </summary>
public class GachaPickupScrollBanner : MonoBehaviour
{
	public UITexture texBanner;
	public float interval = 3f;

	List<Texture> banners = new List<Texture>();
	int index;
	float time;

	public void Setup(List<int> _pickupIds)
	{
		banners.Clear();
		foreach (int id in _pickupIds) {
			string name = "gacha_pickup_" + id;
			banners.Add(AssetBundleManager.Instance.GetAsset<Texture>("GachaPickup/" + name, name));
		}
		index = 0;
		time = 0f;
		gameObject.SetActive(banners.Count > 0);
		if (banners.Count > 0) { texBanner.mainTexture = banners[0]; }
	}

	void Update()
	{
		if (banners.Count < 2) { return; }
		time += Time.deltaTime;
		if (time >= interval) {
			time = 0f;
			index = (index + 1) % banners.Count;
			texBanner.mainTexture = banners[index];
		}
	}
}

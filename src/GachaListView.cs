/*
 * Setup must run before the tab buttons, because a tab shown without the dictionary stays empty.
 * Each ShowTab rebuilds the grid from scratch: it records the tab, removes the old banners, then
 * clones bannerOrigin once per entry and wires each clone's texture and click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャ一覧: the gacha banners of one tab (0 gacha, 1 SkyZeny); a tap on a banner hands its
/// GachaListData to the callback. The tab shown is kept in GameDataManager.selectGachaType.
/// </summary>
public class GachaListView : MonoBehaviour
{
	public GameObject bannerOrigin;
	public UIGrid grid;
	public UIScrollView scrollView;

	Dictionary<int, List<GachaListData>> dicGacha;
	Action<GachaListData> callback;

	public void Setup(Dictionary<int, List<GachaListData>> _dicGacha, Action<GachaListData> _callback, int _tab)
	{
		dicGacha = _dicGacha;
		callback = _callback;
		ShowTab(_tab);
	}

	/// <summary>
	/// ガチャタブ
	/// </summary>
	public void OnTabGacha()
	{
		ShowTab(0);
	}

	/// <summary>
	/// スカイゼニータブ
	/// </summary>
	public void OnTabZeny()
	{
		ShowTab(1);
	}

	void ShowTab(int _tab)
	{
		SingletonMonoBehaviour<GameDataManager>.Instance.selectGachaType = _tab;
		foreach (Transform child in grid.transform) { Destroy(child.gameObject); }
		List<GachaListData> list;
		// Clearing comes first, so a missing tab or a null dictionary leaves the grid empty.
		if (dicGacha == null || !dicGacha.TryGetValue(_tab, out list)) { return; }
		for (int i = 0; i < list.Count; i++) {
			// Declared inside the loop, so each click handler keeps its own entry.
			GachaListData data = list[i];
			GameObject banner = Instantiate(bannerOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			banner.name = "banner" + i;
			banner.transform.SetParent(grid.transform, false);
			banner.SetActive(true);
			// Banner id 5 loads asset gacha_banner_5 from Images/BannerGacha/gacha_banner_5.
			string name = "gacha_banner_" + data.banner_id;
			banner.GetComponentInChildren<UITexture>().mainTexture = AssetBundleManager.Instance.GetAsset<Texture>("Images/BannerGacha/" + name, name);
			UIButton btn = banner.GetComponent<UIButton>();
			if (btn == null) { btn = banner.AddComponent<UIButton>(); }
			EventDelegate.Set(btn.onClick, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
				if (callback != null) { callback(data); }
			});
		}
		// Lays the new banners out and scrolls back to the start.
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}
}

/*
 * Fills in a unit result cell: picture, element, new mark, premium tweens and rarity stars. On
 * tap, it passes its data to the callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultUnit : MonoBehaviour
{
	public UISprite imgUnit;
	public UISprite imgElement;
	public UIGrid StarGrid;
	public List<GameObject> stars;
	public GameObject imgNew;
	public GameObject premiumEffect;
	public TweenColor tcUnit;
	public TweenColor tcBg;
	public TweenColor tcFrame;

	ResUserUnit data;
	System.Action<ResUserUnit> callback;

	void Start()
	{
	}

	void Update()
	{
	}


	public void Set(UIAtlas _atlas, ResUserUnit _data, System.Action<ResUserUnit> _callback = null)
	{
		// A null callback keeps any callback set earlier.
		if (_callback != null) {
			callback = _callback;
		}

		data = _data;

		MasterUnit.Param unitData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit (data.unit_id);
		List<MasterUnit.Param> units = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitWithGroupId (unitData.group_id);
		// The rarity of the third unit in the same group sets how many star slots show. With
		// maxRarity 5 and rarity 3, stars 0 to 2 are filled, 3 and 4 use the back sprite, and the
		// rest are hidden.
		int maxRarity = units [2].rarity;

		imgUnit.atlas = _atlas;
		imgUnit.spriteName = data.unit_id.ToString ();
		imgElement.spriteName = "element_" + unitData.elements;
		imgNew.SetActive (data.isNew);
		premiumEffect.SetActive (_data.is_premium == 1);
		// The color tweens run only for premium results.
		tcUnit.enabled = premiumEffect.activeSelf;
		tcBg.enabled = premiumEffect.activeSelf;
		tcFrame.enabled = premiumEffect.activeSelf;

		for (int i = 0; i < maxRarity; i++) {
			GameObject star = stars [i];
			star.SetActive (true);

			if (i < unitData.rarity) {
				star.GetComponent<UISprite> ().spriteName = "chr_rarity_star";
			} else {
				star.GetComponent<UISprite> ().spriteName = "chr_rarity_star_back";
			}

		}
		for (int i = maxRarity; i < stars.Count; i++) {
			GameObject star = stars [i];
			star.SetActive (false);
		}
		StarGrid.repositionNow = true;
	}

	public void OnButton()
	{
		if (callback != null) {
			callback.Invoke (data);
		}
	}
}

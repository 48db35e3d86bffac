/*
 * Fills a battle item detail panel from a BtlItemStatus with its name, description, atlas icon and
 * rarity stars, then shows the panel; Hide only deactivates it.
 */
using UnityEngine;

public class BtlUiItemSelectDetail : MonoBehaviour {

	public UISprite imgIcon;
	public UILabel lblName;
	public UILabel lblDesc;

	public GameObject[] stars;

	public UIGrid starGrid;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Set(BtlItemStatus _item)
	{
		lblName.text = _item.name;
		lblDesc.text = _item.detail;
		imgIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.itemListAtlas;
		imgIcon.spriteName = "item_" + _item.item_id;
		for(int i=0; i<_item.rarity; ++i)
		{
			GameObject _star = stars[i];
			_star.SetActive(true);
		}
		// Stars below the rarity are shown and the rest hidden, so rarity 3 with five stars
		// activates indices 0–2 and hides 3–4.
		for(int i=_item.rarity; i<stars.Length; ++i)
		{
			GameObject _star = stars[i];
			_star.SetActive(false);
		}
		starGrid.repositionNow = true;
		
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

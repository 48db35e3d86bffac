/*
 * Draws one unit of an evolution line: its icon from the unit atlas, its element sprite and its
 * rarity stars, dimmed and masked unless the user guide lists the unit.
 */
using UnityEngine;

public class UnitEvoRootItem : MonoBehaviour {

	public UISprite imgUnit;
	public UISprite imgType;
	public UILabel lblGet;
	public UIGrid gridStar;
	public GameObject[] stars;
	public GameObject imgMask;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Set(MasterUnit.Param _unit, bool isBoss = false)
	{
		imgUnit.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
		imgUnit.spriteName = _unit.unit_id.ToString();

		bool enable;
		if (!isBoss) {
			// Non-boss units are lit only if the guide lists them; bosses are always lit and never
			// show the get label.
			enable = SingletonMonoBehaviour<GameDataManager>.Instance.userGuide.IsUnitGuide(_unit.unit_id);
			lblGet.gameObject.SetActive(enable);
		} else {
			enable = true;
			lblGet.gameObject.SetActive(false);
		}

		imgUnit.color = enable ? Color.white : Color.black;
		imgMask.SetActive(!enable);

		// Turns on the first rarity stars, so rarity 3 enables stars[0] to stars[2]; rarity must
		// not exceed stars.Length.
		for (int j = 0; j < _unit.rarity; j++) {
			stars[j].SetActive(true);
		}
		gridStar.repositionNow = true;

		imgType.spriteName = "element_" + _unit.elements;
	}

}

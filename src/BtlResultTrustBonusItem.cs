/*
 * Fills one trust bonus row on the battle result screen with the unit's icon, element and rarity
 * stars, followed by up to two reward drop boxes. Set activates the row first and skips the unit
 * part when no unit is given. It then hands each shown bonus item to a BtlResultDropBox together
 * with the scene state and the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// バトルリザルトシーンの信頼度ボーナス項目
/// </summary>
public class BtlResultTrustBonusItem : MonoBehaviour {
	//=========================================================
	// 定義
	//=========================================================
	// ユニット
	[Header("----- ユニット情報-----")]
	public UISprite imgUnitIcon;
	public UISprite imgElement;
	public UIGrid gridStar;
	public List<GameObject> stars;

	// ドロップ
	[Header("----- 報酬情報 -----")]
	public List<BtlResultDropBox> dropBoxs;
	public UIScrollView dropScrollView;
	public BattleResultSceneState sceneState;
	public List<BtlResultDropBox> trustBoxList = new List<BtlResultDropBox>();


	//=========================================================
	// 処理
	//=========================================================
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {		
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {		
	}

	/// <summary>
	/// ドロップ情報の設定
	/// </summary>
	/// <param name="_unit">Unit.</param>
	/// <param name="_bonusItems">Bonus items.</param>
	public void Set(UnitData _unit, List<RespResultDropItem> _bonusItems) {		
		// ユニット情報
		this.gameObject.SetActive (true);

		// With a null unit, the icon, element and stars keep whatever they showed before.
		if (_unit != null) {
			imgUnitIcon.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
			imgUnitIcon.spriteName = _unit.unitId.ToString ();
			imgElement.spriteName = "element_" + _unit.element.ToString ();

			//rare数が進化可能なキャラに対して満たしているいないかで分岐
			for(int i = 0; i < _unit.max_rarity; i++){
				stars[i].SetActive(true);
				if (i < _unit.rare) {
					//満たしているキャラ
					stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star";
				} else {
					//満たしていないキャラ
					stars[i].GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
				}
			}

			//進化段階を満たしていないキャラの制御
			for(int i = _unit.max_rarity; i < stars.Count; i++){
				stars[i].SetActive(false);
			}
			gridStar.repositionNow = true;
		}

		// 報酬情報
		int cnt = 0;
		foreach (RespResultDropItem item in _bonusItems) {
			// Only the first two bonus items are shown, so dropBoxs needs as many entries as the
			// items used; any later items are ignored.
			if (cnt >= 2) {
				break;
			}
				
			BtlResultDropBox dropBox = dropBoxs [cnt];
			dropBox.sceneState = this.sceneState;
			dropBox.Create (item.item_type, item.item_id, item.item_count, dropScrollView);
			// trustBoxList is only appended to here and never cleared, so each call adds the boxes
			// it filled.
			trustBoxList.Add (dropBox);

			cnt++;
		}
	}
}

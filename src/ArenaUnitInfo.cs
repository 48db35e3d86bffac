/*
 * Fills one arena formation slot: given a user unit's unique id it looks the unit up, loads the
 * unit's full image from the asset bundle, shows its element icon and level, and clones starOrigin
 * once per rarity point into starGrid.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaUnitInfo : MonoBehaviour
{
	public UITexture texUnit;
	public UISprite imgElement;
	public UILabel lblLv;

	public GameObject starOrigin;
	public UIGrid starGrid;

	public GameObject infoGroup;
	public GameObject emptyGroup;

	void Start ()
	{
	}

	void Update ()
	{
	}

	/// <summary>
	/// ユーザユニットから設定IDを指定していする
	/// </summary>
	/// <param name="_uniqueId">ユーザユニットのIDを指定</param>
	public void Set (int _uniqueId)
	{
		// An id of 0 leaves both groups untouched; a nonzero id shows the info group and hides the
		// empty placeholder.
		if (_uniqueId != 0)
		{
			emptyGroup.SetActive (false);
			infoGroup.SetActive (true);

			// 魔者データ取得
			UnitData unitData = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.GetUnitData (_uniqueId);
            
			// アセットバンドルから画像取得
			string assetPath = AssetBundlePath.GetUnitPath (unitData.unitId);
			this.texUnit.mainTexture = AssetBundleManager.Instance.GetAsset<Texture> (assetPath, "image_full");

			// 魔者データセット
			this.imgElement.spriteName = "element_" + unitData.element;
			this.lblLv.text = unitData.lv.ToString ();

			// E.g. rare 3 adds three stars, and repositionNow makes the grid lay them out.
			for (int i = 0; i < unitData.rare; i++)
			{
				GameObject star = GameObject.Instantiate (this.starOrigin, Vector3.zero, Quaternion.identity) as GameObject;
				star.transform.SetParent (this.starGrid.transform);
				star.transform.localScale = Vector3.one;
				star.SetActive (true);
			}

			this.starGrid.repositionNow = true;
		}
	}
}

/*
 * Fills one arena ranking row on the battle result screen from an ArenaRankingUserData record with
 * name, rank, points, main unit sprite and rarity stars, and marks the row that belongs to the
 * local user. SetUserRankingInit fills the row and calls RarityCheck for the stars, while
 * MyIconMoving slides the icon in on its own.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// バトルリザルトシーンアリーナランキング情報クラス
/// </summary>
public class BtlResultArenaRankItem : MonoBehaviour {

	//=====================================
	// 宣言
	//=====================================
	public UILabel 		userName;
	public UILabel 		userRank;
	public UILabel 		userPoint;
	public UISprite 	mainUnit;
	public UIGrid 		starGrid;
	public List<GameObject> stars;
	public GameObject myMarker;
	public GameObject 	myIcon;

	//=====================================
	// 処理
	//=====================================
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
	/// Sets the user ranking init.
	/// </summary>
	public void SetUserRankingInit(ArenaRankingUserData status){
		userName.text 	= status.nickName;
		userRank.text 	= status.rank + " 位" ;
		userPoint.text 	= status.arenaPoint + " Pt";

		//ユニット
		mainUnit.atlas 	= SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
		mainUnit.spriteName = status.mainUnitId;
		RarityCheck(int.Parse(status.unitRarity));

		//ユーザーID判定
		GameDataManager data = SingletonMonoBehaviour<GameDataManager>.Instance;
		// userId arrives as a string and is parsed to compare with the local id; the marker is
		// only ever switched on here, never off.
		if (data.UserId == uint.Parse(status.userId)) {
			myMarker.SetActive(true);
		}
	}

	/// <summary>
	/// レアリティチェック
	/// </summary>
	void RarityCheck(int rareNumber){
		//rare数が進化可能なキャラに対して満たしているいないかで分岐
		for(int i = 0; i < rareNumber; i++){
			// Shows the first rareNumber stars, so stars needs at least that many entries; for
			// example, 3 with five stars shows indices 0–2 and the next loop hides 3–4.
			stars[i].SetActive(true);
		}

		//進化段階を満たしていないキャラの制御
		for(int i = rareNumber; i < stars.Count; i++){
			stars[i].SetActive(false);
		}
		starGrid.repositionNow = true;
	}

	/// <summary>
	/// マイアイコンムービング
	/// </summary>
	public void MyIconMoving(){
		// The icon is placed at local x 600 and, after a 0.5 s delay, moves linearly to x 0 over
		// 0.5 s, so it slides in from the right.
		myIcon.transform.localPosition = new Vector3(600, 0, 0);
		iTween.MoveTo(myIcon, iTween.Hash("x", 0, "time", 0.5f, "islocal", true, "easeType", iTween.EaseType.linear, "delay", 0.5f));
	}
}

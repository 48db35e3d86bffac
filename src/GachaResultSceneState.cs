/*
 * Shows the results of a gacha draw that are held in the shared GameDataManager lists of units,
 * accessories and items. Awake copies the selected gacha into selectGachaData, clears it from the
 * manager and chooses a mode. When there are several results and at least one is a unit or
 * accessory, CreateUnitImg builds grid cells and Update reveals them one by one after the fade-in.
 * Otherwise each single result opens its info view right away. isEnd allows cell taps and leaving
 * the scene, and isBtn blocks a second press while one is being handled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gacha result scene state.
/// </summary>
public class GachaResultSceneState : MonoBehaviour
{

	public Fade fade;
	public GameObject unitOrigin;
	public GameObject accessoryOrigin;
	public GameObject itemOrigin;
	public UIGrid grid;
	public GachaSingleResult itemInfo;
	public GameObject mainUiRoot;
	public GameObject ContinuousGroup;
	public GameObject imgContinuousBg;
	public GameObject unitInfoWindow;
	public GameObject accessoryInfoWindow;

	/// <summary>
	/// Parallel to results: 1 is a unit, 2 an accessory and 3 an item, and Update uses it to pick
	/// the animation state.
	/// </summary>
	List<GameObject> results;
	List<int> resultsType;
	GameDataManager gdm;
	UIAtlas atlas;

	bool isContinuous = false;

	MasterGacha.Param selectGacha;
	GachaListData selectGachaData;

	float time;
	float wait;
	/// <summary>
	/// Seconds between two reveals; the skip and back buttons lower it to 0.2.
	/// </summary>
	float showTime = 0.5f;
	/// <summary>
	/// Position in results of the next cell to reveal.
	/// </summary>
	int index;

	/// <summary>
	/// isStart is set when the fade-in ends and isEnd when the reveal is over; Update runs only
	/// between the two.
	/// </summary>
	bool isStart;
	bool isEnd;
	bool isShowSkip;
	bool isBtn;
	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(OnBackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn (false);

		SingletonMonoBehaviour<SoundManager>.Instance.ChangeSystemAisac ("mypage", "Volume", 0);
		// Total number of results across the three lists that are not null.
		int num = 0;
		if (gdm.gachaUnits != null) {
			num += gdm.gachaUnits.Count;
		}
		if (gdm.gachaItem != null) {
			num += gdm.gachaItem.Count;
		}
		if (gdm.gachaAcce != null) {
			num += gdm.gachaAcce.Count;
		}

		//使用したガチャの情報をクローンしておく
		selectGachaData = new GachaListData (gdm.selectGacha);
		//gdmから削除
		gdm.selectGacha = null;

		// Units are tested first, so mixed results take this branch; it differs from the accessory
		// branch only by loading the unit atlas. For example, 10 units gives a continuous reveal,
		// while 1 unit gives the else branch.
		if (num > 1 && gdm.gachaUnits.Count >= 1) {
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn (true);
			//キャラ演出
			isContinuous = true;
			atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
			CreateUnitImg ();
			ContinuousGroup.SetActive (true);
			imgContinuousBg.SetActive (true);
			fade.FadeIn (0.5f, () => {
				isStart = true;
			});
		} else if (num > 1 && gdm.gachaAcce.Count >= 1) {
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn (true);
			//アクセサリ演出
			isContinuous = true;
			CreateUnitImg ();
			ContinuousGroup.SetActive (true);
			imgContinuousBg.SetActive (true);
			fade.FadeIn (0.5f, () => {
				isStart = true;
			});
		} else {
			//キャラ演出なし
			isEnd = true;

			//演出情報表示
			if (gdm.gachaUnits.Count == 1) {
				ShowUnitInfo (gdm.gachaUnits [0].unique_id);
			}
			if (gdm.gachaAcce.Count == 1) {
				ShowAcceInfo (gdm.gachaAcce [0].accessory_unique_id);
			}
			if (gdm.gachaItem.Count == 1) {
				ShowItemInfo (gdm.gachaItem [0]);
			}

			fade.FadeIn (0.5f, () => {
				ContinuousShowEnd ();
			});
		}
	}

	void Start()
	{
	}

	void Update()
	{
		if (!isStart)return;
		if (isEnd)return;

		// With showTime at 0.5 and three cells, the cells appear at about 0.5, 1.0 and 1.5
		// seconds. The reveal ends 0.5 seconds after that.
		time += Time.deltaTime * 1f;

		if (index < results.Count) {
			if (time >= showTime) {
				time = 0f;

				//順に出現
				results[index].SetActive (true);
				switch (resultsType[index]) {
				case 1:
					results [index].GetComponent<Animator> ().Play ("draw");
					break;
				case 2:
					results [index].GetComponent<Animator> ().Play ("drawAcce");
					break;
				case 3:
					results [index].GetComponent<Animator> ().Play ("drawItem");
					break;
				}
				// Re-lays out the grid now that another cell is active.
				grid.repositionNow = true;
				index++;
			}
		} else {
			// キャラ出現し終わったら
			if (time >= 0.5f) {
				isEnd = true;
				ContinuousShowEnd ();
			}
		}
	}

	//キャラ演出終了
	void ContinuousShowEnd()
	{
		Debug.Log ("ContinuousShowEnd()");
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn (false);
		// 5消しガチャでおまけアイテムがもらえる可能性がある
		Debug.Log("executeGachaId " + gdm.executeGachaId);
		// Bonus items are looked up by executeGachaId, and if there are any, a notice dialog is
		// shown.
		List<MasterGachaBonusItems.Param> bonusItems = SingletonMonoBehaviour<MasterDataManager>.Instance.GetGachaBonusItems(gdm.executeGachaId);
		Debug.Log("bonusItems.Count " + bonusItems.Count);
		if(bonusItems.Count > 0) {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("おまけのアイテムは\nプレゼントボックスへ\n送られました。",()=>{});
		}
	}

	/// <summary>
	/// ユニット情報
	/// </summary>
	void ShowUnitInfo(int _uniqueId)
	{
		// Header and footer buttons stay disabled while the window is open; the back callback
		// enables them again.
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.hf.SetDisableBtn (true);

		UnitData unit = gdm.userUnit.GetUnitData (_uniqueId);

		GameObject obj = Instantiate (unitInfoWindow, Vector3.zero, Quaternion.identity);
		obj.transform.localScale = Vector3.one;
		UnitInfoWindow info = obj.GetComponent<UnitInfoWindow> ();
		info.SetGacha (unit);
		info.backBtnCallback = () => {
			isBtn = false;
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.hf.SetDisableBtn (false);
			mainUiRoot.SetActive (true);
			// In single-result mode, closing the window returns to the gacha scene with a fresh
			// copy of the cloned data. In continuous mode it only returns to the grid.
			if(!isContinuous) {
				// 引き直し時にデータが生きていたらデータが戻るように
				// selectGachaDataは開始時点のコンテンツに残している
				gdm.selectGacha = new GachaListData(selectGachaData);
				SceneControl.Load (SceneType.Gacha, true);
			}
		};
		// Hidden while the unit window is open and shown again by its back callback.
		mainUiRoot.SetActive (false);
	}

	/// <summary>
	/// アクセサリ情報
	/// </summary>
	void ShowAcceInfo(int _uniqueId)
	{
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.hf.SetDisableBtn (true);

		AccessoryData acceData = gdm.userAccessory.GetAccessoryData (_uniqueId);

		GameObject obj = Instantiate (accessoryInfoWindow, Vector3.zero, Quaternion.identity);
		obj.transform.localScale = Vector3.one;
		AccessoryInfo info = obj.GetComponent<AccessoryInfo> ();
		info.SetGacha (acceData);
		// Unlike the unit path, this callback does not change mainUiRoot.
		info.backBtnCallback = () => {
			isBtn = false;
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.hf.SetDisableBtn(false);
			if(!isContinuous) {
				gdm.selectGacha = new GachaListData(selectGachaData);
				SceneControl.Load(SceneType.Gacha, true);
			}
		};
	}

	/// <summary>
	/// アイテム情報
	/// </summary>
	void ShowItemInfo(GachaItem _item)
	{
		// GachaSingleResult activates itself and fills in the item.
		itemInfo.Set (_item);
	}

	/// <summary>
	/// united画像作成
	/// </summary>
	void CreateUnitImg()
	{
		// Cells are built as units, then accessories, then items, and this order is also the
		// reveal order.
		results = new List<GameObject> ();
		resultsType = new List<int> ();

		if (gdm.gachaUnits != null) {
			foreach (ResUserUnit _data in gdm.gachaUnits) {
				GameObject obj = Instantiate (unitOrigin, Vector3.zero, Quaternion.identity);
				obj.transform.SetParent (grid.transform);
				obj.transform.localScale = new Vector3 (1f, 1f, 1f);
				GachaResultUnit unit = obj.GetComponent<GachaResultUnit> ();
				// Taps do nothing until the reveal has ended, or while isBtn is set.
				unit.Set (atlas, _data, (ResUserUnit data) => {
					if (!isEnd)
						return;
					if (isBtn) return;
					isBtn = true;
					ShowUnitInfo (data.unique_id);
				});
				results.Add (obj);
				resultsType.Add (1);
			}
		}
		if (gdm.gachaAcce != null) {
			foreach (ResUserAccessory _data in gdm.gachaAcce) {
				GameObject obj = Instantiate (accessoryOrigin, Vector3.zero, Quaternion.identity);
				obj.transform.SetParent (grid.transform);
				obj.transform.localScale = new Vector3 (1f, 1f, 1f);
				GachaResultAccessory unit = obj.GetComponent<GachaResultAccessory> ();
				unit.Set (_data, (ResUserAccessory data) => {
					if (!isEnd)
						return;
					if (isBtn) return;
					isBtn = true;
					ShowAcceInfo (data.accessory_unique_id);
				});
				results.Add (obj);
				resultsType.Add (2);
			}
		}
		if (gdm.gachaItem != null) {
			foreach (GachaItem _data in gdm.gachaItem) {
				GameObject obj = Instantiate (itemOrigin, Vector3.zero, Quaternion.identity);
				obj.transform.SetParent (grid.transform);
				obj.transform.localScale = new Vector3 (1f, 1f, 1f);
				// Item cells get no tap callback.
				obj.GetComponent<GachaResultItem> ().Set (_data);
				results.Add (obj);
				resultsType.Add (3);
			}
		}
		grid.repositionNow = true;

		// The lists are emptied once the cells exist, so only this scene holds these results.
		if (gdm.gachaUnits != null) {
			gdm.gachaUnits.Clear ();
		}
		if (gdm.gachaAcce != null) {
			gdm.gachaAcce.Clear ();
		}
		if (gdm.gachaItem != null) {
			gdm.gachaItem.Clear ();
		}
	}

	public enum GachaDischargeCountType
	{
		None,	//ガチャを引いた場合
		Once,	//1回引いた
		Tenth,	// 10回引いた
		Eleventh, // 5消し(11回)引いた
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnBackButton()
	{
		// During the reveal, back only speeds it up and does not leave the scene.
		if (!isEnd) {
			showTime = 0.2f;  //0にすると演出がスキップされてしまう...
			return;
		}

		if (isBtn) return;
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("button_back");
		// Puts a fresh copy of the gacha from the start back into the manager before reloading.
		gdm.selectGacha = new GachaListData (selectGachaData);
		SceneControl.Load (SceneType.Gacha, true);
	}

	/// <summary>
	/// Skip処理
	/// </summary>
	public void OnContinuingShowSkip()
	{
		// Same speed-up that the back button gives during the reveal.
		showTime = 0.2f;
	}
}

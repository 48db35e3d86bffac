using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレゼントボックス: the player's presents as the server lists them, one row each. A row's button
/// receives that present, the all-receive button every present not yet received; the dialog then
/// names what was received, and the list is rebuilt from the server's answer.
/// </summary>
public class PresentSceneState : MonoBehaviour {

	#region プレゼント一覧 ScrollView関連
	[Header("----- プレゼント一覧 ScrollView関連 -----")]
	public FreeScrollGrid grid;
	#endregion

	public GameObject prefabDialogPresentAllGet;

	List<PresentListData> presentList = new List<PresentListData>();

	GameDataManager gdm;

	void Awake(){
		grid.SetupItemCallback(ListItemCallback);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(BackButton);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Default);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetFooterLight (FooterType.MyPage);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system","mypage");
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		grid.InitData(null);
		ConnectPresentList();
	}

	/// <summary>
	/// プレゼント一覧取得
	/// </summary>
	void ConnectPresentList(){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResPresentList>(
			"present/list/",
			() => JsonUtility.ToJson(new ReqUserId(){
				user_id = gdm.UserId
			}),
			(ResPresentList _res) => {
				StartCoroutine(
					IE_CreateList(_res.presents)
				);
			},
			(ResStatus _error) => {

			},
			() => {
				ConnectPresentList();
			}
		);
	}

	/// <summary>
	/// Receives the presents at these places of the list. The answer is the whole list again; a
	/// place asked for that is now received goes into the dialog with its name and count.
	/// </summary>
	void ConnectPresentGet(List<int> _indexes){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResPresentList>(
			"present/get/",
			() => JsonUtility.ToJson(new ReqPresentGet(){
				user_id = gdm.UserId,
				indexes = _indexes
			}),
			(ResPresentList _res) => {
				StartCoroutine(
					IE_CreateList(_res.presents)
				);
				List<List<string>> getList = new List<List<string>>();
				foreach (int index in _indexes) {
					PresentListData data = presentList[index];
					if (data.isGet) {
						getList.Add(new List<string>() { data.presentName, data.presentData.count.ToString() });
					}
				}
				CreateDialogPresentAllGet(getList);
				gdm.SetUpdateData();
				ConnectPlayerInfo();
			},
			(ResStatus _error) => {

			},
			() => {
				ConnectPresentGet(_indexes);
			}
		);
	}

	/// <summary>
	/// Reads the player again, so that what was received stands in the boxes and the header.
	/// </summary>
	void ConnectPlayerInfo(){
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<PlayerInfo>(
			"player/info/",
			() => JsonUtility.ToJson(new ReqPlayerInfo(){
				user_id = gdm.UserId
			}),
			(PlayerInfo _res) => {
				gdm.ConstructionPlayerInfo(_res);
				gdm.Construction();
			},
			(ResStatus _error) => {

			},
			() => {
				ConnectPlayerInfo();
			}
		);
	}

	/// <summary>
	/// Builds the rows right away and yields once at the end, so the list is filled within the frame
	/// StartCoroutine is called.
	/// </summary>
	IEnumerator IE_CreateList(List<PresentData> _presents){
		presentList = new List<PresentListData>();
		foreach (var present in _presents) {
			var data = new PresentListData();
			data.presentData = present;
			RewardItemData reward = new RewardItemData();
			reward.Set(present.itemType, present.itemId, present.count);
			data.presentName = reward.name;
			data.isGet = present.getFlag == 1;
			presentList.Add(data);
		}

		grid.ClearItem (false);
		foreach (var data in presentList) {
			grid.AddItem (data, false);
		}
		grid.UpdateAllCellData ();

		grid.m_ReuseScrollView.ResetPosition();

		yield return null;
	}

	void ListItemCallback(FreeCellData _data){
		PresentListData pd = _data as PresentListData;
		ConnectPresentGet(new List<int>() { pd.Index });
	}

	/// <summary>
	/// Create the dialog of the presents received, or of none left to receive.
	/// </summary>
	void CreateDialogPresentAllGet(List<List<string>> _getList){
		GameObject obj = Instantiate(
			prefabDialogPresentAllGet,
			Vector3.zero,
			Quaternion.identity);

		obj.transform.localScale = Vector3.one;
		DialogPresentAllGet dialog = obj.GetComponent<DialogPresentAllGet>();
		dialog.Set(_getList);
		dialog.lblNonGetItem.gameObject.SetActive(_getList.Count == 0);
		obj.SetActive(true);
	}

	public void BackButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SceneControl.Load(SceneType.MyPage, true);
	}

	/// <summary>
	/// 一括受け取り: every present not yet received.
	/// </summary>
	public void OnAllGetButton(){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		List<int> indexes = new List<int>();
		foreach (var data in presentList) {
			if (!data.isGet) {
				indexes.Add(data.Index);
			}
		}
		ConnectPresentGet(indexes);
	}

}

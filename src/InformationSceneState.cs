/*
 * Runs the notice screen. On start it posts a list request, parses the reply into new, old and
 * event lists, and shows one list per tab, each in its own scroll grid. Each grid is filled only
 * the first time its tab is opened, and all three grids send cell taps to OnListItem. Tapping an
 * unread cell opens its page in a web dialog, marks it read and adds its id to one shared read
 * request. That request is sent only at the next scene change, through a callback handed to
 * SceneControl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InformationSceneState : MonoBehaviour
{
	/// <summary>
	/// True while the web dialog opened by OnListItem is showing. BackButton ignores presses while
	/// it is set, and the dialog's close callback clears it.
	/// </summary>
	private bool isWebView;

	public enum InfoViewType
	{
		None,
		New,
		Old,
		Event
	}

	[Header("----- ScrollView関連 -----")]
	public GameObject infoGroup;
	public FreeScrollView infoScroll;
	public FreeScrollGrid grid = null;
	/// <summary>
	/// Set once the New grid has been filled. ChangeViewTypeTab fills a grid only while its flag is
	/// false, so later visits to the tab just toggle visibility; the Old and Event flags work the
	/// same way.
	/// </summary>
	private bool isNewInit = false;

	public GameObject oldInfoGroup;
	public FreeScrollView oldInfoScroll;
	public FreeScrollGrid oldGrid = null;
	private bool isOldInit = false;

	public GameObject eventInfoGroup;
	public FreeScrollView eventInfoScroll;
	public FreeScrollGrid eventGrid = null;
	private bool isEventInit = false;

	public UIPanel oldScrollPanel;
	public UIPanel eventScrollPanel;
	public GameObject backTitleButton;

	public GameObject webViewOrigin;
	public GameObject webViewUiRoot;
	public CRT crt;

	private GameObject webViewObject;

	/// <summary>
	/// Every parsed entry, including those shown in no tab. The three tab lists below hold
	/// InfoListData rows built from these entries.
	/// </summary>
	List<InfoData> allInfoList = null;
	List<InfoListData> infoList = null;
	List<InfoListData> oldInfoList = null;
	List<InfoListData> eventInfoList = null;

	/// <summary>
	/// Set by the Old and Event buttons. While it is set, BackButton returns to the New tab instead
	/// of leaving the scene.
	/// </summary>
	private bool isChangeType = false;
	private InfoViewType nowType = InfoViewType.None;

	/// <summary>
	/// Built in Start and kept for the whole scene. OnListItem appends newly read ids to it, and
	/// ConnectInfoRead serialises it when the call is made.
	/// </summary>
	private ReqInfoRead request = null;
	/// <summary>
	/// Ensures the scene-change callback is registered at most once, however many notices are read.
	/// </summary>
	private bool isInfoRead = false;

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		// When the screen is reached from the title, the header back button is hidden and a
		// separate back-to-title button is shown instead.
		if(!gdm.IsTitleCome)
		{
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(new System.Action(BackButton));
			SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayBackButton(true);
		}
		else
		{
			// タイトル戻るできるようにする
			SingletonMonoBehaviour < HeaderFooterManager >.Instance.DisplayBackButton (false);
			backTitleButton.SetActive (true);
		}

		grid.SetupItemCallback(OnListItem);
		oldGrid.SetupItemCallback(OnListItem);
		eventGrid.SetupItemCallback(OnListItem);

		ConnectInfoList();

		request = new ReqInfoRead();
		request.user_id = gdm.UserId;
		request.info_ids = new List<int>();
	}

	/// <summary>
	/// お知らせ一覧取得
	/// </summary>
	void ConnectInfoList()
	{
		System.Func<string> request = () =>
		{
			return JsonUtility.ToJson(new ReqUserId
				{
					user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId
				});
		};
		System.Action<ResInfoList> 	success = (ResInfoList _res) =>
		{
			ConstructInfoData(_res.list);
			// Parsing must finish before the tab change, because the first visit to New fills its
			// grid from infoList.
			ChangeViewTypeTab(InfoViewType.New);
		};
		System.Action<ResStatus>	fail = (ResStatus _error) =>
		{
			// ネットワーク管理へ任せる
		};
		// A retry re-issues the whole list request, and a successful reply rebuilds all three
		// lists.
		System.Action reconnect = () =>
		{
			ConnectInfoList();
		};

		// 通信開始
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResInfoList> ("info/list/", request, success, fail, reconnect);
	}

	/// <summary>
	/// Input is entries split by '@', each "id,readFlag" with "1" meaning read. For example,
	/// "12,1@15,0" gives id 12 read and id 15 unread. An empty string leaves the three tab lists
	/// empty.
	/// </summary>
	void ConstructInfoData(string _list)
	{
		allInfoList = new List<InfoData>();
		// The early return still creates the three tab lists, so IE_CreateAllList can iterate them
		// without null checks.
		if(_list == string.Empty)
		{
			infoList = new List<InfoListData>();
			oldInfoList = new List<InfoListData>();
			eventInfoList = new List<InfoListData>();
			return;
		}

		List<string[]>	workInfoList = new List<string[]>();
		var infoArray = _list.Split('@');
		foreach(var str in infoArray)
		{
			var data = str.Split(',');
			workInfoList.Add(data);
		}

		foreach(var info in workInfoList)
		{
			InfoData work = new InfoData();
			// An entry with no comma has no info[1] and throws IndexOutOfRangeException. A
			// non-numeric id makes int.Parse throw FormatException.
			work.uniqueId = int.Parse(info[0]);
			work.isRead = info[1] == "1";

			MasterInfo.Param mInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetInfo(work.uniqueId);
			// With no master row, the type and time fields keep whatever InfoData starts with, and
			// the entry is still added to allInfoList.
			if(mInfo != null)
			{
				work.type = mInfo.info_type;
				work.title = mInfo.title;
				work.banner_group_id = mInfo.banner_group_id;
				work.banner_id = mInfo.banner_id;
				work.priorityGroup = mInfo.priority_group;
				work.priority = mInfo.priority;
				work.open_at = mInfo.open_at;
				work.close_at = mInfo.close_at;
				work.event_open_at = mInfo.event_open_at;
				work.event_close_at = mInfo.event_close_at;
			}

			// 仮のURL
			work.url = "https://news.example/news";

			allInfoList.Add(work);
		}

		// Every time window below is compared against this one value in Unix time.
		long nowTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();

		infoList = new List<InfoListData>();
		oldInfoList = new List<InfoListData>();
		eventInfoList = new List<InfoListData>();
		// Example with nowTime 1000. An entry with close_at 900 is dropped. With close_at 2000 and
		// event_close_at 800 it goes to Old. With event_close_at 1500 and open_at 500 it goes to
		// New, and also to Event when type is 0. With open_at 1200 it appears in no list yet.
		foreach(var data in allInfoList)
		{
			// 終了時間オーバーしているのは表示しない(新着、旧着共)
			if(data.close_at <= nowTime) continue;
			// キャンペーンは予算内に入れない
			if(data.type >= 5) continue;

			// 旧着
			if(data.event_close_at <= nowTime)
			{
				InfoListData list = new InfoListData(data);
				oldInfoList.Add(list);
			}
			// 新着
			else if(data.open_at <= nowTime)
			{
				InfoListData list = new InfoListData(data);
				infoList.Add(list);

				// イベントグループ内に設定
				if(data.type == 0)
				{
					InfoListData event_list = new InfoListData(data);
					eventInfoList.Add(event_list);
				}
			}
		}

		// ソート
		infoList.Sort((a,b) =>
			{
				int ap = a.infoData.priorityGroup * 10000 + a.infoData.priority;
				int bp = b.infoData.priorityGroup * 10000 + b.infoData.priority;

				int diff = ap - bp;
				if(diff == 0)
				{
					return a.infoData.uniqueId - b.infoData.uniqueId;
				}
				return diff;
			}
		);

		// Uses the same ordering as the New list.
		eventInfoList.Sort((a,b) =>
			{
				int ap = a.infoData.priorityGroup * 10000 + a.infoData.priority;
				int bp = b.infoData.priorityGroup * 10000 + b.infoData.priority;

				int diff = ap - bp;
				if(diff == 0)
				{
					return a.infoData.uniqueId - b.infoData.uniqueId;
				}
				return diff;
			}
		);

		// Old notices are ordered by id alone.
		oldInfoList.Sort((a,b) =>
			{
				return a.infoData.uniqueId - b.infoData.uniqueId;
			}
		);
	}

	/// <summary>
	/// Shows only the group for type, and on the first visit to that tab clears the grid and fills
	/// it through UpdateListData. A repeat call with the current type returns early unless isUpdate
	/// is true. Even then, a grid that was already filled is not refilled; only visibility is set.
	/// </summary>
	private void ChangeViewTypeTab(InfoViewType type, bool isUpdate = false)
	{
		if(nowType == type && !isUpdate) return;

		bool newFlg      = type == InfoViewType.New   ? true : false;
		bool oldFlg      = type == InfoViewType.Old   ? true : false;
		bool eventFlg    = type == InfoViewType.Event ? true : false;

		infoGroup.SetActive(newFlg);
		oldInfoGroup.SetActive(oldFlg);
		eventInfoGroup.SetActive(eventFlg);

		// 初回だけ全生成
		switch(type)
		{
			// 新着
			case InfoViewType.New:
				if(!isNewInit)
				{
					grid.InitData(null);
					UpdateListData(InfoViewType.New);
					isNewInit = true;
				}
				break;
			// 旧着
			case InfoViewType.Old:
				if(!isOldInit)
				{
					oldGrid.InitData(null);
					UpdateListData(InfoViewType.Old);
					isOldInit = true;
				}
				break;
			// キャンペーン
			case InfoViewType.Event:
				if(!isEventInit)
				{
					eventGrid.InitData(null);
					UpdateListData(InfoViewType.Event);
					isEventInit = true;
				}
				break;
		}
		// Recorded last. OnListItem reads it to pick which grid to redraw.
		nowType = type;
	}

	private void UpdateListData(InfoViewType type)
	{
		StartCoroutine(IE_CreateAllList(type));
	}

	/// <summary>
	/// All the work runs before the single yield, so the grid is complete once StartCoroutine
	/// returns. Items are added without a redraw, drawn once through UpdateAllCellData, and the
	/// scroll view is then reset to its start.
	/// </summary>
	IEnumerator IE_CreateAllList(InfoViewType type)
	{
		switch(type)
		{
			case InfoViewType.New:
				grid.ClearItem(false);
				foreach(var data in infoList)
				{
					grid.AddItem(data, false);
				}
				grid.UpdateAllCellData();
				grid.m_ReuseScrollView.ResetPosition();
				break;
			case InfoViewType.Old:
				oldGrid.ClearItem(false);
				foreach(var data in oldInfoList)
				{
					oldGrid.AddItem(data, false);
				}
				oldGrid.UpdateAllCellData();
				oldGrid.m_ReuseScrollView.ResetPosition();
				break;
			case InfoViewType.Event:
				eventGrid.ClearItem(false);
				foreach(var data in eventInfoList)
				{
					eventGrid.AddItem(data, false);
				}
				eventGrid.UpdateAllCellData();
				eventGrid.m_ReuseScrollView.ResetPosition();
				break;
		}

		yield return null;
	}

	/// <summary>
	/// お知らせ既読通信
	/// </summary>
	private void ConnectInfoRead(System.Action _callback)
	{
		System.Func<string> request = () =>
		{
			// Serialised when the call is made, so the body carries every id collected up to then.
			return JsonUtility.ToJson(this.request);
		};
		System.Action<ResInfoRead> success = (ResInfoRead _res) =>
		{
			// _callback runs only after a successful reply. On failure it runs only if the
			// reconnect path later succeeds.
			if(_callback != null) _callback();
		};
		System.Action<ResStatus>	fail = (ResStatus _error) =>
		{
			// ネットワーク管理へ任せる
		};
		System.Action reconnect = () =>
		{
			ConnectInfoRead(_callback);
		};

		// 通信開始
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResInfoRead>("info/read/", request, success, fail, reconnect);
	}



	#region ボタンイベント
	/// <summary>
	/// セルタッチ
	/// </summary>
	void OnListItem(FreeCellData data)
	{
		InfoListData _data = data as InfoListData;

		isWebView = true;
		SingletonMonoBehaviour<DialogManager>.Instance.OpenInfoWeb(InfoType.Information, _data.infoData.url, () =>
			{
				isWebView = false;
			}
		);

		// 未読
		if(!_data.infoData.isRead)
		{
			// The Contains check stops an id from being queued twice and the unread count from
			// dropping twice for the same notice.
			if(!request.info_ids.Contains(_data.infoData.uniqueId))
			{
				request.info_ids.Add(_data.infoData.uniqueId);
				SingletonMonoBehaviour<GameDataManager>.Instance.playerInfo.notification_num_of_info--;
			}

			_data.infoData.isRead = true;

			// 再描画
			if(nowType == InfoViewType.New)   grid.UpdateAllCellData();
			if(nowType == InfoViewType.Old)   oldGrid.UpdateAllCellData();
			if(nowType == InfoViewType.Event) eventGrid.UpdateAllCellData();
		}

		// The read call is deferred to the next scene change. SceneControl invokes the callback
		// with nextScene, and ConnectInfoRead calls that after the server replies.
		if(!isInfoRead && request.info_ids.Count > 0)
		{
			isInfoRead = true;
			// ここで通信処理 非同期では行わない
			SceneControl.callback = (nextScene) =>
			{
				ConnectInfoRead(nextScene);
			};
		}
	}


	/// <summary>
	/// バックボタン
	/// </summary>
	public void BackButton()
	{
		// Back presses are ignored while the web dialog is open.
		if(isWebView) return;

		// 閲覧モードならトップに戻る
		if(isChangeType)
		{
			isChangeType = false;
			ChangeViewTypeTab(InfoViewType.New);
		}
		else
		{
			SceneControl.Load(SceneType.MyPage, true);
		}
	}

	/// <summary>
	/// Restores the header and footer, hides the web view root and clears isWebView so back presses
	/// work again.
	/// </summary>
	public void OnViewBackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(true);
		isWebView = false;

		webViewUiRoot.SetActive(false);
		Destroy(webViewObject);
	}

	/// <summary>
	/// タイトルに戻るボタン
	/// </summary>
	public void OnBackTitleBtn ()
	{
		SceneControl.Load (SceneType.Title, true);
	}

	/// <summary>
	/// Opening Old or Event sets isChangeType, so the next back press returns to New.
	/// </summary>
	public void OnOldButton()
	{
		isChangeType = true;
		ChangeViewTypeTab(InfoViewType.Old);
	}

	public void OnEventButton()
	{
		isChangeType = true;
		ChangeViewTypeTab(InfoViewType.Event);
	}
	#endregion ボタンイベント
}

using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// 協力バトル一覧 (co-op top): joins the lobby and lists the open co-op rooms of other players
/// (one MultiQuestButton each); joining one goes to the matching room.
/// </summary>
public class MultiTopController : MonoBehaviour
{
	/// <summary>
	/// ルームのプロパティのキー, in the order RoomInfoData copies them (MultiQuestButton reads
	/// them by position)
	/// </summary>
	public static List<string> propertiesStr = new List<string> {
		"userId", "mainUnitId", "userName", "userLevel", "eventId", "worldId", "dungeonId", "questId",
		"dungeonName", "isOpenRoom", "roomId", "isRoomActive",
	};

	public Fade fade;
	public FreeScrollGrid grid;
	/// <summary>
	/// 入室中 (one join at a time)
	/// </summary>
	public bool isQuestSelected;

	GameDataManager gdm;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(BackButton);
		hfm.SetFooterLight(FooterType.MyPage);
		hfm.ChangeHeader(false, false);
		hfm.DisplayBackButton(true);
	}

	void Start()
	{
		grid.InitData();
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
		if (PhotonNetwork.insideLobby) {
			RefreshRoomList();
		} else {
			PhotonNetwork.offlineMode = false;
			PhotonNetwork.ConnectUsingSettings("v0.2");
			SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
		}
	}

	void OnJoinedLobby()
	{
		SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
		RefreshRoomList();
	}

	/// <summary>
	/// ルーム一覧を更新: open, recruiting, not full, not the player's own, and public
	/// </summary>
	public void RefreshRoomList()
	{
		grid.ClearItem();
		foreach (RoomInfo room in PhotonNetwork.GetRoomList()) {
			if (room.name.StartsWith("Arena") || !room.open || room.playerCount >= room.maxPlayers) { continue; }
			Hashtable p = room.customProperties;
			if (p == null || !propertiesStr.TrueForAll(key => p[key] != null)) { continue; }
			if (p["isRoomActive"].ToString() == "0" || p["userId"].ToString() == gdm.UserId.ToString()) { continue; }
			if (p["isOpenRoom"].ToString() != ((int)GameCore.RoomType.Open).ToString()) { continue; }
			grid.AddItem(new RoomInfoData(room));
		}
		grid.UpdateAllCellData();
		foreach (MultiQuestButton btn in grid.GetComponentsInChildren<MultiQuestButton>()) { btn.multiTopController = this; }
	}

	/// <summary>
	/// ルームに入る (its quest becomes the selected quest)
	/// </summary>
	public void QuestJoin(RoomInfo _room)
	{
		Hashtable p = _room.customProperties;
		gdm.selectQuest = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuest(
			int.Parse(p["eventId"].ToString()), int.Parse(p["worldId"].ToString()),
			int.Parse(p["dungeonId"].ToString()), int.Parse(p["questId"].ToString()));
		gdm.selectRoomId = int.Parse(p["roomId"].ToString());
		gdm.selectRoomType = int.Parse(p["isOpenRoom"].ToString());
		SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
		if (!PhotonNetwork.JoinRoom(_room.name)) { OnPhotonJoinRoomFailed(null); }
	}

	void OnJoinedRoom()
	{
		SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
		gdm.isMultiBattleGesut = true;
		fade.FadeOut(0.35f, () => SceneControl.Load(SceneType.MultiMatching));
	}

	void OnPhotonJoinRoomFailed(object[] _codeAndMsg)
	{
		SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
		isQuestSelected = false;
		SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("マルチルームの入室に失敗しました。", () => { });
		RefreshRoomList();
	}

	public void BackButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		PhotonNetwork.Disconnect();
		PhotonNetwork.offlineMode = true;
		fade.FadeOut(0.35f, () => SceneControl.Load(SceneType.MyPage));
	}
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 協力マッチング (the co-op room): each member sends its player data to the others on entering;
/// the room's master starts the battle for everyone.
/// </summary>
public class MultiMatchingCtrl : MonoBehaviour
{
	public Fade fade;
	/// <summary>
	/// メンバーの名前 (seat n is lblMembers[n - 1])
	/// </summary>
	public UILabel[] lblMembers;
	public GameObject startButton;

	/// <summary>
	/// 自分のデータ
	/// </summary>
	public MultiMatchingUserData userData;
	/// <summary>
	/// 入室しているメンバー (userId, in the order they entered)
	/// </summary>
	public Dictionary<string, MultiMatchingUserData> mutchingPlayerInfo = new Dictionary<string, MultiMatchingUserData>();

	GameDataManager gdm;
	PhotonView pv;
	bool isBtn;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		gdm.battleMode = GameDataManager.BattleMode.Multi;
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.DisplayHf(false);
		pv = GetComponent<PhotonView>();
		if (pv == null) { pv = gameObject.AddComponent<PhotonView>(); }

		List<FormationData> formation = gdm.unitFormation.GetFormation();
		userData = new MultiMatchingUserData {
			nickName = gdm.user.data.nickname,
			userId = gdm.UserId.ToString(),
			userLv = gdm.user.data.level.ToString(),
			mainUnitId = formation.Count > 0 ? formation[0].unit_id.ToString() : "0",
			unitDatas = new List<MultiMatchingUnitData>(),
		};
		foreach (FormationData f in formation) {
			UnitData unit = gdm.userUnit.GetUnitData(f.unique_unit_id);
			if (unit == null) { continue; }
			userData.unitDatas.Add(new MultiMatchingUnitData { unitId = f.unit_id.ToString(), unitLv = unit.lv.ToString(), uniqueUnitId = f.unique_unit_id.ToString() });
		}
		ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
		props["userId"] = userData.userId;
		PhotonNetwork.SetPlayerCustomProperties(props);
	}

	void Start()
	{
		AddPlayer(userData);
		SendUserData();
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
	}

	/// <summary>
	/// 自分のデータ (and the leader unit it brings to the battle) to the other members
	/// </summary>
	void SendUserData()
	{
		MultiMatchingUnitData leader = userData.unitDatas[0];
		pv.RPC("AddPlayerRPC", PhotonTargets.Others, userData.userId, userData.nickName, userData.userLv, userData.mainUnitId, leader.unitLv, leader.uniqueUnitId);
	}

	/// <summary>
	/// メンバーの入室 (a member not known yet gets this player's data back)
	/// </summary>
	[PunRPC]
	public void AddPlayerRPC(string _userId, string _nickName, string _userLv, string _mainUnitId, string _unitLv, string _uniqueUnitId)
	{
		if (mutchingPlayerInfo.ContainsKey(_userId)) { return; }
		MultiMatchingUnitData leader = new MultiMatchingUnitData { unitId = _mainUnitId, unitLv = _unitLv, uniqueUnitId = _uniqueUnitId };
		AddPlayer(new MultiMatchingUserData { userId = _userId, nickName = _nickName, userLv = _userLv, mainUnitId = _mainUnitId, unitDatas = new List<MultiMatchingUnitData> { leader } });
		SendUserData();
	}

	void AddPlayer(MultiMatchingUserData _data)
	{
		mutchingPlayerInfo[_data.userId] = _data;
		UpdateMembers();
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer _player)
	{
		object id = _player.customProperties["userId"];
		if (id != null && mutchingPlayerInfo.Remove(id.ToString())) { UpdateMembers(); }
	}

	void UpdateMembers()
	{
		int number = 1;
		foreach (MultiMatchingUserData data in mutchingPlayerInfo.Values) {
			data.number = number.ToString();
			if (number <= lblMembers.Length) { lblMembers[number - 1].text = data.nickName + "  Lv" + data.userLv; }
			number++;
		}
		for (int i = number - 1; i < lblMembers.Length; i++) { lblMembers[i].text = string.Empty; }
		startButton.SetActive(PhotonNetwork.isMasterClient);
	}

	/// <summary>
	/// バトル開始 (the room's master only)
	/// </summary>
	public void OnStartButton()
	{
		if (isBtn || !PhotonNetwork.isMasterClient) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		if (PhotonNetwork.room != null) { PhotonNetwork.room.IsOpen = false; }
		pv.RPC("StartBattleRPC", PhotonTargets.All);
	}

	[PunRPC]
	public void StartBattleRPC()
	{
		isBtn = true;
		gdm.battleMode = GameDataManager.BattleMode.Multi;
		// each member's leader, in the order they entered the room
		gdm.battleUnits = new List<UnitData>();
		foreach (PhotonPlayer p in PhotonNetwork.playerList.OrderBy(x => x.ID)) {
			MultiMatchingUserData data;
			if (mutchingPlayerInfo.TryGetValue(p.customProperties["userId"] as string ?? string.Empty, out data)) { gdm.battleUnits.Add(LeaderUnit(data)); }
		}
		fade.FadeOut(0.35f, () => SceneControl.Load(SceneType.Battle));
	}

	/// <summary>
	/// A member's leader, built alike on every client (as the arena builds both parties)
	/// </summary>
	UnitData LeaderUnit(MultiMatchingUserData _data)
	{
		MultiMatchingUnitData leader = _data.unitDatas[0];
		UnitData unit = new UnitData();
		unit.CreateUnitData(int.Parse(leader.unitId), int.Parse(leader.unitLv));
		unit.userId = uint.Parse(_data.userId);
		unit.uniqueId = int.Parse(leader.uniqueUnitId);
		unit.userName = _data.nickName;
		unit.masterdSkillIds = new List<int>();
		unit.MathUpStatusToFriend();
		return unit;
	}

	public void OnBackButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		PhotonNetwork.LeaveRoom();
		gdm.battleMode = GameDataManager.BattleMode.Single;
		fade.FadeOut(0.35f, () => SceneControl.Load(gdm.isMultiBattleGesut ? SceneType.MultiTop : SceneType.World));
	}
}

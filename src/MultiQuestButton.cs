/*
 * Shows one open multiplayer room as a scroll-list cell and joins it on tap. UpdateData takes a
 * RoomInfoData and passes its property list to SetQuestData. SetQuestData reads the host name,
 * host level, main unit and quest ids by position, then looks up the quest and its destination in
 * master data. It fills the labels, the unit image and the element sprite. SelectQuest and the
 * quest info dialog's callback both join through multiTopController. Its isQuestSelected flag lets
 * only the first join request through.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiQuestButton : FreeScrollViewCell {

	public MultiTopController multiTopController;

	public UISprite imgElement;
	public UILabel lblUserName;
	public UILabel lblQuestTitle;
	public UILabel lblUserLevel;
	public UILabel lblMemberJoinCount;
	public UILabel lblMemberJoinMax;
	public UITexture imgUnitIcon;

	public RoomInfo roomInfo;
	public GameObject objDialogMultiRoomInfo;

	private string battleMasterUserName;
	private string battleTitle;
	private string battleMasterUserLevel;
	private string battleMenberUpperLimit;

	private string battleMainUnitId;
	//クエスト情報
	private string battleUserId;
	private int battleEventId;
	private int battleWorldId;
	private int battleDungeonId;
	private int battleQuestId;

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Cell data of any other FreeCellData type leaves the cell unchanged.
	/// </summary>
	public override void UpdateData(FreeCellData CellData){
		RoomInfoData roomInfoData = CellData as RoomInfoData;
		if (roomInfoData == null) {
			return;
		}

		Debug.Log ("++ room : " + roomInfoData.roomInfo.name
		           + ", playerCount : " + roomInfoData.roomInfo.playerCount);

		SetQuestData (roomInfoData.properties,roomInfoData.roomInfo);
	}
	public void SetQuestData(List<string> memoryRoom, RoomInfo memoryRoomInfo) {
		roomInfo = memoryRoomInfo;
		
		// Positions follow the MultiTopController.propertiesStr order that RoomInfoData used to
		// build the list: 1 is the main unit id, 2 the host name, 3 the host level, 4 to 7 the
		// quest ids and 8 the title. A list with fewer than nine entries throws, and so does a
		// non-numeric id, through int.Parse.
		battleMasterUserName = memoryRoom [2];
		battleTitle = memoryRoom [8];
		battleMasterUserLevel = memoryRoom [3];
		battleMainUnitId = memoryRoom [1];
		
		//クエスト情報
		battleEventId = int.Parse (memoryRoom [4]);
		battleWorldId = int.Parse (memoryRoom [5]);
		battleDungeonId = int.Parse (memoryRoom [6]);
		battleQuestId = int.Parse (memoryRoom [7]);

		MasterQuest.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuest(battleEventId, battleWorldId, battleDungeonId, battleQuestId);
		string destName = string.Empty;

		// A destination id of 0 or less leaves destName empty.
		int destIndex = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuestToDestinationId(battleEventId, battleWorldId, battleDungeonId, battleQuestId);
		if (0 < destIndex) {
			MasterDestination.Param destData = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDestination(destIndex);
			destName = destData.destination_name;
		}

		//データを反映させる
		lblUserName.text = battleMasterUserName;
		// For event ids above 1 only the quest name is shown. Otherwise the destination name goes
		// on a line above it, and that line is empty when no destination was found.
		lblQuestTitle.text = battleEventId > 1 ? data.name : destName + "\n" + data.name;
		lblUserLevel.text = battleMasterUserLevel;
		lblMemberJoinCount.text = memoryRoomInfo.playerCount.ToString();
		lblMemberJoinMax.text = "/" + memoryRoomInfo.maxPlayers.ToString();

		string bundleFolderName = AssetBundlePath.Unit + battleMainUnitId;
		// The image comes from the unit's asset bundle folder. The same id is then parsed to look
		// up the unit's element in master data.
		imgUnitIcon.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>(bundleFolderName, "image_full");
		int id = int.Parse(battleMainUnitId);

		MasterUnit.Param unitMst = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(id);

		imgElement.spriteName = "element_" + unitMst.elements.ToString();
	}

	public void SelectQuest() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// The flag lives on the shared controller. Once any cell starts a join, taps on every cell
		// are ignored until the flag is reset.
		if (multiTopController.isQuestSelected == false) {
			multiTopController.isQuestSelected = true;
			multiTopController.QuestJoin(roomInfo);
		}
	}

	/// <summary>
	/// Builds a quest info dialog for this room's quest from master data, with its waves, boss flag
	/// and the local trophy progress. Confirming the dialog joins under the same single-join rule
	/// as SelectQuest.
	/// </summary>
	void CreateDialogQuestInfo() {
		
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		MasterQuest.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuest(battleEventId, battleWorldId, battleDungeonId, battleQuestId);
		List<MasterWave.Param> waves = SingletonMonoBehaviour<MasterDataManager>.Instance.GetQuestWithWave(data.event_id, battleWorldId, battleDungeonId, battleQuestId);
		bool isBoss = SingletonMonoBehaviour<MasterDataManager>.Instance.IsQuestWithBoss(data.event_id, battleWorldId, battleDungeonId, battleQuestId);

		List<TrophyProgress> trophyProgress = gdm.trophyProgress.GetTrophyProgressList(battleEventId, battleWorldId, battleDungeonId, battleQuestId);

		GameObject dialog = GameObject.Instantiate (objDialogMultiRoomInfo, Vector3.zero , Quaternion.identity) as GameObject;
		dialog.transform.localScale = Vector3.one;
		
		QuestInfoDialog din = dialog.GetComponent<QuestInfoDialog>();
		din.SetMulti(data, waves, trophyProgress, isBoss, false);

		din.callback = () => {
			
			if (multiTopController.isQuestSelected == false) {
				multiTopController.isQuestSelected = true;
				multiTopController.QuestJoin(roomInfo);
			}
			
		};
		
		dialog.SetActive (true);
		
	}
}

/// <summary>
/// Per-row data for the mission scroll lists, wrapping one mission and its list category. Its flags
/// tell MissionListItem when to force a redraw and which cell first bound the row.
/// </summary>
public class MissionListData : FreeCellData
{
	public enum MissionListType {
		None,
		Clear,
		Challenge,
		Completed,
	}

	public int Index {
		get { return _index; }
		set { _index = value; }
	}

	public int _index = 0;

	public UserMission.Param missionData;

	public int selectIndex = 0;
	public int price = 0;
	public bool isFormation = false;
	// 表示させないか
	public bool isRemove = false;
	// 更新するか
	public bool isUpdate = false;
	// 報酬受け取ったか
	public bool isReceive = false;
	public MissionListItem receiveItem;

	public MissionListType listType = MissionListType.None;

}

/// <summary>
/// ワールドマップの大陸 (WorldSceneState builds one per age and mainland).
/// </summary>
public class ProgressWorlds
{
	public int eventId;
	public int worldId;
	public int ageId;
	public int mainlandId;
	public bool isAdd;
}

/// <summary>
/// ワールドマップのダンジョン (one per age and dungeon).
/// </summary>
public class ProgressDungeons
{
	public int eventId;
	public int worldId;
	public int ageId;
	public int mainlandId;
	public int dungeonId;
	public bool isAdd;
}

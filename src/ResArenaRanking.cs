/// <summary>
/// pvp/top: the ranking strings are packed as in RespBattleResultArena; the arena parts are
/// handed to ArenaData.
/// </summary>
[System.Serializable]
public class ResArenaRanking
{
	public int status;
	public string my_ranking;
	public string my_around_ranking;
	public string friend_ranking;
	public string top_ranking;
	public string class_ranking;
	public string arena_status;
	public string arena_received_class_reward;
}

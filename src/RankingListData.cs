/// <summary>
/// ランキングのリストデータ: one row of an arena ranking (the server text of ArenaRankingUserData
/// read as numbers) and the cell that shows it.
/// </summary>
public class RankingListData : FreeCellData
{
	public int _index;
	public Ranking ranking;
	/// <summary>
	/// この行を表示しているセル (null until a cell shows it)
	/// </summary>
	public RankingListItem recieveItem;

	public int Index { get { return _index; } set { _index = value; } }

	public RankingListData(ArenaRankingUserData _data)
	{
		ranking = new Ranking();
		uint.TryParse(_data.userId, out ranking.userId);
		int.TryParse(_data.rank, out ranking.rank);
		ranking.nickName = _data.nickName;
		int.TryParse(_data.userLv, out ranking.userLevel);
		int.TryParse(_data.mainUnitId, out ranking.rederUnitId);
		int.TryParse(_data.unitRarity, out ranking.rare);
		int.TryParse(_data.arenaPoint, out ranking.arenaPoint);
		int.TryParse(_data.arenaClass, out ranking.arenaClass);
	}
}

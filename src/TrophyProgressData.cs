using System.Collections.Generic;

/// <summary>
/// 冒険ログ情報: the quest missions of every quest, from the player info's trophy_progress.
/// </summary>
public class TrophyProgressData
{
	public List<TrophyProgress> datas = new List<TrophyProgress>();

	public void Construct(List<TrophyProgress> _list)
	{
		datas = _list != null ? new List<TrophyProgress>(_list) : new List<TrophyProgress>();
	}

	/// <summary>
	/// The quest's missions in mission order; the rows themselves, so a change shows everywhere.
	/// </summary>
	public List<TrophyProgress> GetTrophyProgressList(int _eventId, int _worldId, int _dungeonId, int _questId)
	{
		List<TrophyProgress> list = datas.FindAll(p => p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId && p.quest_id == _questId);
		list.Sort((a, b) => a.mission_id - b.mission_id);
		return list;
	}
}

using System.Collections.Generic;
using LitJson;

/// <summary>
/// 開放済みクエスト情報: enterable_quest_list is a JSON array of {"event_id", "world_id",
/// "dungeon_id", "quest_id"}, the quests the user may enter now.
/// </summary>
public class EnterableQuestData
{
	public class Quest
	{
		public int event_id;
		public int world_id;
		public int dungeon_id;
		public int quest_id;
	}

	public List<Quest> datas = new List<Quest>();

	public void Construct(string _json)
	{
		datas = string.IsNullOrEmpty(_json) ? new List<Quest>() : JsonMapper.ToObject<List<Quest>>(_json);
	}

	public bool IsEnterableQuest(int _eventId, int _worldId, int _dungeonId, int _questId)
	{
		return datas.Exists(p => p.event_id == _eventId && p.world_id == _worldId && p.dungeon_id == _dungeonId && p.quest_id == _questId);
	}
}

using System.Collections.Generic;
using LitJson;

/// <summary>
/// イベント開催情報. event_period is a JSON array of EventPeriodStatus rows; open_time counts the
/// seconds left from nowUnixTime, the game time when the rows arrived.
/// </summary>
public class EventPeriodData
{
	public List<EventPeriodStatus> datas = new List<EventPeriodStatus>();
	public long nowUnixTime;

	public void Construct(string _json)
	{
		datas = string.IsNullOrEmpty(_json) ? new List<EventPeriodStatus>() : JsonMapper.ToObject<List<EventPeriodStatus>>(_json);
		nowUnixTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime();
	}

	/// <summary>
	/// Null when the server sent nothing for the event.
	/// </summary>
	public EventPeriodStatus GetEventPeriodStatus(int _eventId)
	{
		return datas.Find(p => p.event_id == _eventId);
	}
}

/// <summary>
/// 開催状態: event_status 1 while held, is_open_week 1 when opened for the week, open_time seconds
/// until it closes.
/// </summary>
[System.Serializable]
public class EventPeriodStatus
{
	public int event_id;
	public int event_status;
	public int is_open_week;
	public int open_time;
}

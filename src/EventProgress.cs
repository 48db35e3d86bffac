using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

/// <summary>
/// イベント進行状態: the progress id reached in each event, keyed by event id. The main story is
/// event 1; master is the MasterEventProgress row of its current progress id (null before the
/// master data or the row is there). event_progress_status is a JSON array
/// of {"event_id", "progress_id"}.
/// </summary>
public class EventProgress
{
	const int MainEventId = 1;

	class Row
	{
		public int event_id;
		public int progress_id;
	}

	public Dictionary<int, EventProgressData> dataList = new Dictionary<int, EventProgressData>();
	public MasterEventProgress.Param master {
		get {
			int progressId = GetMainProgressId();
			MasterEventProgress table = SingletonMonoBehaviour<MasterDataManager>.Instance.master_event_progress;
			return table == null ? null : table.param.Find(p => p.event_id == MainEventId && p.progress_id == progressId);
		}
	}

	public void Construct(string _json)
	{
		dataList = new Dictionary<int, EventProgressData>();
		if (!string.IsNullOrEmpty(_json)) {
			foreach (Row row in JsonMapper.ToObject<List<Row>>(_json)) {
				EventProgressData data = new EventProgressData();
				data.eventId = row.event_id;
				data.eventProgressId = row.progress_id;
				dataList[data.eventId] = data;
			}
		}
	}

	public void ClearData()
	{
		dataList.Clear();
	}

	/// <summary>
	/// The main story moved on to _progressId (battle result).
	/// </summary>
	public void Update(int _progressId)
	{
		EventProgressData data;
		if (!dataList.TryGetValue(MainEventId, out data)) {
			data = new EventProgressData();
			data.eventId = MainEventId;
			dataList.Add(MainEventId, data);
		}
		data.eventProgressId = _progressId;
	}

	/// <summary>
	/// Progress id of the main story; 0 before any.
	/// </summary>
	public int GetMainProgressId()
	{
		EventProgressData data;
		return dataList.TryGetValue(MainEventId, out data) ? data.eventProgressId : 0;
	}

	/// <summary>
	/// Enters a new player at the first progress of the main story, unless one is held, then
	/// calls _callback.
	/// </summary>
	public void EntryEventProgress(Action _callback)
	{
		if (GetMainProgressId() == 0) {
			List<MasterEventProgress.Param> rows = SingletonMonoBehaviour<MasterDataManager>.Instance.master_event_progress.param.FindAll(p => p.event_id == MainEventId);
			if (rows.Count > 0) {
				Update(rows.Min(p => p.progress_id));
			}
		}
		if (_callback != null) {
			_callback();
		}
	}
}

/// <summary>
/// Progress reached in one event.
/// </summary>
public class EventProgressData
{
	public int eventId;
	public int eventProgressId;
}

/*
 * Stores info rows with banner, priority and timing fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//お知らせマスター
public class MasterInfo : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int info_type;
		public string title;
		public int banner_group_id;
		public int banner_id;
		public int priority_group;
		public int priority;
		/// <summary>
		/// These times are long rather than int, so values above 2147483647 still fit.
		/// </summary>
		public long open_at;
		public long close_at;
		public long event_open_at;
		public long event_close_at;
	}
}

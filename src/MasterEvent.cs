/*
 * Stores event rows as a Unity asset; each row holds several integer type codes, with its start
 * and close times kept as strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//イベントマスター
public class MasterEvent : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int event_id;
		public int event_type;
		public int quest_type;
		public int category_type;
		public int progress_type;
		public string started_at;
		public string closed_at;
	}
}

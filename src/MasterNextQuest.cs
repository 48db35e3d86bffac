/*
 * ScriptableObject asset that lists rows attaching a message string to an event_id and progress_id
 * pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//次のクエスト案内マスター
public class MasterNextQuest : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int event_id;
		public int progress_id;
		public string message;
	}
}

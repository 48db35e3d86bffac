/*
 * ScriptableObject asset that lists title and message text rows keyed by a message_type and
 * message_id pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//プレゼントメッセージマスター
public class MasterPresentMessage : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int message_type;
		public int message_id;
		public string title;
		public string message;
	}
}

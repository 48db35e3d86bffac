/*
 * ScriptableObject asset of serializable rows giving a campaign_type string and id with int
 * started_at and ended_at values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//キャンペーン開催期間　マスター
public class MasterCampaignPeriod : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public string campaign_type;
		public int campaign_id;
		public int started_at;
		public int ended_at;
	}
}

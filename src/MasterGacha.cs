/*
 * Stores gacha rows as a Unity asset; the nested enums name integer codes, but no field is typed
 * with them, so every field stays a plain int.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ガチャマスター
public class MasterGacha : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public enum DischargeCountType {
			Once = 1,
			Tenth = 2,
		}
		public enum DischargeItemType {
			Unit = 1,
			Accessory = 2,
		}
		/// <summary>
		/// The codes skip 1 and 5, so (AmountType)4 is SkyGoldAndFreeSkyGold, while (AmountType)5
		/// still casts without error to an unnamed value.
		/// </summary>
		public enum AmountType {
			SkyGold = 2,
			FreeSkyGold = 3,
			SkyGoldAndFreeSkyGold = 4,
			Zeny = 6,
			Ticket = 7,
		}
		public enum LimitType {
			LimitGacha = 2,
			DayGachaZeny = 3,
			DayGachaGold = 4,
		}

		public int id;
		public int gacha_id;
		public int gacha_group_id;
		public int amount_type;
		public int currency_type;
		public int ticket_id;
		public int value;
		public int discharge_count_type;
		public int discharge_item_type;
		public int limit_type;
		public int start_time;
		public int end_time;
	}
}

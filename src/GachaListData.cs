/*
 * Holds one gacha group's display entry. It carries settings taken from a master gacha row and its
 * banner, the pickup banner ids, and the open gacha rows of that group. Both constructors leave
 * the two lists non-null.
 */
using System.Collections.Generic;

public class GachaListData
{
	// サーバーから取得するデータ key=gacha_group_id (IntKeyList)
	public int gacha_type; // 0:ガチャ 1:交換所
	public int group_id;
	public int amount_type;
	public int currency_type;
	public int sort_priority;
	public int discharge_item_type;
	public int discharge_count_type;
	public int limit_type;
	public int start_time;
	public int end_time;

	// サーバーから取得するデータ key=banner_id (IntKeyList)
	public int banner_id;
	public int ticket_id;

	// マスターデータから取得する値
	public List<int> pickup_banner_ids;
	public List<MasterGacha.Param> gachaDatas;
	public int limitDisp;

	public GachaListData()
	{
		// Lists start empty rather than null, so callers can add to them directly.
		this.pickup_banner_ids = new List<int>();
		this.gachaDatas = new List<MasterGacha.Param>();
	}

	public GachaListData(GachaListData _data)
	{
		this.gacha_type = _data.gacha_type;
		this.group_id = _data.group_id;
		this.amount_type = _data.amount_type;
		this.currency_type = _data.currency_type;
		this.sort_priority = _data.sort_priority;
		this.banner_id = _data.banner_id;
		this.ticket_id = _data.ticket_id;
		this.discharge_item_type = _data.discharge_item_type;
		this.discharge_count_type = _data.discharge_count_type;
		this.limit_type = _data.limit_type;
		this.start_time = _data.start_time;
		this.end_time = _data.end_time;

		// New lists are created, so adding or removing items in the copy leaves the source's lists
		// unchanged.
		this.pickup_banner_ids = new List<int>( _data.pickup_banner_ids );
		this.gachaDatas = new List<MasterGacha.Param>( _data.gachaDatas );
	}
}

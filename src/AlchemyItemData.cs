/*
 * Plain field holder that AlchemyResultWindow.Set reads for recipe id, cost and name.
 */
using UnityEngine;

public class AlchemyItemData
{
	public int id ;
	public int item_id ;
	public int item_type ;
	public int need_money ;
	public string  name ;
	public string  short_desc ;
	public string  long_desc ;
	public int rarity ;
	public int icon_id ;
}

using System;
using System.Collections.Generic;

/// <summary>
/// ユニット売却リクエスト (sell_unit/sell/): one entry per sold unit, as ReqSallAcce for accessories.
/// </summary>
[Serializable]
public class ReqSellUnit
{
	public uint user_id;
	public List<SellUnit> units = new List<SellUnit>();
}

[Serializable]
public class SellUnit
{
	public int unique_unit_id;
	public int unit_id;
	public ushort level;
}

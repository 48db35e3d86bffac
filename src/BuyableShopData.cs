using System.Collections.Generic;
using LitJson;

/// <summary>
/// 購入可能商品情報: buyable_shop_list is a JSON array of {"package_type", "package_id"}, the
/// packages this user may still buy.
/// </summary>
public class BuyableShopData
{
	public class Package
	{
		public string package_type;
		public int package_id;
	}

	public List<Package> datas = new List<Package>();

	public void Construct(string _json)
	{
		datas = string.IsNullOrEmpty(_json) ? new List<Package>() : JsonMapper.ToObject<List<Package>>(_json);
	}

	public bool IsShopPackageData(string _type, int _id)
	{
		return datas.Exists(p => p.package_type == _type && p.package_id == _id);
	}
}

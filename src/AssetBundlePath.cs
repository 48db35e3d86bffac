public class AssetBundlePath
{
	public static string Unit = "Units/c";
	public static string BtlEffectPrefab = "Effect/prefab/";
	public static string BtlEffectTex = "Effect/texture/";
	public static string BtlEffectM3R = "Effect/m3r/m3r";
	public static string TreasureBox = "TreasureBox/treasurebox";
	public static string ItemImage = "Images/Item/";
	public static string AccessoryImage = "Images/Accessory/mg_";
	public static string AccessoryFile = "mg_";
	public static string LoginBonusImage = "Images/LoginBonus/";

	/// <summary>
	/// ユニット情報のパスを獲得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public static string GetUnitPath( int _id )
	{
		// Example: id 12 gives "Units/c12", and its asset name is "c12.prefab".
		return AssetBundlePath.Unit + _id;
	}

	/// <summary>
	/// ユニットのアセット名を獲得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public static string GetUnitAssetName( int _id )
	{
		return "c" + _id + ".prefab";
	}

	/// <summary>
	/// バトルエフェクトPrefabのパスを取得
	/// </summary>
	/// <param name="_name"></param>
	/// <returns></returns>
	public static string GetBtlEffPrefabPath( string _name )
	{
		return AssetBundlePath.BtlEffectPrefab + _name;
	}

	/// <summary>
	/// バトルエフェクトテクスチャのパスを取得
	/// </summary>
	/// <param name="_name"></param>
	/// <returns></returns>
	public static string GetBtlEffTexPath( string _name )
	{
		return AssetBundlePath.BtlEffectTex + _name;
	}

	/// <summary>
	/// アイテム画像のPath取得
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="_id"></param>
	/// <returns></returns>
	public static string GetItemImgPath( int _type , int _id )
	{
		// The type prefix is joined directly to the id. Example: type 6, id 30 gives
		// "Images/Item/item_30", and type 3, id 12 gives "Images/Item/evo_u12".
		return AssetBundlePath.ItemImage + GetItemTypeName( _type ) + _id.ToString();
	}

	/// <summary>
	/// アイテムファイル名の取得
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="_id"></param>
	/// <returns></returns>
	public static string GetItemFileName( int _type , int _id )
	{
		return GetItemTypeName( _type ) + _id.ToString();
	}

	/// <summary>
	/// 通常アイテムタイプ名を取得
	/// </summary>
	/// <param name="_type"></param>
	/// <returns></returns>
	public static string GetItemTypeName( int _type )
	{
		switch( _type )
		{
			case 3:
				return "evo_u";
			case 4:
				return "evo_a";
			case 5:
				return "exp_u";
			case 6:
				return "item_";
			case 7:
				return "pre_";
			case 8:
				return "rune_u";
			case 9:
				return "rune_a";
			case 15:
				return "ticket_";
			case 16:
				return "lp_item_";
			case 17:
				return "exp_a";
			case 18:
				return "trust_u";
		}

		// Any type not listed maps to "non", so the resulting path still builds but names "non" +
		// id.
		return "non";
	}

	/// <summary>
	/// アクセ画像のPath取得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public static string GetAcceImgPath( int _id )
	{
		// D3 zero-pads to three digits. Example: 7 gives "Images/Accessory/mg_007", while 1234
		// stays four digits.
		return AssetBundlePath.AccessoryImage + _id.ToString( "D3" );
	}

	/// <summary>
	/// アクセのファイル名取得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public static string GetAcceImgFileName( int _id )
	{
		return AssetBundlePath.AccessoryFile + _id.ToString( "D3" );
	}
}

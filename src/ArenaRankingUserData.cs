//==========================================================================//
//　アリーナのランキング情報								 	                //
//==========================================================================//
public class ArenaRankingUserData
{
	public string userId;
	/// <summary>
	/// Stored as text like every field here, so parse it before sorting numerically, or "10" orders
	/// before "9".
	/// </summary>
	public string rank;
	public string nickName;
	public string userLv;
	public string mainUnitId;
	public string unitRarity;
	/// <summary>
	/// Also text, so parse it before summing or comparing points.
	/// </summary>
	public string arenaPoint;
	public string arenaClass;
}

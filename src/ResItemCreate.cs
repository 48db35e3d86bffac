using UnityEngine;

/// <summary>
/// Holds an integer status plus four string fields.
/// </summary>
public class ResItemCreate
{
	public int status ;
	public string success ;
	public string user_accessory ;
	public string item_box ;
	public string ability_box ;
}

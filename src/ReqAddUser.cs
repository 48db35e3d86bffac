using UnityEngine;

/// <summary>
/// Request body for registering a new player.
/// </summary>
public class ReqAddUser
{
	// ニックネーム
	public string nickname;
	// チュートリアルフラグ
	public string tutorial;
	// アイテム
	public int item;
    // adid
    public string adid;
}

/*
 * Holds the result fields of an add-user response, all reset to zero or empty when constructed.
 */
using UnityEngine;

public class AddUserRes
{
	// ステータス
	public byte status;
	
	// ニックネーム
	public string nickname;

	// ユーザーID
	public uint user_id;

	// 既存ユーザー設定
	public int exist_user;

	// コンストラクタ
	public AddUserRes()
	{
		this.status = 0;
		this.nickname = string.Empty;
		this.user_id = 0;
		this.exist_user = 0;
	}
}

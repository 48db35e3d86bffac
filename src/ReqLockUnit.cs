using System;
using System.Collections.Generic;

/// <summary>
/// ユニットのロック状態送信 (lock/unit/)
/// </summary>
[Serializable]
public class ReqLockUnit
{
	public uint			user_id;				// ユーザーID
	public List<Locker>	locker = new List<Locker>();

	[Serializable]
	public class Locker
	{
		public int unique_unit_id;				// 個体ID
		public int is_lock;						// ロック状態（0:未ロック、1:ロック）
	}
}

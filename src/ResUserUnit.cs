using System;

/// <summary>
/// HTTP受信用のユニット情報 (user_unit の1件; UserUnit.AddData と GachaView が文字列から組み立てる)
/// </summary>
[Serializable]
public class ResUserUnit
{
	public int			unique_id;				// 個体ID
	public uint			user_id;				// ユーザーID
	public int			unit_id;				// 種別ID
	public ushort		level;					// レベル
	public uint			experience;				// 経験値
	public byte			unit_lock_flag;			// ロック状態（0:未ロック、1:ロック）
	public float		current_trust_cost;		// 信頼度
	public int			abilityFrameCnt;		// アビリティ装備枠数
	public long			update_time;			// 更新日時
	public long			create_time;			// 生成日時
	public bool			isNew;					// 新規取得
	public int			rarity;					// レアリティ (ガチャ結果)
	public int			is_premium;				// 1:プレミアム演出 (ガチャ結果)
}

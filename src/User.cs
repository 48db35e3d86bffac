/*
 * Holds the player's profile as received from the server and derives values from it. User copies a
 * UserData record and fills HonorData and stamina fields from delimited strings. It also spends
 * free and paid currency and computes experience totals and progress from a fixed curve, capped by
 * a maximum level taken from master data. UserQuestData parses '@'-separated, tab-delimited quest
 * records into UserQuestParam entries and later updates counts on entries it already holds.
 */
using System;
using BattleTypes;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flat serializable record of the user's profile fields; User.Construct copies it field by field.
/// </summary>
[System.Serializable]
public class UserData
{
	public long device_id;										//[CST]端末ID
	public uint user_id;											//[int]ユーザーID
	public string nickname;										//[CST][String]ニックネーム
	public string comment;										//[CST][String]コメント
	public ushort level;											//[int]レベル
	public uint experience;										//[int]経験値
	public long gold;											//[int]コイン数
	public int free_stone_count;								//[int]無料ゴールド
	public int stone_count;										//[Int]ゴールド
	public byte arena_point;										//[Int]アリーナポイント
	public ushort arena_class;
	public ushort max_material_count;							//[int]素材最大保存数
	public ushort current_material_count;						//[CST][Int]現在の獲得した素材の数
	public ushort max_present_count;									//[CST][int]プレゼント所持可能数
	public ushort current_present_count;								//[CST][Int]現在のプレゼントの数
	public ushort max_friend_count;								//[int]最大フレンド数
	public ushort current_friend_count;							//[int]現在のフレンド数
	public ushort max_accessory_count;							//[CST][int]アクセサリ所持可能数
	public ushort current_accessory_count;						//[CST][Int]現在の所持アクセサリ数
	public ushort max_bp;										//[int]BP上限
	public ushort current_bp;									//[int]現在のBP
	public ushort max_unit_count;								//[int]魔者所持可能数
	public ushort current_unit_count;							//[CST][int]現在の魔者数
	public ushort max_lp;										//[int]LP上限
	public ushort current_lp;									//[int]現在のLP
	public int lp_recovery_sec;									//[int]LP回復までの秒
	public ushort max_item_count;								//[CST][int]アイテム所持可能数
	public ushort current_item_count;							//[int]現在のアイテム数
	public ushort max_formation_cost;				     // [int]編成最大コスト
	public bool tutorial_end;
	public int tutorial_status;									//[int]チュートリアルステータス
	public bool town_open;
	public bool gacha_open;
	public bool friend_open;									//[int]フレンド開放状況
	public bool ban;											//[Boolean]警告BANフラグ
    public int tips_status_for_cond;

	public long create_time;
	public long update_time;

	//[m_u00154] 追加UI:HP表示切り替えの追加（HPダメージ数値の見直し）
	public ushort max_raid_lp;									//[int]最大LP
	public ushort current_raid_lp;							    //[int]現在のLP
	public int raid_lp_recovery_sec;						    //[int]LP回復までの秒
}

/// <summary>
/// Each field is the raw text at one position of the string ConstructHonor splits, with no numeric
/// parsing.
/// </summary>
public class HonorData
{
	public string level;
	public string totalLoginDays;
	public string continuousLoginDays;
	public string friendCount;
	public string totalGold;
	public string totalZeny;
	public string questChallengeCount;
	public string questClearCount;
	public string multiChallengeCount;
	public string multiClearCount;
	public string unitEvolutionCount;
	public string unitAwakeCount;
	public string unitGearCompCount;
	public string unitStrengtheningCount;
	public string unitDefeatCount;
	public string accessoryEvolutionCount;
	public string accessoryAwakeCount;
	public string accessoryGearCompCount;
	public string accessoryStrengtheningCount;
	public string accessoryGetCount;
	public string unitRare1GetCount;
	public string unitRare2GetCount;
	public string unitRare3GetCount;
	public string unitRare4GetCount;
	public string unitRare5GetCount;
	public string unitRare6GetCount;
	public string maxDamage;
	public string alchemyCount;
	public string arenaPoint;
	public string arenaJoinCount;
	public string arenaWinCount;

}

/// <summary>
/// ユーザー情報
/// </summary>
public class User
{
	/// <summary>
	/// プレイヤーレベルの範囲
	/// </summary>
	private const int MinLv = 1, MaxLv = 99;
	/// <summary>
	/// プレイヤー経験値の範囲
	/// </summary>
	private const int MinExp = 0, MaxExp = 963492;

	/// <summary>
	/// ユーザー情報
	/// </summary>
	public UserData data;

	/// <summary>
	/// 名誉
	/// </summary>
	public HonorData honor;
			

	/// <summary>
	/// ユーザー情報インスタンスを生成
	/// </summary>
	/// <param name="_data">User data.</param>
	public void Construct( UserData _data )
	{
		// Builds a new UserData so the caller's object is not shared. Every field is copied except
		// lp_recovery_sec, which stays 0 until ConstructStamina sets it.
		data = new UserData();

		data.device_id = _data.device_id;										//[CST]端末ID
		data.user_id = _data.user_id;											//[int]ユーザーID
		data.nickname = _data.nickname;											//[CST][String]ニックネーム
		data.comment = _data.comment;											//[CST][String]コメント
		data.level = _data.level;												//[int]レベル
		data.experience = _data.experience;										//[int]経験値
		data.gold = _data.gold;													//[int]コイン数
		data.free_stone_count = _data.free_stone_count;					//無料ゴールド
		data.stone_count = _data.stone_count;									//[Int]ゴールド
		data.arena_point = _data.arena_point;									//[Int]アリーナポイント
		data.arena_class = _data.arena_class;
		data.max_material_count = _data.max_material_count;					//[int]素材最大保存数
		data.current_material_count = _data.current_material_count;				//[CST][Int]現在の獲得した素材の数
		data.max_present_count = _data.max_present_count;								//[CST][int]プレゼント所持可能数
		data.current_present_count = _data.current_present_count;							//[CST][Int]現在のプレゼントの数
		data.max_friend_count = _data.max_friend_count;						//[int]最大フレンド数
		data.current_friend_count = _data.current_friend_count;					//[int]現在のフレンド数
		data.max_accessory_count = _data.max_accessory_count;					//[CST][int]アクセサリ所持可能数
		data.current_accessory_count = _data.current_accessory_count;				//[CST][Int]現在の所持アクセサリ数
		data.max_bp = _data.max_bp;												//[int]BP上限
		data.current_bp = _data.current_bp;										//[int]現在のBP
		data.max_unit_count = _data.max_unit_count;								//[int]魔者所持可能数
		data.current_unit_count = _data.current_unit_count;						//[CST][int]現在の魔者数
		data.max_lp = _data.max_lp;												//[int]LP上限
		data.current_lp = _data.current_lp;										//[int]現在のLP
		data.max_item_count = _data.max_item_count;								//[CST][int]アイテム所持可能数
		data.current_item_count = _data.current_item_count;						//[int]現在のアイテム数
		data.max_formation_cost = _data.max_formation_cost;					//[int]編成最大コスト
		data.tutorial_end = _data.tutorial_end;
		data.tutorial_status = _data.tutorial_status;									//[int]チュートリアルステータス
		data.town_open = _data.town_open;
		data.gacha_open = _data.gacha_open;
		data.friend_open = _data.friend_open;									//[int]フレンド開放状況
		data.ban = _data.ban;													//[Boolean]警告BANフラグ
        data.tips_status_for_cond = _data.tips_status_for_cond;
		data.create_time = _data.create_time;
		data.update_time = _data.update_time;

		//[m_u00154] 追加UI:HP表示切り替えの追加（HPダメージ数値の見直し）
		data.max_raid_lp = _data.max_raid_lp;								//[int]最大LP
		data.current_raid_lp = _data.current_raid_lp;						//[int]現在のLP
		data.raid_lp_recovery_sec = _data.raid_lp_recovery_sec;						//[int]LP回復までの秒
	}

	public void ConstructHonor(string _honor)
	{
		// Fields are positional and separated by the 0x01 character; fewer than 31 parts makes the
		// indexing below throw IndexOutOfRangeException. An existing HonorData object is reused
		// and overwritten.
		string[] honors = _honor.Split('\x01');
		if(honor == null) honor = new HonorData();

		honor.level = honors[0];
		honor.totalLoginDays = honors[1];
		honor.continuousLoginDays = honors[2];
		honor.friendCount = honors[3];
		honor.totalGold = honors[4];
		honor.totalZeny = honors[5];
		honor.questChallengeCount = honors[6];
		honor.questClearCount = honors[7];
		honor.multiChallengeCount = honors[8];
		honor.multiClearCount = honors[9];
		honor.unitEvolutionCount = honors[10];
		honor.unitAwakeCount = honors[11];
		honor.unitGearCompCount = honors[12];
		honor.unitStrengtheningCount = honors[13];
		honor.unitDefeatCount = honors[14];
		honor.accessoryEvolutionCount = honors[15];
		honor.accessoryAwakeCount = honors[16];
		honor.accessoryGearCompCount = honors[17];
		honor.accessoryStrengtheningCount = honors[18];
		honor.accessoryGetCount = honors[19];
		honor.unitRare1GetCount = honors[20];
		honor.unitRare2GetCount = honors[21];
		honor.unitRare3GetCount = honors[22];
		honor.unitRare4GetCount = honors[23];
		honor.unitRare5GetCount = honors[24];
		honor.unitRare6GetCount = honors[25];
		honor.maxDamage = honors[26];
		honor.alchemyCount = honors[27];
		honor.arenaPoint = honors[28];
		honor.arenaJoinCount = honors[29];
		honor.arenaWinCount = honors[30];
	}

	public void ConstructStamina(string _stamina)
	{
		// Expects six tab-separated integers in this order: LP, seconds to next LP, BP, seconds to
		// next BP, raid LP, seconds to next raid LP. Fewer parts or non-numeric text throws before
		// anything is stored.
		string[] stamina = _stamina.Split('\t');
		int now_lp = int.Parse(stamina[0]);
		int next_lp_sec = int.Parse(stamina[1]);
		int now_bp = int.Parse(stamina[2]);
		int next_bp_sec = int.Parse(stamina[3]);
		//[m_u00154] 追加UI:HP表示切り替えの追加（HPダメージ数値の見直し）
		int now_raid_lp = int.Parse(stamina[4]);            //レクエストLP
		int next_raid_lp_sec = int.Parse(stamina[5]);       //Lp更新時間（秒盛）
		Debug.Log("++++ ConstructStamina");
		Debug.Log("++ now_lp: " + now_lp + ", next_lp_sec: " + next_lp_sec+ ", now_bp: " + now_bp+ ", next_bp_sec: " + next_bp_sec);

		//[m_u00154] 追加UI:HP表示切り替えの追加（HPダメージ数値の見直し）
		Debug.Log("++ now_raid_lp: " + now_raid_lp + ", next_raid_lp_sec: " + next_raid_lp_sec);

        // With no user data loaded, the parsed values are only logged; BP and its timer are stored
        // on the arena status, not on data.
        if(data != null)
        {
            data.current_lp = (ushort)now_lp;
            data.lp_recovery_sec = next_lp_sec;

            SingletonMonoBehaviour<GameDataManager>.Instance.arena.status.bp = now_bp;
            SingletonMonoBehaviour<GameDataManager>.Instance.arena.status.bp_recovery_sec = next_bp_sec;
            //[m_u00154] 追加UI:HP表示切り替えの追加（HPダメージ数値の見直し）
            SingletonMonoBehaviour<GameDataManager>.Instance.SetRecoveryLpTime( next_lp_sec );
            SingletonMonoBehaviour<GameDataManager>.Instance.SetRecoveryBpTime(next_bp_sec);

			SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateLife();

			//[m_u00154] 追加UI:HP表示切り替えの追加（HPダメージ数値の見直し）
			data.current_raid_lp = (ushort)now_raid_lp;
			data.raid_lp_recovery_sec = next_raid_lp_sec;   
			SingletonMonoBehaviour<GameDataManager>.Instance.SetRecoveryRaidLpTime( next_raid_lp_sec );
        }
	}

	/// <summary>
	/// データ初期化
	/// </summary>
	public void ClearData()
	{
		// Later calls that read data, such as GetGoldValue, throw until Construct runs again.
		data = null;
		honor = null;
	}

	/// <summary>
	/// core、gold値を計算合計して返します
	/// </summary>
	/// <returns>The gold value.</returns>
	public int GetGoldValue()
	{
		// The spendable total is the paid count plus the free count.
		return data.stone_count + data.free_stone_count;
	}

	/// <summary>
	/// gold消費
	/// </summary>
	/// <param name="_value">Value.</param>
	public void ConsumptionGold(int _value)
	{
		Debug.Log("ゴールド消費");
		// Free currency is spent first and the rest comes from the paid count. Example: free 30,
		// paid 100 and value 50 give cost 20, so free becomes 0 and paid becomes 80.
		if(data.free_stone_count >= _value)
			data.free_stone_count -= _value;
		else
		{
			int cost = _value - data.free_stone_count;
			data.free_stone_count = 0;
			data.stone_count -= cost;
		}
		Debug.Log(" 無償分 " + data.free_stone_count);
		Debug.Log(" 有償分 " + data.stone_count);
	}


	/// <summary>
	/// レベルから現在の必要経験値数
	/// </summary>
	/// <returns>The level experience.</returns>
	/// <param name="_lv">Lv.</param>
	public int MathTotalExp(int _lv)
	{
		// Level 1 or lower returns 0 without using the curve.
		if (_lv <= 1) {
			return MinExp;
		}
		double total = 0;
		double earnedValue = _lv;
		double constant = 4;
		double index = 3.05;
		double Deviation = 1.6;

		// The total experience for _lv is (lv + 4)^3.05 × 1.6 − 110 × lv × 1.6, rounded. Example:
		// lv 2 gives about 377.99 − 352, which rounds to 26.
		total = (Math.Pow(earnedValue + constant, index) * Deviation) - (110 * earnedValue * Deviation);
		return (int)Math.Round(total );
	}

	/// <summary>
	/// レベルから次のレベルまで必要な経験値 (現状経験値付き)
	/// </summary>
	/// <returns>The level up.</returns>
	/// <param name="_lv">Lv.</param>
	public int MathNextLvExp(int _lv, int _exp = 0)//経験値は次のレベルアップに必要な経験値数かを総経験値数から求める
	{
		int lv = _lv;
		int total = MathTotalExp(lv);
		int total_next = MathTotalExp(lv + 1);
		// Takes the gap between the totals for lv and lv + 1, then subtracts _exp, which counts as
		// experience already earned within this level. Example: lv 1 and _exp 10 give 26 − 0 − 10
		// = 16.
		int exp_next = total_next - total;
		int exp_rest = exp_next - _exp;
		return exp_rest;
	}

	/// <summary>
	/// レベルから次のレベルまで必要な経験値 (現在の経験値取得済み)
	/// </summary>
	/// <returns>The level up.</returns>
	public int MathNextLvExp()
	{
		// At or above the maximum level it returns 0, meaning no further experience is needed.
		int maxLv = GetMaxLv();
		if (data.level >= maxLv) {
			return 0;
		}

		int total = MathTotalExp(data.level);
		int total_next = MathTotalExp(data.level + 1);
		int exp_next = total_next - total;
		// data.experience is a running total, so the experience earned within this level is that
		// total minus the total for the current level.
		int exp_got = (int)data.experience - total;
		int exp_rest = exp_next - exp_got;
		return exp_rest;
	}

	public int GetMaxLv()
	{
		int result = MaxLv;
		// The first master constants row supplies the cap; with no rows, the default 99 is used.
		MasterConstants.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.master_constants.param.Count > 0
										? SingletonMonoBehaviour<MasterDataManager>.Instance.master_constants.param[0]
										: null ;

		if (param != null) {
			result = param.user_max_lv;
		}

		return result;
	}

	/// <summary>
	/// 現在の経験値から次のレベルまでの%計算
	/// </summary>
	/// <returns></returns>
	public float MathNextLvExpPer(bool isPer = true)
	{
		//経験値%
		float per = isPer ? 100.0f : 1.0f;

		// At the cap it returns the full value, 100 or 1.
		int maxLv = GetMaxLv();
		if (data.level >= maxLv) {
			return per;	//最大値
		}

		int lv = data.level;
		int total = MathTotalExp(lv);
		int total_next = MathTotalExp(lv + 1); //次のレベルアップに必要な経験値数
		int need_exp_value = total_next - total;
		int hold_exp_value = (int)data.experience - total; //現在のレベルで獲得済みの経験値
		// Example: level 1 with experience 13 gives 13 / 26 × 100 = 50. The result is then clamped
		// to 0 below and to 100 or 1 above.
		float next_exp_per = (float)hold_exp_value / need_exp_value * per;
		if (next_exp_per < 0.0f) {
			next_exp_per = 0.0f;
		}
		//上限を超えないように止める
		if (isPer) {
			if (next_exp_per > 100.0f) {
				next_exp_per = 100.0f;
			}
		} else {
			if (next_exp_per > 1.0f) {
				next_exp_per = 1.0f;
			}
		}
		return next_exp_per;
	}

	//ゲーム進行度表示チェック
	public bool CheckAbnormalTipsCheck( AbnormalTips _tips )
    {
        // tips_status_for_cond is a bit set and each AbnormalTips value is tested as a mask; a
        // mask with several bits returns true if any one of them is set.
        if((data.tips_status_for_cond & (int)_tips) != 0)
        	return true;
	    return false;
    }

	public void SetAbnormalTipsCheck( AbnormalTips _tips )
	{
		// Sets the bits locally only; this method sends nothing to the server.
		data.tips_status_for_cond |= (int)_tips;
	}

}

/// <summary>
/// One record of the quest list; the four ids together identify the quest.
/// </summary>
public class UserQuestParam
{
	public int eventId;		// [int]	イベントID
	public int worldId;		// [int]	ミッションID
	public int dungeonId;	// [int]	クエストID
	public int questId;		// [int]	ミッションクエストID
	public int challengeCount;	// [int]	挑戦回数
	public int clearCount;	// [int]	クリア回数
}

public class UserQuestData
{
	public List<UserQuestParam> datas;

	/// <summary>
	/// ユーザーページ:クエスト情報を生成する
	/// </summary>
	/// <param name="_data">Data.</param>
	public void Construct(string _data)
	{
		// datas is replaced even for empty input, so an empty string leaves an empty list rather
		// than null.
		datas = new List<UserQuestParam>();
		if(string.IsNullOrEmpty(_data))
			return;
		// Records are separated by '@' and fields by tab, with six integers in the field order
		// above. A record with fewer than six fields or non-numeric text throws and leaves datas
		// holding the records parsed so far.
		string[] splitData = _data.Split('@');
		foreach(string data in splitData)
		{
			string[] param = data.Split('\t');
			UserQuestParam userQuestParam = new UserQuestParam();
			userQuestParam.eventId = int.Parse(param[0]);
			userQuestParam.worldId = int.Parse(param[1]);
			userQuestParam.dungeonId = int.Parse(param[2]);
			userQuestParam.questId = int.Parse(param[3]);
			userQuestParam.challengeCount = int.Parse(param[4]);
			userQuestParam.clearCount = int.Parse(param[5]);
			datas.Add(userQuestParam);
		}
	}

	public void UpdateData(string _data)
	{
		// Empty input changes nothing. Records whose four ids match no stored entry are ignored,
		// so this method never adds new quests.
		if(string.IsNullOrEmpty(_data))
			return;
		string[] splitData = _data.Split('@');
		foreach(string data in splitData)
		{
			string[] param = data.Split('\t');
			int eventId = int.Parse(param[0]);
			int worldId = int.Parse(param[1]);
			int dungeonId = int.Parse(param[2]);
			int questId = int.Parse(param[3]);
			int challengeCount = int.Parse(param[4]);
			int clearCount = int.Parse(param[5]);
			UserQuestParam userQuestParam = GetQuestParam(eventId, worldId, dungeonId, questId);
			if(userQuestParam != null)
			{
				userQuestParam.challengeCount = challengeCount;
				userQuestParam.clearCount = clearCount;
			}
		}
	}

	/// <summary>
	/// データ初期化
	/// </summary>
	public void ClearData()
	{
		// Throws if Construct has never run, since datas is created only there.
		datas.Clear();
	}

	/// <summary>
	/// クエスト情報を取得
	/// </summary>
	public UserQuestParam GetQuestParam(int _eventId, int _worldId, int _dungeonId, int _questId)
	{
		// Returns null when no entry matches, or the first match in list order when several do.
		return datas.Find(p => p.eventId == _eventId && p.worldId == _worldId && p.dungeonId == _dungeonId && p.questId == _questId);
	}

	/// <summary>
	/// ミッションのクエスト情報をすべて取得
	/// </summary>
	public List<UserQuestParam> GetQuestParamList(int _eventId, int _worldId, int _dungeonId)
	{
		// Returns a new list of all quests under the event, world and dungeon, empty when nothing
		// matches.
		return datas.FindAll(p => p.eventId == _eventId && p.worldId == _worldId && p.dungeonId == _dungeonId);
	}
}

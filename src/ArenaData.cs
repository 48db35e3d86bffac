using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// アリーナ情報. status (arena_status) is a JSON object {"bp","bp_recovery_sec","point","classRank"};
/// the rankings are packed as ArenaResultRankingData reads them.
/// </summary>
public class ArenaData
{
	public class Status
	{
		public int bp;					// 現在のBP
		public int bp_recovery_sec;		// 次のBP回復までの秒数
		public int point;				// アリーナポイント
		public int classRank;			// クラス (1から)
	}

	public Status status;
	public ArenaResultRankingData myRanking;
	public ArenaResultRankingData myAroundRanking;
	public ArenaResultRankingData friendRanking;
	public ArenaResultRankingData topRanking;
	public ArenaResultRankingData classRanking;
	/// <summary> Classes whose reward was received (ids separated by ',', "[...]" allowed). </summary>
	public List<int> receivedClassRewards = new List<int>();
	/// <summary> Honor progress by ArenaHonorType (JSON object {"<type>": value}). </summary>
	public Dictionary<int, int> honorProgress = new Dictionary<int, int>();

	/// <summary>
	/// _isLogin: the status comes with the player info, so the BP refill countdown starts from it.
	/// </summary>
	public void ConstructStatus(string _json, bool _isLogin = false)
	{
		if (!string.IsNullOrEmpty(_json)) {
			status = JsonMapper.ToObject<Status>(_json);
		} else if (status == null) {
			status = new Status();
		}
		if (_isLogin) {
			SingletonMonoBehaviour<GameDataManager>.Instance.SetRecoveryBpTime(status.bp_recovery_sec);
		}
	}

	public void ConstructRanking(string _ranking) { myRanking = CreateRanking(_ranking); }
	public void ConstructMyAroundRanking(string _ranking) { myAroundRanking = CreateRanking(_ranking); }
	public void ConstructFriendRanking(string _ranking) { friendRanking = CreateRanking(_ranking); }
	public void ConstructTopRanking(string _ranking) { topRanking = CreateRanking(_ranking); }
	public void ConstructClassRanking(string _ranking) { classRanking = CreateRanking(_ranking); }

	public void ConstructReceivedClassReward(string _ids)
	{
		receivedClassRewards = (_ids ?? string.Empty).Trim('[', ']').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
	}

	public void ConstructProgress(string _json)
	{
		honorProgress = new Dictionary<int, int>();
		if (string.IsNullOrEmpty(_json)) return;
		foreach (KeyValuePair<string, int> item in JsonMapper.ToObject<Dictionary<string, int>>(_json)) {
			honorProgress[int.Parse(item.Key)] = item.Value;
		}
	}

	public void ClearData()
	{
		// The BP countdown reads status, so it stops with it.
		SingletonMonoBehaviour<GameDataManager>.Instance.PauseBpRecovery();
		status = null;
		myRanking = myAroundRanking = friendRanking = topRanking = classRanking = null;
		receivedClassRewards.Clear();
		honorProgress.Clear();
	}

	static ArenaResultRankingData CreateRanking(string _ranking)
	{
		ArenaResultRankingData data = new ArenaResultRankingData();
		data.Construct(_ranking);
		return data;
	}
}

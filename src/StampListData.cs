/*
 * Cell data for one stamp message. It holds the stamp sprite name, the unit sprite id, the
 * sender's position, the creation time and whether the message came from the local player.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class StampListData : FreeCellData {

	public int _index;

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}

	/// <summary>　スタンプ　 </summary>
	public string stampName;
	/// <summary> ユニットID</summary>
	public string unitId;
	/// <summary>　ルーム入室時にすでにいるプレイヤー数から。</summary>
	public string num;
	/// <summary>　起動時の時間 </summary>
	public long stampTime;
	/// <summary>
	/// Whole minutes since stampTime. It is 0 at creation and updated by StampControl's timer.
	/// </summary>
	public int time_m;
	//自分か他人か
	public bool isOwn = true;

	/// <summary>
	/// Leaves stampTime and time_m at 0, and isOwn at true.
	/// </summary>
	public StampListData() {
		this.stampName = string.Empty;
		this.unitId = string.Empty;
		this.num = string.Empty;
	}

	public StampListData(string _stamp, string _unitId, string _index) {

		this.stampName = _stamp;
		this.unitId = _unitId;
		this.num = _index;

		this.stampTime = SingletonMonoBehaviour<GameTimeManager>.Instance.GetTimeToUnixTime ();
		this.time_m = 0;
	}
}

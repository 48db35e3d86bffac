using System;
using UnityEngine;

/// <summary>
/// ガチャ実行時間を管理.
/// </summary>
public class GachaExecuteTime {
	/// <summary> ガチャID. </summary>
	public int				gachaId;
	/// <summary> 実行したUnix時間 </summary>
	public long				unixTime;
	/// <summary> 実行日初期化時間 </summary>
	public DateTime			dateTime;

	/// <summary>
	/// サーバーから取得した実行データ文字列をセットする
	/// </summary>
	/// <param name="strExecute">Execute.</param>
	public void Set( string strExecute ) {
		// Expects the gacha ID and the Unix time separated by a tab; fewer than two fields or
		// non-numeric text throws.
		string[] data	= strExecute.Split( "\t"[0] );
		int id			= int.Parse( data[0] );
		long unix		= long.Parse( data[1] );

		this.gachaId	= id;
		this.unixTime	= unix;
		this.dateTime	= SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime( unix );
	}
}

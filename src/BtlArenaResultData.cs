using UnityEngine;

public class BtlArenaResultData
{
	public int after_bp;			// 補正後BP
	public int win_flag;			// 勝ち
	public int lose_flag;			// 負け
	public int draw_flag;			// 引き分け
	public int before_class;		// 変動前クラス
	public int after_class;			// 変動後クラス
	public int add_point;			// 加算レート値
	public int sub_point;			// 減算レート値
	public int before_point;		// 変動前レート値
	public int after_point;			// 変動後レート値
	public int classup_flag;		// クラスアップフラグ
	public int classdown_flag;		// クラスダウンフラグ

	public void Construct( string _result )
	{
		Debug.Log( "_result : " + _result );
		// A null or empty result leaves every field at its previous value.
		if( _result == null || _result == string.Empty )
			return;

		// The result is twelve '@'-separated integers in declaration order; fewer fields throw on
		// indexing.
		string[] array		= _result.Split( '@' );
		after_bp			= int.Parse( array[ 0 ] );			// 補正後BP
		win_flag			= int.Parse( array[ 1 ] );			// 勝ち
		lose_flag			= int.Parse( array[ 2 ] );			// 負け
		draw_flag			= int.Parse( array[ 3 ] );			// 引分
		before_class		= int.Parse( array[ 4 ] );			// 変動前クラス
		after_class			= int.Parse( array[ 5 ] );			// 変動後クラス
		add_point			= int.Parse( array[ 6 ] );			// 加算レート値
		sub_point			= int.Parse( array[ 7 ] );			// 減算レート値
		before_point		= int.Parse( array[ 8 ] );			// 変動前レート
		after_point			= int.Parse( array[ 9 ] );			// 変動後レート
		classup_flag		= int.Parse( array[ 10 ] );			// クラスアップフラグ 
		classdown_flag		= int.Parse( array[ 11 ] );			// クラスダウンフラグ
	}
}   // BtlArenaResultData

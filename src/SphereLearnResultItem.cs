/*
 * Shows one row of the learn result list. SetSkill shows the skill group with a name from master
 * data, and SetStatus shows the status group with a fixed label and "＋" plus the value.
 */
using UnityEngine;

/// <summary>
/// スフィア習得時の結果パネルにあるリストのアイテム
/// </summary>
public class SphereLearnResultItem : MonoBehaviour
{
	public GameObject			skillGroup;
	public UILabel				lblSkill;

	public GameObject			statusGroup;
	public UILabel				lblStatus;
	public UILabel				lblValue;

	void Start () {	
	}
	
	void Update () {	
	}

	/// <summary>
	/// 習得したスキルの情報をセットする
	/// </summary>
	/// <param name="_type">スキルタイプ:特技 or 受動</param>
	/// <param name="_id">スキルid</param>
	public void SetSkill( int _type, int _id ) {
		skillGroup.SetActive( true );
		statusGroup.SetActive( false );
		// _type 1 reads the skill table and 2 the passive table. Other types, or ids with no
		// master row, leave the label's previous text.
		if( _type == 1 ) {
			MasterSkill.Param skill		= SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill( _id );
			if( skill != null ) {
				lblSkill.text			= skill.name;
			}
		}
		else if( _type == 2 ) {
			MasterPassiveAbility.Param skill	= SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility( _id );
			if( skill != null ) {
				lblSkill.text			= skill.name;
			}
		}
	}

	/// <summary>
	/// 習得したステータス変動情報をセットする
	/// </summary>
	/// <param name="_type">ステータスタイプ:HP,SP,攻撃,防御,魔力,速さ,スキル装備枠</param>
	/// <param name="_value">変動した値(プラスのみ)</param>
	public void SetStatus( int _type, int _value ) {
		skillGroup.SetActive( false );
		statusGroup.SetActive( true );
		// Types 0 to 6 each select one fixed label, and type 6 also turns both labels yellow.
		// Example: _type 2 with _value 15 shows the type 2 label and "＋15". Other types change
		// neither label's text.
		if( _type == 0 ) {
			lblStatus.text			= "HP";
			lblValue.text			= "＋" + _value.ToString();
		}
		if( _type == 1 ) {
			lblStatus.text			= "SP";
			lblValue.text			= "＋" + _value.ToString();
		}
		if( _type == 2 ) {
			lblStatus.text			= "攻撃";
			lblValue.text			= "＋" + _value.ToString();
		}
		if( _type == 3 ) {
			lblStatus.text			= "防御";
			lblValue.text			= "＋" + _value.ToString();
		}
		if( _type == 4 ) {
			lblStatus.text			= "魔力";
			lblValue.text			= "＋" + _value.ToString();
		}
		if( _type == 5 ) {
			lblStatus.text			= "速さ";
			lblValue.text			= "＋" + _value.ToString();
		}
		if( _type == 6 ) {
			lblStatus.text			= "スキル装備枠";
			lblValue.text			= "＋" + _value.ToString();
			lblStatus.color			= Color.yellow;
			lblValue.color			= Color.yellow;
		}
	}
}

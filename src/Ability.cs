/*
 * Holds a player's owned abilities and answers inventory queries about them. Each AbilityData gets
 * a type and a master ID, and then Construct copies its name, description, rarity and reading from
 * the master tables in MasterDataManager. AbilityBox builds its list from server records,
 * '@'/','-encoded responses or trust master entries, then counts, sorts and filters that list for
 * list screens. The list is shared state: Construct must create it before any lookup or add,
 * ClearData drops it, and sorting reorders it in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityData
{
	public int uniqueId; //ユニークID。在庫にない特性の場合 -1
	public int type; //1:スキル 2:OP限界突破 3:ステータス特性 4:カンストアビリティ 5:チェーンキャパ
	public int skillId; 
	/// <summary>
	/// A value of 0 means no unit holds this ability. GetCountNonEquip reads this field outside the
	/// arena and the arena field below inside it.
	/// </summary>
	public int equipUnitUniqueId;
	public int equipArenaUnitUniqueId;
	public string name;
	public string short_desc;
	/// <summary>
	/// Holds the skill level for type 1 and the master rarity otherwise. The list filter maps rare
	/// 1 to flag 0, rare 2 to flag 1, and so on.
	/// </summary>
	public int rare;
	/// <summary>
	/// The name sort compares this reading. It is left unassigned for status abilities (type 3).
	/// </summary>
	public string hira_name;

	public AbilityData( )
	{
	}

	//NewTrustスポナー用
	public void CreateAbilityData( int _id, int _type )
	{
		uniqueId = -1;
		skillId = _id;
		type = _type;
		// type and skillId must already be set, because Construct picks the master table from type
		// and looks up skillId in it.
		Construct( );
	}

	public void Construct( )
	{
		// Type 1 reads the skill table and type 3 the status ability table. Every other type,
		// including 2, 4 and 5, falls through to the passive ability table.
		if( type == 1 )
		{
			MasterSkill.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill( skillId );
			name = data.name;
			short_desc = data.short_desc;
			rare = data.skill_level;
			hira_name = data.hira_name;
		}
		else if( type == 3 ) //ステータス特性
		{
			MasterStatusAbility.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetStatusAbility( skillId );
			name = data.name;
			short_desc = data.short_desc;
			// hira_name is not assigned here, so a status ability keeps any earlier value or null.
			rare = data.rarity;
		}
		else
		{
			MasterPassiveAbility.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility( skillId );
			name = data.name;
			short_desc = data.short_desc;
			rare = data.rarity;
			hira_name = data.hira_name;
		}
	}
}

public class AbilityBox
{
	public List<AbilityData> abilities; //特性

	public AbilityBox( )
	{
	}

	//モジュール特性所持者情報
	public void Construct( List<ResAbilityBoxInfo> _list )
	{
		// Replaces any existing list, so entries added earlier are discarded.
		abilities = new List<AbilityData>( );
		foreach( ResAbilityBoxInfo info in _list )
		{
			AbilityData data = new AbilityData( );
			data.uniqueId = info.unique_id;
			data.skillId = info.ability_id;
			data.type = info.ability_type;
			data.Construct( );
			abilities.Add( data );
		}
	}

	public void ClearData( )
	{
		// Afterwards abilities is null, so GetData, AddData and the counting methods need
		// Construct to run again first.
		if( abilities != null )
			abilities.Clear( );
		abilities = null;
	}

	//リストの中から該当uniqueIdのデータを返します
	public AbilityData GetData (int _uniqueId)
	{
		// Linear scan that returns the first match. Entries created with uniqueId -1 all compare
		// equal, so asking for -1 returns the first such entry.
		foreach (AbilityData data in abilities) {
			if (data.uniqueId == _uniqueId)
				return data;
		}
		return null;
	}

	//強化に使われた時に数だけ足します
	public void AddData ( int _type, int _id )
	{
		AbilityData data = new AbilityData( );
		data.uniqueId = -1;
		data.skillId = _id;
		data.type = _type;
		data.Construct( );
		abilities.Add (data);
	}

	public void AddData( string _response, bool isNewGet = false )
	{
		// An empty response adds nothing. Records are separated by '@' and fields by ','.
		if( _response == string.Empty )
			return;

		List<string[]> list = new List<string[]>( );

		string[] strArray0 = _response.Split( '@' );
		foreach( string skillstr in strArray0 )
		{
			string[] strArray1 = skillstr.Split( ',' );
			list.Add( strArray1 );
		}

		foreach( string[] param in list )
		{
			// Field 0 is the unique ID, field 2 the type and field 3 the master ID; field 1 is not
			// read. For example, "12,0,1,305" adds skill 305 with uniqueId 12. A record with fewer
			// than four fields or non-numeric text throws, and records before it stay added.
			int uniqueId = int.Parse (param [0]);
			int type = int.Parse (param [2]);
			int id = int.Parse (param [3]);

			AbilityData data = new AbilityData( );
			data.uniqueId = uniqueId;
			data.skillId = id;
			data.type = type;
			data.Construct( );
			abilities.Add( data );
		}
	}

	public void AddTrustData( int _uniqueId, int _abilityType, int _abilityId )
	{
		Debug.Log ("++ AddTrustData  uniqueId : " + _uniqueId + ", abilityType : " + _abilityType + ", abilityId : " + _abilityId);
		AbilityData data = new AbilityData( );
		data.uniqueId = _uniqueId;
		data.type = _abilityType;
		data.skillId = _abilityId;
		data.Construct( );
		abilities.Add( data );
	}

	public void AddTrustData( int _unitId )
	{
		MasterTrustUnit.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitTrustData( _unitId );
		// A unit with no trust master data adds nothing.
		if( param != null )
		{
			AbilityData data = new AbilityData( );
			data.uniqueId = -1;
			data.type = param.ability_type;
			data.skillId = param.ability_id;
			data.Construct( );
			abilities.Add( data );
		}
	}

	public void AddTrustDataToAcce( int _acceId ) {
		MasterTrustAccessory.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAccessoryTrustData( _acceId );
		if( param != null ) {
			AbilityData data = new AbilityData( );
			data.uniqueId = -1;
			data.type = param.ability_type;
			data.skillId = param.ability_id;
			data.Construct( );
			abilities.Add( data );
		}
	}

	public int GetCount( int _skillId, int _skillType )
	{
		// Types 10 and 11 are folded onto 1 and 2 before matching, so GetCount(305, 10) counts
		// type 1 entries with skillId 305.
		int type = _skillType == 10 ? 1 : _skillType == 11 ? 2 : _skillType;
		int count = 0;
		foreach( AbilityData data in abilities ) {
			if( data.skillId == _skillId && data.type == type )
				count ++;
		}
		return count;
	}

	public int GetCountNonEquip( int _id, int _skillType )
	{
		int type = _skillType == 10 ? 1 : _skillType == 11 ? 2 : _skillType;
		int count = 0;
		// The scene flag picks which equip field must be 0, because arena and normal parties
		// record equipment separately.
		if( SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene ){
			foreach( AbilityData data in abilities ){
				if( data.skillId == _id && data.type == type && data.equipArenaUnitUniqueId == 0 )
					count ++;
			}
		}else{
			foreach( AbilityData data in abilities ){
				if( data.skillId == _id && data.type == type && data.equipUnitUniqueId == 0 )
					count ++;
			}
		}
		return count;
	}

	public List<AbilityData> GetAbilityList( SortType _sort, SortOrderType _order = SortOrderType.Ascending )
	{
		// No copy is made: the box's own list is sorted in place and the same instance is
		// returned.
		List<AbilityData> list = abilities;
		switch( _sort ) {
		case SortType.No:
			list.Sort( (a, b) => {
				if (_order == SortOrderType.Ascending) {
					// The key orders by type, then master ID. For example, type 2 id 40 gives
					// 200040, which sorts after a type 1 entry whose id is below 100000. Equal
					// keys fall back to uniqueId, and the descending branch swaps every operand.
					var a1 = a.type * 100000 + a.skillId;
					var b1 = b.type * 100000 + b.skillId;
					var c = a1 - b1;
					return c != 0 ? c : a.uniqueId - b.uniqueId;
				}
				var a2 = a.type * 100000 + a.skillId;
				var b2 = b.type * 100000 + b.skillId;
				var c2 = b2 - a2;
				return c2 != 0 ? c2 : b.uniqueId - a.uniqueId;
			} );
			break;
		case SortType.Name:
			list.Sort( (a, b) => {
				if (_order == SortOrderType.Ascending) {
					var a3 = a.type * 100000 + a.skillId;
					var b3 = b.type * 100000 + b.skillId;
					// Name order compares hira_name with string.Compare and uses the type/id key
					// only to break ties.
					var c3 = string.Compare(a.hira_name, b.hira_name);
					return c3 != 0 ? c3 : a3 - b3;
				}
				var a4 = a.type * 100000 + a.skillId;
				var b4 = b.type * 100000 + b.skillId;
				var c4 = string.Compare(b.hira_name, a.hira_name);
				return c4 != 0 ? c4 : b4 - a4;
			});
			break;
		case SortType.Rare:
			list.Sort( (a, b) => {
				if (_order == SortOrderType.Ascending) {
					var a5 = a.type * 100000 + a.skillId;
					var b5 = b.type * 100000 + b.skillId;
					// Orders by rarity first, then by the type/id key.
					var c5 = a.rare - b.rare;
					return c5 != 0 ? c5 : a5 - b5;
				}
				var a6 = a.type * 100000 + a.skillId;
				var b6 = b.type * 100000 + b.skillId;
				var c6 = b.rare - a.rare;
				return c6 != 0 ? c6 : b6 - a6;
			});
			break;
		default:
			break;
		}
		return list;
	}

	public List<AbilityData> GetAbilityListWithFilter( List<AbilityData> _list, ListFilterData _filter )
	{
		List<AbilityData> filteredlist = new List<AbilityData>( );
		// With no filter set, the input list itself is returned rather than a copy.
		if( !_filter.set_flag ) {
			return _list;
		}

		foreach( AbilityData data in _list ) {
			bool flag = true;
			if( _filter.IsSetRarity( ) ) {
				// Rarity flags start at 0, so rare 3 tests flag 2. A rejected entry skips the
				// remaining checks.
				int rare = data.rare-1;
				if( !_filter.IsFlag( ( ListFilter )( int )( rare ) ) ) {
					flag = false;
					continue;
				}
			}

			// Element flags start at 9. Skills use element_attribute - 1, and a skill whose
			// attribute is 0 or less is rejected. Only types 1 and 2 can pass this check.
			if( _filter.IsSetElement( ) ) {
				if( data.type == 1 ) {
					MasterSkill.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill( data.skillId );
					int element = param.element_attribute-1;
					if( element >= 0 ) {
						if( !_filter.IsFlag( ( ListFilter )( int )( element+9 ) ) ) {
							flag = false;
						}
					}
					else {
						flag = false;
					}
				}
				else if( data.type == 2 ) {
					MasterPassiveAbility.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility( data.skillId );
					string[] types = param.status_types.Split(',');
					string[] values = param.value_list.Split(',');
					// A passive passes if any of its status entries selects a set element flag.
					// Status 39 uses its value - 1, and statuses 8 to 13 map to flags 9 to 14, so
					// status 10 tests flag 11. An entry that doesn't match marks the passive
					// rejected until a later entry matches and ends the loop.
					for( int i=0;i<types.Length;i++ ) {
						int status = int.Parse(types[i]);
						int v = int.Parse(values[i]) ;
						//status 39:属性耐性
						if( status == 39 ) {
							int element = v-1;
							if( element >= 0 ) {
								if( _filter.IsFlag( ( ListFilter )( int )( element+9 ) ) ) {
									flag = true;
									break;
								}
								flag = false;
							}
							else {
								flag = false;
							}
						}
						//status 8 - 13: 各種ステータス
						else if( status >= 8 && status <= 13 ) {
							int element = status-8;
							if( element >= 0 ) {
								if( _filter.IsFlag( ( ListFilter )( int )( element+9 ) ) ) {
									flag = true;
									break;
								}
								flag = false;
							}
							else {
								flag = false;
							}
						}
						else {
							flag = false;
						}
					}
				}
				else {
					flag = false;
				}
				if( !flag ) {
					continue;
				}
			}

			if( _filter.IsSetSkillType( ) ) {
				if( data.type == 1 ) {
					MasterSkill.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill( data.skillId );
					// Flags 56 to 61 each select the skill master types in the string at the same
					// position. For example, flag 57 matches types 2, 4 and 8.
					List<string> skillTypeStringList = new List<string>(){
						"1",
						"2,4,8",
						"3",
						"5",
						"6,7,10,0",
						"999"
					};
					int count = 0;
					foreach( string str in skillTypeStringList ) {
						// Selected groups are scanned in order. A match keeps the skill and stops
						// the scan, while a selected group with no match marks it rejected.
						if( _filter.IsFlag( ( ListFilter )( int )( count+56 ) ) ) {
							bool search = false;
							string[] bitArray = str.Split(',');
							foreach( string v in bitArray ) {
								if (param.type == int.Parse( v ) ) {
									flag = true;
									search = true;
									break;
								}
								flag = false;
							}
							if( search )
								break;
						}
						count++;
					}
				}
				else if( data.type == 2 ) {
					// Passives pass the skill-type filter only when flag 61 is set, and other
					// ability types are rejected.
					if( _filter.IsFlag( ( ListFilter )( int )( 61 ) ) ) {
						flag = true;
					}
					else {
						flag = false;
					}
				}
				else {
					flag = false;
				}
				if( !flag ) {
					continue;
				}
			}

			if( flag ) {
				filteredlist.Add (data);
			}
		}
		return filteredlist;
	}
}

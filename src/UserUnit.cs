/*
 * Holds the player's owned units in a list and keeps it in sync with server data, plus local
 * equipment, ability and lock edits. Units arrive either from response objects or from a packed
 * string, and each is turned into a UnitData with its stats built. Edits change the current fields
 * of each unit, while the "origin" fields keep the last state the server accepted. The CreateReq
 * methods turn the differences between the two into request objects. The matching Connect methods
 * post those requests and, on success, copy current into origin so the next diff starts clean.
 * Filtering and sorting serve list screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UserUnit
{
	/// <summary>
	/// Owned units, or null after ClearData. Most methods iterate it directly, so Construct must
	/// run first.
	/// </summary>
	public System.Collections.Generic.List<UnitData> units;

	private const int MinLv    = 1;
	private const int MaxLv    = 99;
	private const int MinExp   = 0;

	/// <summary>
	/// Pending requests, each built by its CreateReq method from current-versus-origin differences
	/// and sent and cleared by its Connect method; null means nothing is pending.
	/// </summary>
	public ReqSetAccessory	reqEquipAcce;
	public ReqSetAccessory	reqEquipAcceArena;
	public ReqSetAbility	reqEquipAbility;
	public ReqSetAbility	reqEquipAbilityArena;
	public ReqLockUnit		reqLockUnit;

	public UserUnit(){}

	/// <summary>
	/// Replaces the list with units built from the server response. The old list object is emptied
	/// before a new one is assigned, so any code still holding the old reference sees it empty.
	/// </summary>
	public void Construct( List<ResUserUnit> _list ){
		if( units != null ){
			units.Clear();
		}

		units = new List<UnitData>();
		foreach( ResUserUnit resData in _list ){
			AddData( resData ); //最初はnewじゃない
		}
	}

	/// <summary>
	/// Starts a fresh list and fills it from the packed string format read by AddData(string); an
	/// empty string leaves an empty list.
	/// </summary>
	public void Construct( string _list ){
		units = new List<UnitData>();
		AddData( _list );
	}

	/// <summary>
	/// Clears the unit list and nulls it along with the normal-mode accessory, ability and lock
	/// requests, so later iteration over units needs Construct again.
	/// </summary>
	public void ClearData(){
		if( units != null ){
			units.Clear();
		}
		units = null;
		reqEquipAcce = null;
		reqEquipAbility = null;
		reqLockUnit = null;
	}

	/// <summary>
	/// Copies one server record into a new UnitData. Origin lock is set equal to the current lock,
	/// so a freshly loaded unit produces no lock diff. ConstructStatus runs before the unit is
	/// added, so its stats are ready when listed.
	/// </summary>
	public void AddData( ResUserUnit _addUnit, bool isNewGet = false ){
		UnitData unitData = new UnitData();
		unitData.userId             = _addUnit.user_id;
		unitData.uniqueId           = _addUnit.unique_id;
		unitData.unitId             = _addUnit.unit_id;
		unitData.lv                 = _addUnit.level;
		unitData.exp                = _addUnit.experience;
		unitData.trust              = _addUnit.current_trust_cost;
		unitData.abilityFrameCnt    = _addUnit.abilityFrameCnt;
		// The server sends the lock as a number; only 1 counts as locked.
		unitData.isLock             = (_addUnit.unit_lock_flag == 1);
		unitData.isLockOrigin       = unitData.isLock;
		unitData.isNew              = _addUnit.isNew;
		unitData.isNewGet           = _addUnit.isNew;
		unitData.ConstructStatus();

		units.Add( unitData );
	}

	/// <summary>
	/// Adds a unit known only by ids, using starting values: level MinLv, no experience or trust,
	/// one ability frame, unlocked and marked new. userId stays at its default.
	/// </summary>
	public void AddData( int _unitId, int _uniqueId, bool isNewGet = false ){
		UnitData unitData = new UnitData();
		unitData.uniqueId           = _uniqueId;
		unitData.unitId             = _unitId;
		unitData.lv                 = MinLv;
		unitData.exp                = 0;
		unitData.trust              = 0;
		unitData.abilityFrameCnt    = 1;
		unitData.isLock             = false;
		unitData.isLockOrigin       = false;
		unitData.isNew              = true;
		unitData.isNewGet           = isNewGet;
		unitData.ConstructStatus();

		units.Add( unitData );
	}

    /// <summary>
    /// Parses units packed as text: records are separated by '@' and fields by ','. Ten fields are
    /// required in the order unique, user, unit, level, exp, lock flag, trust, ability frames,
    /// update time, create time, and an optional eleventh "1" marks the unit new. For example,
    /// "12,3,101,5,200,1,50.5,2,0,0" adds unit 101 as unique 12 at level 5, locked.
    /// </summary>
    public void AddData( string _stUnits, bool isNewGet = false ){
	    if( _stUnits == string.Empty ) {
		    return;
	    }
	
	    List<ResUserUnit>	listRes		= new List<ResUserUnit>();
	    List<string[]>		listArray	= new List<string[]>();
	    // Every record is split and parsed before any unit is added, so a short or non-numeric
	    // record throws before the list changes.
	    string[]			ss			= _stUnits.Split( '@' );
	
	    foreach( string s in ss ) {
		    string[] s1 = s.Split( ',' );
		    listArray.Add( s1 );
	    }

	    foreach( string[] item in listArray ) {
		    ResUserUnit newUnit		= new ResUserUnit();
		    newUnit.unique_id		= int.Parse( item[0] );
		    newUnit.user_id			= uint.Parse( item[1] );
		    newUnit.unit_id			= int.Parse( item[2] );
		    newUnit.level			= ushort.Parse( item[3] );
		    newUnit.experience		= uint.Parse( item[4] );
		    newUnit.unit_lock_flag	= byte.Parse( item[5] );
		    newUnit.current_trust_cost = float.Parse( item[6] );
		    newUnit.abilityFrameCnt	= byte.Parse( item[7] );
		    newUnit.update_time		= long.Parse( item[8] );
		    newUnit.create_time		= long.Parse( item[9] );

		    // Records with only ten fields leave isNew at its default.
		    if( item.Length >= 11 ) {
			    newUnit.isNew = item[10] == "1";
		    }

		    listRes.Add( newUnit );
	    }

	    foreach( ResUserUnit resData in listRes ) {
		    AddData( resData, isNewGet);
	    }
    }

    /// <summary>
    /// Recomputes stats for every unit, passing true to MathUpStatus each time.
    /// </summary>
    public void AllUnitMathUpStatus(){
		foreach( UnitData unitData in units ){
			unitData.MathUpStatus( true );
		}
	}

	/// <summary>
	/// Counts units of the given unit id that are unlocked and not in any formation, which are the
	/// units that can be used up. It applies the same tests as GetListNonEquip, so this count
	/// equals that list's length.
	/// </summary>
	public int GetCountNoSet( int _unitId ){
		GameDataManager gameDataMn	= SingletonMonoBehaviour<GameDataManager>.Instance;
		int		cnt			= 0;

		foreach( UnitData unitData in units ){
			if( unitData.unitId == _unitId ){
				if( unitData.isLock == false ){
					if( gameDataMn.unitFormation.CheckFormationUnit( unitData.uniqueId ) == false ){
						cnt++;
					}
				}
			}
		}
		return cnt;
	}

	/// <summary>
	/// Returns the same set that GetCountNoSet counts, as a new list, so callers can change it
	/// without touching units.
	/// </summary>
	public List<UnitData> GetListNonEquip( int _unitId ){
		GameDataManager gameDataMn	= SingletonMonoBehaviour<GameDataManager>.Instance;

		List<UnitData> listData		= new List<UnitData>();
		foreach( UnitData unitData in units ){
			if( unitData.unitId == _unitId ){
				if( unitData.isLock == false ){
					if( gameDataMn.unitFormation.CheckFormationUnit( unitData.uniqueId ) == false ){
						listData.Add( unitData );
					}
				}
			}
		}
		return listData;
	}

	/// <summary>
	/// Linear search by unique id; returns null when no unit matches.
	/// </summary>
	public UnitData GetUnitData( int _uniqueId ){
		UnitData unitData = null;

		foreach( UnitData data in units ){
			if( data.uniqueId == _uniqueId ){
				unitData = data;
				break;
			}
		}
		return unitData;
	}

	/// <summary>
	/// Returns the first unit of this unit id in current list order, or null. That order depends on
	/// the last GetUnitList sort.
	/// </summary>
	public UnitData GetUnitDataUnitId( int _unitId ){
		return units.FirstOrDefault( _data => _data.unitId == _unitId );
	}

	/// <summary>
	/// 魔者データ削除（魔者合成時）
	/// </summary>
	public void RemoveUnitData( int _uniqueId ){
		// The unit with this unique id is detached from every record that points to it, and then
		// taken out of the list.
		GameDataManager		gameDataMn	= SingletonMonoBehaviour<GameDataManager>.Instance;
		AccessoryData		accessoryData;

		// The loop breaks right after units.Remove, because removing from a list during foreach
		// would make the next iteration throw.
		foreach( UnitData unitData in units ) {

            if (unitData.uniqueId == _uniqueId)
            {
				//装備の元データ削除（魔者装備）
				if( unitData.equipAcceUniqueId > 0 ){
					accessoryData = gameDataMn.userAccessory.GetAccessoryData( unitData.equipAcceUniqueId );
					accessoryData.equipUnitId = 0;
				}
				if( gameDataMn.equipData.ContainsKey( unitData.uniqueId ) == true ){
					gameDataMn.equipData.Remove( unitData.uniqueId );
				}

				//装備の元データ削除（魔者装備_アリーナ）
				if( unitData.equipArenaAcceUniqueId > 0 ){
					accessoryData = gameDataMn.userAccessory.GetAccessoryData( unitData.equipArenaAcceUniqueId );
					accessoryData.equipArenaUnitId = 0;
				}
				if( gameDataMn.equipDataArena.ContainsKey( unitData.uniqueId ) == true ){
					gameDataMn.equipDataArena.Remove( unitData.uniqueId );
				}

				//装備の元データ削除（魔者アビリティ装備）
				for( int i=0; i<unitData.equipAbilityUniqueIds.Count; i++ ){
					int		uniqueId	= unitData.equipAbilityUniqueIds[ i ];

					if( uniqueId > 0 ){
						AbilityData		abilityData		= gameDataMn.abilityBox.GetData( uniqueId );
						abilityData.equipUnitUniqueId = 0;
					}
				}
				if (gameDataMn.settingSkill.data.ContainsKey(unitData.uniqueId) == true)
				{
					gameDataMn.settingSkill.data.Remove(unitData.uniqueId);
				}

				//装備の元データ削除（魔者アビリティ装備_アリーナ）
				for ( int i=0; i<unitData.equipArenaAbilityUniqueIds.Count; i++ ){
					int		uniqueId	= unitData.equipArenaAbilityUniqueIds[ i ];

					if( uniqueId > 0 ){
						AbilityData		abilityData		= gameDataMn.abilityBox.GetData( uniqueId );
						abilityData.equipArenaUnitUniqueId = 0;
					}
				}
				if (gameDataMn.settingSkillArena.data.ContainsKey(unitData.uniqueId) == true)
				{
					gameDataMn.settingSkillArena.data.Remove(unitData.uniqueId);
				}

				units.Remove( unitData );

				Debug.Log( "ユニットデータ削除完了" );
				break;
			}
		}
	}

	public bool IsUnitHaveMaxOver(){
		// True only when the count is strictly above the user's limit; a count equal to the limit
		// returns false.
		bool flg = units.Count > SingletonMonoBehaviour<GameDataManager>.Instance.user.data.max_unit_count;

		return flg;
	}

	//遺物合成データ送信時の返り値
	public void EvolutionUnit( ResEvolutionUnit _evoUnit ){
		// Overwrites the matching unit in place with the evolved form. Experience resets to 0,
		// lock origin follows the new lock so no lock diff is created, and stats are rebuilt
		// before sphere data is told of the evolution. The loop has no break, so every entry with
		// this unique id is updated.
		foreach( UnitData unitData in units ){
			if( unitData.uniqueId == _evoUnit.unit.unique_id ){
				unitData.unitId				= _evoUnit.unit.unit_id;
				unitData.lv					= _evoUnit.unit.level;
				unitData.exp				= 0;
				unitData.trust				= _evoUnit.unit.current_trust_cost;
				unitData.isLock				= (_evoUnit.unit.lock_flag == 1);
				unitData.isLockOrigin		= unitData.isLock;
				unitData.ConstructStatus();

				SingletonMonoBehaviour<GameDataManager>.Instance.sphereData.AddDataEvolution( unitData.uniqueId );
			}
		}

		Debug.Log( "<color=cyan>進化データに書き換え完了</color>" );
	}

	//魔具_装備情報を魔者のクラスに加える
	public void SetEquipData(){
		// Links accessories to units from the equip maps, which are keyed by unit unique id with
		// the accessory unique id as the first element. It sets the accessory's back-link and the
		// unit's ids, and also sets origin equal to current, so loaded equipment produces no
		// request diff. passiveAbilityIds is reset whenever either map has an entry.
		GameDataManager gameDataMn	= SingletonMonoBehaviour<GameDataManager>.Instance;

		foreach( UnitData unitData in units ){
			if( gameDataMn.equipData.ContainsKey( unitData.uniqueId ) == true ){
                int equipAcceUniqueID = gameDataMn.equipData[unitData.uniqueId][0];

				AccessoryData accessoryData = gameDataMn.userAccessory.GetAccessoryData( equipAcceUniqueID );
				accessoryData.equipUnitId		= unitData.uniqueId;
                unitData.equipAcceUniqueId      = equipAcceUniqueID;
                unitData.equipAcceId			= accessoryData.accessoryId;
				unitData.equipOriginUniqueId	= unitData.equipAcceUniqueId;
				unitData.passiveAbilityIds		= new List<int>();
			}


			if( gameDataMn.equipDataArena.ContainsKey( unitData.uniqueId ) == true ){

                int equipArenaAcceUniqueId = gameDataMn.equipDataArena[unitData.uniqueId][0];

                AccessoryData accessoryData		= gameDataMn.userAccessory.GetAccessoryData( equipArenaAcceUniqueId );
				accessoryData.equipArenaUnitId	= unitData.uniqueId;
                unitData.equipArenaAcceUniqueId = equipArenaAcceUniqueId;
                unitData.equipArenaAcceId		= accessoryData.accessoryId;
				unitData.equipArenaOriginUniqueId = unitData.equipArenaAcceUniqueId;
				unitData.passiveAbilityIds		= new List<int>();
			}
		}
	}

	/// <summary>
	/// Marks current accessories as the server-accepted state for both normal and arena slots. Both
	/// Connect methods for accessories call this, so each arena diff must be built with
	/// CreateReqEquipAcceArena before the normal accessory request succeeds, or it is lost.
	/// </summary>
	public void UpdateOriginEquip(){
		foreach( UnitData unitData in units ){
			unitData.equipOriginUniqueId		= unitData.equipAcceUniqueId;
		}

		foreach( UnitData unitData in units ){
			unitData.equipArenaOriginUniqueId	= unitData.equipArenaAcceUniqueId;
		}
	}

	/// <summary>
	/// Copies ability ids slot by slot into the origin lists, which must be at least as long as the
	/// current lists. Like UpdateOriginEquip, it covers both normal and arena slots.
	/// </summary>
	public void UpdateOriginEquipAbility(){
		//魔者アビリティ装備
		foreach( UnitData unitData in units ){
			for( int i=0; i<unitData.equipAbilityUniqueIds.Count; i++ ){
				unitData.equipOriginAbilityUniqueIds[ i ] = unitData.equipAbilityUniqueIds[ i ];
			}
		}

		//魔者アビリティ装備_アリーナ
		foreach( UnitData unitData in units ){
			for( int i=0; i<unitData.equipArenaAbilityUniqueIds.Count; i++ ){
				unitData.equipArenaOriginAbilityUniqueIds[ i ] = unitData.equipArenaAbilityUniqueIds[ i ];
			}
		}
	}

	public void UpdateOriginLockUnit(){
		//魔者ロック解除
		foreach( UnitData unitData in units ){
			unitData.isLockOrigin = unitData.isLock;
		}
	}

	/// <summary>
	/// Builds one or two edits for each unit whose accessory differs from origin. Swapping from
	/// origin 5 to current 7 yields "unset 5" then "set 7". Equipping 7 on an empty slot yields
	/// only "set 7". Clearing 5 to 0 yields one edit with is_set 0 and id 5, because the second
	/// edit falls back to the origin id when current is 0.
	/// </summary>
	public void CreateReqEquipAcce(){
		List<UnitData>		units	= this.units;

		reqEquipAcce					= new ReqSetAccessory();
		reqEquipAcce.user_id			= SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		foreach( UnitData unitData in units ){
			if( unitData.equipAcceUniqueId != unitData.equipOriginUniqueId ){
				// A separate unset edit is needed only when both old and new accessories exist.
				// Otherwise the single edit below covers the change.
				if( unitData.equipAcceUniqueId > 0 && unitData.equipOriginUniqueId > 0 ){
					ReqSetAccessory.Edit	edit;

					edit					= new ReqSetAccessory.Edit();
					edit.no					= 1;
					edit.unique_unit_id		= unitData.uniqueId;
					edit.is_set				= 0;
					edit.unique_accessory_id = unitData.equipOriginUniqueId;		//解除
					reqEquipAcce.edit.Add( edit );
				}

				{
					ReqSetAccessory.Edit	edit;

					edit					= new ReqSetAccessory.Edit();
					edit.no					= 1;
					edit.unique_unit_id		= unitData.uniqueId;
					edit.is_set				= ( unitData.equipAcceUniqueId == 0 ) ? 0 : 1;
					edit.unique_accessory_id = ( edit.is_set == 0 ) ? unitData.equipOriginUniqueId : unitData.equipAcceUniqueId;
					reqEquipAcce.edit.Add( edit );
				}
			}
		}
	}

	/// <summary>
	/// Same diffing as CreateReqEquipAcce, applied to the arena accessory fields.
	/// </summary>
	public void CreateReqEquipAcceArena(){
		List<UnitData>		units		= this.units;

		reqEquipAcceArena				= new ReqSetAccessory();
		reqEquipAcceArena.user_id		= SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		foreach( UnitData unitData in units ){
			if( unitData.equipArenaAcceUniqueId != unitData.equipArenaOriginUniqueId ){
				if( unitData.equipArenaAcceUniqueId > 0 && unitData.equipArenaOriginUniqueId > 0 ){
					ReqSetAccessory.Edit	edit;

					edit					= new ReqSetAccessory.Edit();
					edit.no					= 1;
					edit.unique_unit_id		= unitData.uniqueId;
					edit.is_set				= 0;
					edit.unique_accessory_id = unitData.equipArenaOriginUniqueId;		//解除
					reqEquipAcceArena.edit.Add( edit );
				}

				{
					ReqSetAccessory.Edit	edit;

					edit					= new ReqSetAccessory.Edit();
					edit.no					= 1;
					edit.unique_unit_id		= unitData.uniqueId;
					edit.is_set				= ( unitData.equipArenaAcceUniqueId == 0 ) ? 0 : 1;
					edit.unique_accessory_id = ( edit.is_set == 0 ) ? unitData.equipArenaOriginUniqueId : unitData.equipArenaAcceUniqueId;
					reqEquipAcceArena.edit.Add( edit );
				}
			}
		}
	}

	/// <summary>
	/// For each ability slot index whose current id differs from origin, emits edits like the
	/// accessory version. The set-or-clear edit carries slot number i+1, so index 0 is slot 1. The
	/// origin list is indexed with the current list's count.
	/// </summary>
	public void CreateReqEquipAbility(){
		List<UnitData>		units		= this.units;

		reqEquipAbility					= new ReqSetAbility();
		reqEquipAbility.user_id			= SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		foreach( UnitData unitData in units ){
			for( int i=0; i<unitData.equipAbilityUniqueIds.Count; i++ ){
				if( unitData.equipAbilityUniqueIds[ i ] != unitData.equipOriginAbilityUniqueIds[ i ] ){
					if( unitData.equipAbilityUniqueIds[ i ] > 0 && unitData.equipOriginAbilityUniqueIds[ i ] > 0 ){
						ReqSetAbility.Edit		edit;

						edit					= new ReqSetAbility.Edit();
						edit.no					= 1;
						edit.unique_unit_id		= unitData.uniqueId;
						edit.is_set				= 0;
						edit.unique_ability_id	= unitData.equipOriginAbilityUniqueIds[ i ];		//解除
						reqEquipAbility.edit.Add( edit );
					}

					{
						ReqSetAbility.Edit		edit;

						edit					= new ReqSetAbility.Edit();
						edit.no					= i+1;
						edit.unique_unit_id		= unitData.uniqueId;
						edit.is_set				= ( unitData.equipAbilityUniqueIds[ i ] == 0 ) ? 0 : 1;
						edit.unique_ability_id	= ( edit.is_set == 0 ) ? unitData.equipOriginAbilityUniqueIds[ i ] : unitData.equipAbilityUniqueIds[ i ];
						reqEquipAbility.edit.Add( edit );
					}
				}
			}
		}
	}

	/// <summary>
	/// Same per-slot diffing as CreateReqEquipAbility, applied to the arena ability lists.
	/// </summary>
	public void CreateReqEquipAbilityArena(){
		List<UnitData>		units		= this.units;

		reqEquipAbilityArena			= new ReqSetAbility();
		reqEquipAbilityArena.user_id	= SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		foreach( UnitData unitData in units ){
			for( int i=0; i<unitData.equipArenaAbilityUniqueIds.Count; i++ ){
				if( unitData.equipArenaAbilityUniqueIds[ i ] != unitData.equipArenaOriginAbilityUniqueIds[ i ] ){
					if( unitData.equipArenaAbilityUniqueIds[ i ] > 0 && unitData.equipArenaOriginAbilityUniqueIds[ i ] > 0 ){
						ReqSetAbility.Edit		edit;

						edit					= new ReqSetAbility.Edit();
						edit.no					= 1;
						edit.unique_unit_id		= unitData.uniqueId;
						edit.is_set				= 0;
						edit.unique_ability_id	= unitData.equipArenaOriginAbilityUniqueIds[ i ];		//解除
						reqEquipAbilityArena.edit.Add( edit );
					}

					{
						ReqSetAbility.Edit		edit;

						edit					= new ReqSetAbility.Edit();
						edit.no					= i+1;
						edit.unique_unit_id		= unitData.uniqueId;
						edit.is_set				= ( unitData.equipArenaAbilityUniqueIds[ i ] == 0 ) ? 0 : 1;
						edit.unique_ability_id	= ( edit.is_set == 0 ) ? unitData.equipArenaOriginAbilityUniqueIds[ i ] : unitData.equipArenaAbilityUniqueIds[ i ];
						reqEquipAbilityArena.edit.Add( edit );
					}
				}
			}
		}
	}

	//ロック解除情報をリクエストに加える
	public void CreateReqLockUnit(){
		List<UnitData>		units		= this.units;

		reqLockUnit						= new ReqLockUnit();
		reqLockUnit.user_id				= SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		foreach( UnitData unitData in units ){
			if( unitData.isLockOrigin != unitData.isLock ){
				ReqLockUnit.Locker		locker;

				locker					= new ReqLockUnit.Locker();
				locker.unique_unit_id	= unitData.uniqueId;
				locker.is_lock			= unitData.isLock ? 1 : 0;
				reqLockUnit.locker.Add( locker );
			}
		}
	}

	//魔具の装備データ送信
	public void ConnectEquipAcce( Action _callback ) {
		Debug.Log("魔具装備通信");

		if(reqEquipAcce==null){
			return;
		}

		// user_id is refreshed here rather than trusted from CreateReqEquipAcce time.
		reqEquipAcce.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResStatus>( "set_accessory/set/"
			, () => {
				// The body is built from a new request holding a copy of the edit list, so
				// serializing does not depend on later changes to the stored request.
				return JsonUtility.ToJson( new ReqSetAccessory() { edit		= new List<ReqSetAccessory.Edit>( reqEquipAcce.edit ),
                                                                user_id	= reqEquipAcce.user_id } );
			}
			, ( ResStatus _res ) => {

				NetworkErrorCheck.StatusCode resState = (NetworkErrorCheck.StatusCode)_res.status;

				// A restriction bit in the status means the server refused; origins stay as they
				// were, so the same diff still exists locally after the dialog.
				if( ( resState & NetworkErrorCheck.StatusCode.UnitEquipStint ) != 0 ){
					Debug.Log( "statusCode = 魔者装備制限" );
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "魔者装備制限", () => { } );
				}else{
					UpdateOriginEquip();
				}

				// The request is cleared and dropped whether or not it was refused. On the error
				// path it is kept, and the last delegate re-enters this method so the same stored
				// request can be sent again.
				reqEquipAcce.edit.Clear();
				reqEquipAcce	= null;
				_callback(); 
				return; 
			}
			, ( ResStatus _error ) => { _callback(); return; }
			, () => { ConnectEquipAcce( _callback ); return; }
		);
	}

	//魔具の装備データ送信（アリーナ用）
	public void ConnectEquipAcceArena( Action _callback ) {
		Debug.Log("アリーナ用 魔具装備通信");

		if(reqEquipAcceArena==null){
			return;
		}

		reqEquipAcceArena.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResStatus>( "set_accessory/set_for_arena/"
			, () => {
				return JsonUtility.ToJson( new ReqSetAccessory() { edit		= new List<ReqSetAccessory.Edit>( reqEquipAcceArena.edit ),
                                                                user_id	= reqEquipAcceArena.user_id } );
			}
			, ( ResStatus _res ) => {

				NetworkErrorCheck.StatusCode resState = (NetworkErrorCheck.StatusCode)_res.status;

				if( ( resState & NetworkErrorCheck.StatusCode.UnitEquipStint ) != 0 ){
					Debug.Log( "statusCode = 魔者装備制限" );
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "魔者装備制限", () => { } );
				}else{
					// UpdateOriginEquip sets the normal accessory origins as well as the arena
					// ones.
					UpdateOriginEquip();
				}

				reqEquipAcceArena.edit.Clear();
				reqEquipAcceArena	= null;
				_callback(); 
				return; 
			}
			, ( ResStatus _error ) => { _callback(); return; }
			, () => { ConnectEquipAcceArena( _callback ); return; }
		);
	}

	//魔者アビリティ装備データ送信
	public void ConnectEquipAbility( Action _callback ){
		if(reqEquipAbility==null){
			return;
		}

		reqEquipAbility.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResStatus>( "set_ability/set/"
			, () => {
				return JsonUtility.ToJson( new ReqSetAbility() { edit		= new List<ReqSetAbility.Edit>( reqEquipAbility.edit ),
																user_id	= reqEquipAbility.user_id } );
			}
			, ( ResStatus _res ) => {

				NetworkErrorCheck.StatusCode resState = (NetworkErrorCheck.StatusCode)_res.status;

				if( ( resState & NetworkErrorCheck.StatusCode.UnitAbilityEquipStint ) != 0 ){
					Debug.Log( "statusCode = 魔者アビリティ装備制限" );
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "魔者アビリティ装備制限", () => { } );
				}else{
					UpdateOriginEquipAbility();
				}

				reqEquipAbility.edit.Clear();
				reqEquipAbility	= null;
				_callback(); 
				return; 
			}
			, ( ResStatus _error ) => { _callback(); return; }
			, () => { ConnectEquipAbility( _callback ); return; }
		);
	}

	//魔者アビリティ装備データ送信（アリーナ用）
	public void ConnectEquipAbilityArena( Action _callback ){
		if(reqEquipAbilityArena==null){
			return;
		}

		reqEquipAbilityArena.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResStatus>( "set_ability/set_for_arena/"
			, () => {
				return JsonUtility.ToJson( new ReqSetAbility() { edit		= new List<ReqSetAbility.Edit>( reqEquipAbilityArena.edit ),
																user_id	= reqEquipAbilityArena.user_id } );
			}
			, ( ResStatus _res ) => {

				NetworkErrorCheck.StatusCode resState = (NetworkErrorCheck.StatusCode)_res.status;

				if( ( resState & NetworkErrorCheck.StatusCode.UnitAbilityEquipStint ) != 0 ){
					Debug.Log( "statusCode = 魔者アビリティ装備制限" );
					SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle( "魔者アビリティ装備制限", () => { } );
				}else{
					UpdateOriginEquipAbility();
				}

				reqEquipAbilityArena.edit.Clear();
				reqEquipAbilityArena = null;
				_callback(); 
				return; 
			}
			, ( ResStatus _error ) => { _callback(); return; }
			, () => { ConnectEquipAbilityArena( _callback ); return; }
		);
	}

	//魔者ロック状態送信
	public void ConnectLockUnit( Action _callback ){
		if(reqLockUnit==null){
			return;
		}

		reqLockUnit.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResStatus>( "lock/unit/"
			, () => {
				// The stored request is serialized directly, not a copy as in the equip methods.
				return JsonUtility.ToJson( reqLockUnit );
			}
			, ( ResStatus _res ) => { 
				reqLockUnit.locker.Clear();
				reqLockUnit	= null;

				UpdateOriginLockUnit();

				_callback(); 
				return;
			}
			, ( ResStatus _error ) => { _callback(); return; }
			, () => { ConnectLockUnit( _callback ); return; }
		);
	}

	/// <summary>
	/// ユニットをフィルターする
	/// </summary>
	public List<UnitData> GetUnitListWithFilter( List<UnitData> _list, ListFilterData _filter ) {
		List<UnitData> sortunits = new List<UnitData>();
		if (!_filter.set_flag)
		{
			return _list;
		}
		foreach (UnitData data in _list)
		{
			bool set_flag = true;

			if (_filter.IsSetRarity()) {
				// Rarity 3 tests flag Rare1 + 2; type, element, brood and ability frame count
				// below map the same way, each starting from 1.
				int i = data.rare - 1;
				if (!_filter.IsFlag((ListFilter)((int)ListFilter.Rare1 + i)))
				{
					set_flag = false;
					continue;
				}
			}

			if (_filter.IsSetType()) {
				int i = (int)(data.unitType) - 1;
				if (!_filter.IsFlag((ListFilter)(ListFilter.Type1 + i)))
				{
					set_flag = false;
					continue;
				}
			}

			if (_filter.IsSetElement()) {
				int i = (int)(data.element) - 1;
				if (!_filter.IsFlag((ListFilter)(ListFilter.Attr1 + i)))
				{
					set_flag = false;
					continue;
				}
			}

			if (_filter.IsSetBrood()) {
				int i = (int)(data.brood) - 1;
				if (!_filter.IsFlag((ListFilter)(ListFilter.Sin1 + i)))
				{
					set_flag = false;
					continue;
				}
			}

			// Resistances are checked in the order fire, water, wind, earth, light, dark, matching
			// Fire onward. A unit passes if any selected resistance is above 0. If no flag in this
			// range is set, set_flag stays true and the unit passes.
			if (_filter.IsSetResistEle()) {
				List<int> listResist = new List<int>();
				listResist.Add((int)data.fireResist);
				listResist.Add((int)data.waterResist);
				listResist.Add((int)data.windResist);
				listResist.Add((int)data.earthResist);
				listResist.Add((int)data.lightResist);
				listResist.Add((int)data.darkResist);
				int i = 0;
				foreach (int val in listResist)
				{
					if (_filter.IsFlag((ListFilter)(ListFilter.Fire + i)))
					{
						if (val > 0)
						{
							set_flag = true;
							break;
						}
						else
						{
							set_flag = false;
						}
					}
					i++;
				}
				if (!set_flag)
				{
					continue;
				}
			}

			// Same any-of check for status resistances, in the order poison, darkness, silence,
			// sleep, fog, paralyze, starting at Posion.
			if (_filter.IsSetResist()) {
				List<int> listResist = new List<int>();
				listResist.Add((int)data.poisonResist);
				listResist.Add((int)data.darknessResist);
				listResist.Add((int)data.silenceResist);
				listResist.Add((int)data.sleepResist);
				listResist.Add((int)data.fogResist);
				listResist.Add((int)data.paralyzeResist);
				int i = 0;
				foreach (int val in listResist)
				{
					if (_filter.IsFlag((ListFilter)(ListFilter.Posion + i)))
					{
						if (val > 0)
						{
							set_flag = true;
							break;
						}
						else
						{
							set_flag = false;
						}
					}
					i++;
				}
				if (!set_flag)
				{
					continue;
				}
			}

			// Trust1 accepts trust of 100 or more and Trust2 accepts less than 100. trust_flag
			// skips the Trust2 test once Trust1 has passed, so with both selected every unit
			// passes. For example, trust 50 fails Trust1 but then passes Trust2.
			if (_filter.IsSetTrust()) {
				bool trust_flag = false;
				int trust_val = (int)data.trust;
				if (_filter.IsFlag(ListFilter.Trust1))
				{
					if (trust_val < 100)
					{
						set_flag = false;
					}
					else
					{
						set_flag = true;
						trust_flag = true;
					}
				}
				if (_filter.IsFlag(ListFilter.Trust2) && !trust_flag)
				{
					if (trust_val >= 100)
					{
						set_flag = false;
					}
					else
					{
						set_flag = true;
					}
				}
				if (!set_flag)
				{
					continue;
				}
			}

			if (_filter.IsSetEquip()) {
				bool equip_flag = false;
				// Arena scenes test the arena accessory. Equip1 accepts units with an accessory
				// and Equip2 accepts units without one, combined the same way as trust.
				int acceId = (SingletonMonoBehaviour<GameDataManager>.Instance.isArenaScene) ? data.equipArenaAcceId
					: data.equipAcceId;
				if (_filter.IsFlag(ListFilter.Equip1))
				{
					if (acceId == 0)
					{
						set_flag = false;
					}
					else
					{
						set_flag = true;
						equip_flag = true;
					}
				}
				if (_filter.IsFlag(ListFilter.Equip2) && !equip_flag)
				{
					if (acceId != 0)
					{
						set_flag = false;
					}
					else
					{
						set_flag = true;
					}
				}
				if (!set_flag)
				{
					continue;
				}
			}

			if (_filter.IsSetSkillEquip()) {
				int i = data.abilityFrameCnt - 1;
				if (!_filter.IsFlag((ListFilter)(ListFilter.Skill1 + i)))
				{
					set_flag = false;
					continue;
				}
			}

			if (set_flag) {
				sortunits.Add(data);
			}
		}
		return sortunits;
	}

	/// <summary>
	/// ユニットリストソートゲット
	/// </summary>
	public List<UnitData> GetUnitList( SortType _type, SortOrderType _order = SortOrderType.Ascending ) {
		// Sorts the stored units list in place and returns that same list, so the order of units
		// changes for every holder of the list. Ties fall back to unit id and then unique id, so
		// equal keys still get a fixed order. Descending swaps the operands instead of negating
		// the result.
		List<UnitData>	sortunits = units;

		switch( _type ) {
		case SortType.No:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						// Differences are used as comparison results; only their sign matters to
						// List.Sort.
						int unitIdSortValue = ( a.unitId - b.unitId );
						return unitIdSortValue == 0 ? a.uniqueId - b.uniqueId : unitIdSortValue;
					}

					int unitIdSortValue2 = ( b.unitId - a.unitId );
					return unitIdSortValue2 == 0 ? b.uniqueId - a.uniqueId : unitIdSortValue2;
				} );
			break;
		case SortType.Lv:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int lvSortValue = a.lv - b.lv;
						int unitIdSortValue = ( lvSortValue == 0 ) ? ( a.unitId - b.unitId ) : lvSortValue;
						return (unitIdSortValue == 0) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int lvSortValue2 = b.lv - a.lv;
					int unitIdSortValue2 = ( lvSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : lvSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Rare:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int rareSortValue = a.rare - b.rare;
						int unitIdSortValue = ( rareSortValue == 0 ) ? ( a.unitId - b.unitId ) : rareSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int rareSortValue2	= b.rare - a.rare;
					int unitIdSortValue2 = ( rareSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : rareSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.MaxRare:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int rareSortValue = a.max_rarity - b.max_rarity;
						int unitIdSortValue = ( rareSortValue == 0 ) ? ( a.unitId - b.unitId ) : rareSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int rareSortValue2	= b.max_rarity - a.max_rarity;
					int unitIdSortValue2 = ( rareSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : rareSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Hp:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int hpSortValue = a.Hp - b.Hp;
						int unitIdSortValue = ( hpSortValue == 0 ) ? ( a.unitId - b.unitId ) : hpSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int hpSortValue2 = b.Hp - a.Hp;
					int unitIdSortValue2 = ( hpSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : hpSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Sp:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int spSortValue = a.Sp - b.Sp;
						int unitIdSortValue = ( spSortValue == 0 ) ? ( a.unitId - b.unitId ) : spSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int spSortValue2 = b.Sp - a.Sp;
					int unitIdSortValue2 = ( spSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : spSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Atk:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int powerSortValue = a.Power - b.Power;
						int unitIdSortValue = ( powerSortValue == 0 ) ? ( a.unitId - b.unitId ) : powerSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int powerSortValue2 = b.Power - a.Power;
					int unitIdSortValue2 = ( powerSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : powerSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Def:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int defSortValue = a.Defence - b.Defence;
						int unitIdSortValue = ( defSortValue == 0 ) ? ( a.unitId - b.unitId ) : defSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int defSortValue2 = b.Defence - a.Defence;
					int unitIdSortValue2 = ( defSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : defSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Int:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int intSortValue = a.Intelligence - b.Intelligence;
						int unitIdSortValue = ( intSortValue == 0 ) ? ( a.unitId - b.unitId ) : intSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int intSortValue2 = b.Intelligence - a.Intelligence;
					int unitIdSortValue2 = ( intSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : intSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Spd:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						int spdSortValue = a.Speed - b.Speed;
						int unitIdSortValue = ( spdSortValue == 0 ) ? ( a.unitId - b.unitId ) : spdSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}

					int spdSortValue2 = b.Speed - a.Speed;
					int unitIdSortValue2 = ( spdSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : spdSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		case SortType.Get:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						// Acquisition order uses unique id first, with unit id only as the
						// tie-break.
						int getSortValue = a.uniqueId - b.uniqueId;
						return ( getSortValue == 0 ) ? ( a.unitId - b.unitId ) : getSortValue;
					}
	
					int getSortValue2 = b.uniqueId - a.uniqueId;
					return ( getSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : getSortValue2;
				} );
			break;
		case SortType.Trust:
			// Trust is a float, so its difference is reduced to -1, 0 or 1 before the id-based
			// tie-break. For example, trusts 50.5 and 50.2 give 0.3, which becomes 1.
			Comparison<UnitData> sortId, sortValue;
			sortId = ( a, b ) => {
				int unitIdSortValue = ( _order == SortOrderType.Ascending ) ? ( a.unitId - b.unitId ) : ( b.unitId - a.unitId );
				int resultSortValue = ( unitIdSortValue == 0 ) ? ( _order == SortOrderType.Ascending ) ? ( a.uniqueId - b.uniqueId ) : ( b.uniqueId - a.uniqueId ) : unitIdSortValue;

				return resultSortValue;
			};

			sortValue = ( a, b ) => {
				int	trustSortValue	= 0;
				float val;
				val = (_order == SortOrderType.Ascending) ? (a.trust - b.trust) : (b.trust - a.trust);
				trustSortValue = (val == 0) ? 0 : (val > 0) ? 1 : -1;

				return trustSortValue != 0 ? trustSortValue : sortId( a, b );
			};

			sortunits.Sort( sortValue );
			break;
		case SortType.Name:
			sortunits.Sort(
				( a, b ) => {
					if( _order == SortOrderType.Ascending ) {
						// Names compare by hira_name using string.Compare, which depends on the
						// current culture.
						int nameSortValue = string.Compare( a.hira_name, b.hira_name );
						int unitIdSortValue = ( nameSortValue == 0 ) ? ( a.unitId - b.unitId ) : nameSortValue;
						return ( unitIdSortValue == 0 ) ? ( a.uniqueId - b.uniqueId ) : unitIdSortValue;
					}
	
					int nameSortValue2 = string.Compare( b.hira_name, a.hira_name );;
					int unitIdSortValue2 = ( nameSortValue2 == 0 ) ? ( b.unitId - a.unitId ) : nameSortValue2;
					return ( unitIdSortValue2 == 0 ) ? ( b.uniqueId - a.uniqueId ) : unitIdSortValue2;
				} );
			break;
		}

		// Any SortType without a case returns the list in its current order.
		return sortunits;
	}
}

/*
 * Builds the battle-time UnitData for one enemy from its ResEnemy record, taking one of two setup
 * paths chosen in the constructor. With is_fixed_value set, AppendStatus starts from the unit's
 * simple data and adds per-status bonuses from MasterEnemyAppendStatus. Otherwise LvStatus builds
 * the unit from its id and level and floors mild elemental weaknesses. Both paths fill the same
 * two lists on unitData, masterdSkillInfos and passiveAbilityIds, either from the enemy skill
 * tables (with moved-status and gunbit skills) or from default skills and the sphere board, and
 * then call MathUpStatus(false). isAppearance and isDead are not set here, so they start false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BtlEnemyData
{
	/// <summary>
	/// Stored exactly as passed to the constructor.
	/// </summary>
	public int index;
	public ResEnemy resEnemy;
	public UnitData unitData;
	public bool isAppearance;
    public bool isDead;
    /// <summary>
    /// True only when is_model_clear equals exactly 1; any other value leaves it false.
    /// </summary>
    public bool isDeadAlpha;

	/// <summary>
	/// _res must be non-null, because is_model_clear and is_fixed_value are read from it at once.
	/// unitData is created before either path runs, because both paths write into it.
	/// </summary>
	public BtlEnemyData (ResEnemy _res, int _index)
	{
		index = _index;
		resEnemy = _res;
		unitData = new UnitData();
        isDeadAlpha = resEnemy.is_model_clear == 1;
        // Exactly one path runs: fixed values from the append-status table, or values derived from
        // the level.
        if (resEnemy.is_fixed_value)
        {
            AppendStatus();
        }
        else
        {
            LvStatus();
        }
    }

    /// <summary>
    /// Creates the unit from unit_id and level, sets critical and aiType, floors mild elemental
    /// weaknesses, builds the skill lists, and finishes with MathUpStatus.
    /// </summary>
    private void LvStatus()
    {
        Debug.Log("<color=lime>LvStatus() : Lvに応じた敵ステータス反映</color>");
        unitData.CreateUnitData(resEnemy.unit_id, resEnemy.level);
        // Overwrites whatever critical CreateUnitData produced; the fixed-value path takes
        // critical from its table instead.
        unitData.critical = 2;
        Debug.Log(unitData.name);

        // Any resistance strictly between -50 and 0 is pushed down to -50, while 0, positive
        // values and -50 or lower stay as they are. Example: -20 becomes -50, -70 stays -70, 10
        // stays 10.
        if(unitData.fireResist < 0 && unitData.fireResist > -50 ) { unitData.fireResist = -50; }
        if(unitData.waterResist < 0 && unitData.waterResist > -50 ) { unitData.waterResist = -50; }
        if(unitData.windResist < 0 && unitData.windResist > -50 ) { unitData.windResist = -50; }
        if(unitData.earthResist < 0 && unitData.earthResist > -50 ) { unitData.earthResist = -50; }
        if(unitData.lightResist < 0 && unitData.lightResist > -50 ) { unitData.lightResist = -50; }
        if(unitData.darkResist < 0 && unitData.darkResist > -50 ) { unitData.darkResist = -50; }
        if(unitData.nonResist < 0 && unitData.nonResist > -50 ) { unitData.nonResist = -50; }

        // aiType has to be set before the moved-skill and gunbit lookups below, because both
        // lookups use it as a key.
        unitData.aiType = resEnemy.ai_type;

        // New empty lists replace any lists already on unitData, so every skill comes from the
        // branch below.
        unitData.masterdSkillInfos = new List<SkillInfo>();
        unitData.passiveAbilityIds = new List<int>();

        if (resEnemy.is_trust)
        {
            unitData.trust = 100f;
        }

        // With enemy skills on, skills come from MasterEnemySkills for this status_id, then the
        // moved status, then gunbit data. With it off, they come from the unit's default skills
        // and its sphere board.
        if (resEnemy.is_enemy_skills)
        {
            List<MasterEnemySkills.Param> enemySkills = 
                MasterDataManager.Instance.GetEnemySkill(unitData.unitId, resEnemy.status_id);

            Debug.Log("MasterEnemySkillsを使用したスキル設定　スキル数　" + enemySkills.Count);
            if(enemySkills.Count > 0)
            {
                foreach (var es in enemySkills)
                {
                    Debug.Log("skillId " + es.skill_id);
                    // Entries with these skill ids are dropped and never reach either list.
                    if(es.skill_id == 1000
                        || es.skill_id == 1001
                        || es.skill_id == 1002
                        || es.skill_id == 1003
                        || es.skill_id == 1004
                        || es.skill_id == 10000
                    )
                    {
                        continue; 
                    }

                    var si = new SkillInfo();
                    si.type = es.ability_type;
                    // The two Notagility types are stored as plain Active and Passive, so later
                    // type checks match them as ordinary skills.
                    if (es.ability_type == (int)SkillInfo.Type.NotagilitySkill)
                    {
                        si.type = (int) SkillInfo.Type.Active;
                    }
                    if (es.ability_type == (int)SkillInfo.Type.NotagilityPassive)
                    {
                        si.type = (int) SkillInfo.Type.Passive;
                    }
                    si.id = es.skill_id;
                    si.SetOtherData();
                    unitData.masterdSkillInfos.Add(si);
                    // The check uses the remapped type, so a NotagilityPassive entry also lands in
                    // passiveAbilityIds.
                    if (si.type == (int)SkillInfo.Type.Passive)
                    {
                        unitData.passiveAbilityIds.Add(si.id);
                    }
                }
            }
          
            // 移行型敵スキル情報取得
            MasterMovedEnemyAbilitySet.Param param = 
                MasterDataManager.Instance.GetMovedEnemyAbilitySet(unitData.unitId, unitData.aiType);
            // A null result means no moved ability set exists for this unit and AI type, and the
            // moved-skill step is skipped.
            if(param != null)
            {
                List<MasterEnemySkills.Param> movedEnemySkills =
                        MasterDataManager.Instance.GetEnemySkill(unitData.unitId, param.moved_status_id);
                Debug.Log("移行型スキル数　" + movedEnemySkills.Count);
                if(movedEnemySkills.Count > 0)
                {
                    foreach (var es in movedEnemySkills)
                    {
                        Debug.Log("skillId " + es.skill_id);
                        // This loop drops a different set of ids than the first loop does.
                        if(es.skill_id == 100000 
                           || es.skill_id == 100001
                        )
                        {
                            continue; 
                        }

                        var si = new SkillInfo();
                        si.type = es.ability_type;
                        if (es.ability_type == (int)SkillInfo.Type.NotagilitySkill)
                        {
                            si.type = (int) SkillInfo.Type.Active;
                        }
                        if (es.ability_type == (int)SkillInfo.Type.NotagilityPassive)
                        {
                            si.type = (int) SkillInfo.Type.Passive;
                        }
                        si.id = es.skill_id;
                        si.SetOtherData();
                        
                        // A moved skill is added only when no existing entry has the same type and
                        // id. Example: if Active 500 came from the first loop, a moved Active 500
                        // is not added again, but a Passive 500 is.
                        bool isAdd = true;
                        foreach (var msi in unitData.masterdSkillInfos)
                        {
                            if (msi.type == si.type && msi.id == si.id)
                            {
                                isAdd = false;
                                break;
                            }
                        }

                        if (isAdd)
                        {
                            unitData.masterdSkillInfos.Add(si);
                        }

                        // The passive id is recorded whether or not isAdd was true.
                        if (si.type == (int)SkillInfo.Type.Passive)
                        {
                            unitData.passiveAbilityIds.Add(si.id);
                        }
                    }
                }
            }
            
            // MasterEnemyGunBit: 敵Gunbit情報取得
            MasterEnemyGunBit.Param gunbit = 
                MasterDataManager.Instance.GetEnemyGunBit(unitData.unitId, unitData.aiType);
            if(gunbit != null)
            {
                // Only when ability_type equals 1 is the gunbit's own ability added as a skill;
                // the condition list below is read for any gunbit row.
                if(gunbit.ability_type == 1)
                {
                    var si = new SkillInfo(gunbit.ability_type, gunbit.ability_id);
                    
                    bool isAdd = true;
                    foreach (var msi in unitData.masterdSkillInfos)
                    {
                        if (msi.type == si.type && msi.id == si.id)
                        {
                            isAdd = false;
                            break;
                        }
                    }

                    if (isAdd)
                    {
                        unitData.masterdSkillInfos.Add(si);
                    }
                }
                
                
                // cond holds JSON for GunbitList. Each condition entry with a nonzero skill_id
                // becomes a skill unless the same type and id are already present.
                GunbitList gbl = JsonUtility.FromJson<GunbitList>(gunbit.cond);
                if (gbl != null)
                {
                    if (gbl.cond_list != null)
                    {
                        foreach (var g in gbl.cond_list)
                        {
                            if (g.skill_id != 0)
                            {
                                // Gunbit skills go only into masterdSkillInfos, never into
                                // passiveAbilityIds.
                                var si = new SkillInfo(g.skill_type, g.skill_id);
                            
                                bool isAdd = true;
                                foreach (var msi in unitData.masterdSkillInfos)
                                {
                                    if (msi.type == si.type && msi.id == si.id)
                                    {
                                        isAdd = false;
                                        break;
                                    }
                                }

                                if (isAdd)
                                {
                                    unitData.masterdSkillInfos.Add(si);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            //指定スキルLvがない場合はスキル設定
            foreach (var key in unitData.defaultSkillIds)
            {
                // Default skills are added without a duplicate check, and any passive ones are
                // also recorded by id.
                var si = new SkillInfo(key.at, key.ai);
                unitData.masterdSkillInfos.Add(si);
                if (si.type == (int)SkillInfo.Type.Passive)
                {
                    unitData.passiveAbilityIds.Add(si.id);
                }
            }

            List<MasterUnitSphereBoard.Param> usphere =
                MasterDataManager.Instance.GetUnitSphereBoardList(unitData.groupId);
            foreach (var us in usphere)
            {
                // Board entries above the unit's openSphereType are skipped. Example: with
                // openSphereType 2, entries with open_type 0 to 2 count and open_type 3 is
                // skipped.
                if (us.open_type > unitData.openSphereType)
                    continue;

                // Every sphere_id on the board must resolve to a MasterSphere entry, because value
                // is read without a null check.
                MasterSphere.Param value = MasterDataManager.Instance.GetSphere(us.sphere_id);
                var si = new SkillInfo(value.ability_type, value.ability_id);
                unitData.masterdSkillInfos.Add(si);
                if (si.type == (int) SkillInfo.Type.Passive)
                {
                    unitData.passiveAbilityIds.Add(si.id);
                }
            }
            Debug.Log("習得スキルデータを使用したスキル設定 習得数 " + unitData.masterdSkillInfos.Count);
        }
       
        // Called only after both skill lists are complete.
        unitData.MathUpStatus(false);
        Debug.Log("unitData.masterdSkillInfos " + unitData.masterdSkillInfos.Count);
        Debug.Log("unitData.battleSkillInfos " + unitData.battleSkillInfos.Count );
        Debug.Log("unitData.passiveAbilityIds " + unitData.passiveAbilityIds.Count );
    }
    
    /// <summary>
    /// Starts from ConstructSimpleData for unit_id, adds the MasterEnemyAppendStatus bonuses for
    /// unit_id and status_id, then builds skills the same way LvStatus does and calls MathUpStatus.
    /// </summary>
    private void AppendStatus()
    {
        Debug.Log("<color=lime>AppendStatus() : MasterEnemyAppendStatusを使用した敵ステータス反映</color>");
        unitData.ConstructSimpleData(resEnemy.unit_id);
        Debug.Log(unitData.name);

        unitData.masterdSkillInfos = new List<SkillInfo>();
        unitData.passiveAbilityIds = new List<int>();

        if (resEnemy.is_trust)
        {
            unitData.trust = 100f;
        }

        Debug.Log("resEnemy.unit_id " + resEnemy.unit_id + " resEnemy.status_id " + resEnemy.status_id);
        
        MasterEnemyAppendStatus.Param param = 
            MasterDataManager.Instance.GetEnemyAppendStatus(resEnemy.unit_id, resEnemy.status_id);
        
        unitData.aiType = resEnemy.ai_type;
        
        // Bonuses are added to the base values rather than replacing them. Example: a base hp of
        // 1000 plus param.hp 250 gives 1250.
        if (param != null)
        {
            unitData.hp += param.hp;
            unitData.sp += param.sp;
            unitData.power += param.power;
            unitData.defence += param.defence;
            unitData.intelligence += param.intelligence;
            unitData.speed += param.speed;
            
            unitData.fireResist += param.fire_resistant;
            unitData.waterResist += param.water_resistant;
            unitData.windResist += param.wind_resistant;
            unitData.earthResist += param.earth_resistant;
            unitData.lightResist += param.light_resistant;
            unitData.darkResist += param.dark_resistant;
            unitData.nonResist += param.non_resistant;
            unitData.poisonResist += param.poison_resistant;
            unitData.darknessResist += param.darkness_resistant;
            unitData.silenceResist += param.silence_resistant;
            unitData.sleepResist += param.sleep_resistant;
            unitData.fogResist += param.fog_resistant;
            unitData.paralyzeResist += param.paralyze_resistant;
            unitData.attackResist += param.attack_resistant;
            unitData.spellResist += param.spell_resistant;
            unitData.blessResist += param.bless_resistant;
            unitData.deathResist += param.death_resistant;
            unitData.happiness += (int)param.happiness;
            unitData.avoidance += param.avoidance;
            
            // Critical is the one stat replaced outright, not added.
            unitData.critical = param.critical;
        }
        else
        {
            Debug.Log( "<color=red>addStatus is null</color>" );
            // Without an append-status row, ConstructStatus rebuilds the status and both skill
            // lists are emptied again before skills are built.
            unitData.ConstructStatus();
            unitData.masterdSkillInfos = new List<SkillInfo>();
            unitData.passiveAbilityIds = new List<int>();
        }

        if (resEnemy.is_enemy_skills)
        {
            List<MasterEnemySkills.Param> enemySkills = 
                MasterDataManager.Instance.GetEnemySkill(unitData.unitId, resEnemy.status_id);
            
            Debug.Log("MasterEnemySkillsを使用したスキル設定　スキル数　" + enemySkills.Count);
            if(enemySkills.Count > 0)
            {
                foreach (var es in enemySkills)
                {
                    Debug.Log("skillId " + es.skill_id);
                    // Here the direct enemy-skill loop drops the same two ids as the moved-skill
                    // loop, unlike the first loop in LvStatus.
                    if(es.skill_id == 100000 
                       || es.skill_id == 100001
                       )
                    {
                        continue; 
                    }

                    var si = new SkillInfo();
                    si.type = es.ability_type;
                    if (es.ability_type == (int)SkillInfo.Type.NotagilitySkill)
                    {
                        si.type = (int) SkillInfo.Type.Active;
                    }
                    if (es.ability_type == (int)SkillInfo.Type.NotagilityPassive)
                    {
                        si.type = (int) SkillInfo.Type.Passive;
                    }
                    si.id = es.skill_id;
                    si.SetOtherData();
                    unitData.masterdSkillInfos.Add(si);
                    if (si.type == (int)SkillInfo.Type.Passive)
                    {
                        Debug.Log("パッシブ追加");
                        unitData.passiveAbilityIds.Add(si.id);
                    }
                }
            }
            
            // 移行型敵スキル情報取得
            MasterMovedEnemyAbilitySet.Param movedParam = 
                MasterDataManager.Instance.GetMovedEnemyAbilitySet(unitData.unitId, unitData.aiType);
            if(movedParam != null)
            {
                List<MasterEnemySkills.Param> movedEnemySkills =
                    MasterDataManager.Instance.GetEnemySkill(unitData.unitId, movedParam.moved_status_id);
                Debug.Log("移行型スキル数　" + movedEnemySkills.Count);
                if(movedEnemySkills.Count > 0)
                {
                    foreach (var es in movedEnemySkills)
                    {
                        Debug.Log("skillId " + es.skill_id);
                        if(es.skill_id == 100000 
                           || es.skill_id == 100001
                        )
                        {
                            continue; 
                        }

                        var si = new SkillInfo();
                        si.type = es.ability_type;
                        if (es.ability_type == (int)SkillInfo.Type.NotagilitySkill)
                        {
                            si.type = (int) SkillInfo.Type.Active;
                        }
                        if (es.ability_type == (int)SkillInfo.Type.NotagilityPassive)
                        {
                            si.type = (int) SkillInfo.Type.Passive;
                        }
                        si.id = es.skill_id;
                        si.SetOtherData();
                        
                        bool isAdd = true;
                        foreach (var msi in unitData.masterdSkillInfos)
                        {
                            if (msi.type == si.type && msi.id == si.id)
                            {
                                isAdd = false;
                                break;
                            }
                        }

                        if (isAdd)
                        {
                            unitData.masterdSkillInfos.Add(si);
                        }
                        
                        // As in LvStatus, the passive id is recorded even when the skill was not
                        // added.
                        if (si.type == (int)SkillInfo.Type.Passive)
                        {
                            Debug.Log("パッシブ追加");
                            unitData.passiveAbilityIds.Add(si.id);
                        }
                    }
                }
            }
            
            // MasterEnemyGunBit: 敵Gunbit情報取得
            MasterEnemyGunBit.Param gunbit = 
                MasterDataManager.Instance.GetEnemyGunBit(unitData.unitId, unitData.aiType);
            if(gunbit != null)
            {
                if(gunbit.ability_type == 1)
                {
                    var si = new SkillInfo(gunbit.ability_type, gunbit.ability_id);
                    
                    bool isAdd = true;
                    foreach (var msi in unitData.masterdSkillInfos)
                    {
                        if (msi.type == si.type && msi.id == si.id)
                        {
                            isAdd = false;
                            break;
                        }
                    }

                    if (isAdd)
                    {
                        unitData.masterdSkillInfos.Add(si);
                    }
                }
                
                
                GunbitList gbl = JsonUtility.FromJson<GunbitList>(gunbit.cond);
                if (gbl != null)
                {
                    if (gbl.cond_list != null)
                    {
                        foreach (var g in gbl.cond_list)
                        {
                            if (g.skill_id != 0)
                            {
                                var si = new SkillInfo(g.skill_type, g.skill_id);
                            
                                bool isAdd = true;
                                foreach (var msi in unitData.masterdSkillInfos)
                                {
                                    if (msi.type == si.type && msi.id == si.id)
                                    {
                                        isAdd = false;
                                        break;
                                    }
                                }

                                if (isAdd)
                                {
                                    unitData.masterdSkillInfos.Add(si);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            //指定スキルLvがない場合はスキル設定
            foreach (var key in unitData.defaultSkillIds)
            {
                var si = new SkillInfo(key.at, key.ai);
                unitData.masterdSkillInfos.Add(si);
                if (si.type == (int)SkillInfo.Type.Passive)
                {
                    unitData.passiveAbilityIds.Add(si.id);
                }
            }

            List<MasterUnitSphereBoard.Param> usphere =
                MasterDataManager.Instance.GetUnitSphereBoardList(unitData.groupId);
            foreach (var us in usphere)
            {
                if (us.open_type > unitData.openSphereType)
                    continue;

                MasterSphere.Param value = MasterDataManager.Instance.GetSphere(us.sphere_id);
                var si = new SkillInfo(value.ability_type, value.ability_id);
                unitData.masterdSkillInfos.Add(si);
                if (si.type == (int) SkillInfo.Type.Passive)
                {
                    unitData.passiveAbilityIds.Add(si.id);
                }
            }
            Debug.Log("習得スキルデータを使用したスキル設定 習得数 " + unitData.masterdSkillInfos.Count);
        }
        
        Debug.Log("unitData.masterdSkillInfos " + unitData.masterdSkillInfos.Count);
        // Runs after the additive bonuses and all skills are in place.
        unitData.MathUpStatus(false);
        Debug.Log("unitData.masterdSkillInfos " + unitData.masterdSkillInfos.Count);
        Debug.Log("unitData.battleSkillInfos " + unitData.battleSkillInfos.Count );
        Debug.Log("unitData.passiveAbilityIds " + unitData.passiveAbilityIds.Count );
    }
}

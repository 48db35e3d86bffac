/*
 * Serializable parallel lists of ability types and ids, read by MasteredSkillData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ResLearnSkillValues
{
    public List<int> ability_types;
    public List<int> ability_ids;
}

using System;

/// <summary>
/// 実績進行状態: one quest mission (trophy) and whether it is cleared (is_clear 1).
/// </summary>
[Serializable]
public class TrophyProgress
{
	public int event_id;
	public int world_id;
	public int dungeon_id;
	public int quest_id;
	public int trophy_id;
	public int mission_id;
	public byte is_clear;
	public byte condition_type;
	public int value;
	public int ability_type;
}

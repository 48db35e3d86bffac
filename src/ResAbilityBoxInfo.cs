/*
 * Serializable record of one ability entry: ids, owner and ability type.
 */
using System;

[Serializable]
public class ResAbilityBoxInfo
{
	public int id;

	public uint user_id;

	public int unique_id;

	public int ability_type;

	public int ability_id;
}

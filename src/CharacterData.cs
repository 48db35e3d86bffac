/*
 * Holds one character's values as a plain serializable record with no behavior.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterData
{
	public int pk;
	public int id;
	public string name;
	public int rare;
	public int evolution;
	public string evolution_str;
}

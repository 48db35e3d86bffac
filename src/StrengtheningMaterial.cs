/*
 * Plain holder for one material's id, unique id, type and rarity.
 */
using UnityEngine;

public class StrengtheningMaterial {
	public int id = 0;
	public long uniqueId = 0;
	public int type = 0;
	public int rare = 0;
}

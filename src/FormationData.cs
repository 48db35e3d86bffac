/*
 * Plain record of public fields, with no behavior, pairing three integer ids with byte values.
 */
using System.Linq.Expressions;

public class FormationData {
	public int id;
	public int unique_unit_id;
	public int unit_id;
	/// <summary>
	/// These byte fields hold only values from 0 to 255.
	/// </summary>
	public byte no;
	public byte group_id;
	public byte edit_type;
}

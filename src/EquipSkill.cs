/// <summary>
/// An ability equipped on a unit: slot no (1 to 4), unique id in the ability box, type and id.
/// </summary>
public class EquipSkill
{
	public int uniqueId;
	public int no;
	public int type;
	public int id;
}

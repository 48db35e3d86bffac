/// <summary>
/// ユニット情報のタブ (0, the default, is the status tab)
/// </summary>
public enum UnitInfoType {
	Status = 0,
	Skill,
	Info,
	Gear,
}

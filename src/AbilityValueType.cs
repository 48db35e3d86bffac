/// <summary>
/// アビリティ効果値の種類 (value_types / up_type: 1 fixed, 2 rate, as UnitData's literal 2)
/// </summary>
public enum AbilityValueType {
	Fix = 1,
	Rate = 2,
}

/// <summary>
/// Named choices numbered implicitly from 0 in declaration order, so No is 0 and MaxRare is 15;
/// reordering members changes those numbers.
/// </summary>
public enum SortType
{
	No,
	Lv,
	Rare,
	Hp,
	Sp,
	Atk,
	Def,
	Int,
	Spd,
	Get,
	Trust,
	Name,
	LoginTime,
	UserLv,
	UnitLv,
	MaxRare
}

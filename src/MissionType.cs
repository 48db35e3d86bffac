/// <summary>
/// ミッション条件の種類 (MasterTrophyType type)
/// </summary>
public enum MissionType {
	SKILL_USE_COUNT = 1,
	CLEAR_LEVEL,
	ENEMY_TOTAL_DEFEAT_COUNT,
	ENEMY_ATTR_DEFEAT_COUNT,
	ENEMY_KIND_DEFEAT_COUNT,
}

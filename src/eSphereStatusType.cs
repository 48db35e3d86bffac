/// <summary>
/// スフィアの種類 (status_type: 1 skill, 2 ability frame)
/// </summary>
public enum eSphereStatusType {
	Skill = 1,
}

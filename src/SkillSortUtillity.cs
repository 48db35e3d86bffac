using System.Collections.Generic;
using System.Linq;

/// <summary>
/// スキル一覧の並び替え
/// </summary>
public static class SkillSortUtillity
{
	/// <summary>
	/// Learned skills first (when _isLockOrder), then by type (active, passive, status; the Ex
	/// types with their base type), priority and id.
	/// </summary>
	public static List<SkillListData> GetSortSkillList(List<SkillListData> _list, bool _isLockOrder = true)
	{
		return _list.OrderBy(s => _isLockOrder && s.isLock != 1 ? 1 : 0)
			.ThenBy(s => s.type >= 10 ? s.type - 9 : s.type)
			.ThenBy(s => s.priority)
			.ThenBy(s => s.id)
			.ToList();
	}

	/// <summary>
	/// Special moves in priority order, then by id.
	/// </summary>
	public static List<SkillInfo> GetSortSkillInfoList(List<SkillInfo> _list)
	{
		return _list.OrderBy(s => s.priority).ThenBy(s => s.id).ToList();
	}
}

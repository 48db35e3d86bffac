using System.Collections.Generic;
using LitJson;

/// <summary>
/// 球消し進行状態 of the units: each unit's board cells (master board of its group) with the cells
/// learned, keyed by the unit's unique id, in honeycomb order.
/// </summary>
public class SphereData
{
	public Dictionary<int, List<LearnSphere>> data = new Dictionary<int, List<LearnSphere>>();

	/// <summary>
	/// _keys[i] is the unit whose learned cells are _values[i].
	/// </summary>
	public void ConstructSphere(List<int> _keys, List<ResLearnSphereValues> _values)
	{
		data = new Dictionary<int, List<LearnSphere>>();
		if (_keys == null) return;
		for (int i = 0; i < _keys.Count; i++) {
			List<LearnSphere> list = GetList(_keys[i]);
			if (list == null || _values[i].honeycomb_ids == null) continue;
			foreach (LearnSphere sphere in list) {
				if (_values[i].honeycomb_ids.Contains(sphere.honeycomb_id)) sphere.is_clear = 1;
			}
		}
	}

	public void ClearData()
	{
		data.Clear();
	}

	public bool IsSphereData(int _uniqueId)
	{
		return data.ContainsKey(_uniqueId);
	}

	/// <summary>
	/// The unit's cells, built from the board on first use; null for a unit the user does not own.
	/// </summary>
	public List<LearnSphere> GetList(int _uniqueId)
	{
		AddData(_uniqueId);
		List<LearnSphere> list;
		return data.TryGetValue(_uniqueId, out list) ? list : null;
	}

	/// <summary>
	/// Builds the unit's cells from its board, none learned, unless it has them already.
	/// </summary>
	public void AddData(int _uniqueId)
	{
		if (data.ContainsKey(_uniqueId)) return;
		AddDataEvolution(_uniqueId);
	}

	/// <summary>
	/// After an evolution: adds the board cells the unit has not got yet.
	/// </summary>
	public void AddDataEvolution(int _uniqueId)
	{
		UnitData unit = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit.GetUnitData(_uniqueId);
		if (unit == null) return;
		List<LearnSphere> list;
		if (!data.TryGetValue(_uniqueId, out list)) {
			list = new List<LearnSphere>();
			data.Add(_uniqueId, list);
		}
		foreach (MasterUnitSphereBoard.Param cell in SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnitSphereBoardList(unit.groupId)) {
			if (list.Exists(p => p.honeycomb_id == cell.honeycomb_id)) continue;
			LearnSphere sphere = new LearnSphere();
			sphere.board_id = cell.board_id;
			sphere.open_type = cell.open_type;
			sphere.honeycomb_id = cell.honeycomb_id;
			sphere.sphere_id = cell.sphere_id;
			sphere.gold = cell.gold;
			sphere.use_items = ParseUseItems(cell.use_items);
			list.Add(sphere);
		}
		list.Sort((a, b) => a.honeycomb_id - b.honeycomb_id);
	}

	/// <summary>
	/// Cells learned (sphere_unit/give/ answer): records split by '@', fields by ','; field 2 is
	/// the unique unit id, 4 the honeycomb id, 5 is_clear and 6 the sphere id.
	/// </summary>
	public void UpdateSphereData(string _sphere)
	{
		if (string.IsNullOrEmpty(_sphere)) return;
		foreach (string record in _sphere.Split('@')) {
			string[] field = record.Split(',');
			List<LearnSphere> list = GetList(int.Parse(field[2]));
			if (list == null) continue;
			int honeycombId = int.Parse(field[4]);
			LearnSphere sphere = list.Find(p => p.honeycomb_id == honeycombId);
			if (sphere == null) {
				sphere = new LearnSphere();
				sphere.honeycomb_id = honeycombId;
				sphere.use_items = new List<SphereUseItem>();
				list.Add(sphere);
			}
			sphere.is_clear = byte.Parse(field[5]);
			sphere.sphere_id = int.Parse(field[6]);
		}
	}

	/// <summary>
	/// A board cell's use_items: JSON array of {"iid", "ic"}.
	/// </summary>
	public static List<SphereUseItem> ParseUseItems(string _json)
	{
		return string.IsNullOrEmpty(_json) ? new List<SphereUseItem>() : JsonMapper.ToObject<List<SphereUseItem>>(_json);
	}
}

using System.Collections.Generic;

/// <summary>
/// 球消し進行状態 of the accessories, as SphereData for units. The board's evolution cells are
/// added when the accessory evolves. dSkillSphereId marks the start cell that holds the
/// accessory's own passive (no sphere of its own), dSkillNextHoneycombMap its links ("[]" none).
/// </summary>
public class AccessorySphereData
{
	public Dictionary<int, List<LearnAcceSphere>> data = new Dictionary<int, List<LearnAcceSphere>>();
	public int dSkillSphereId = 0;
	public string dSkillNextHoneycombMap = "[]";

	public void ConstructSphere(List<int> _keys, List<ResLearnSphereValues> _values)
	{
		data = new Dictionary<int, List<LearnAcceSphere>>();
		if (_keys == null) return;
		for (int i = 0; i < _keys.Count; i++) {
			List<LearnAcceSphere> list = GetList(_keys[i]);
			if (list == null || _values[i].honeycomb_ids == null) continue;
			foreach (LearnAcceSphere sphere in list) {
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
	/// The accessory's cells, built from its board on first use; null for one the user does not own.
	/// </summary>
	public List<LearnAcceSphere> GetList(int _uniqueId)
	{
		AddData(_uniqueId);
		List<LearnAcceSphere> list;
		return data.TryGetValue(_uniqueId, out list) ? list : null;
	}

	public void AddData(int _uniqueId)
	{
		if (data.ContainsKey(_uniqueId)) return;
		AccessoryData acce = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(_uniqueId);
		if (acce == null) return;
		data.Add(_uniqueId, new List<LearnAcceSphere>());
		AddCells(acce, acce.isEvo);
	}

	/// <summary>
	/// After an evolution: adds the cells that open with it.
	/// </summary>
	public void AddDataEvolution(int _uniqueId)
	{
		AddData(_uniqueId);
		AccessoryData acce = SingletonMonoBehaviour<GameDataManager>.Instance.userAccessory.GetAccessoryData(_uniqueId);
		if (acce != null) AddCells(acce, true);
	}

	/// <summary>
	/// Cells learned (sphere_accessory/give/ answer), packed as for units: field 2 is the unique
	/// accessory id, 4 the honeycomb id, 5 is_clear and 6 the sphere id.
	/// </summary>
	public void UpdateSphereData(string _sphere)
	{
		if (string.IsNullOrEmpty(_sphere)) return;
		foreach (string record in _sphere.Split('@')) {
			string[] field = record.Split(',');
			int uniqueId = int.Parse(field[2]);
			List<LearnAcceSphere> list = GetList(uniqueId);
			if (list == null) continue;
			int honeycombId = int.Parse(field[4]);
			LearnAcceSphere sphere = list.Find(p => p.honeycomb_id == honeycombId);
			if (sphere == null) {
				sphere = new LearnAcceSphere();
				sphere.unique_accessory_id = uniqueId;
				sphere.honeycomb_id = honeycombId;
				sphere.use_items = new List<SphereUseItem>();
				list.Add(sphere);
			}
			sphere.is_clear = byte.Parse(field[5]);
			sphere.sphere_id = int.Parse(field[6]);
		}
	}

	void AddCells(AccessoryData _acce, bool _isAll)
	{
		List<LearnAcceSphere> list = data[_acce.uniqueId];
		foreach (MasterAccessorySphereBoard.Param cell in SingletonMonoBehaviour<MasterDataManager>.Instance.GetAcceSphereBoardList(_acce.accessoryId, _isAll)) {
			if (list.Exists(p => p.honeycomb_id == cell.honeycomb_id)) continue;
			LearnAcceSphere sphere = new LearnAcceSphere();
			sphere.board_id = cell.board_id;
			sphere.open_type = cell.open_type;
			sphere.accessory_id = _acce.accessoryId;
			sphere.unique_accessory_id = _acce.uniqueId;
			sphere.honeycomb_id = cell.honeycomb_id;
			sphere.sphere_id = cell.sphere_id;
			sphere.gold = cell.gold;
			sphere.use_items = SphereData.ParseUseItems(cell.use_items);
			list.Add(sphere);
		}
		list.Sort((a, b) => a.honeycomb_id - b.honeycomb_id);
	}
}

using System.Collections.Generic;

/// <summary>
/// ユニット版 (アクセ版は ReqSphereAcce / ResSphereAcce)
/// </summary>
[System.Serializable]
public class ReqSphereUnit
{
	public uint			user_id;
	public int			unique_unit_id;

	public List<ReqSphere> sphere;
}

/// <summary>
/// 解放する球1つ: use_sg 1 pays the gold cost with stones.
/// </summary>
[System.Serializable]
public class ReqSphere
{
	public int honeycomb_id;
	public int use_sg;
}

[System.Serializable]
public class ResSphereUnit
{
	public int    status;
	public string sphere;
	public string item_box;
	public string learn_unit_ability;
	public string honor;
}

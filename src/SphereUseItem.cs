/// <summary>
/// Item cost of a sphere cell: iid item id, ic count (the master's use_items JSON array).
/// </summary>
[System.Serializable]
public class SphereUseItem {
  public int iid;
  public int ic;
}

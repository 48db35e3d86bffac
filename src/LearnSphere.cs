using System;
using System.Collections.Generic;

/// <summary>
/// One cell of a unit's sphere board with its progress (unit twin of LearnAcceSphere).
/// </summary>
[Serializable]
public class LearnSphere {
  public int board_id;
  public int open_type;
  public int honeycomb_id;
  public int sphere_id;
  public List<SphereUseItem> use_items;
  public byte is_clear;
  public int gold;
}

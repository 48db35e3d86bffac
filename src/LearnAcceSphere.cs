/*
 * Serializable record holding board, accessory and sphere ids, the next sphere, required items, a
 * clear flag byte, zeny and gold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LearnAcceSphere {
  public uint id;
  public int board_id;
  public int open_type;
  public int accessory_id;
  public int unique_accessory_id;
  public int honeycomb_id;
  public int sphere_id;
  public int next_sphere;
  public List<SphereUseItem> use_items;
  public byte is_clear;
  public int need_zeny;
  public int gold;
}

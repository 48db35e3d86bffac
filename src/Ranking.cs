/*
 * Field-only record of one user's rank, profile and arena values.
 */
using UnityEngine;

public class Ranking {
  public uint userId;
  public int rank;
  public string nickName;
  public int userLevel;
  public int rederUnitId;
  public int rare;
  public int arenaPoint;
  public int arenaClass;
}

/*
 * Drives a row of MemberInfo slots and keeps memberIds in step with them, with one id per slot in
 * slot order and 0 for an empty slot. SetPartyMember or SetBattlePartyMember fill the list, and
 * SetFriend then overwrites index 3, so it needs at least four entries to exist. ShowStartParty
 * lifts every slot's image and then starts the slide-in tweens in sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartyGroup : MonoBehaviour
{
  public MemberInfo[] members;
  public List<int> memberIds = new List<int>();

  private float[] unitPos = new float[] {
    -150.0f, 0.0f, 150.0f
  };

  // Use this for initialization
  void Start ()
  {
  }

  // Update is called once per frame
  void Update ()
  {
  }

  /// <summary>
  /// The formation is read by slot index, so it needs at least members.Length entries. An empty
  /// array returns before memberIds is cleared.
  /// </summary>
  public void SetPartyMember (FormationData[] _formation)
  {
    if (_formation.Length <= 0) {
      return;
    }

    memberIds.Clear();
    for (int i = 0; i < members.Length; i++) {
      if (_formation[i].unique_unit_id != 0)
      {
        members[i].SetInfo(_formation[i].unique_unit_id);
        memberIds.Add(_formation[i].unique_unit_id);
      }
      else
      {
        members[i].SetEmpty();
        memberIds.Add(0);
      }
    }
  }

  /// <summary>
  /// Fills slots 0 to 2 from the formation and forces slot 3 empty with id 0, which is the slot
  /// SetFriend later fills. Ids are appended, so they line up with slots only when memberIds starts
  /// empty.
  /// </summary>
  public void SetBattlePartyMember (FormationData[] _formation)
  {
    if (_formation.Length <= 0) {
      return;
    }

    for (int i = 0; i < 3; i++) {
      if (_formation[i].unique_unit_id != 0)
      {
        members[i].SetInfo(_formation[i].unique_unit_id);
        memberIds.Add(_formation[i].unique_unit_id);
      }
      else
      {
        members[i].SetEmpty();
        memberIds.Add(0);
      }
    }

    members[3].SetEmpty();
    memberIds.Add(0);
  }

  public void SetFriend (UnitData _unit)
  {
    if (_unit == null) {
      members[3].SetEmpty();
      memberIds[3] = 0;
      return;
    }
    members[3].SetInfo(_unit);
    // The friend slot stores unitId, while the other slots store unique_unit_id.
    memberIds[3] = _unit.unitId;
  }

  public int GetMemberId (int _index)
  {
    // Returns 0 when no party has been set yet. Otherwise the index must be within the list.
    if (memberIds.Count > 0) {
      return memberIds[_index];
    }
    else
    {
      return 0;
    }
  }

  public Texture GetMemberTex (int _index)
  {
    return members[_index].texUnit.mainTexture;
  }

  public void ShowStartParty ()
  {
    foreach (var member in members)
    {
      member.ShowStartUnitSetup();
    }
    StartCoroutine(IE_ShowStartPartyAnim());
  }

  /// <summary>
  /// Waits one frame after the setup positions, then starts each slot's tween 0.1 s after the
  /// previous one. For four slots, they start at about 0, 0.1, 0.2 and 0.3 s.
  /// </summary>
  IEnumerator IE_ShowStartPartyAnim ()
  {
    yield return null;
    foreach (var member in members)
    {
      member.ShowStartUnitAnim();
      yield return new WaitForSeconds(0.1f);
    }
  }
}

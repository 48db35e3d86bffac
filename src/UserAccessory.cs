/*
 * Keeps the player's accessory inventory as a list of AccessoryData built from server records,
 * given either as typed objects or as a packed string of '@'-separated records with
 * comma-separated fields. Construct must run first, since adds, queries and sorts dereference the
 * stored list. Queries count, filter and sort that shared list, and sorting reorders it in place.
 * Lock edits are tracked by comparing each entry's isLock with isLockOrigin:
 * CreateReqLockAccessory collects the differences, ConnectLockAccessory posts them, and only a
 * successful post resyncs the origin flags. Removing by unique id also resets the equipment fields
 * of any unit holding that accessory.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UserAccessory {
    /// <summary>
    /// Null until Construct runs and again after ClearData; GetAcceList hands out this same
    /// instance, so callers holding it see later adds, removals and reorders.
    /// </summary>
    public List<AccessoryData> accessories;
    /// <summary>
    /// Pending lock-change request built by CreateReqLockAccessory; ConnectLockAccessory sends it
    /// and sets it back to null only on success.
    /// </summary>
    public ReqLockAccessory reqLockAccessory;

    //=================================================================================================
    public UserAccessory() {}

    //=================================================================================================
    public void Construct(List<ResUserAccessory> _list) {
        // Clearing the old instance also empties any list previously returned by GetAcceList,
        // because that was this same object.
        if (accessories != null) {
            accessories.Clear();
        }

        accessories = new List<AccessoryData>();
        foreach (ResUserAccessory data in _list) {
            AddData(data);
        }
    }

    //=================================================================================================
    public void Construct(string _list) {
        // Unlike the list overload, the previous list is replaced without being cleared, so
        // references to it keep their old contents.
        accessories = new List<AccessoryData>();

        AddData(_list);
    }

    //=================================================================================================
    public void ClearData() {
        if (accessories != null) {
            accessories.Clear();
        }

        // After this, adds and queries on the stored list throw until Construct is called again.
        accessories    = null;
        reqLockAccessory = null;
    }

    //=================================================================================================
    public void AddData(ResUserAccessory _addAcce, bool isNewGet=false) {
        // Copies the server fields into a new entry; isLockOrigin starts equal to isLock, so a
        // freshly loaded accessory contributes no lock change to CreateReqLockAccessory.
        var newData = new AccessoryData();
        newData.uniqueId        = _addAcce.accessory_unique_id;
        newData.accessoryId     = _addAcce.accessory_id;
        newData.lv              = _addAcce.level;
        newData.exp             = _addAcce.experience;
        newData.trust           = _addAcce.current_trust_cost;
        newData.isEvo           = _addAcce.evolution_flag;
        newData.isLock          = _addAcce.unit_lock_flag;
        newData.isLockOrigin    = newData.isLock;
        newData.isNewGet        = _addAcce.isNew;
        newData.ConstructStatus();

        accessories.Add(newData);
    }

    // 新規取得の場合は使わない
    //=================================================================================================
    public void AddData(int _id, int _uniqueId, bool isNewGet=false) {
        // Builds a level-1 entry with zero experience and trust, unlocked and not evolved, from
        // just the two ids, with no server record needed.
        var newData = new AccessoryData();
        newData.uniqueId        = _uniqueId;
        newData.accessoryId     = _id;
        newData.lv              = 1;
        newData.exp             = 0;
        newData.trust           = 0;
        newData.isEvo           = false;
        newData.isLock          = false;
        newData.isLockOrigin    = false;
        newData.isNewGet        = false;
        newData.ConstructStatus();

        accessories.Add(newData);
    }

    //=================================================================================================
    public void AddData(string _response, bool isNewGet=false) {
        // An empty response returns before any parsing, leaving the list untouched.
        if (_response == string.Empty) {
            return;
        }

        var dataArray       = new List<ResUserAccessory>();
        var responseArray   = new List<string[]>();

        // Records are separated by '@' and fields by ','; for example
        // "5,100,30,1,0,1,0.5,True,0,0" gives unique id 5, user 100, accessory 30, level 1,
        // experience 0, locked, trust 0.5, evolved.
        var dataArray01 = _response.Split('@');
        foreach(var editRes in dataArray01) {
            var tmpRes = editRes.Split(',');
            responseArray.Add(tmpRes);
        }

        foreach (var responseArrayElement in responseArray) {
            var resUserAccessory = new ResUserAccessory();
            resUserAccessory.accessory_unique_id  = int.Parse(responseArrayElement[0]);
            resUserAccessory.user_id              = uint.Parse(responseArrayElement[1]);
            resUserAccessory.accessory_id         = int.Parse(responseArrayElement[2]);
            resUserAccessory.level                = ushort.Parse(responseArrayElement[3]);
            resUserAccessory.experience           = int.Parse(responseArrayElement[4]);
            // The lock flag is matched against "1" while the evolution flag below is matched
            // against "True"; any other text reads as false.
            resUserAccessory.unit_lock_flag       = (responseArrayElement[5] == "1");
            resUserAccessory.current_trust_cost   = float.Parse(responseArrayElement[6]);
            resUserAccessory.evolution_flag       = (responseArrayElement[7] == "True");
            resUserAccessory.create_time          = long.Parse(responseArrayElement[8]);
            resUserAccessory.update_time          = long.Parse(responseArrayElement[9]);

            // is_new はnullの可能性
            if(responseArrayElement.Length>=11){
                resUserAccessory.isNew = (responseArrayElement[10] == "1");
            }

            dataArray.Add(resUserAccessory);
        }

        // Entries are added only after every record has parsed, so a Parse call throwing on a
        // malformed field, or a record with fewer than ten fields, leaves none of this response's
        // entries in the list.
        foreach (var data in dataArray) {
            AddData(data,isNewGet);
        }
    }

    //=================================================================================================
    public AccessoryData GetAccessoryData(int _uniqueId) {
        // Returns the first entry with this unique id, or null when none matches.
        return accessories.FirstOrDefault((_data) => _data.uniqueId == _uniqueId);
    }

    //=================================================================================================
    public void RemoveData(AccessoryData _data) {
        // Removes this exact entry only; unlike the id overload, the units it is equipped to keep
        // their equipment fields.
        accessories.Remove(_data);
    }

    //=================================================================================================
    public void RemoveData(int _uniqueId) {
        // Only the first entry with the id is handled; the break after Remove is required because
        // continuing the foreach over a changed list would throw InvalidOperationException.
        foreach (var data in accessories) {
            if (data.uniqueId == _uniqueId) {
                // A nonzero equipUnitId means a unit holds this accessory in its normal slot, so
                // that unit's equipAcceId and equipAcceUniqueId are reset to 0 before removal.
                if (data.equipUnitId > 0) {
                    var userUnit        = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit;
                    var equipUnitData   = userUnit.GetUnitData(data.equipUnitId);
                    equipUnitData.equipAcceId        = 0;
                    equipUnitData.equipAcceUniqueId  = 0;
                }

                // The arena slot is tracked separately, so an accessory equipped in both kinds of
                // slot has both units reset.
                if (data.equipArenaUnitId > 0) {
                    var userUnit        = SingletonMonoBehaviour<GameDataManager>.Instance.userUnit;
                    var equipUnitData   = userUnit.GetUnitData(data.equipArenaUnitId);
                    equipUnitData.equipArenaAcceId       = 0;
                    equipUnitData.equipArenaAcceUniqueId = 0;
                }

                accessories.Remove(data);
                break;
            }
        }
    }

    //=================================================================================================
    public bool ISAcceHaveMaxOrver() {
        // Greater than or equal, so holding exactly the maximum count returns true.
        var isMaxOrOver = (accessories.Count >= SingletonMonoBehaviour<GameDataManager>.Instance.user.data.max_accessory_count);
        return isMaxOrOver;
    }

    //=================================================================================================
    public int GetCount(int _id) {
        // Counts every held copy of the accessory id, equipped or not.
        int count = 0;
        foreach (var accessory in accessories) {
            if (accessory.accessoryId == _id) {
                ++count;
            }
        }
        return count;
    }

    //=================================================================================================
    public int GetCountNonEquip(int _id) {
        // Excludes copies equipped in either the normal or the arena slot, but still counts locked
        // ones, unlike GetListNonEquip.
        int count = 0;
        foreach (var accessory in accessories) {
            if (accessory.accessoryId == _id && accessory.equipUnitId == 0 && accessory.equipArenaUnitId == 0) {
                ++count;
            }
        }
        return count;
    }

    //=================================================================================================
    public List<AccessoryData> GetList(int _id) {
        // Returns a new list, so adding to or removing from it does not change the inventory,
        // though the entries themselves are shared.
        List<AccessoryData> results = new List<AccessoryData>();
        foreach (var accessory in accessories) {
            if (accessory.accessoryId == _id) {
                results.Add(accessory);
            }
        }
        return results;
    }

    //=================================================================================================
    public List<AccessoryData> GetListNonEquip(int _id) {
        // Stricter than GetCountNonEquip: locked copies are also left out, so this list can be
        // shorter than that method's count for the same id.
        List<AccessoryData> results = new List<AccessoryData>();
        foreach (var accessory in accessories) {
            if (accessory.accessoryId == _id && accessory.equipUnitId == 0 && accessory.equipArenaUnitId == 0 && accessory.isLock == false) {
                results.Add(accessory);
            }
        }
        return results;
    }

    //=================================================================================================
    public List<AccessoryData> GetAcceList(SortType _type, SortOrderType _order=SortOrderType.Ascending) {
        // This is the stored list itself, not a copy: each sort reorders the inventory in place
        // and the same reference is returned.
        var sortAccessories = accessories;
        // Every branch except Trust orders by its key, then by accessoryId, then by uniqueId, and
        // Descending swaps a and b in every step; an unlisted type returns the list in its current
        // order.
        switch (_type) {
            case SortType.No:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int no = a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int no = b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Lv:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        // For example, ascending, a with lv 3, id 10, unique 7 and b with lv 3, id
                        // 10, unique 5 differ only at the last step, 7 - 5 = 2, so b comes first.
                        int lv = a.lv - b.lv;
                        int no = (lv != 0) ? lv : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int lv = b.lv - a.lv;
                        int no = (lv != 0) ? lv : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Rare:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int rare = a.rare - b.rare;
                        int no = (rare != 0) ? rare : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int rare = b.rare - a.rare;
                        int no = (rare != 0) ? rare : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Hp:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int hp = a.Hp - b.Hp;
                        int no = (hp != 0) ? hp : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int hp = b.Hp - a.Hp;
                        int no = (hp != 0) ? hp : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Sp:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int sp = a.Sp - b.Sp;
                        int no = (sp != 0) ? sp : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int sp = b.Sp - a.Sp;
                        int no = (sp != 0) ? sp : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Atk:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int atk = a.Power - b.Power;
                        int no = (atk != 0) ? atk : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int atk = b.Power - a.Power;
                        int no = (atk != 0) ? atk : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Def:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int def = a.Defence - b.Defence;
                        int no = (def != 0) ? def : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int def = b.Defence - a.Defence;
                        int no = (def != 0) ? def : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Int:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int leg = a.Intelligence - b.Intelligence;
                        int no = (leg != 0) ? leg : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int leg = b.Intelligence - a.Intelligence;
                        int no = (leg != 0) ? leg : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Spd:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        int spd = a.Speed - b.Speed;
                        int no = (spd != 0) ? spd : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int spd = b.Speed - a.Speed;
                        int no = (spd != 0) ? spd : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Get:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        // uniqueId is already the primary key here, so the accessoryId and second
                        // uniqueId steps only decide when two entries share a uniqueId.
                        int get = a.uniqueId - b.uniqueId;
                        int no = (get != 0) ? get : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int get = b.uniqueId - a.uniqueId;
                        int no = (get != 0) ? get : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;

            case SortType.Trust:
                // Id tie-break for the Trust ordering, applying the chosen direction to both
                // accessoryId and uniqueId.
                Comparison<AccessoryData> sortId = (a, b) => {
                    int no = (_order==SortOrderType.Ascending) ? a.accessoryId - b.accessoryId : b.accessoryId - a.accessoryId;
                    return (no != 0) ? no : (_order==SortOrderType.Ascending) ? a.uniqueId - b.uniqueId : b.uniqueId - a.uniqueId;
                };

                Comparison<AccessoryData> sortValue = (a, b) => {
                    int comp = 0;
                    // trust is a float, so its difference is reduced to its sign rather than cast:
                    // casting a gap of 0.4 to int would give 0 and treat the two as equal.
                    float value = (_order==SortOrderType.Ascending) ? a.trust - b.trust : b.trust - a.trust;
                    comp = (value == 0f) ? 0 : ((value>0f) ? 1 : -1);
                    return (comp != 0) ? comp : sortId(a, b);
                };
                sortAccessories.Sort( (a, b) => { return sortValue(a, b); });
            break;

            case SortType.Name:
                sortAccessories.Sort( (a, b) => {
                    if (_order==SortOrderType.Ascending) {
                        // string.Compare uses the current culture's rules; equal hira_name values
                        // fall back to accessoryId, then uniqueId.
                        int name = string.Compare(a.hira_name, b.hira_name);
                        int no = (name != 0) ? name : a.accessoryId-b.accessoryId;
                        return (no != 0) ? no : a.uniqueId-b.uniqueId;

                    } else{
                        int name = string.Compare(b.hira_name, a.hira_name);
                        int no = (name != 0) ? name : b.accessoryId-a.accessoryId;
                        return (no != 0) ? no : b.uniqueId-a.uniqueId;
                    }
                });
            break;
        }
        return sortAccessories;
    }

    //=================================================================================================
    public List<AccessoryData> GetListWithFilter(List<AccessoryData> _list, ListFilterData _filter) {
        List<AccessoryData> filterAccessories = new List<AccessoryData>();
        // With no filter set the input list itself is returned, whereas a set filter returns a new
        // list.
        if (_filter.set_flag == false) {
            return _list;
        }
        foreach (var acce in _list) {
            // Each group below that is set must pass; a failing group continues to the next
            // accessory, so it is never added.
            bool retValue = true;

            if (_filter.IsSetRarity()) {
                // rare is shifted down by one before the cast, so rare 1 is checked against flag
                // value 0, rare 2 against 1, and so on.
                int rare = acce.rare - 1;
                if (_filter.IsFlag((ListFilter)rare) == false) {
                    retValue = false;
                    continue;
                }
            }

            if (_filter.IsSetResistEle()) {
                // The entry at index i is tested against flag value 23 + i, so waterResist at
                // index 1 is checked against 24; the accessory passes if any selected element has
                // a resist above 0, and the loop stops at the first such hit.
                var data = new List<int>(){ (int)acce.fireResist, (int)acce.waterResist, (int)acce.windResist, (int)acce.earthResist, (int)acce.lightResist, (int)acce.darkResist };
                int count = 0;
                foreach (var value in data) {
                    int filterValue = count + 23;
                    if (_filter.IsFlag((ListFilter)filterValue)) {
                        if (value > 0) {
                            retValue = true;
                            break;
                        } else {
                            retValue = false;
                        }
                    }
                    count++;
                }

                if (retValue == false) {
                    continue;
                }
            }

            if (_filter.IsSetResist()) {
                // Same pattern as the element group with flag values from 29, so poisonResist is
                // checked against 29 and paralyzeResist against 34.
                var data = new List<int>(){ (int)acce.poisonResist, (int)acce.darknessResist, (int)acce.silenceResist, (int)acce.sleepResist, (int)acce.fogResist, (int)acce.paralyzeResist };
                int count = 0;
                foreach (var value in data) {
                    int filterValue = count + 29;
                    if (_filter.IsFlag((ListFilter)filterValue)) {
                        if (value > 0) {
                            retValue = true;
                            break;
                        } else {
                            retValue = false;
                        }
                    }
                    count++;
                }

                if (retValue == false) {
                    continue;
                }
            }

            if (_filter.IsSetTrust()) {
                bool isCheck = false;
                // Trust is truncated to int first, so 99.9 becomes 99 and counts as below 100.
                int  rate    = (int)acce.trust;
                // Trust1 passes entries with truncated trust of 100 or more; when it passes,
                // isCheck stops Trust2 from overriding the result.
                if (_filter.IsFlag((ListFilter)ListFilter.Trust1)) {
                    if (rate < 100) {
                        retValue = false;
                    } else {
                        retValue = true;
                        isCheck  = true;
                    }
                }

                // Trust2 passes entries below 100; with both flags set every accessory passes,
                // since 120 passes through Trust1 and 99 fails Trust1 but is set back to passing
                // here.
                if (_filter.IsFlag((ListFilter)ListFilter.Trust2) && isCheck == false) {
                    if (rate >= 100) {
                        retValue = false;
                    } else {
                        retValue = true;
                    }
                }

                if (retValue == false) {
                    continue;
                }
            }

            if (retValue == true) {
                filterAccessories.Add(acce);
            }
        }

        return filterAccessories;
    }

    //=================================================================================================
    public void UpdateOriginLockAccessory() {
        // Snapshots the current lock state as the new baseline, so CreateReqLockAccessory
        // afterwards reports no changes until isLock is edited again.
        foreach (var accessory in accessories) {
            accessory.isLockOrigin = accessory.isLock;
        }
    }

    //=================================================================================================
    public void CreateReqLockAccessory() {
        var accessoryList = accessories;
        // Replaces any earlier request; only entries whose isLock differs from the baseline are
        // added, with is_lock 1 for locked and 0 for unlocked.
        reqLockAccessory = new ReqLockAccessory();
        reqLockAccessory.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;

        foreach(var accessory in accessoryList) {
            if (accessory.isLockOrigin != accessory.isLock) {
                var locker = new ReqLockAccessory.Locker();
                locker.unique_accessory_id = accessory.uniqueId;
                locker.is_lock = (accessory.isLock)? 1 : 0;
                reqLockAccessory.locker.Add(locker);
            }
        }
    }

    //=================================================================================================
    public void ConnectLockAccessory(Action _callback) {
        // With no pending request this returns without posting and without invoking _callback.
        if (reqLockAccessory == null) {
            return;
        }

        // user_id is refreshed before sending, since the request may have been built earlier.
        reqLockAccessory.user_id = SingletonMonoBehaviour<GameDataManager>.Instance.UserId;
        var networkMgr = SingletonMonoBehaviour<NetworkManager>.Instance;
        networkMgr.PostConnect<ResStatus>(
            "lock/accessory/",
            () => {
                // The body is serialized inside this delegate, so it reflects reqLockAccessory as
                // it is when the delegate runs.
                return JsonUtility.ToJson(reqLockAccessory);
            },
            (ResStatus _res) => {
                // Only on success is the request discarded and the baseline resynced; without
                // UpdateOriginLockAccessory the same changes would be collected again next time.
                reqLockAccessory.locker.Clear();
                reqLockAccessory = null;
                UpdateOriginLockAccessory();
                _callback();
            },
            (ResStatus _error) => {
                // On error the callback still runs, but the request and baseline are kept, so the
                // unsent changes remain detectable by CreateReqLockAccessory.
                _callback();
            },
            () => {
                // This delegate re-enters the method with the same callback, posting the request
                // again with user_id re-read.
                ConnectLockAccessory(_callback);
            }
        );
    }
}

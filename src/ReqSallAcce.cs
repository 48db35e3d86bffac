/*
 * Serializable sale request: a user id plus each accessory's unique id, id and level.
 */
using System;
using System.Collections.Generic;

public class ReqSallAcce {
    [Serializable]
    public class SellInfo
    {
        public int unique_accessory_id;
        public int accessory_id;
        public ushort level;
    }

    public uint user_id;
    public List<SellInfo> accessories = new List<SellInfo>();
}

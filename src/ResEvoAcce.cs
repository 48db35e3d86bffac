/*
 * Response for an accessory evolution request: a status, an error object, the resulting accessory
 * record in nested ResAcce, and honor as a string.
 */
using System;

public class ResEvoAcce
{
    public int status;
    public MsgError error;
    public ResAcce accessory;
    public string honor;

    [Serializable]
    public class ResAcce
    {
        public int id;
        public int accessory_id;
        public uint user_id;
        public ushort level;
        public uint experience;
        public byte evolution_flag;
        public float current_trust_cost;
        public byte lock_flag;
        public long create_time; // unixtime
        public long update_time; // unixtime
    }
}

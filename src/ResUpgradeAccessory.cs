/// <summary>
/// Response of the accessory upgrade call, stored whole on success; status is read as bit flags,
/// and the log carries before and after level, experience and trust, the bonus scale choosing the
/// success badge, and any granted trust ability.
/// </summary>
public class ResUpgradeAccessory {
	public int               status;
	public MsgError          error;
	public Log               log;
	public string            honor;

    [System.Serializable]
	public class Log{
		public int unique_accessory_id;
		public int accessory_id;
		public ushort from_level;
		public ushort to_level;
		public int from_experience;
		public int to_experience;
		public float from_trust_per;
		public float to_trust_per;
		public uint remain_required_by_next_accessory_level;
		public uint achievement_rate_by_next_accessory_level;
		public int is_give_trust;
		public float bonus_scale;
		public Trust trust;
	}
    [System.Serializable]
    public class Trust {
        public int unique_id;
        public int ability_type;
        public int ability_id;
    }
}

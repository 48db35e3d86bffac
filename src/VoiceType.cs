/// <summary>
/// ボイス
/// </summary>
public static class VoiceType
{
	/// <summary>
	/// バトルボイスのパターン (SoundManager.PlayBattleVoice; the code also plays 3 damage, 4 critical,
	/// 6 heal, 7 down, 9 revive, 10 buff, 11 arena win by number)
	/// </summary>
	public enum Pattern {
		BtlStart = 1,
		BtlStartBoss = 2,
		Attack = 5,
		SkillAtk = 8,
		SkillBuff = 10,
		SkillDeBuff = 12,
	}
}

/// <summary>
/// クリアフラグ (TrophyProgress.is_clear: 1 cleared)
/// </summary>
public static class ClearFlag
{
	public const byte CLEAR = 1;
}

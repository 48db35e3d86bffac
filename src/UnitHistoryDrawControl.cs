/// <summary>
/// 信頼度報酬の表示種別 (StrengthResultTrustGetWindow.Set: 0 unit, else accessory)
/// </summary>
public class UnitHistoryDrawControl
{
	public static class UnitHistoryType
	{
		public const int UNIT_STRENGTHEN = 0;
	}
}

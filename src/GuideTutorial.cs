/// <summary>
/// ガイドチュートリアル
/// </summary>
public static class GuideTutorial
{
	/// <summary>
	/// イベント (tutorial steps)
	/// </summary>
	public static class Event {
		/// <summary>ユニット強化</summary>
		public const TutorialProgress Adv_s031_GoBack = TutorialProgress.UnitUp;
	}
}

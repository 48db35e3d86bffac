/// <summary>
/// チュートリアル状態 (tutorial_status bits: 1 arena, 2 multi; GameDataManager.SetTutorialStatus)
/// </summary>
public enum TutorialStatusType {
	arena = 1,
	multi = 2,
}

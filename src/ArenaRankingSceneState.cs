using UnityEngine;

/// <summary>
/// アリーナランキング: the rankings that pvp/top/ gave (gdm.arena) in RankingListItem rows, one
/// list at a time: the player's own, the players around the player, the top, the player's class
/// and the friends. It opens on the players around the player; the header's back button returns
/// to the arena's top.
/// </summary>
public class ArenaRankingSceneState : MonoBehaviour
{
	public Fade fade;
	public FreeScrollGrid grid;

	GameDataManager gdm;
	bool isBtn;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(OnBackButton);
		hfm.DisplayBackButton(true);
	}

	void Start()
	{
		ShowRanking(gdm.arena.myAroundRanking);
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
	}

	/// <summary>
	/// 一覧を表示 (none before pvp/top/ has answered)
	/// </summary>
	void ShowRanking(ArenaResultRankingData _ranking)
	{
		grid.InitData();
		if (_ranking != null) {
			foreach (ArenaRankingUserData data in _ranking.rankings) {
				grid.AddItem(new RankingListData(data));
			}
		}
		grid.UpdateAllCellData();
	}

	#region ボタン
	public void OnMyRankingButton()
	{
		ShowRanking(gdm.arena.myRanking);
	}

	public void OnAroundRankingButton()
	{
		ShowRanking(gdm.arena.myAroundRanking);
	}

	public void OnTopRankingButton()
	{
		ShowRanking(gdm.arena.topRanking);
	}

	public void OnClassRankingButton()
	{
		ShowRanking(gdm.arena.classRanking);
	}

	public void OnFriendRankingButton()
	{
		ShowRanking(gdm.arena.friendRanking);
	}

	/// <summary>
	/// ヘッダーの戻るボタン
	/// </summary>
	public void OnBackButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		fade.FadeOut(0.35f, () => SceneControl.Load(SceneType.ArenaTop));
	}
	#endregion
}

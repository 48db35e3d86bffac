using UnityEngine;

/// <summary>
/// マイページ (the home screen): the header and footer, the raid and arena life, and the
/// buttons to the quests, arena, co-op, missions, news and the present box. It
/// starts the tutorials that run here (MyPage, then co-op and arena once they are released).
/// </summary>
public class MyPageSceneState : MonoBehaviour
{
	public Fade fade;
	/// <summary>
	/// レイドLPのアイコン
	/// </summary>
	public GameObject[] raidLifeIcons;
	/// <summary>
	/// アリーナBPのアイコン
	/// </summary>
	public GameObject[] arenaLifeIcons;
	/// <summary>
	/// 協力・アリーナのボタン (named as their tutorials find them)
	/// </summary>
	public GameObject ButtonMulti;
	public GameObject ButtonArena;

	GameDataManager gdm;
	bool isBtn;

	void Awake()
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(null);
		hfm.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Default);
		hfm.SetFooterLight(FooterType.MyPage);
		hfm.ChangeHeader(false, false);
		hfm.DisplayBackButton(false);
		hfm.UpdateHeaderInfo();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("system", "mypage");
	}

	void Start()
	{
		UpdateRaidLife();
		UpdateArenaLife();
		SetButton(ButtonMulti, OnMultiButton);
		SetButton(ButtonArena, OnArenaButton);
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
		// 招待URLのルーム (kept on the title or the load) is entered from here.
		gdm.GoToMultiRoom(PlayerPrefs.GetString("GoToMultiRoomId"));

		if (gdm.tutorialProgress == TutorialProgress.MyPage) {
			SingletonMonoBehaviour<TutorialManager>.Instance.Initialize(TutorialProgress.MyPage);
			return;
		}
		// Co-op, then arena, are shown once each when the master data releases them, by the
		// tutorial manager of this scene.
		TutorialManager tm = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		if (tm != null && gdm.tutorialProgress >= TutorialProgress.BasicTutorialEnd) {
			if (!gdm.isMultiOpen && mdm.IsMultiRelease()) {
				tm.Initialize(TutorialProgress.Multi);
			} else if (!gdm.isArenaOpen && mdm.IsArenaRelease()) {
				tm.Initialize(TutorialProgress.Arena);
			}
		}
	}

	/// <summary>
	/// レイドLPの表示
	/// </summary>
	public void UpdateRaidLife()
	{
		if (gdm.user == null || gdm.user.data == null) { return; }
		for (int i = 0; i < raidLifeIcons.Length; i++) {
			raidLifeIcons[i].SetActive(i < gdm.user.data.current_raid_lp);
		}
	}

	/// <summary>
	/// アリーナBPの表示
	/// </summary>
	public void UpdateArenaLife()
	{
		if (gdm.arena == null || gdm.arena.status == null) { return; }
		for (int i = 0; i < arenaLifeIcons.Length; i++) {
			arenaLifeIcons[i].SetActive(i < gdm.arena.status.bp);
		}
	}

	#region ボタン
	/// <summary>
	/// クエスト (ワールドマップ)
	/// </summary>
	public void OnQuestButton()
	{
		MoveScene(SceneType.World);
	}

	public void OnArenaButton()
	{
		if (!gdm.isArenaOpen) { return; }
		MoveScene(SceneType.ArenaTop);
	}

	public void OnMultiButton()
	{
		if (!gdm.isMultiOpen) { return; }
		MoveScene(SceneType.MultiTop);
	}

	public void OnMissionButton()
	{
		MoveScene(SceneType.Mission);
	}

	public void OnInformationButton()
	{
		MoveScene(SceneType.Information);
	}

	/// <summary>
	/// プレゼントボックス
	/// </summary>
	public void OnPresentButton()
	{
		MoveScene(SceneType.Present);
	}
	#endregion

	void SetButton(GameObject _obj, EventDelegate.Callback _callback)
	{
		UIButton btn = _obj.GetComponent<UIButton>();
		if (btn == null) { btn = _obj.AddComponent<UIButton>(); }
		EventDelegate.Set(btn.onClick, _callback);
	}

	void MoveScene(SceneType _type)
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		fade.FadeOut(0.35f, () => SceneControl.Load(_type));
	}
}

/*
 * Runs the arena result scene. On Start it sets up the header and footer, hides the back button,
 * disables header-footer buttons, disconnects Photon and gives both pages their end callbacks.
 * When the first page ends, the ranking page starts its row slide while both pages move left. When
 * the ranking page ends, the arena top scene loads.
 */
using UnityEngine;

public class BattleResultArenaSceneState : MonoBehaviour
{
	public BattleResultArenaFastPage fastPage;
	public BattleResultArenaRankingPage rankingPage;

	GameDataManager gdm;
	BtlArenaResultData resultData;
	RespBattleResultArena resultArenaData;
	ArenaResultRankingData myAroundRankingData;

	// Use this for initialization
	void Start()
	{

		SingletonMonoBehaviour<HeaderFooterManager>.Instance.Create(null);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateHeaderInfo();
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.HideBackButton();
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.ChangeHeader(false, false);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateTickerInfo(HeaderFooterManager.HeaderTickerType.Default);
		SingletonMonoBehaviour<HeaderFooterManager>.Instance.SetDisableHfBtn(true);

		gdm = GameDataManager.Instance;

		InitResult();
	}
	// Update is called once per frame
	void Update()
	{
	}

	void InitResult()
	{
		PhotonNetwork.Disconnect();

		fastPage.Set(FastPageEnd);
		rankingPage.Set(RankingPageEnd);
	}

	private void UpdateArenaInfo()
	{
	}

	public void FastPageEnd()
	{
		StartCoroutine(rankingPage.SetTween());

		float slideTime = 0.4f;

		// Both pages tween in local x over the same 0.4 seconds, the first page to -800 and the
		// ranking page to 0.
		iTween.MoveTo(fastPage.gameObject,iTween.Hash("x",-800,"time",slideTime,"islocal",true,"easeType",iTween.EaseType.linear));

		iTween.MoveTo(rankingPage.gameObject,iTween.Hash("x",0,"time",slideTime,"islocal",true,"easeType",iTween.EaseType.linear));

	}

	public void RankingPageEnd()
	{
		SceneControl.Load(SceneType.ArenaTop,true);
	}


}

using UnityEngine;

/// <summary>
/// アリーナクラス報酬: the rewards of the arena's classes (MasterArenaClassReward) in
/// ArenaRewardListItem rows, each with its class's name and, once that class's reward has been
/// received (gdm.arena.receivedClassRewards), its received mark. The header's back button returns
/// to the arena's top.
/// </summary>
public class ArenaClassRewardSceneState : MonoBehaviour
{
	public Fade fade;
	public UIGrid grid;
	/// <summary>
	/// 報酬の行 (an ArenaRewardListItem with its class's name lblClassName and received mark imgReceived)
	/// </summary>
	public GameObject listItemOrigin;

	bool isBtn;

	void Awake()
	{
		HeaderFooterManager hfm = SingletonMonoBehaviour<HeaderFooterManager>.Instance;
		hfm.Create(OnBackButton);
		hfm.DisplayBackButton(true);
	}

	void Start()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		MasterDataManager mdm = SingletonMonoBehaviour<MasterDataManager>.Instance;
		foreach (MasterArenaClassReward.Param reward in mdm.master_arena_class_reward.param) {
			GameObject obj = Instantiate(listItemOrigin, grid.transform);
			obj.SetActive(true);
			obj.GetComponent<ArenaRewardListItem>().Set(reward.item_type, reward.item_id, reward.item_count, null);
			obj.transform.Find("lblClassName").GetComponent<UILabel>().text = mdm.GetArenaClassData(reward.class_id).class_name;
			obj.transform.Find("imgReceived").gameObject.SetActive(gdm.arena.receivedClassRewards.Contains(reward.class_id));
		}
		grid.repositionNow = true;
		fade.SetFadeAlpha(1f);
		fade.FadeIn(0.35f);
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
}

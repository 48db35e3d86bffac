using UnityEngine;

/// <summary>
/// レイドイベントのクエスト一覧: shows the raid life (LP) of the player.
/// </summary>
public class RaidEventQuestList : MonoBehaviour
{
	/// <summary>
	/// LPのアイコン (the first current_raid_lp show)
	/// </summary>
	public GameObject[] lifeIcons;
	public UILabel lblLife;

	void OnEnable()
	{
		UpdateRaidLife();
	}

	/// <summary>
	/// LPの表示を更新
	/// </summary>
	public void UpdateRaidLife()
	{
		User user = SingletonMonoBehaviour<GameDataManager>.Instance.user;
		if (user == null || user.data == null) { return; }
		int lp = user.data.current_raid_lp;
		for (int i = 0; i < lifeIcons.Length; i++) { lifeIcons[i].SetActive(i < lp); }
		lblLife.text = lp + "/" + user.data.max_raid_lp;
	}
}

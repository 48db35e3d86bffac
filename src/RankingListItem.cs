using UnityEngine;

/// <summary>
/// ランキングのセル: shows one RankingListData row; tweenMark marks the row (its alpha is
/// driven by the ranking page).
/// </summary>
public class RankingListItem : FreeScrollViewCell
{
	public UILabel lblRank;
	public UILabel lblName;
	public UILabel lblLv;
	public UILabel lblPoint;
	public UISprite tweenMark;

	public override void UpdateData(FreeCellData CellData)
	{
		RankingListData data = CellData as RankingListData;
		if (data == null) { return; }
		data.recieveItem = this;
		Ranking r = data.ranking;
		lblRank.text = r.rank.ToString();
		lblName.text = r.nickName;
		lblLv.text = r.userLevel.ToString();
		lblPoint.text = r.arenaPoint.ToString();
	}
}

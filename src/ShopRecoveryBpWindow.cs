using System;
using UnityEngine;

/// <summary>
/// バトルポイント回復: offers to refill the arena BP to its cap for needStone sky gold
/// ("sg/reduce_stone/", reduce_type 2); success_callback runs after a refill.
/// </summary>
public class ShopRecoveryBpWindow : MonoBehaviour
{
	/// <summary>
	/// BPの上限 (GameDataManager stops refilling at 5)
	/// </summary>
	const int MaxBp = 5;
	/// <summary>
	/// reduce_type of a BP refill (1 is a battle continue)
	/// </summary>
	const int ReduceTypeBp = 2;

	public int needStone = 100;
	public UILabel lblNeedStone;
	public UILabel lblHaveStone;
	public Action success_callback;

	bool isBtn;

	public void Set()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		lblNeedStone.text = needStone.ToString();
		lblHaveStone.text = gdm.user.GetGoldValue().ToString();
		isBtn = false;
		gameObject.SetActive(true);
	}

	public void OnOkButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		if (gdm.user.GetGoldValue() < needStone) {
			SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(() => Set(), () => { isBtn = false; });
			return;
		}
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResSgReduceStone>("sg/reduce_stone/",
			() => JsonUtility.ToJson(new ReqSgReduceStone { user_id = gdm.UserId, reduce_type = ReduceTypeBp }),
			(ResSgReduceStone _res) => {
				gdm.user.ConsumptionGold(needStone);
				gdm.arena.status.bp = MaxBp;
				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
				gameObject.SetActive(false);
				if (success_callback != null) { success_callback(); }
			},
			(ResStatus _error) => { isBtn = false; },
			() => { isBtn = false; });
	}

	public void OnCancelButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		gameObject.SetActive(false);
	}
}

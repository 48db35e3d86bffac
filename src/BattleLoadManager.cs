/*
 * Counts load steps for the local player and marks the battle initialised once LoadStepMax steps
 * are counted and the player's own item reports done. UpdateLoadProgress() is called once per
 * finished step, for example by the effect loader. In multi, that step is sent on through the
 * scene manager, while other members' steps arrive through the user-ID overload. CheckLoadEnd is
 * the gate: its first successful call sets isInitialize and, in multi, notifies the master client.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル開始時のロード進捗表示。ユニットのバンドルとスキルエフェクトの読み込みが済むと初期化完了にする
/// (マルチはメンバーごとの進捗を表示し、済んだことをマスターへ知らせる)
/// </summary>
public class BattleLoadManager : SingletonMonoBehaviour<BattleLoadManager>
{
	// ロードの段階数 (ユニットのバンドル、スキルエフェクト)
	private const int LoadStepMax = 2;

	public GameObject loadUi;
	public BtlLoadItem singleItem;
	public List<BtlLoadItem> multiItems = new List<BtlLoadItem>();

	private int loadCnt;
	private bool isLoadEnd;

	private bool IsMulti
	{
		// Multi counts only when online; an offline session set to multi behaves as single here.
		get { return !PhotonNetwork.offlineMode && GameDataManager.Instance.battleMode == GameDataManager.BattleMode.Multi; }
	}

	/// <summary>
	/// ロード表示の初期化
	/// </summary>
	public void InitLoadProgress()
	{
		loadCnt = 0;
		isLoadEnd = false;
		if (loadUi != null) loadUi.SetActive(true);
		GameDataManager gdm = GameDataManager.Instance;
		if (gdm.battleMode == GameDataManager.BattleMode.Multi)
		{
			int i = 0;
			// Members fill items in dictionary order. Members beyond the item count get no item,
			// and leftover items are shown empty.
			foreach (MultiPlayer player in gdm.multiPlayers.Values)
			{
				if (i >= multiItems.Count) break;
				multiItems[i].Set(player, LoadStepMax, null);
				i++;
			}
			for (; i < multiItems.Count; i++)
			{
				multiItems[i].EmptyView();
			}
		}
		else if (singleItem != null)
		{
			singleItem.Set(string.Empty, LoadStepMax, null);
		}
	}

	/// <summary>
	/// 自分のロードが1段階進んだ (マルチは全員へ送る)
	/// </summary>
	public void UpdateLoadProgress()
	{
		loadCnt++;
		if (IsMulti)
		{
			BattleSceneManager.Instance.MultiUpdateLoadProgress();
		}
		else if (singleItem != null)
		{
			singleItem.UpdateProgress();
		}
	}

	/// <summary>
	/// メンバーのロードが1段階進んだ
	/// </summary>
	public void UpdateLoadProgress(string _userId)
	{
		BtlLoadItem item = GetItem(_userId);
		if (item != null) item.UpdateProgress();
	}

	/// <summary>
	/// 抜けたメンバーの表示を空にする
	/// </summary>
	public void SetEmpty(uint _userId)
	{
		BtlLoadItem item = GetItem(_userId.ToString());
		if (item != null) item.EmptyView();
	}

	public void HideLoadUi()
	{
		if (loadUi != null) loadUi.SetActive(false);
	}

	/// <summary>
	/// 自分のロードが済んだか。済んだらバトルを初期化完了にする
	/// </summary>
	public bool CheckLoadEnd()
	{
		// Once finished, later calls return true without repeating the side effects.
		if (isLoadEnd) return true;
		if (loadCnt < LoadStepMax) return false;
		// If no item matches the own user ID, only the step count decides.
		BtlLoadItem own = IsMulti ? GetItem(GameDataManager.Instance.UserId.ToString()) : singleItem;
		if (own != null && !own.isLoadEnd) return false;

		isLoadEnd = true;
		BattleSceneManager bsm = BattleSceneManager.Instance;
		bsm.isInitialize = true;
		if (IsMulti)
		{
			bsm.GetComponent<PhotonView>().RPC("MultiBattleSettingEndOther", PhotonTargets.MasterClient);
		}
		else if (PhotonNetwork.offlineMode)
		{
			HideLoadUi();
		}
		return true;
	}

	private BtlLoadItem GetItem(string _userId)
	{
		foreach (BtlLoadItem item in multiItems)
		{
			// Matching is done on user ID strings, so SetEmpty's uint ID and the string overload
			// meet in the same form.
			if (item != null && item.userId.ToString() == _userId) return item;
		}
		return null;
	}
}

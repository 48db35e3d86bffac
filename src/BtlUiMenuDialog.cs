/*
 * Drives the in-battle menu, which has a main page, a retire confirmation page and a settings
 * page. Set must run first: it binds the retire callback and fills quest name, missions and drop
 * totals, except in arena. Show opens the main page and pauses time outside arena and multiplayer.
 * MainBack or TapOutFrame closes the menu and restores battle speed. AddDropItemView appends drop
 * entries to a grid as they arrive.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtlUiMenuDialog : MonoBehaviour
{
	// ステータス表示部品
	public GameObject mainPage;
	public GameObject retirePage;
	public GameObject settingPage;

	public UILabel lblDropGoldCount;
	public UILabel lblDropExp;
	public GameObject retireButton;
	public UISprite retireButtonImg;

	public GameObject dropItemObject;
	public UIGrid dropItemGrid;
	public UIScrollView dropItemScrollView;
	public UILabel lblDungeonName;

	public GameObject trophyTextParent;
	public List<MenuMissionItem> menuMissionItems;


	List<TrophyProgress> trophyProgress;

	GameDataManager gdm;
	System.Action callback_retire;

	/// <summary>
	/// Set only by OpenSettingPage and cleared by MenuBack. TapOutFrame reads it to decide whether
	/// a tap outside returns to the main page or closes the menu.
	/// </summary>
	bool isOpenSubMenu;
	/// <summary>
	/// 戦闘中に表示されるメニューダイアログ
	/// 戦闘をやめる、時間速度変更できる
	/// </summary>

	void Start()
	{
	}

	void Update()
	{
	}

	// メニューの初期化
	public void Set(System.Action _callback)
	{
		gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

		// アリーナ時はダンジョン名、ドロップ情報を表示しない
		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode == GameDataManager.BattleMode.Arena)
		{
			lblDungeonName.text = string.Empty;
			lblDropGoldCount.text = string.Empty;
			lblDropExp.text = string.Empty;
		}
		else
		{
			lblDungeonName.text = gdm.selectQuest.name;

			MasterQuest.Param quest = gdm.selectQuest;
			trophyProgress = gdm.trophyProgress.GetTrophyProgressList(quest.event_id, quest.world_id, quest.dungeon_id, quest.quest_id);
			if (trophyProgress != null)
			{
				int trIndex = 0;
				foreach (TrophyProgress trpro in trophyProgress)
				{
					// Missions beyond the number of prepared rows are not shown.
					if (trIndex >= menuMissionItems.Count)
					{
						break;
					}
					menuMissionItems[trIndex].Set(trpro);
					trIndex++;
				}
			}

			UpdateDropGoldExpValue();
		}
		callback_retire = _callback;
	}

	// 画面の表示
	public void Show()
	{
		// アリーナ、マルチ以外、戦闘時ポーズ
		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Arena
				&& SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Multi)
		{
			// A timeScale of 0 freezes time-driven battle progress while the menu is open. Arena
			// and multiplayer battles keep running.
			Time.timeScale = 0;
		}
		this.gameObject.SetActive(true);
		AllPageNoDisplay();
		mainPage.SetActive(true);
		// Gold and exp are refreshed on every open outside arena, because drops accumulate during battle.
		if (SingletonMonoBehaviour<GameDataManager>.Instance.battleMode != GameDataManager.BattleMode.Arena)
		{
			UpdateDropGoldExpValue();
		}
	}

	public void UpdateDropGoldExpValue()
	{
		lblDropGoldCount.text = BattleSceneManager.Instance.dropGold.ToString();
		lblDropExp.text = BattleSceneManager.Instance.dropExp.ToString();
	}

	// ドロップアイテムの追加
	public void AddDropItemView(BtlDropItemData dropItem)
	{
		GameObject child = (GameObject)GameObject.Instantiate(dropItemObject, this.transform.position, Quaternion.identity);

		// Reparenting through transform.parent keeps the world transform from Instantiate. Local
		// position and scale are reset so the grid can lay the item out, and repositionNow asks
		// UIGrid to rearrange.
		child.transform.parent = dropItemGrid.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localScale = Vector3.one;
		child.SetActive(true);

		BtlUiMenuDropItem item = child.GetComponent<BtlUiMenuDropItem>();
		item.Set(dropItem);

		dropItemGrid.repositionNow = true;
	}

	// メニュー用画面を全て非表示
	void AllPageNoDisplay()
	{
		mainPage.SetActive(false);
		retirePage.SetActive(false);
		settingPage.SetActive(false);
	}

	// リタイア不可状態(ガーディアンバトル時)
	public void InvalidRetireButton()
	{
		// Both the button and its collider are disabled so taps no longer reach it. Half alpha
		// shows it as inactive.
		retireButton.GetComponent<UIButton>().enabled = false;
		retireButton.GetComponent<BoxCollider>().enabled = false;
		retireButtonImg.alpha = 0.5f;
	}

	// リタイア画面表示(ステータス画面からの遷移)
	public void OpenRetirePage()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		AllPageNoDisplay();
		retirePage.SetActive(true);
	}

	// 設定画面
	public void OpenSettingPage()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		isOpenSubMenu = true;
		AllPageNoDisplay();
		settingPage.SetActive(true);
	}

	// 戦闘メニュー閉じる
	public void MainBack()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		// Closing always sets battle speed through one of these calls, which matters because Show
		// may have set timeScale to 0.
		if (BattleProgressManager.Instance.Progress == BattleTypes.ProgressType.Battle)
		{
			BattleSceneManager.Instance.ChangeBtlSpeed();
		}
		else
		{
			BattleSceneManager.Instance.ResetBtlSpeed();
		}
		BattleUIManager.Instance.isOpenMenuWindow = false;
		this.gameObject.SetActive(false);
	}

	// 設定画面閉じる
	public void MenuBack()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		isOpenSubMenu = false;
		AllPageNoDisplay();
		mainPage.SetActive(true);
	}

	// 確認画面表示
	public void OpenRetireDialog()
	{
		// Unlike OpenRetirePage, this does not hide the other pages, so the retire page opens on
		// top of whatever is shown.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		retirePage.SetActive(true);
	}

	// ボタン押した
	public void OnBtnRetire()
	{
		if (callback_retire != null)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
			callback_retire.Invoke();
		}

		// The dialog closes even when no retire callback was bound.
		this.gameObject.SetActive(false);
	}

	public void TapOutFrame()
	{
		// The retire page does not set isOpenSubMenu, so a tap outside while it is open closes the
		// whole menu.
		if (isOpenSubMenu)
		{
			MenuBack();
		}
		else
		{
			MainBack();
		}
	}
}

/*
 * Shows one enemy's overhead battle status: HP/SP bars and labels, a lagging HP bar, element icon,
 * status-effect icons, the target cursor and markers for which player units are attacking it.
 * Initialize binds the enemy unit and must run before anything else, because Update does nothing
 * until it sets isInitialize. After that, Update drives the target cursor every frame. Display,
 * UpdateInfo and AttackUnitMarkerUpdate are called from outside to refresh the rest. Position and
 * bars change only on those calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class BtlUiEnemyStatus : MonoBehaviour
{
	public int statusIndex;                                    // 自分が何体目か

	// ------- 表示部品 -------
	public UISprite hpSlider;                               // HP%予測値
	public UISprite spSlider;                               // SP% 予測値
	public UISprite hpVitality;                             // HP%
	public UISprite targetIcon;                             // ターゲット時カーソル
	public TweenScale tsTargetParent;                      // ターゲット時出来るパラメータ
	public TweenScale tsTargetIcon;                      // ターゲット時出来るパラメータ
	public TweenAlpha taTargetIcon;                      // ターゲット時出来るパラメータ

	public UISprite charAttribute;                        // 属性アイコン
	public UILabel hpLabel;                                 // HP  ラベル
	public UILabel spLabel;                                 // SP ラベル
	public UILabel nameLabel;                            // 名前ラベル

	public List<BtlUiStatusEffect> statusEffectIcons;
	public List<BtlUiAttackTargetIcon> attackTargetIcons;

	public GameObject statusGroup;
	public GameObject hpGroup;
	public GameObject spGroup;
	public GameObject attributeGroup;
	public GameObject statusEffectsGroup;
	public GameObject targetIconsGroup;

	public Camera Camera3D;
	public Camera Camera2D;
	Vector3 labelScale;                                 // ゲージ の表示Scale

	GameObject targetEnemy;                                     // プレイヤーの前にあるエネミー

	public BtlUnitControl unitCtrl;
	bool isOnDebugBtn;
	/// <summary>
	/// Set only by Initialize. Update checks it so the per-frame cursor logic never touches
	/// unitCtrl before a unit is bound.
	/// </summary>
	public bool isInitialize = false;

	bool isBoss;
	/// <summary>
	/// Tracks whether the cursor is already shown for this enemy. Because of it, the tweens restart
	/// once when the enemy becomes the target instead of every frame.
	/// </summary>
	bool isTargetIconAnim = false;

	void Update()
	{
		if (isInitialize == false)
		{
			return;
		}
		TargetIconUpdate();
	}

	/// <summary>
	/// Also used by UpdateInfo when a unit is swapped in. Each call rebinds the unit and resets the
	/// visible groups. For a boss, the name, HP, element and status-effect groups are hidden and
	/// only the target-icon group stays on.
	/// </summary>
	public void Initialize(BtlUnitControl _unit)
	{
		isInitialize = true;
		unitCtrl = _unit;

		// 画面index
		statusIndex = unitCtrl.index;
		isBoss = unitCtrl.isBoss;

		nameLabel.gameObject.SetActive(isBoss == false);
		hpGroup.SetActive(isBoss == false);
		attributeGroup.SetActive(isBoss == false);
		statusEffectsGroup.SetActive(isBoss == false);
		targetIconsGroup.SetActive(true);

		// カメラを取得
		Camera3D = BattleCameraManager.Instance.modelCamera;
		Camera2D = BattleCameraManager.Instance.camera2D;

		if (Camera3D == null)
		{
			Debug.Log("camera3d in null");
		}

		if (nameLabel != null)
		{
			nameLabel.text = unitCtrl.status.characterName;
			charAttribute.spriteName = "element_" + unitCtrl.status.now.element;
		}

		AttackUnitMarkerUpdate();

	}

	// キャラ入れ替えで、特定　キャラのステータス情報変更
	public void UpdateInfo(BtlUnitControl _unit)
	{
		Debug.Log("更新用 UpdateInfo");
		Initialize(_unit);

		StatusEffectUpdate();
		PositionUpdateNormal();
	}

	/// <summary>
	/// A dead enemy (HP 0 or less) is always hidden, whatever isDisp is. Showing a live enemy
	/// refreshes effects, position and bars first, so stale values never flash on screen.
	/// </summary>
	public void Display(bool isDisp)
	{
		if (unitCtrl.status.now.hp <= 0)
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			if (isDisp)
			{
				StatusEffectUpdate();
				PositionUpdateNormal();
				VitalityCheck();
				UpdateHpSp();
			}
			this.gameObject.SetActive(isDisp);
		}
	}

	// ボス用の画面表示
	public void SetBossDisp()
	{
		nameLabel.gameObject.SetActive(false);
		hpGroup.SetActive(false);
		attributeGroup.SetActive(false);
		statusEffectsGroup.SetActive(false);
		targetIconsGroup.SetActive(true);
	}

	// UIの表示位置調整
	void PositionUpdateNormal()
	{
		if (unitCtrl != null)
		{
			// Two-step projection: the model camera turns the 3D point into viewport coordinates
			// (0–1), and the 2D camera turns those into UI world space. z is zeroed so the widget
			// stays on the UI plane.
			Vector3 pos = unitCtrl.GetUiStatusPosition();
			Vector3 uiPos = Camera3D.WorldToViewportPoint(pos);
			Vector3 worldPos = Camera2D.ViewportToWorldPoint(uiPos);
			worldPos.z = 0;

			// UIに座標を設定
			statusGroup.transform.position = worldPos;

			// The upper limit on the widget's local y is lower (450 instead of 540) while the boss
			// status panel is shown.
			float narrowDist = BattleUIManager.Instance.bossStatus.isView ? 450f : 540f;

			// ステータスが上に行きすぎてたら戻す
			if (statusGroup.transform.localPosition.y >= narrowDist)
			{
				Vector3 tmp = statusGroup.transform.localPosition;
				tmp.y = narrowDist;
				statusGroup.transform.localPosition = tmp;
			}

			Vector3 targetPos = unitCtrl.GetTargetPosition();
			if (tsTargetParent != null)
			{
				Vector3 uiTarget = Camera3D.WorldToViewportPoint(targetPos);
				Vector3 worldPosTarhget = Camera2D.ViewportToWorldPoint(uiTarget);
				tsTargetParent.transform.position = new Vector3(worldPosTarhget.x, worldPosTarhget.y, 0f);
			}
		}
	}

	// HP SP labelの更新
	void UpdateHpSp()
	{
		if (unitCtrl != null)
		{
			// The fill and sprite are only touched when the ratio differs from the current fill.
			// For example, 50/100 gives 0.5, which is not above 0.5, so the damage sprite is used.
			// 51/100 keeps the normal sprite.
			if (hpSlider.fillAmount != (float)unitCtrl.status.now.hp / (float)unitCtrl.status.now.maxHp)
			{
				hpSlider.fillAmount = (float)unitCtrl.status.now.hp / (float)unitCtrl.status.now.maxHp;
				if (hpSlider.fillAmount > 0.5f)
				{
					hpSlider.spriteName = "enemy_bar_hp";
				}
				else
				{
					hpSlider.spriteName = "enemy_bar_hp_damage";
				}
			}
			hpLabel.text = "HP " + unitCtrl.status.now.hp + "/" + unitCtrl.status.now.maxHp;

			if (spSlider.fillAmount != (float)unitCtrl.status.now.sp / (float)unitCtrl.status.now.maxSp)
			{
				spSlider.fillAmount = (float)unitCtrl.status.now.sp / (float)unitCtrl.status.now.maxSp;
			}
			spLabel.text = "SP " + unitCtrl.status.now.sp + "/" + unitCtrl.status.now.maxSp;
		}
	}

	// HPバーを少し遅れて減らす
	void VitalityCheck()
	{
		// When HP rises, the trailing bar snaps up at once. When it falls, each call lowers it by
		// 0.01 until it is within 0.01, then it snaps to match. From 0.60 down to 0.40 takes 20
		// calls, one per Display(true).
		if (hpVitality.fillAmount < hpSlider.fillAmount)
		{
			hpVitality.fillAmount = hpSlider.fillAmount;
		}
		else if (hpVitality.fillAmount > hpSlider.fillAmount + 0.01f)
		{
			hpVitality.fillAmount -= 0.01f;
		}
		else if (hpVitality.fillAmount != hpSlider.fillAmount)
		{
			hpVitality.fillAmount = hpSlider.fillAmount;
		}
	}


	void TargetIconUpdate()
	{
		// 非行動選択中　かつ ターゲット選択アニメーションしてる場合　オフにする
		if (BattleProgressManager.Instance.Progress != BattleTypes.ProgressType.ActionSelect )
		{
			if (isTargetIconAnim)
			{
				isTargetIconAnim = false;
				tsTargetParent.gameObject.SetActive(false);
				targetIcon.gameObject.SetActive(false);
			}
			return;
		}

		BtlUnitControl playerSelectUnit = BattleUnitManager.Instance.selectUnit;
		// With no selected player unit, the index stays 0, so the enemy with index 0 gets the
		// cursor.
		int targetIndex = 0;
		if (playerSelectUnit != null)
		{
			targetIndex = BattleUIManager.Instance.GetPlayerToEnemyTargetIndex(playerSelectUnit.index);
		}


		if (unitCtrl.index == targetIndex)
		{
			if (isTargetIconAnim == false)
			{
				isTargetIconAnim = true;
				targetIcon.gameObject.SetActive(true);
				tsTargetParent.transform.localScale = Vector3.one;

				tsTargetParent.gameObject.SetActive(true);
				// The icon starts at three times its size and fully transparent. The scale and
				// alpha tweens then play it in from that state.
				targetIcon.transform.localScale = new Vector3(3f, 3f, 3f);
				targetIcon.color = new Color(1f, 1f, 1f, 0f);

				tsTargetIcon.ResetToBeginning();
				taTargetIcon.ResetToBeginning();
				tsTargetIcon.PlayForward();
				taTargetIcon.PlayForward();
			}
		}
		else
		{
			if (isTargetIconAnim == true)
			{
				isTargetIconAnim = false;
				tsTargetParent.gameObject.SetActive(false);
				targetIcon.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Walks the player units in order, so the icon at position i belongs to the i-th player unit.
	/// attackTargetIcons must hold at least as many entries as there are player units.
	/// </summary>
	public void AttackUnitMarkerUpdate()
	{
		int activeCount = 0;
		int iconIndex = 0;
		foreach (BtlUnitControl attack in BattleUnitManager.Instance.playerUnits)
		{
			BtlUiAttackTargetIcon ATTtargetIcon = attackTargetIcons[iconIndex];
			// ボスの場合、または味方が死亡している場合は非表示
			if (unitCtrl != null && unitCtrl.isBoss)
			{
				ATTtargetIcon.gameObject.SetActive(false);
			}
			else if (attack.status.now != null && attack.status.now.isDead)
			{
				ATTtargetIcon.gameObject.SetActive(false);
			}
			else if (attack.isActionSelected == true)
			{
				ATTtargetIcon.gameObject.SetActive(true);

				int targetIndex = BattleUIManager.Instance.GetPlayerToEnemyTargetIndex(attack.index);

				if (attack.isActive)
				{
					if (unitCtrl.index == targetIndex)
					{
						// activeCount numbers the attackers that target this enemy in order. If
						// players 0 and 2 both target it, the calls are TargetActive(0, 1) and
						// TargetActive(1, 3).
						ATTtargetIcon.TargetActive(activeCount, attack.index + 1);
						activeCount++;
					}
					else
					{
						ATTtargetIcon.TargetActive(0, 0);
					}
				}
				else
				{
					ATTtargetIcon.TargetActive(0, 0);
				}
			}
			else
			{
				// 味方まだ選択行動なし
				ATTtargetIcon.gameObject.SetActive(false);
			}
			iconIndex++;
		}
	}

	// プレイヤーが攻撃完了した場合に、アイコン消す
	public void HideAttackTargetIcons(int _index)
	{
		// Indexes past the end of the list are ignored.
		if (attackTargetIcons.Count - 1 < _index)
		{
			return;
		}

		attackTargetIcons[_index].gameObject.SetActive(false);
	}

	// 攻撃完了、攻撃キャンセルした場合の判定
	public void HideAttackTargetIcons()
	{
		foreach (BtlUiAttackTargetIcon attack in attackTargetIcons)
		{
			attack.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Replays the target parent's scale tween from its start.
	/// </summary>
	public void TargetParentTween()
	{
		tsTargetParent.ResetToBeginning();
		tsTargetParent.PlayForward();
	}

	/// <summary>
	/// Fills the first ten icons with the unit's effects in list order and hides the rest.
	/// statusEffectIcons needs at least ten entries, and effects past the tenth are not shown.
	/// </summary>
	void StatusEffectUpdate()
	{
		// ステータスアイコン表示の更新
		for (int i = 0; i < 10; i++)
		{
			if (i < unitCtrl.status.now.statusEffects.Count)
			{
				BtlStatusEffect effstatus = unitCtrl.status.now.statusEffects[i];
				statusEffectIcons[i].Set(effstatus);
			}
			else
			{
				statusEffectIcons[i].Hide();
			}
		}
	}

}

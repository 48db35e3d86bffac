/*
 * Shows one animated group for each unit the player brought to the battle, then steps through
 * trust-reward popups before OK is allowed. Set fills unitGroups slots from index 0, and each
 * group reports back through EndResultUnitAction. Once all groups have reported, units that gained
 * unit trust are shown one popup at a time, followed by units whose accessory gained trust.
 * isOkButton marks when the skip button may act as OK and run the callback passed to Set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleResultUnitLvUpWindow : MonoBehaviour
{
	public StrengthResultTrustGetWindow	trustGetWindow; // 信頼ポイント

	public List<GameObject> unitGroups; // ユニットグループの場所
	public GameObject		objOkButton;
	
	/// <summary>
	/// Set true once nothing is left to show: there are no groups, there are no trust popups, or
	/// the last popup has closed.
	/// </summary>
	private bool isOkButton;
	
	private RespBattleResult	resultData;
	private UIAtlas				atlasUnit;
	private System.Action		callback;

	/// <summary>
	/// The trust step starts when this reaches resultUnitMaxCount, the number of groups Set
	/// activated.
	/// </summary>
	private int resultUnitEndCount;     // リザルトアクション、カウント済み数
	private int resultUnitMaxCount;     // リザルトアクション、最大数

	private int trustGetCount;			// 信頼ポイントカウント
	private int acceTrustGetCount;		// アクセ信頼ポイントカウント

	private bool isSkip;

	private List<int> trustGetUnit	= new List<int>();	// 信頼ポイント所得ユニットリスト
	private List<int> trustGetAcce	= new List<int>();	// 信頼ポイント所得アクセリスト

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Set( RespBattleResult _data, UIAtlas _atlas, System.Action _callback )
	{
		// 各値を初期化
		callback = _callback;
		resultData = _data;
		atlasUnit = _atlas;
		GameDataManager gdm = GameDataManager.Instance;
		int index = 0;

		// Units are matched to result rows by unique id. In multiplayer a match counts only if the
		// unit belongs to this user, so other players' units get no slot.
		foreach( UnitData battleData in gdm.battleUnits )
		{
			RespUnitStatus respStatus = null;
			foreach( RespUnitStatus status in resultData.unit_status )
			{
				if( battleData.uniqueId == status.unique_unit_id )
				{
					if( gdm.battleMode == GameDataManager.BattleMode.Multi )
					{
						if( battleData.userId == gdm.UserId )
						{
							Debug.Log("表示");
							respStatus = status;
							break;
						}
					}
					else
					{
						respStatus = status;
						break;
					}
				}
			}

			if( respStatus != null )
			{
				GameObject obj = unitGroups[ index ];
				obj.SetActive( true );
				
				BtlResultUnitGroup group = obj.GetComponent<BtlResultUnitGroup>();
				group.Set( atlasUnit, respStatus, EndResultUnitAction );
				resultUnitMaxCount++;
				index++;
			}
		}

		// With no matching units, no group will ever call back, so OK is enabled at once.
		if(resultUnitMaxCount == 0 )
		{
			isOkButton = true;
		}
	}

	/// <summary>
	/// スキップボタンを押した
	/// </summary>
	public void OnSkipLvUp()
	{
		// OKボタンが表示された場合は、ＯＫボタンを押す
		if( isOkButton )
		{
			// When OK is available, the skip button presses it; the skip pass below still runs
			// once if it has not run yet.
			OnOkButton();
		}
		
		// スキップ済み場合は帰る
		if( isSkip )
			return;

		isSkip = true;
		GameDataManager gdm = GameDataManager.Instance;
		int index = 0;

		// The skip pass applies Set's ownership filter to unit_status and tells groups, from slot
		// 0 upward, to jump to their end state.
		foreach( RespUnitStatus status in resultData.unit_status )
		{
			bool isDebugIn = false;
			if( gdm.battleMode == GameDataManager.BattleMode.Multi )
			{
				foreach( UnitData battleData in gdm.battleUnits )
				{
					if( battleData.uniqueId == status.unique_unit_id && battleData.userId == gdm.UserId )
					{
						isDebugIn = true;
						break; 
					}
				}
			}
			else
			{
				isDebugIn = true;
			}
			if( isDebugIn )
			{
				GameObject obj = unitGroups[ index ];
				BtlResultUnitGroup group = obj.GetComponent<BtlResultUnitGroup>();
				group.OnTapResultEnd();
				index++;
			}
		}
	}

	/// <summary>
	/// 演出終了アクション
	/// </summary>
	public void EndResultUnitAction()
	{
		resultUnitEndCount++;
		// 終了が終えていたら次のアクションへ
		if( resultUnitEndCount >= resultUnitMaxCount )
		{
			ResultUnitTrustGetAction();
		}
	}

	/// <summary>
	/// ユニットの信頼度を得たかどうか
	/// </summary>
	private void ResultUnitTrustGetAction()
	{
		// 信頼ポイントをゲットできたかどうかの確認（ユニット）
		foreach( RespUnitStatus status in resultData.unit_status )
		{
			// Unit rewards store the master unit id; accessory rewards store the accessory
			// equipped on the unit found by unique_unit_id.
			if( status.is_give_trust_for_unit == 1 )
			{
				trustGetUnit.Add( status.unit_id );
			}
			if( status.is_give_trust_for_accessory == 1 )
			{
				UnitData unitData = GameDataManager.Instance.userUnit.GetUnitData( status.unique_unit_id );
				trustGetAcce.Add( unitData.equipAcceId );
			}
		}

		// Unit popups come first, and accessory popups follow from OnOkBtnToTrustGet. For example,
		// two unit rewards and one accessory reward show unit 0, unit 1, accessory 0, then enable
		// OK.
		if( trustGetUnit.Count == 0 && trustGetAcce.Count == 0 )
		{
			isOkButton = true;
			return;
		}
		else if( trustGetUnit.Count > 0 )
		{
			ShowTrustGetWindow();
		}
		else if( trustGetAcce.Count > 0 )
		{
			ShowAcceTrustGetWindow();
		}
	}

	/// <summary>
	/// ユニット信頼ポイント獲得ポップアップを見せる
	/// </summary>
	private void ShowTrustGetWindow()
	{
		int unitId = trustGetUnit[ trustGetCount ];
		trustGetWindow.Set( 0, unitId, OnOkBtnToTrustGet );
	}

	/// <summary>
	/// アクセ信頼ポイント獲得ポップアップを見せる
	/// </summary>
	private void ShowAcceTrustGetWindow()
	{
		int unitId = trustGetAcce[ acceTrustGetCount ];
		trustGetWindow.Set( 1, unitId, OnOkBtnToAcceTrustGet );
	}

	/// <summary>
	/// アクセ信頼ポイントＯＫボタン
	/// </summary>
	public void OnOkBtnToAcceTrustGet()
	{
		acceTrustGetCount++;
		if( acceTrustGetCount >= trustGetAcce.Count )
		{
			isOkButton = true;
		}
		else
		{
			ShowAcceTrustGetWindow();
		}
	}

	/// <summary>
	/// ユニット信頼ポイントOKボタン
	/// </summary>
	public void OnOkBtnToTrustGet()
	{
		trustGetCount++;
		if( trustGetCount >= trustGetUnit.Count )
		{
			// アクセがなければ終了
			if( trustGetAcce.Count > 0 )
			{
				ShowAcceTrustGetWindow();
			}
			else
			{
				isOkButton = true;
			}
		}
		else
		{
			ShowTrustGetWindow();
		}
	}

	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
		if( callback != null )
			callback();
	}
}   // BattleResultUnitLvUpWindow

/*
 * Shows the skill or passive ability that a unit or its equipped accessory has unlocked. Set loads
 * the unit portrait or accessory image from an asset bundle while a connecting indicator is drawn.
 * It then fills the name, icon and star row from master data, and the window becomes visible only
 * when the load succeeds. OnOkButton hides the window and runs the callback stored by Set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleResultTrustGetWindow : MonoBehaviour
{
	public GameObject container;

	public UITexture		texIcon;        // アイコンテクスチャ
	public UISprite			imgRewardIcon;  // 報酬のアイイコン（スプライト）
	public UILabel			lblRewardName;
	public UIGrid			starGrid;
	/// <summary>
	/// Star objects in display order; for an N-level skill or an N-rarity passive the first N are
	/// switched on and the rest off.
	/// </summary>
	public List<GameObject>	stars;

	private Action			callback;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Set( int _type, RespUnitStatus unitStatus, Action _callback )
	{
		callback = _callback;

		// Type 0 looks the reward up by the unit's master id; any other type uses the accessory
		// equipped on the unit found by unique_unit_id.
		if( _type == 0 )
		{
			List<string> dir = new List<string>();
			dir.Add( AssetBundlePath.GetUnitPath( unitStatus.unit_id ) );
			
			// The indicator is drawn before the asynchronous load and removed in the load callback
			// after both success and failure.
			SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
			AssetBundleManager.Instance.LoadAssetBundle( dir.ToArray(), delegate( bool _isSuccess, string _error )
			{
				if( _isSuccess )
				{
					gameObject.SetActive( true );
					texIcon.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>( dir[ 0 ], "image_full" );

					MasterTrustUnit.Param param = MasterDataManager.Instance.GetUnitTrustData( unitStatus.unit_id );
					if( param != null )
					{
						// スキルの場合
						if( param.ability_type == 1 || param.ability_type == 10 )
						{
							MasterSkill.Param skillParam = MasterDataManager.Instance.GetSkill( param.ability_id );
							if( skillParam != null )
							{
								lblRewardName.text = skillParam.name;
								imgRewardIcon.atlas = GameDataManager.Instance.skillListAtlas;
								// Icon ids are zero-padded to two digits, so 5 becomes sprite 05.
								imgRewardIcon.spriteName = skillParam.icon_id.ToString( "D2" );
								for( int i = 0; i < skillParam.skill_level; ++i )
								{
									stars[ i ].SetActive( true );
								}
								for( int i = skillParam.skill_level; i < stars.Count; ++i )
								{
									stars[ i ].SetActive( false );
								}
								// repositionNow makes the grid lay out the visible stars again.
								starGrid.repositionNow = true;
							}
						}
						else if( param.ability_type == 2 || param.ability_type == 11 )
						{
							MasterPassiveAbility.Param abilityParam = MasterDataManager.Instance.GetPassiveAbility( param.ability_id );
							if( abilityParam != null )
							{
								lblRewardName.text = abilityParam.name;
								imgRewardIcon.atlas = GameDataManager.Instance.skillListAtlas;
								imgRewardIcon.spriteName = abilityParam.icon_id.ToString( "D2" );
								for( int i = 0; i < abilityParam.rarity; ++i )
								{
									stars[ i ].SetActive( true );
								}
								for( int i = abilityParam.rarity; i < stars.Count; ++i )
								{
									stars[ i ].SetActive( false );
								}
								starGrid.repositionNow = true;
							}
						}
					}
				}
				else
				{
					// A failed load only logs the error; the window is not activated here.
					Debug.Log( "LoadAssetBundle error : " + _error );
				}
				
				SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			});
		}
		else
		{
			UnitData unitData = GameDataManager.Instance.userUnit.GetUnitData( unitStatus.unique_unit_id );
			List<string> dir = new List<string>();
			// Accessory ids are padded to three digits, so 7 gives the bundle path
			// Images/Accessory/mg_007 and the asset name mg_007.
			dir.Add( "Images/Accessory/mg_" + unitData.equipAcceId.ToString("D3") );
			
			SingletonMonoBehaviour<ConnectingManager>.Instance.Draw();
			AssetBundleManager.Instance.LoadAssetBundle( dir.ToArray(), delegate( bool _isSuccess, string _error )
			{
				if( _isSuccess )
				{
					gameObject.SetActive( true );
					texIcon.mainTexture = AssetBundleManager.Instance.GetAsset<Texture>( dir[ 0 ], "mg_" + unitData.equipAcceId.ToString("D3") );

					MasterTrustAccessory.Param param = MasterDataManager.Instance.GetAccessoryTrustData( unitData.equipAcceId );
					
					// アビリティタイプで何が増えたかわかる
					if( param != null )
					{
						// スキルの場合
						if( param.ability_type == 1 || param.ability_type == 10 )
						{
							MasterSkill.Param skillParam = MasterDataManager.Instance.GetSkill( param.ability_id );
							if( skillParam != null )
							{
								lblRewardName.text = skillParam.name;
								imgRewardIcon.atlas = GameDataManager.Instance.skillListAtlas;
								imgRewardIcon.spriteName = skillParam.icon_id.ToString( "D2" );
								for( int i = 0; i < skillParam.skill_level; ++i )
								{
									stars[ i ].SetActive( true );
								}
								for( int i = skillParam.skill_level; i < stars.Count; ++i )
								{
									stars[ i ].SetActive( false );
								}
								starGrid.repositionNow = true;
							}
						}
						else if( param.ability_type == 2 || param.ability_type == 11 )
						{
							MasterPassiveAbility.Param abilityParam = MasterDataManager.Instance.GetPassiveAbility( param.ability_id );
							if( abilityParam != null )
							{
								lblRewardName.text = abilityParam.name;
								imgRewardIcon.atlas = GameDataManager.Instance.skillListAtlas;
								imgRewardIcon.spriteName = abilityParam.icon_id.ToString( "D2" );
								for( int i = 0; i < abilityParam.rarity; ++i )
								{
									stars[ i ].SetActive( true );
								}
								for( int i = abilityParam.rarity; i < stars.Count; ++i )
								{
									stars[ i ].SetActive( false );
								}
								starGrid.repositionNow = true;
							}
						}
					}
				}
				else
				{
					Debug.Log( "LoadAssetBundle error : " + _error );
				}
				
				SingletonMonoBehaviour<ConnectingManager>.Instance.Destroy();
			});
		}
	}

	// 終了
	void End()
	{
		gameObject.SetActive( false );
	}
	
	public void OnOkButton()
	{
		// OKの音
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
		
		// The window is hidden before the callback runs, so a callback that opens the next popup
		// through Set is not undone by the hide.
		End();
		if( callback != null )
			callback();
	}
}   // BattleResultTrustGetWindow

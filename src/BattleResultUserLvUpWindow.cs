/*
 * Level-up popup. Set shows the old and new level, plus the new stamina and friend caps only where
 * they exceed the pre-battle values saved by BattleResultSceneState; OnOkButton then hides the
 * popup and runs the callback.
 */
using System;
using UnityEngine;

public class BattleResultUserLvUpWindow : MonoBehaviour
{
	public UILabel		lblNowLv;
	public UILabel		lblNextLv;

	public GameObject	staminaGroup;   // スタミナアップ
	public UILabel		lblUpStamina;

	public GameObject	friendGroup;    // フレンドアップ
	public UILabel		lblUpFriend;

	private Action		callback;

	public BattleResultSceneState	sceneState;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Set( int _fromLv, int _afterLv, int _afterStamina, int _afterFriend, Action _callback )
	{
		gameObject.SetActive( true );
		lblNowLv.text	= "Lv." + _fromLv;
		lblNextLv.text	= "Lv." + _afterLv;

		// With a saved nowMaxLp of 50 and _afterStamina 52, the label shows 52. An equal or lower
		// value hides the group, and nothing here shows it again.
		if( _afterStamina > sceneState.nowMaxLp ) // 上昇した場合
		{
			lblUpStamina.text	= _afterStamina.ToString();
		}
		else
		{
			staminaGroup.SetActive( false );
		}

		if( _afterFriend > sceneState.nowFriendCap ) // 上昇した場合
		{
			lblUpFriend.text	= _afterFriend.ToString();
		}
		else
		{
			friendGroup.SetActive( false );
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "lvup" );
		callback = _callback;
	}

	// 終了
	void End()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// おけ
	/// </summary>
	public void OnOkButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
		End();
		if( callback != null )
			callback();
	}
}   // BattleResultUserLvUpWindow

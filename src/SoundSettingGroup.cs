/*
 * Shows and changes three volume levels: sound effects, BGM and voice. Start copies SoundManager's
 * current levels into local fields and highlights the matching button in each row. Each button
 * handler reads the button's level number and ignores a tap on the current level. Otherwise it
 * highlights the new button and sends all three levels to ChangeVolumeLevel together. The SE and
 * voice handlers also play a sample sound after the change.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundSettingGroup : MonoBehaviour
{
	/// <summary>
	/// Each row is indexed by level, so button i lights when that row's level equals i; null
	/// entries are skipped.
	/// </summary>
	public List<UISprite>	seBtns;
	public List<UISprite>	bgmBtns;
	public List<UISprite>	voiceBtns;

	/// <summary>
	/// Every change passes all three levels, so these fields must hold the current values of the
	/// rows not being changed.
	/// </summary>
	private float	changeSeValue;
	private float	changeBgmValue;
	private float	changeVoiceValue;
	
	// Use this for initialization
	void Start ()
	{
		changeSeValue = SingletonMonoBehaviour<SoundManager>.Instance.SeLevelValue;
		changeBgmValue = SingletonMonoBehaviour<SoundManager>.Instance.BgmLevelValue;
		changeVoiceValue = SingletonMonoBehaviour<SoundManager>.Instance.VoiceLevelValue;

		SelectSe(changeSeValue);
		SelectBgm(changeBgmValue);
		SelectVoice(changeVoiceValue);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void OnBtnSelectSe( BtnLevelInfo info )
	{
		int btnLevel = info.levelNo;
		float newLevel = btnLevel;
		if (changeSeValue == newLevel)
		{
			return ;
		}
		
		SelectSe(newLevel);
		changeSeValue = newLevel;
		
		SingletonMonoBehaviour<SoundManager>.Instance.ChangeVolumeLevel( changeSeValue, changeBgmValue, changeVoiceValue );
		// Plays after ChangeVolumeLevel, so it sounds at the new SE level.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dialog_ok" );
	}
	public void OnBtnSelectBgm( BtnLevelInfo info )
	{
		int btnLevel = info.levelNo;
		float newLevel = btnLevel;
		if (changeBgmValue == newLevel)
		{
			return ;
		}
		
		SelectBgm(newLevel);
		changeBgmValue = newLevel;
		
		SingletonMonoBehaviour<SoundManager>.Instance.ChangeVolumeLevel( changeSeValue, changeBgmValue, changeVoiceValue );
	}
	public void OnBtnSelectVoice( BtnLevelInfo info )
	{
		int btnLevel = info.levelNo;
		float newLevel = btnLevel;
		if (changeVoiceValue == newLevel)
		{
			return ;
		}
		
		SelectVoice(newLevel);
		changeVoiceValue = newLevel;
		
		SingletonMonoBehaviour<SoundManager>.Instance.ChangeVolumeLevel( changeSeValue, changeBgmValue, changeVoiceValue );

		// The previous sample for the same voice key is stopped before the new one starts.
		SingletonMonoBehaviour<SoundManager>.Instance.StopStoryVoice("トット");
		SingletonMonoBehaviour<SoundManager>.Instance.PlayStoryVoice("トット", "1_1_56");
	}

	private void SelectSe(float _value)
	{
		// The level is truncated to an int. Level 2 lights button index 2 and gives every other
		// button the unselected sprite; a level outside the list's range lights none.
		int value = (int)_value;

		for (int i = 0; i < seBtns.Count; i++)
		{
			if (seBtns[i] == null)
			{
				continue;
			}

			seBtns [i].spriteName = GetBtnPath(i == value);
		}
	}

	private void SelectBgm(float _value)
	{
		int value = (int)_value;
		for (int i = 0; i < bgmBtns.Count; i++)
		{
			if (bgmBtns[i] == null)
			{
				continue;
			}

			bgmBtns [i].spriteName = GetBtnPath(i == value);
		}
	}

	private void SelectVoice(float _value)
	{
		int value = (int)_value;
		for (int i = 0; i < voiceBtns.Count; i++)
		{
			if (voiceBtns[i] == null)
			{
				continue;
			}

			voiceBtns [i].spriteName = GetBtnPath(i == value);
		}
	}

	// ボタンのスプライトパスを選択するか否か
	private string GetBtnPath( bool flag )
	{
		// The yellow light sprite marks the selected level and the green sprite marks every other
		// button.
		return flag ? "common_yellow_btn_light" : "common_green_btn_lignt";
	}
}

/*
 * Shows one participant's loading progress on a battle-loading screen. A Set overload fills the
 * row, resets the step count and stores a completion callback. Each UpdateProgress call then adds
 * one step and refreshes the percentage label and the fill bar. At 100% the callback runs after
 * one second and isLoadEnd is set. Update animates an optional trailing-dots label, and EmptyView
 * turns the row into an empty slot that counts as finished.
 */
using UnityEngine;
using System;
using System.Collections;

public class BtlLoadItem : MonoBehaviour
{
	public uint userId;
	public GameObject activeGroup;
	public GameObject emptyGroup;
	public UILabel lblName;
	public UILabel lblDesc;
	public UILabel lblPer;
	public UISprite imgBar;

	/// <summary>
	/// Number of UpdateProgress steps that make 100%; with 0, the first step divides by zero, gives
	/// infinity and clamps to 100%.
	/// </summary>
	private int maxValue;
	private int nowValue = 0;
	public bool isLoadEnd = false;
	
	private Action callback;


	[Header("----- シングル用 -----")]
	public UILabel lblPiriod;

	[Header("----- マルチ用 -----")]
	public UISprite imgUnitIcon;
	public UISprite imgUnitElement;

	private float piriodTime;
	

	void Start()
	{
	}


	void Update()
	{
		UpdatePiriod();
	}


	public void Set(string _userName, int _max, Action _callback)
	{
		Debug.Log("BtlLoadItem Set()");
		
		callback = _callback;

		maxValue = _max;
		nowValue = 0;

		lblPer.text = "0%";
		imgBar.fillAmount = 0;

		gameObject.SetActive(true);
	}


	public void Set(MultiPlayer _player, int _max, Action _callback)
	{
		Debug.Log(" BtlLoadItem.Set() _player.userId " + _player.userId);
		
		callback = _callback;
		
		maxValue = _max;
		nowValue = 0;
		
		userId = _player.userId;
		lblName.text = _player.userName;

		lblPer.text = "0%";
		imgBar.fillAmount = 0;
		
		// The first battle unit whose userId matches supplies the icon and element sprites; if
		// none matches, the sprites keep their earlier values.
		foreach (UnitData data in GameDataManager.Instance.battleUnits)
		{
			if (data.userId == userId)
			{
				imgUnitIcon.atlas = GameDataManager.Instance.unitListAtlas;
				imgUnitIcon.spriteName = data.unitId + "";
				
				imgUnitElement.spriteName = "element_" + data.element;
				break;
			}
		}

		gameObject.SetActive(true);
	}
	
	
	public void Set(UnitData _unit, int _max, Action _callback)
	{
		// With a null unit, userId and both sprites keep whatever a previous Set left, and only
		// the name is blanked.
		if (_unit != null)
		{
			Debug.Log(" BtlLoadItem.Set() _unit.userId " + _unit.userId);
			userId = _unit.userId;
			lblName.text = _unit.userName;
		}
		else
		{
			lblName.text = string.Empty;
		}

		
		callback = _callback;
		
		maxValue = _max;
		nowValue = 0;

		lblPer.text = "0%";
		imgBar.fillAmount = 0;
		
		
		if (_unit != null)
		{
			imgUnitIcon.atlas = GameDataManager.Instance.unitListAtlas;
			imgUnitIcon.spriteName = _unit.unitId + "";
				
			imgUnitElement.spriteName = "element_" + _unit.element;
		}

		gameObject.SetActive(true);
	}


	public void UpdateProgress()
	{
		// For the local user in modes past MULTI_QUEST_WAVE, every step calls WaitMultiBattleEnd;
		// steps below 100% then also call WaitMultiBattleInit.
		if (GameDataManager.Instance.battleMode > GameDataManager.BattleMode.MULTI_QUEST_WAVE)
		{
			if (userId == GameDataManager.Instance.UserId)
			{
				BattleSceneManager.Instance.WaitMultiBattleEnd();
			}
		}

		nowValue++;
		
		// With max 8, after 3 steps per = 3 / 0.08 = 37.5 and fill = 0.375, so the label reads
		// "37.50%".
		float per = nowValue / ((float)maxValue / 100f);
		float fill = (float)nowValue / (float)maxValue;

		Debug.Log("per " + per);
		Debug.Log("fill " + fill);

		if (per >= 100)
		{
			per = 100;
		}

		if (per <= 0)
		{
			per = 0;
		}

		if (fill >= 1)
		{
			fill = 1;
		}

		if (fill <= 0)
		{
			fill = 0;
		}
		
		lblPer.text = per.ToString("f2") + "%";
		imgBar.fillAmount = fill;

		
		// Calls past the maximum stay clamped at 100% and each one starts another IE_WaitEnd.
		if (per >= 100)
		{
			StartCoroutine(IE_WaitEnd());
		}
		else
		{
			if (GameDataManager.Instance.battleMode > GameDataManager.BattleMode.MULTI_QUEST_WAVE)
			{
				if (userId == GameDataManager.Instance.UserId)
				{
					BattleSceneManager.Instance.WaitMultiBattleInit();
				}
			}
		}
	}

	IEnumerator IE_WaitEnd()
	{
		// The bar shows 100% for a second before the callback runs; isLoadEnd becomes true only
		// after the callback.
		yield return new WaitForSeconds(1f);

		if (callback != null)
		{
			callback();
		}
		
		isLoadEnd = true;
	}


	void UpdatePiriod()
	{
		if (lblPiriod == null)
		{
			return;
		}
		
		piriodTime += Time.deltaTime;

		// The text goes "", ".", "..", "..." and back to empty, one change per second.
		if (piriodTime > 1)
		{
			piriodTime = 0;
			
			if (lblPiriod.text == "...")
			{
				lblPiriod.text = string.Empty;
			}
			else
			{
				lblPiriod.text += ".";
			}
		}
	}


	public void EmptyView()
	{
		Debug.Log("EmptyView() : " + userId + " : " + lblName.text);
		
		activeGroup.SetActive(false);
		
		imgUnitIcon.gameObject.SetActive(false);
		imgUnitElement.gameObject.SetActive(false);
		
		emptyGroup.SetActive(true);

		isLoadEnd = true;
	}
}

using System;
using UnityEngine;

/// <summary>
/// Owns the header/footer shared by the menu scenes: created once, kept across scenes as a child
/// of this manager until DestroyHF. Every call passes on to the HeaderFooter component and does
/// nothing while there is none.
/// </summary>
public class HeaderFooterManager : SingletonMonoBehaviour<HeaderFooterManager> {

	/// <summary>
	/// The screen whose ticker messages the header shows.
	/// </summary>
	public enum HeaderTickerType {
		Default,
		UnitList,
		UnitStrength,
		UnitEvolution,
		UnitSell,
		SkillList,
		AccessoryList,
		AcceStrength,
		AcceEvolution,
		Item,
		ItemList,
		MaterialList,
		Gacha,
		Friend,
		Arena,
	}

	private const string Path = "HeaderFooter/HeaderFooter";

	public HeaderFooter hf;

	private void Awake() {
		if (this != HeaderFooterManager.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Creates the header/footer if there is none, shows it and sets the back button's callback
	/// (null: none).
	/// </summary>
	public void Create(Action _backCallback) {
		if (hf == null) {
			GameObject obj = Instantiate(Resources.Load(Path), Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(this.transform);
			obj.transform.localScale = Vector3.one;
			hf = obj.GetComponent<HeaderFooter>();
		}
		DisplayHf(true);
		hf.SetBackButton(_backCallback);
	}

	public void DestroyHF() {
		if (hf != null) {
			hf.Destroy();
			hf = null;
		}
	}

	public void DisplayHf(bool _isDisp) {
		if (hf != null) { hf.gameObject.SetActive(_isDisp); }
	}

	public void ChangeHeader(bool _isWorld, bool _isGear = false) {
		if (hf != null) { hf.ChangeHeader(_isWorld, _isGear); }
	}

	public void UpdateTickerInfo(HeaderTickerType _type) {
		if (hf != null) { hf.SetupMarquee((int)_type); }
	}

	public void SetFooterLight(FooterType _type) {
		if (hf != null) { hf.SetFooterLight(_type); }
	}

	public void SetDisableHfBtn(bool _isDisable) {
		if (hf != null) { hf.SetDisableBtn(_isDisable); }
	}

	#region バックボタン
	public void SetBackButton(Action _backCallback) {
		if (hf != null) { hf.SetBackButton(_backCallback); }
	}

	public void DisplayBackButton(bool _isDisp) {
		if (hf != null) { hf.DisplayBackBtn(_isDisp); }
	}

	public void HideBackButton() {
		if (hf != null) { hf.HideBackButton(); }
	}

	public void BackButtonCallbackReset() {
		if (hf != null) { hf.backCallback = null; }
	}
	#endregion

	#region 表示更新 (GameDataManager の値)
	/// <summary>
	/// Name, life, gold, zeny, level and friend badge at once.
	/// </summary>
	public void UpdateHeaderInfo() {
		if (hf != null) { hf.UpdateHeaderInfo(); }
	}

	public void UpdateLv() {
		if (hf != null) { hf.UpdateLv(); }
	}

	public void UpdateLife() {
		if (hf != null) { hf.UpdateLifeNum(); }
	}

	public void UpdateLifeRecoveryTime(int _nextTime) {
		if (hf != null) { hf.UpdateLifeRecoveryTime(_nextTime); }
	}

	public void UpdateGold() {
		if (hf != null) { hf.UpdateGoldCnt(); }
	}

	public void UpdateZeny() {
		if (hf != null) { hf.UpdateZenyCnt(); }
	}

	public void UpdateFriendReqBadge(int _cnt) {
		if (hf != null) { hf.UpdateFriendRequestBadge(_cnt); }
	}
	#endregion
}

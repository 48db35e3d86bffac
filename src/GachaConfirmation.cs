using System;
using UnityEngine;

/// <summary>
/// ガチャ確認: the cost of the draw; OK hands the gacha row to callback, Cancel runs
/// cancelCallback, and either closes the dialog. In the tutorial the draw shows as free.
/// </summary>
public class GachaConfirmation : MonoBehaviour
{
	public UILabel lblCount;
	public UILabel lblValue;
	public UISprite imgMoney;
	/// <summary>
	/// OKボタン (named as the gacha tutorial finds it)
	/// </summary>
	public GameObject OkButton;

	public Action<MasterGacha.Param> callback;
	public Action cancelCallback;

	MasterGacha.Param data;
	bool isBtn;

	void Awake()
	{
		UIButton btn = OkButton.GetComponent<UIButton>();
		if (btn == null) { btn = OkButton.AddComponent<UIButton>(); }
		EventDelegate.Set(btn.onClick, OnOkButton);
	}

	public void Set(MasterGacha.Param _data)
	{
		data = _data;
		// As GachaView labels them: 1 a single draw, 2 ten, any other ten plus one.
		lblCount.text = _data.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Once ? "1回"
			: _data.discharge_count_type == (int)MasterGacha.Param.DischargeCountType.Tenth ? "10連" : "10連+1";
		lblValue.text = _data.value.ToString();
		imgMoney.spriteName = (_data.amount_type == (int)MasterGacha.Param.AmountType.Zeny) ? "zeny" : "gold";
	}

	/// <summary>
	/// チュートリアルの無料ガチャ
	/// </summary>
	public void SetTutorial()
	{
		lblCount.text = "1回";
		lblValue.text = "0";
		imgMoney.spriteName = "gold";
	}

	public void OnOkButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		if (callback != null && data != null) { callback(data); }
		Destroy(gameObject);
	}

	public void OnCancelButton()
	{
		if (isBtn) { return; }
		isBtn = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		if (cancelCallback != null) { cancelCallback(); }
		Destroy(gameObject);
	}
}

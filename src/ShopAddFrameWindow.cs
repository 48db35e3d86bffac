using UnityEngine;

public class ShopAddFrameWindow : MonoBehaviour
{
	public enum Type : int
	{
		Unit = 0
		,Acce
	}

	[SerializeField]
	public Type type = Type.Unit;

	[SerializeField]
	public UILabel lblTitle = null;

	/// <summary> 現在の所持枠 </summary>
	[SerializeField]
	public UILabel lblNowFrameCnt = null;

	/// <summary> 現在の所持枠 値 </summary>
	[SerializeField]
	public UILabel lblNowFrameCntValue = null;

	/// <summary> 拡張後の所持枠 値 </summary>
	[SerializeField]
	public UILabel lblNextFrameCntValue = null;


	/// <summary> 現在の所持スカイゴールド </summary>
	[SerializeField]
	public UILabel lblNowPointValue = null;

	/// <summary> 現在の所持スカイゴールド </summary>
	[SerializeField]
	public UILabel lblNextPointValue = null;

	/// <summary> 追加する数 </summary>
	[SerializeField]
	public UILabel lblAddCnt = null;

	/// <summary> 現在拡張可能な数 </summary>
	[SerializeField]
	public UILabel lblMaxCnt = null;

	/// <summary> 追加可能な最小数 </summary>
	[SerializeField]
	public UILabel lblMinCnt = null;

	[SerializeField]
	public UILabel notEnoughLabel = null;

	[SerializeField]
	public SwitchTabSetting okSwitchTab = null;

	[SerializeField]
	public UISlider slider = null;

	[SerializeField]
	public GameObject dialogObj = null;

    GameDataManager gdm = null;

	private string[] titleNames = new string[2]
	{
		 "魔者"
		,"魔具"
	};

	private string titleFormat = "{0}の最大所持枠を{1}枠単位で\n拡張することができます。";
	private string nowFrameFormat = "現在の所持枠";

	private int addCnt = 0;
	private int max = 0;
	private int needGold = 0;

	private System.Action callback = null;

	private readonly int unitCntMax = 300;             //ユニットストックの最大値
	private readonly int acceCntMax = 300;             //装備ストックの最大値
	private const int AddNum = 5;      //増える数
	private const int AddPrice = 100;  //増やす時のゴールド

	private bool isBtn = false;
	private bool isArrowBtn = false;

	// Use this for initialization
	void Start()
	{
        
    }
	
	// Update is called once per frame
	void Update()
	{
		
	}

	private void Init()
	{
		dialogObj.transform.localScale = new Vector3(1f, 0.0f, 1f);
	}

	public void Set(Type _type)
	{
        Init();

        gdm = SingletonMonoBehaviour<GameDataManager>.Instance;

        type = _type;
		string title = titleNames[(int)type];
		lblTitle.text = string.Format(titleFormat, title, AddNum);
		lblNowFrameCnt.text = string.Format(nowFrameFormat, title, AddNum);
		if(type == Type.Unit)
		{
			max = unitCntMax - gdm.user.data.max_unit_count;
			if(max < 0)
				max = 0;

			callback = AddFrameUnit;

			lblNowFrameCntValue.text = gdm.user.data.max_unit_count.ToString();

			lblNextFrameCntValue.text = (gdm.user.data.max_unit_count + addCnt).ToString();
		}
		else
		{
			max = acceCntMax - gdm.user.data.max_accessory_count;
			if(max < 0)
				max = 0;

			callback = AddFrameAcce;

			lblNowFrameCntValue.text = gdm.user.data.max_accessory_count.ToString();

			lblNextFrameCntValue.text = (gdm.user.data.max_accessory_count + addCnt).ToString();
		}
		lblMaxCnt.text = max.ToString();
		lblAddCnt.text = AddNum.ToString();

		lblNowPointValue.text = gdm.user.GetGoldValue().ToString();

		needGold = GetNeedGoldValue();
		lblNextPointValue.text = needGold.ToString();

		if (max == 0)
		{
			lblNowPointValue.text = "0";
			lblAddCnt.text = "0";
		}

		gameObject.SetActive(true);

		var ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, () =>
		{
			slider.value = 0f;
			Destroy(ts);
		});
	}

	public void OnSlider()
	{
		if (isArrowBtn)
			return;

		addCnt = ((int)(max / AddNum * slider.value)) * AddNum;
		if (addCnt <= 0)
			addCnt = AddNum;

		if (addCnt >= max)
			addCnt = max;

		lblAddCnt.text = addCnt.ToString();

		UpdateNums();

		chkNeedGold();
	}

	public void OnOkButton()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		callback();
	}

	public void OnShopButton()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.Open("スカイゴールド購入ページに\n移動しますか?", () =>
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenShopPurchaseWindow(()=> { }, () => { });
		}, () => { });
	}

	public void OnCancelButton()
	{
        if (isBtn)
            return;
        isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");

		End();

        isBtn = false;
    }

	public void OnLeftButton()
	{
		if (isBtn)
			return;
		isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");

		isArrowBtn = true;

		addCnt -= AddNum;
		if (addCnt <= 0)
			addCnt = AddNum;

		if(max <= 0)
			addCnt = 0;

		slider.value = (float)addCnt / max;

		lblAddCnt.text = addCnt.ToString();

		UpdateNums();

		chkNeedGold();

		isArrowBtn = false;

		isBtn = false;
	}

	public void OnRightButton()
	{
        if (isBtn)
            return;
        isBtn = true;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dialog_ok");

		isArrowBtn = true;

		addCnt += AddNum;
		if (addCnt >= max)
			addCnt = max;

		slider.value = (float)addCnt / max;

		lblAddCnt.text = addCnt.ToString();

		UpdateNums();

		chkNeedGold();

		isArrowBtn = false;

		isBtn = false;
    }

	private void UpdateNums()
	{
		if (type == Type.Unit)
		{
			lblNowFrameCntValue.text = gdm.user.data.max_unit_count.ToString();

			lblNextFrameCntValue.text = (gdm.user.data.max_unit_count + addCnt).ToString();
		}
		else
		{
			lblNowFrameCntValue.text = gdm.user.data.max_accessory_count.ToString();

			lblNextFrameCntValue.text = (gdm.user.data.max_accessory_count + addCnt).ToString();
		}

		lblNowPointValue.text = gdm.user.GetGoldValue().ToString();

		needGold = GetNeedGoldValue();
		lblNextPointValue.text = needGold.ToString();
	}

	private void AddFrameUnit()
	{
#if UNITY_DEBUG
		Debug.Log("needGold " + needGold);
        Debug.Log("gdm.user.GetGoldValue() " + gdm.user.GetGoldValue());
        #endif

        // 所持金チェック
        if (needGold > gdm.user.GetGoldValue())
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("スカイゴールドが足りません。", () =>
			{
				isBtn = false;
			});
			return;
		}

		// 追加可能数チェック
		if(addCnt <= 0)
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("これ以上、所持枠を追加することができません。", () =>
			{
				isBtn = false;
			});
			return;
		}

		SingletonMonoBehaviour<DialogManager>.Instance.Open("魔者所持枠を追加しますか?", () =>
        {
			isBtn = false;

			// サーバーに送る処理
            ConnectAddFrameUnit();
			End();
		}, () =>
		{
			isBtn = false;
		});
	}

	private void ConnectAddFrameUnit()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResAddFrameUnit>("shop/extend_unit/",
		() =>
		{
			string json = string.Empty;
			ReqAddFrame req = new ReqAddFrame();
			req.user_id = gdm.UserId;
			req.num = (int)(addCnt / AddNum);
			json = JsonUtility.ToJson(req);
			return json;
		},

		(ResAddFrameUnit _res) =>
		{
			NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
			if ((statusCode & NetworkErrorCheck.StatusCode.UnitFrameAddStint) != NetworkErrorCheck.StatusCode.Success)
			{
#if UNITY_DEBUG
				Debug.Log("statusCode = 魔者枠拡張制限");
#endif
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者枠拡張制限", () => { });
			}
			else
			{
				gdm.user.data.free_stone_count = _res.has_free_stone;
				gdm.user.data.stone_count = _res.has_paid_stone;
				gdm.user.data.max_unit_count = _res.has_max_unit_num;

				SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.ShopAddUnitBox);

				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者所持枠を追加しました。", () => { });
			}
		},

		(ResStatus _error) =>
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔者所持枠を追加できませんでした。", () =>
			{
			});
		},

		() =>
		{
			ConnectAddFrameUnit();
		});
	}

	private void AddFrameAcce()
	{
		// 所持金チェック
		if (needGold > gdm.user.GetGoldValue())
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("スカイゴールドが足りません。", () =>
			{
				isBtn = false;
			});
			return;
		}

		// 追加可能数チェック
		if(addCnt <= 0)
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("これ以上、所持枠を追加することができません。", () =>
			{
				isBtn = false;
			});
			return;
		}

		SingletonMonoBehaviour<DialogManager>.Instance.Open("魔具所持枠を追加しますか?", () =>
		{
			isBtn = false;

			// サーバーに送る処理
			ConnectAddFrameAcce();
			End();
		}, () =>
		{
			isBtn = false;
		});
	}

	private void ConnectAddFrameAcce()
	{
		GameDataManager gdm = SingletonMonoBehaviour<GameDataManager>.Instance;
		SingletonMonoBehaviour<NetworkManager>.Instance.PostConnect<ResAddFrameAcce>("shop/extend_accessory/",
		() =>
		{
			string json = string.Empty;
			ReqAddFrame req = new ReqAddFrame();
			req.user_id = gdm.UserId;
			req.num = (int)(addCnt / AddNum);
			json = JsonUtility.ToJson(req);
			return json;
		},

		(ResAddFrameAcce _res) =>
		{
			NetworkErrorCheck.StatusCode statusCode = (NetworkErrorCheck.StatusCode)_res.status;
			if ((statusCode & NetworkErrorCheck.StatusCode.PresentGetStint) != NetworkErrorCheck.StatusCode.Success)
			{
#if UNITY_DEBUG
				Debug.Log("statusCode = 魔具枠拡張制限");
#endif
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔具枠拡張制限", () => { });
			}
			else
			{
				gdm.user.data.free_stone_count = _res.has_free_stone;
				gdm.user.data.stone_count = _res.has_paid_stone;
				gdm.user.data.max_accessory_count = _res.has_max_accessory_num;

				SingletonMonoBehaviour<GameDataManager>.Instance.UpdateAdjust(AdjustTokenType.ShopAddAccessoryBox);

				SingletonMonoBehaviour<HeaderFooterManager>.Instance.UpdateGold();
				SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔具所持枠を追加しました。\n", () => { });
			}
		},

		(ResStatus _error) =>
		{
			SingletonMonoBehaviour<DialogManager>.Instance.OpenSingle("魔具所持枠を追加できませんでした。\n", () =>
			{
			});
		},

		() =>
		{
			ConnectAddFrameAcce();
		});
	}

	public void ActiveOff(System.Action _callback = null)
	{
		if (_callback != null)
			_callback();

		End();
	}

	private void End()
	{
		var ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1f, 0.0f, 1f));
		EventDelegate.Set(ts.onFinished, () =>
		{
			gameObject.SetActive(false);
		});
	}

	private class ReqAddFrame
	{
		public uint user_id;
		public int num;
	}

	private class ResAddFrameUnit 
	{
		public int status;
		public int has_free_stone;
		public int has_paid_stone;
		public ushort has_max_unit_num;
	}

	private class ResAddFrameAcce
	{
		public int status;
		public int has_free_stone;
		public int has_paid_stone;
		public ushort has_max_accessory_num;
	}

	private int GetNeedGoldValue()
	{
		return AddPrice * (int)(addCnt / AddNum);
	}

	public void chkNeedGold()
	{
		if (gdm.user.GetGoldValue() - GetNeedGoldValue() < 0)
		{
			if(gdm.isPurchase)
				okSwitchTab.Set(true);
			notEnoughLabel.enabled = true;
        }
		else
		{
            if (gdm.isPurchase)
                okSwitchTab.Set(false);
            notEnoughLabel.enabled = false;
        }
	}
}

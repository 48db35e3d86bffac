/*
 * Shows a pop-up for one user's profile and their featured unit, with the action buttons that
 * match the friend state. Set plays the open animation and fills every label, rebuilding a
 * UnitData from the FriendDetailData the same way as the battle list row. Each action button asks
 * for confirmation through DialogManager, then passes a FriendData copy to its callback and closes
 * the window. The isBtn flag blocks further taps until a dialog is cancelled or the unit info
 * window comes back. Update alternates the status and comment panels every 180 frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataEnum;

/// <summary>
/// フレンド申請情報
/// </summary>
public class ReqFriendApply
{
	public uint user_id;
	public uint friend_id;
}

/// <summary>
/// フレンド詳細
/// </summary>
public class FriendDetail : MonoBehaviour
{
	public GameObject dialogObj;

	[Header("----- ユーザー情報 -----")]
	//------------------------------
	public UILabel lblName;
	public UILabel lblLv;
	public UILabel lblId;
	public UILabel lblLastPlayTime;
	public UIWidget statusGroup;
	public UIWidget commentGroup;
	public UILabel lblComment;
	//------------------------------

	[Header("----- ユニット情報 -----")]
	//------------------------------
	public UISprite imgUnit;
	public UISprite imgType;
	public UISprite imgAcce;
	public UISprite[] imgSkills;
	public UISprite[] imgLocks;

	public UIGrid rankStarGrid;
	public GameObject[] rankStars;

	public UILabel lblUnitLvValue;
	public UILabel lblUnitName;
	public UILabel lblLvValue;
	public UILabel lblHpValue;
	public UILabel lblSpValue;
	public UILabel lblAtkValue;
	public UILabel lblMgcValue;
	public UILabel lblDefValue;
	public UILabel lblSpdValue;
	//------------------------------

	[Header("----- ステータス上昇分 -----")]
	//------------------------------
	public GameObject upHpGroup;
	public UILabel lblUpHp;
	public GameObject upSpGroup;
	public UILabel lblUpSp;
	public GameObject upPowGroup;
	public UILabel lblUpPow;
	public GameObject upDefGroup;
	public UILabel lblUpDef;
	public GameObject upIntGroup;
	public UILabel lblUpInt;
	public GameObject upSpdGroup;
	public UILabel lblUpSpd;

	[Header("----- ステータス減少分 -----")]
	//------------------------------
	public GameObject downHpGroup;
	public UILabel lblDownHp;
	public GameObject downSpGroup;
	public UILabel lblDownSp;
	public GameObject downPowGroup;
	public UILabel lblDownPow;
	public GameObject downDefGroup;
	public UILabel lblDownDef;
	public GameObject downIntGroup;
	public UILabel lblDownInt;
	public GameObject downSpdGroup;
	public UILabel lblDownSpd;

	[Header("----- その他 -----")]
	//------------------------------
	public GameObject registrationBtn;
	public GameObject approvalBtn;
	public GameObject denialBtn;
	public GameObject releaseBtn;
	public GameObject cancelBtn;

	/// <summary>
	/// Of the two private actions here, Set stores endCallback.
	/// </summary>
	private Action callback;
	private Action endCallback;
	public Action<FriendData> registrationCallback;
	public Action<FriendData> approvalCallback;
	public Action<FriendData> denialCallback;
	public Action<FriendData> releaseCallback;
	public Action<FriendData> cancelCallback;

	/// <summary>
	/// Compared against GameDataManager.UserId, so that no action buttons are activated when
	/// viewing one's own profile.
	/// </summary>
	private uint userId;
	private FriendDetailType type;
	private FriendDetailData friendData;
    public FriendListSceneState scenestate;
    
    /// <summary>
    /// A FriendData built from friendData in Set. Every action callback receives this object rather
    /// than the detail record.
    /// </summary>
    private FriendData listData;
    public GameObject unitInfoWindow;

	private UnitData unit;

	private int animeCount = 0;
	private bool animeReverse = false;
	/// <summary>
	/// Set when any button handler starts. Cancelling a dialog or returning from the unit info
	/// window clears it. After a confirmed action it stays set while the window closes.
	/// </summary>
	private bool isBtn = false;

	//-------------------------------------------------------------------

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Same frame-based cross-fade as the list row, but here statusGroup and commentGroup are
		// not null-checked, so both must be assigned.
		animeCount++;
		if (animeCount >= 180)
		{
			animeCount = 0;
			if(!animeReverse)
			{
				animeReverse = true;
				TweenAlpha.Begin(statusGroup.gameObject, 0.5f, 0, 0);
				TweenAlpha.Begin(commentGroup.gameObject, 0.5f, 1, 0);
			}
			else
			{
				animeReverse = false;
				TweenAlpha.Begin(statusGroup.gameObject, 0.5f, 1, 0);
				TweenAlpha.Begin(commentGroup.gameObject, 0.5f, 0, 0);
			}
		}
	}

	/// <summary>
	/// 情報をセット
	/// </summary>
	public void Set(FriendDetailData _data, FriendDetailType _type, Action _endCallback)
	{
		// Opens by growing the dialog's y scale from 0 to 1 over 0.1 s. The tween component is
		// destroyed once the animation finishes.
		dialogObj.transform.localScale = new Vector3(1, 0, 1);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, delegate()
		                  {
		Destroy(ts);
		});
		
		friendData = _data;

        listData = new FriendData();
        listData.Set(friendData);

		userId = _data.userId;
		type = _type;
		endCallback = _endCallback;

		// Each status activates only its own buttons: NONE shows cancel, UNAPPROVED shows deny and
		// approve, FRIENDS shows release, and NO_FRIENDS shows register. Buttons are only ever
		// switched on here, never off.
		if(userId != SingletonMonoBehaviour<GameDataManager>.Instance.UserId)
		{
			switch(_data.status)
			{
			case (int)FriendState.NONE:
			{
				cancelBtn.SetActive(true);
				break;
			}
			case (int)FriendState.UNAPPROVED:
			{
				denialBtn.SetActive(true);
				approvalBtn.SetActive(true);
				break;
			}
			case (int)FriendState.FRIENDS:
			{
				releaseBtn.SetActive(true);
				break;
			}
			case (int)FriendState.NO_FRIENDS:
			{
				registrationBtn.SetActive(true);
				break;
			}
			}
		}

		lblName.text = _data.name;
		lblComment.text = _data.comment;

		lblLv.text = "Lv." + _data.userLv;
		lblId.text = "ID : " + _data.userId;
		// Works through successive divisions. hour = playtime/60, minutes = hour/60, time =
		// minutes/24, and then the remainders are kept. For example, playtime 7200 gives hour 120
		// and minutes 2, so the text is "2時間前". Playtime 90000 gives time 1, so the text is "1日前".
		// The largest non-zero unit wins.
		int hour = (int)(_data.playtime / 60);
		// A negative playtime is clamped to 0, which yields "0分前".
		if(hour < 0)
		{
			hour = 0;
		}
		int minutes = (int)(hour / 60);
		int time = (int)(minutes / 24);
		hour = hour % 60;
		minutes = minutes % 24;
		string addStr = "プレイ ";
		if(time >= 1)
		{
			addStr += time + "日前";
		}
		else if(minutes >= 1)
		{
			addStr += minutes + "時間前";
		}
		else
		{
			addStr += hour + "分前";
		}
		lblLastPlayTime.text = addStr;

		// The unit must be rebuilt before the labels below, because they all read the unit field.
		CreateFriendUnitData(_data);
		lblUnitLvValue.text = unit.lv.ToString();
		lblUnitName.text = unit.name;
		lblLvValue.text = unit.lv.ToString();
		lblHpValue.text = unit.Hp.ToString();
		lblSpValue.text = unit.Sp.ToString();
		lblAtkValue.text = unit.Power.ToString();
		lblMgcValue.text = unit.Intelligence.ToString();
		lblDefValue.text = unit.Defence.ToString();
		lblSpdValue.text = unit.Speed.ToString();

        // The same sign rule as the list row: a positive value shows the up group, a negative one
        // the down group, and zero shows neither.
        upHpGroup.SetActive(unit.upHp > 0);
        lblUpHp.text = unit.upHp.ToString();
        upSpGroup.SetActive(unit.upSp > 0);
        lblUpSp.text = unit.upSp.ToString();
        upPowGroup.SetActive(unit.upPower > 0);
        lblUpPow.text = unit.upPower.ToString();
        upDefGroup.SetActive(unit.upDefence > 0);
        lblUpDef.text = unit.upDefence.ToString();
        upIntGroup.SetActive(unit.upIntelligence > 0);
        lblUpInt.text = unit.upIntelligence.ToString();
        upSpdGroup.SetActive(unit.upSpeed > 0);
        lblUpSpd.text = unit.upSpeed.ToString();

        downHpGroup.SetActive(unit.upHp < 0);
        lblDownHp.text = unit.upHp.ToString();
        downSpGroup.SetActive(unit.upSp < 0);
        lblDownSp.text = unit.upSp.ToString();
        downPowGroup.SetActive(unit.upPower < 0);
        lblDownPow.text = unit.upPower.ToString();
        downDefGroup.SetActive(unit.upDefence < 0);
        lblDownDef.text = unit.upDefence.ToString();
        downIntGroup.SetActive(unit.upIntelligence < 0);
        lblDownInt.text = unit.upIntelligence.ToString();
        downSpdGroup.SetActive(unit.upSpeed < 0);
        lblDownSpd.text = unit.upSpeed.ToString();



		imgType.spriteName = "element_" + unit.element;
		imgUnit.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
		imgUnit.spriteName = unit.unitId.ToString();

		int index = 0;
		// Stars up to max_rarity are shown, filled below rare and hollow otherwise, and the rest
		// are hidden. For example, max_rarity 4 and rare 2 give two filled and two hollow stars.
		for(index = 0; index < unit.max_rarity; index++)
		{
			GameObject rankStar = rankStars[index];
			rankStar.SetActive(true);
			
			if(index < unit.rare)
			{
				rankStar.GetComponent<UISprite>().spriteName = "chr_rarity_star";
			}
			else
			{
				rankStar.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
			}
		}
		for(index = unit.max_rarity; index < rankStars.Length; index++)
		{
			GameObject rankStar = rankStars[index];
			rankStar.SetActive(false);
		}
		
		rankStarGrid.repositionNow = true;

		imgAcce.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.acceListAtlas;
		// The id is padded to three digits, so id 12 gives "mg_012". This runs even when
		// accessoryId is 0.
		imgAcce.spriteName = "mg_" + _data.accessoryId.ToString("D3");

		// First every slot is locked and its icon name cleared, then the first skillNum slots are
		// unlocked. For example, skillNum 2 unlocks slots 0 and 1. skillNum must not exceed
		// imgLocks.Length, and imgSkills must be at least as long as imgLocks.
		for(index = 0; index < imgLocks.Length; index++)
		{
			imgLocks[index].gameObject.SetActive(true);
            imgSkills[index].spriteName = string.Empty;
		}
		for(index = 0; index < _data.skillNum; index++)
		{
			imgLocks[index].gameObject.SetActive(false);
		}

		// Exactly four slots are filled. imgSkills therefore needs at least four entries.
		SetSkillInfo(0, _data.skillType1, _data.skillId1);
        SetSkillInfo(1, _data.skillType2, _data.skillId2);
        SetSkillInfo(2, _data.skillType3, _data.skillId3);
        SetSkillInfo(3, _data.skillType4, _data.skillId4);
	}

	/// <summary>
	/// An id of 0 or below hides the icon. Types 1 and 10 read the icon from the skill master,
	/// types 2 and 11 from the passive ability master, and the id is formatted to two digits, so 5
	/// becomes "05". Any other type leaves the icon visible with the empty name that Set cleared it
	/// to.
	/// </summary>
	void SetSkillInfo(int no, int _skillType, int _skillId){
		if (_skillId <= 0) {
			imgSkills [no].gameObject.SetActive(false);
			return;
		}

		imgSkills [no].gameObject.SetActive(true);
        imgSkills [no].atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;

        if(_skillType ==1 || _skillType == 10)
		{
			MasterSkill.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_skillId);
			imgSkills [no].spriteName = param.icon_id.ToString ("D2");
        }
        else if (_skillType == 2 || _skillType == 11)
        {
            MasterPassiveAbility.Param param = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_skillId);
            imgSkills [no].spriteName = param.icon_id.ToString ("D2");
        }

	}

	/// <summary>
	/// Builds the unit field with the same steps as the battle list row: four zero-filled ability
	/// and type slots, copied sphere lists, the stat adjustment, then accessory data only when
	/// accessoryId &gt; 0.
	/// </summary>
	void CreateFriendUnitData(FriendDetailData _detail)
	{
		MasterUnit.Param unitParam = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit(_detail.unitId);
		
		//ユニットデータを作成
		unit = new UnitData();
		unit.CreateUnitData(_detail.unitId,_detail.unitLv);
		unit.userId = _detail.userId;
		unit.userName = _detail.name;
		unit.trust = _detail.trust;
		
		//アクセサリー
		unit.equipAcceId = _detail.accessoryId;
        unit.equipAcceLevel = _detail.accessoryLv;
        unit.equipAcceTrust = _detail.accessoryTrust;
		
		//アビ
		unit.abilityFrameCnt = _detail.skillNum;
		unit.equipAbilityIds = new System.Collections.Generic.List<int>();
		unit.equipAbilityIds.Add(0);
		unit.equipAbilityIds.Add(0);
		unit.equipAbilityIds.Add(0);
		unit.equipAbilityIds.Add(0);
		if (_detail.skillId1 != 0)
		{
			unit.equipAbilityIds[0] = _detail.skillId1;
		}
		if (_detail.skillId2 != 0)
		{
			unit.equipAbilityIds[1] = _detail.skillId2;
		}
		if (_detail.skillId3 != 0)
		{
			unit.equipAbilityIds[2] = _detail.skillId3;
		}
		if (_detail.skillId4 != 0)
		{
			unit.equipAbilityIds[3] = _detail.skillId4;
		}

        // 装着アビリティタイプ
        unit.equipAbilityTypes = new List<int>();
        unit.equipAbilityTypes.Add(0);
        unit.equipAbilityTypes.Add(0);
        unit.equipAbilityTypes.Add(0);
        unit.equipAbilityTypes.Add(0);
        if (_detail.skillType1 != 0)
        {
            unit.equipAbilityTypes[0] = _detail.skillType1;
        }
        if (_detail.skillType2 != 0)
        {
            unit.equipAbilityTypes[1] = _detail.skillType2;
        }
        if (_detail.skillType3 != 0)
        {
            unit.equipAbilityTypes[2] = _detail.skillType3;
        }
        if (_detail.skillType4 != 0)
        {
            unit.equipAbilityTypes[3] = _detail.skillType4;
        }
		
		//玉
		unit.masterdSkillIds = new System.Collections.Generic.List<int>();
		foreach(int masterdId in _detail.unitSphere)
		{
			unit.masterdSkillIds.Add(masterdId);
		}
		
		//アクセサリー球
		unit.masterdAcceSkillIds = new System.Collections.Generic.List<int>();
		foreach(int masterdId in _detail.acceSphere)
		{
			unit.masterdAcceSkillIds.Add(masterdId);
		}
		
		//ステータス補正
		unit.MathUpStatusToFriend();
		
		//アクセサリー
		if(_detail.accessoryId > 0)
		{
			unit.equipAcceData = new AccessoryData();
			unit.equipAcceData.CreateAcceData(_detail.accessoryId, _detail.accessoryLv, unit.masterdAcceSkillIds, _detail.accessoryIsEvo, _detail.accessoryTrust);
		}
	}

    /// <summary>
    /// 戻るボタンを押した
    /// </summary>
	public void BackButton()
	{
		// The isBtn guard lets only one close or action start, even if the player taps repeatedly.
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		DestroyWindow();
	}

	/// <summary>
	/// Shrinks the dialog's y scale to 0 over 0.1 s, then destroys the whole game object. The
	/// method itself does not check isBtn.
	/// </summary>
	public void DestroyWindow()
	{
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1, 0, 1));
		EventDelegate.Set(ts.onFinished, delegate()
		                  {
			Destroy(gameObject);
		});
	}

    /// <summary>
    /// 申請ボタンを押した
    /// </summary>
	public void OnRegistrationButton()
	{
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// The confirm branch fires the callback and closes the window with isBtn left set. The
		// cancel branch only clears isBtn, so the window stays usable.
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド申請をしますか?", () =>
		{
			if(registrationCallback != null)
			{
				registrationCallback(listData);
			}

            DestroyWindow();
		}, () =>
		{
			isBtn = false;
		} );
	}

    /// <summary>
    /// 承認ボタンを押した
    /// </summary>
	public void OnApprovalButton()
	{
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// Confirming runs approvalCallback and closes the window; cancelling re-enables the
		// buttons.
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド申請を承認しますか?", () =>
		{
			if(approvalCallback != null)
			{
				approvalCallback(listData);
			}

            DestroyWindow();
		}, () =>
		{
			isBtn = false;
		} );
	}

    /// <summary>
    /// 拒否ボタンを押した
    /// </summary>
	public void OnDenialButton()
	{
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// Confirming runs denialCallback and closes the window; cancelling re-enables the buttons.
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド申請を拒否しますか?", () =>
		{
			if (denialCallback != null)
			{
				denialCallback(listData);
			}

            DestroyWindow();
		}, () =>
		{
			isBtn = false;
		} );
	}

    /// <summary>
    /// 解除ボタンを押した
    /// </summary>
	public void OnReleaseButton()
	{
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// Confirming runs releaseCallback and closes the window; cancelling re-enables the
		// buttons.
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンドを解除しますか?", () =>
		{
			if (releaseCallback != null)
			{
				releaseCallback(listData);
			}

            DestroyWindow();
		}, () =>
		{
			isBtn = false;
		} );
	}

    /// <summary>
    /// キャンセルボタンを押した
    /// </summary>
	public void OnCancelButton()
	{
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// Confirming runs cancelCallback and closes the window; cancelling re-enables the buttons.
		SingletonMonoBehaviour<DialogManager>.Instance.Open("フレンド申請を取り消しますか?", () =>
		{
			if (cancelCallback != null)
			{
				cancelCallback(listData);
			}

            DestroyWindow();
		}, () =>
		{
			isBtn = false;
		} );
	}

	public void OnDetailInfoButton()
	{
		if(isBtn) return;
        isBtn = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

		// Opens a unit info window for the rebuilt friend unit and hides this pop-up. Its back
		// callback shows the pop-up again and clears isBtn. Until then this object stays inactive,
		// so Update does not run.
		GameObject unitInfoObj = Instantiate(unitInfoWindow, Vector3.zero, Quaternion.identity);
        unitInfoObj.transform.localScale = Vector3.one;
        UnitInfoWindow unitInfo = unitInfoObj.GetComponent<UnitInfoWindow>();
        unitInfo.SetFriend(unit);
        unitInfo.backBtnCallback = () => 
        {
            isBtn = false;
            gameObject.SetActive(true);
        };
        gameObject.SetActive(false);
	}
}

/*
 * Drives one row of a battle friend picker, which can be in one of three modes. Set fills the row
 * from a FriendDetailData. SetRemove turns it into a "remove helper" row, and SetMulti into a
 * "multi" row. Set rebuilds a UnitData from the detail record, then SetUnitParameter copies that
 * unit's sprites, stars and stats into the labels. OnButton and OnLongTap pick which callback to
 * fire from the isRemove and isMulti flags. Update keeps cross-fading the status panel and the
 * comment panel for as long as the row is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataEnum;

/// <summary>
/// フレンド一覧アイテム
/// </summary>
public class BtlFriendListItem : MonoBehaviour
{
    /// <summary>
    /// Optional. If it is assigned, Start routes its long-tap event to OnLongTap.
    /// </summary>
    public UIButtonLongTapComponent longTap;

    /// <summary>
    /// In Set mode itemGroup is shown and removeGroup hidden; SetRemove and SetMulti swap the two.
    /// </summary>
    public GameObject itemGroup;
	public GameObject removeGroup;
	public UILabel lblRemoveText;

    [Header("----- ユーザー情報 -----")]
    //------------------------------
    public UILabel lblName;
    public UILabel lblLvValue;

	public UIWidget statusGroup;
	public UIWidget commentGroup;
	public UILabel lblComment;


    [Header("----- ユニット情報 -----")]
    //------------------------------
    public UISprite imgUnit;
	public UISprite[] imgLevels;
    public UISprite imgType;

    public UIGrid rankStarGrid;
    public GameObject[] rankStars;

    [Header("----- ステータス -----")]
    //------------------------------
    public UILabel lblHp;
    public UILabel lblSp;
    public UILabel lblPow;
	public UILabel lblDef;
	public UILabel lblInt;
	public UILabel lblSpd;

    [Header("----- ステータス上昇分 -----")]
    //------------------------------
    public GameObject upHpGroup;
    public UILabel   lblUpHp;
    public GameObject upSpGroup;
    public UILabel   lblUpSp;
    public GameObject upPowGroup;
    public UILabel   lblUpPow;
    public GameObject upDefGroup;
    public UILabel   lblUpDef;
    public GameObject upIntGroup;
    public UILabel   lblUpInt;
    public GameObject upSpdGroup;
    public UILabel   lblUpSpd;

    [Header("----- ステータス減少分 -----")]
    //------------------------------
    public GameObject downHpGroup;
    public UILabel   lblDownHp;
    public GameObject downSpGroup;
    public UILabel   lblDownSp;
    public GameObject downPowGroup;
    public UILabel lblDownPow;
    public GameObject downDefGroup;
    public UILabel lblDownDef;
    public GameObject downIntGroup;
    public UILabel lblDownInt;
    public GameObject downSpdGroup;
    public UILabel lblDownSpd;

	public GameObject lblFriend;
	public GameObject imgFriend;

	/// <summary>
	/// Called from OnButton only in normal mode, after which formationCallback is also called.
	/// </summary>
	public Action<FriendData> callback;
	public Action<UnitData, FriendDetailData> formationCallback;
    /// <summary>
    /// Fired by OnLongTap in normal and multi modes, never in remove mode.
    /// </summary>
    public Action<UnitData, FriendDetailData> formationCallbackLong;
	public Action callbackRemove;
    public Action callbackMulti;

	/// <summary>
	/// Passed to callback in OnButton. No method here assigns it.
	/// </summary>
	private FriendData friendData;
    private FriendListData friendListData;

	/// <summary>
	/// Built by CreateFriendUnitData on each Set. It is what the formation callbacks receive.
	/// </summary>
	private UnitData unit;
    private FriendDetailData friendDetailData;

	/// <summary>
	/// These two flags are kept mutually exclusive: SetRemove clears isMulti's effect, SetMulti
	/// clears isRemove, and Set clears both.
	/// </summary>
	private bool isRemove = false;
    private bool isMulti = false;
	/// <summary>
	/// Counts frames, not seconds, so the swap period depends on frame rate; 180 frames is about
	/// three seconds at 60 fps.
	/// </summary>
	private int animeCount = 0;
	private bool animeReverse = false;

    //--------------------------------------------------------

    private void Start()
    {
        // Rows made without a long-tap component still work; they just ignore long taps.
        if (longTap != null)
        {
            longTap.OnLongTap = OnLongTap;
        }
    }

	void Update()
	{
		// Every 180 frames the direction flips. The first swap fades status out and comment in
		// over 0.5 s, the next reverses it, and so on.
		animeCount++;
		if (animeCount >= 180)
		{
			animeCount = 0;
			if(!animeReverse)
			{
				animeReverse = true;
				// Both groups are null-checked so that row prefabs lacking either panel still
				// animate the other one.
				if(statusGroup != null)
				{
					TweenAlpha.Begin(statusGroup.gameObject, 0.5f, 0, 0);
				}
				if(commentGroup != null)
				{
					TweenAlpha.Begin(commentGroup.gameObject, 0.5f, 1, 0);

				}
			}
			else
			{
				animeReverse = false;
				if(statusGroup != null)
				{
					TweenAlpha.Begin(statusGroup.gameObject, 0.5f, 1, 0);

				}
				if(commentGroup != null)
				{
					TweenAlpha.Begin(commentGroup.gameObject, 0.5f, 0, 0);
				}
			}
		}
	}

    /// <summary>
    /// マルチ設定
    /// </summary>
    public void SetMulti(Action _callback)
    {
        // Hides the unit row and shows the text-only row labelled for multi. The previous
        // callbackRemove is left in place but ignored because isRemove is false.
        itemGroup.SetActive(false);
        removeGroup.SetActive(true);
        lblRemoveText.text = "マルチ";
        isRemove = false;
        isMulti = true;
        callbackMulti = _callback;
    }

	/// <summary>
	/// 外す設定
	/// </summary>
	public void SetRemove(Action _callback)
	{
		itemGroup.SetActive(false);
		removeGroup.SetActive(true);
		// The label depends on whether a battle helper is already chosen in GameDataManager. It
		// reads as "remove" when one exists, otherwise "no helper".
		if(SingletonMonoBehaviour<GameDataManager>.Instance.battleFriend != null)
		{
			lblRemoveText.text = "外す";
		}
		else
		{
			lblRemoveText.text = "助っ人なし";
		}

		isRemove = true;
		callbackRemove = _callback;
	}

    /// <summary>
    /// 情報をセット
    /// </summary>
    public void Set(FriendDetailData _detail, Action<UnitData, FriendDetailData> _callback = null)
    {
		// Resets the row to normal mode, so a row previously used for remove or multi can be
		// reused for a friend.
		itemGroup.SetActive(true);
		removeGroup.SetActive(false);
		isRemove = false;
		isMulti = false;

		friendDetailData = _detail;

		// The callback is optional and defaults to null, in which case a tap only reaches
		// callback.
		formationCallback = _callback;

		lblName.text = _detail.name;
		lblLvValue.text = _detail.userLv.ToString();
		lblComment.text = _detail.comment;


        // The order matters: SetUnitParameter reads the unit field that CreateFriendUnitData has
        // just replaced.
        CreateFriendUnitData(_detail);
		SetUnitParameter();
    }

	/// <summary>
	/// フレンドユニットデータを作成
	/// </summary>
	void CreateFriendUnitData(FriendDetailData _detail)
	{
		// Builds a fresh UnitData from the server-side detail record, so stats reflect the
		// friend's level, trust, abilities, spheres and accessory rather than local data.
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
		// Always four slots, pre-filled with 0, whatever skillNum says. A zero id in the detail
		// leaves the slot at 0. For example, skillId1 = 12 and skillId2 = 0 give [12, 0, 0, 0].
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
        // Filled the same way as the ability ids: four slots, with any zero type left as 0.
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
		// Sphere ids are copied element by element into new lists, so later changes to these lists
		// leave the detail record's own lists untouched.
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

        // フレンド
        if (imgFriend != null)
			imgFriend.SetActive(_detail.status == (int)GameDataEnum.FriendState.FRIENDS);
	}

    /// <summary>
    /// ユニットのパラメータをセット
    /// </summary>
	private void SetUnitParameter()
    {
        GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;

        // The unit sprite name is the bare unit id, looked up in the shared unit list atlas.
        imgUnit.atlas = gameData.unitListAtlas;
        imgUnit.spriteName = unit.unitId.ToString();

        //Lvマークを設定
		string lv = unit.lv.ToString().PadLeft(3, '0');
		for(int i = 0; i < this.imgLevels.Length; i++)
		{
			string one = lv.Substring(i, 1);
			string spriteName = "chr_txt_" + one;
			this.imgLevels[i].spriteName = spriteName;
		}

		
        this.imgType.spriteName = "element_" + this.unit.element;

        // The first max_rarity stars are shown: filled while i < rare, hollow after that. For
        // example, max_rarity 5 and rare 3 give three filled stars, two hollow ones, and hides any
        // extras. rankStars needs at least max_rarity entries.
        for (int i = 0; i < unit.max_rarity; i++)
        {
            GameObject rankStar = rankStars[i];
            rankStar.SetActive(true);

            if (i < unit.rare)
            {
                rankStar.GetComponent<UISprite>().spriteName = "chr_rarity_star";
            }
            else
            {
                rankStar.GetComponent<UISprite>().spriteName = "chr_rarity_star_back";
            }
        }

        for (int i = unit.max_rarity; i < rankStars.Length; i++)
        {
            GameObject rankStar = rankStars[i];
            rankStar.SetActive(false);
        }

        // Asks the grid to lay out again, so hidden stars leave no gaps.
        rankStarGrid.repositionNow = true;


		lblHp.text = unit.Hp.ToString();
		lblSp.text = unit.Sp.ToString();
		lblPow.text = unit.Power.ToString();
		lblDef.text = unit.Defence.ToString();
		lblInt.text = unit.Intelligence.ToString();
		lblSpd.text = unit.Speed.ToString();

        // Each upX value drives both a "up" group and a "down" group. A positive value shows only
        // the up group, a negative one only the down group, and zero shows neither. For a negative
        // value the down label shows the minus sign, since it uses ToString.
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
    }

    /// <summary>
    /// ボタンを押した
    /// </summary>
	public void OnButton()
	{
        // The sound plays for every tap, whatever the mode.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        // Remove mode runs only callbackRemove and returns. Multi mode runs only callbackMulti.
        // Normal mode runs callback and then formationCallback, each only if it is set.
        if (isRemove)
        {
            if (callbackRemove != null)
            {
                callbackRemove();
            }
            return;
        }
        else if (isMulti)
        {
            if (callbackMulti != null)
            {
                callbackMulti();
            }
        }
        else
        {
            if (callback != null)
            {
                callback(friendData);
            }

            if(formationCallback != null)
            {
				formationCallback(unit, friendDetailData);
            }
        }
    }

    public void OnLongTap()
    {
        // A long tap does nothing in remove mode. In multi mode it still fires
        // formationCallbackLong, using the unit from the last Set, if any.
        if (isRemove) return;
        
        if (formationCallbackLong != null)
        {
            formationCallbackLong(unit, friendDetailData);
        }
    }
}

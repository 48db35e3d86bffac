/*
 * Scroll-list cell for one mission. UpdateData binds a MissionListData row, and SetView draws the
 * title, capped progress, gauge, percentage, cleared and new markers, and the reward icon. A cell
 * can also be filled directly through Set, with its own callback. A tap forwards the row to the
 * inherited cell callback and the mission to the local callback, unless isDisable is set.
 */
using System;
using UnityEngine;

public class MissionListItem : FreeScrollViewCell
{
    public GameObject objGiftUnit;
    public GameObject objGiftItem;
    public GameObject objGiftOther;

    public MissionGiftUnit giftUnit;
    public MissionGiftItem giftItem;
    public MissionGiftOther giftOther;

    public UISprite imgGauge;
    public UILabel lblTitle;
    public UILabel lblItemCnt;
    public UILabel lblCompleteCnt;
    public UILabel lblPercentage;

    public GameObject creared;

    public GameObject newIcon;

    /// <summary>
    /// Assigned only through Set; rows bound through UpdateData leave it unchanged.
    /// </summary>
    private System.Action<UserMission.Param> callback;

    private MissionListData missionListData;
    private UserMission.Param missionParam;

    // タブ切り替えでItemを共有しているので削除位置保存用
    public GameObject ItemGroup;
    public GameObject RemoveGroup;

    public bool isDisable = false;

    void Start()
    {
    }

    void Update()
    {
    }

    public int GetMissionId()
    {
        // Reads the mission last drawn by SetView, so a cell must have been filled before this is
        // called.
        return missionParam.mission_id;
    }

    public void UpdateParam(UserMission.Param param)
    {
        newIcon.SetActive(param.isNew);
    }
    
    public void HideSomeInfo()
    {
        creared.SetActive(false);
        newIcon.SetActive(false);
    }

    public override void UpdateData(FreeCellData CellData)
    {
        var data = CellData as MissionListData;
        if (data == null) return;

        // Rebinding the row a cell already shows skips the redraw unless the row's isUpdate flag
        // asks for it; the flag is cleared once consumed.
        if (missionListData == data && !data.isUpdate) return;
        data.isUpdate = false;

        missionListData = data;

        // Only the first cell to bind a row is stored as its receiveItem; later rebinds to other
        // cells keep that first reference.
        if (!data.isReceive)
        {
            data.receiveItem = this;
            data.isReceive = true;
        }

        SetView(data.missionData);

        // Completed-tab rows hide the cleared and new markers after SetView has turned them on.
        if (data.listType == MissionListData.MissionListType.Completed)
        {
            HideSomeInfo();
        }
    }

    private void SetView(UserMission.Param param)
    {
        missionParam = param;
        lblTitle.text = param.title;
        int value = param.value > param.complete_value ? param.complete_value : param.value;
        lblCompleteCnt.text = value + "/" + param.complete_value;
        // Gauge width follows complete_progress, e.g. 0.5 shows half the bar.
        imgGauge.transform.localScale = new Vector3(param.complete_progress, 1, 1);

        float per = (param.complete_progress * 100);
        lblPercentage.text = Mathf.FloorToInt(per) + "%";
        // The cleared marker uses the uncapped value, so any value at or above the goal counts as
        // cleared.
        creared.SetActive((param.value >= param.complete_value));
        newIcon.SetActive(param.isNew);

        switch(param.reward_category_type)
        {
        case UserMission.RewardCategoryType.Unit:
            objGiftUnit.SetActive(true);
            objGiftItem.SetActive(false);
            objGiftOther.SetActive(false);
            this.giftUnit.Set(param);
            break;
        case UserMission.RewardCategoryType.Acce:
            objGiftUnit.SetActive(false);
            objGiftItem.SetActive(true);
            objGiftOther.SetActive(false);
            this.giftItem.Set(param);
            break;
        case UserMission.RewardCategoryType.Item:
            objGiftUnit.SetActive(false);
            objGiftItem.SetActive(true);
            objGiftOther.SetActive(false);
            this.giftItem.Set(param);
            break;
        case UserMission.RewardCategoryType.Other:
            objGiftUnit.SetActive(false);
            objGiftItem.SetActive(false);
            objGiftOther.SetActive(true);
            this.giftOther.Set(param);
            break;
        case UserMission.RewardCategoryType.Recipe:
            objGiftUnit.SetActive(false);
            objGiftItem.SetActive(true);
            objGiftOther.SetActive(false);
            this.giftItem.Set(param);
            break;
        }

        lblItemCnt.text = "x" + param.reward_item_count;
    }

    /// <summary>
    /// Draws the mission without a MissionListData row, so missionListData keeps whatever
    /// UpdateData last bound.
    /// </summary>
    public void Set(UserMission.Param param, System.Action<UserMission.Param> _callback)
    {
        SetView(param);
        callback = _callback;
    }

    public void OnButton()
    {
        if (isDisable) return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");

        // The row goes to the inherited m_callback first, then the mission to the callback given
        // through Set.
        if (m_callback != null) this.m_callback(missionListData);
        if (this.callback != null) this.callback(missionParam);
    }

}

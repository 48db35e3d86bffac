/*
 * Mission detail popup built on DialogCommon. Set fills the same title, description and
 * reward-icon layout as the completion dialog, then adds a capped progress count, a percentage and
 * a gauge. After 0.5 s a coroutine resets isBtn and sets the inherited isShow flag. OK, which is
 * also wired as the outside-frame action, plays a sound, passes the mission to the callback once
 * and calls End.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionInfoDialog : DialogCommon
{
    public UILabel lblTitle;
    public UILabel lblConfirmation;
    public UILabel lblItemInfo;

    public GameObject objUnitIcon;
    public GameObject objItemIcon;
    public GameObject objOtherIcon;

    public MissionGiftUnit giftUnit;
    public MissionGiftItem giftItem;
    public MissionGiftOther giftOther;

    public UILabel lblCompleteValue;
    public UILabel lblPercentage;
    public Transform gaugeFront;

    public System.Action<UserMission.Param> callback;

    private bool isBtn = false;

    private UserMission.Param param;

    void Awake()
    {
        // Tapping outside the frame runs the same path as pressing OK.
        outFrameMethod = OnOkButton;
    }

    public void Set(UserMission.Param _param)
    {
        gameObject.SetActive(true);

        param = _param;

        lblTitle.text = param.title;

        lblConfirmation.text = param.short_desc;
        switch(param.reward_category_type)
        {
        case UserMission.RewardCategoryType.Unit:
            objUnitIcon.SetActive(true);
            objItemIcon.SetActive(false);
            objOtherIcon.SetActive(false);
            this.giftUnit.Set(param);
            break;
        case UserMission.RewardCategoryType.Acce:
            objUnitIcon.SetActive(false);
            objItemIcon.SetActive(true);
            objOtherIcon.SetActive(false);
            this.giftItem.Set(param);
            break;
        case UserMission.RewardCategoryType.Item:
            objUnitIcon.SetActive(false);
            objItemIcon.SetActive(true);
            objOtherIcon.SetActive(false);
            this.giftItem.Set(param);
            break;
        case UserMission.RewardCategoryType.Other:
            objUnitIcon.SetActive(false);
            objItemIcon.SetActive(false);
            objOtherIcon.SetActive(true);
            this.giftOther.Set(param);
            break;
        case UserMission.RewardCategoryType.Recipe:
            objUnitIcon.SetActive(false);
            objItemIcon.SetActive(true);
            objOtherIcon.SetActive(false);
            this.giftItem.Set(param);
            break;
        }

        lblItemInfo.text = param.itemName + "×" + param.reward_item_count;
        // The displayed count is capped at the goal, e.g. value 12 with complete_value 10 shows
        // 10/10.
        int value = param.value > param.complete_value ? param.complete_value : param.value;
        lblCompleteValue.text = value + "/" + param.complete_value;
        // complete_progress is treated as a 0–1 fraction: 0.456 shows 45% and scales the gauge to
        // 0.456 of its width.
        lblPercentage.text = Mathf.FloorToInt(param.complete_progress * 100) + "%";
        Vector3 scale = gaugeFront.localScale;
        scale.x = param.complete_progress;
        gaugeFront.localScale = scale;

        // The inherited isShow flag is set only after the half-second wait.
        StartCoroutine(IE_Wait());
    }

    public void OnOkButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        // The sound plays on every press, including presses ignored by this guard.
        if (isBtn) return;

        isBtn = true;
        // Passes the stored mission, so MissionSceneState's handler receives the same object it
        // gave to Set.
        if (this.callback != null) this.callback(param);

        End();
    }

    private IEnumerator IE_Wait()
    {
        yield return new WaitForSeconds(0.5f);
        isBtn = false;
        isShow = true;
    }
}

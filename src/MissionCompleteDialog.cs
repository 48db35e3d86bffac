/*
 * Shows a mission-reward popup. Set fills the title, description and reward label, then turns on
 * one of three icon groups by reward category and hands the mission to the matching gift
 * component. Start scales the dialog up over 0.1 s. The OK button plays a sound, runs the callback
 * once, and flattens the dialog before destroying the whole object.
 */
using System;
using UnityEngine;

public class MissionCompleteDialog : MonoBehaviour
{
    public GameObject dialogObj;
    public UILabel lblTitle;
    public UILabel lblItemInfo;

    public GameObject objUnitIcon;
    public GameObject objItemIcon;
    public GameObject objOtherIcon;

    public MissionGiftUnit giftUnit;
    public MissionGiftItem giftItem;
    public MissionGiftOther giftOther;

    public UILabel lblMissionInfo;

    public System.Action callback;

    /// <summary>
    /// Latches after the first OK press, so the callback and the close animation run only once.
    /// </summary>
    private bool isBtn = false;

    private UserMission.Param param;

    void Start()
    {
        TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
        // Removes the finished TweenScale component from dialogObj once the open animation ends.
        EventDelegate.Set(ts.onFinished, () => { Destroy(ts); });
    }

    void Update()
    {

    }

    public void Set(UserMission.Param _param)
    {
        gameObject.SetActive(true);

        param = _param;

        lblTitle.text = param.title;

        lblMissionInfo.text = param.short_desc;
        // Acce, Item and Recipe all use the item icon group; a category not listed here leaves all
        // three icon objects as they were.
        switch (param.reward_category_type)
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

        // Shows the name, a multiplication sign and the count, e.g. itemName "Potion" with count 3
        // reads Potion×3.
        lblItemInfo.text = param.itemName + "×" + param.reward_item_count;
    }

    private void End()
    {
        // Scaling Y to 0 collapses the dialog vertically, and only after that tween finishes is
        // the dialog's root object destroyed.
        TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1, 0, 1));
        EventDelegate.Set(ts.onFinished, () => { Destroy(base.gameObject); });
    }

    public void OnOkButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("misison_get");
        // The sound plays on every press, including presses this guard then ignores.
        if (isBtn) return;

        isBtn = true;
        if (this.callback != null) this.callback();

        End();
    }
}

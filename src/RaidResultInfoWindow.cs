/*
 * Shows raid battle results: the points earned, the running point total, and the next point
 * reward. Show sets the starting label values and the next reward item with the points still
 * needed, or a Complete state when no next reward exists. It then starts IE_ViewAnim, which counts
 * both point labels up. isSkip controls the button. While it is false, a press calls Skip to jump
 * to the final values. Once it is true, a press closes the window and runs the callback. The
 * finished coroutine and Skip both set isSkip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class RaidResultInfoWindow : MonoBehaviour
{
  public BattleResultSceneState sceneState;
  public GameObject container;
  [Header("----- レイドポイント関連 -----")]
  public UILabel lblGetRaidPoint;
  public UILabel lblTotalRaidPoint;
  [Header("----- 次の報酬関連 -----")]
  public UILabel lblNextGetRaidPoint;
  public ArenaRewardListItem resultGetItem;
  public GameObject bonusItemObj;
  public GameObject completeObj;

  Action callback;

  RespRaidBattleResult raidResultData;
  bool isSkip;
  Coroutine viewAnimCoroutine;

  void Start()
  {

  }

  void Update()
  {

  }

  public void Show(RespRaidBattleResult _raidResult, Action _callback)
  {
    raidResultData = _raidResult;
    gameObject.SetActive(true);

    container.transform.localScale = new Vector3(1f, 0f, 1f);

    var ts = TweenScale.Begin(container, 0.1f, Vector3.one);
    EventDelegate.Set(ts.onFinished, () =>
    {
      Destroy(ts);
    });

    callback = _callback;
    // Earned points start at 0 and the total starts at before_point, so IE_ViewAnim can count both
    // up to their final values.
    lblGetRaidPoint.text = "0pt";
    lblTotalRaidPoint.text = _raidResult.before_point.ToString()+"pt";

    // The lookup uses the post-battle total, point, to find the next reward.
    var nextReward = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRaidPointReward(SingletonMonoBehaviour<GameDataManager>.Instance.selectQuest.event_id, _raidResult.point);
    if (nextReward != null)
    {
      resultGetItem.Set(nextReward.item_type, nextReward.item_id, nextReward.item_count, (_itemData) => {
        if (_itemData.item_type == (int)DataDefine.PresentItemType.PresentItem_Accessory) {
          var data = new AccessoryData();
          data.CreateAcceData(_itemData.item_id,1,new List<int>(),0,0);

          if(sceneState != null)
          {
            sceneState.OpenAcceInfo(data, () => {});
          }
        } else {
          DialogManager.Instance.OpenLibraryPopup((DataDefine.PresentItemType)_itemData.item_type, _itemData.item_id, () => {}, _itemData.item_count);
        }
      });

      // Example: the next reward needs 500 and point is 320, so the label shows 180pt.
      int nextPoint = nextReward.point - _raidResult.point;
      lblNextGetRaidPoint.text = nextPoint.ToString() + "pt";
    }
    else
    {
      // With no further reward, the bonus object is hidden, the complete marker is shown and the
      // label reads Complete.
      resultGetItem.gameObject.SetActive(true);
      bonusItemObj.SetActive(false);
      completeObj.SetActive(true);
      lblNextGetRaidPoint.text = "Complete";
    }

    viewAnimCoroutine = StartCoroutine(IE_ViewAnim());
  }

  void End()
  {
    var ts = TweenScale.Begin(container, 0.1f, new Vector3(1f, 0f, 1f));
    EventDelegate.Set(ts.onFinished, () =>
    {
      gameObject.SetActive(false);
    });
  }

  IEnumerator IE_ViewAnim()
  {
    yield return new WaitForSeconds(0.2f);

    // Each count takes 18 steps 0.02 s apart, about 0.36 s.
    int loopCnt = 18;

    float viewValue = 0f;

    // 獲得レイドPt
    int getRaidPoint = raidResultData.get_point;
    for (int i = 1; i <= loopCnt; i++)
    {
      // Example: get_point 100 gives 5.55 at step 1, shown as 5, and 100 at step 18. Flooring
      // keeps intermediate values from overshooting. The assignment after the loop then sets the
      // exact value.
      viewValue = (float)getRaidPoint / loopCnt * i;
      lblGetRaidPoint.text = Mathf.FloorToInt(viewValue).ToString() + "pt";
      yield return new WaitForSeconds(0.02f);
    }
    lblGetRaidPoint.text = getRaidPoint.ToString() + "pt";

    yield return new WaitForSeconds(0.2f);

    // 現在レイドPt
    viewValue = 0f;
    int raidPoint = raidResultData.get_point;
    for (int i = 1; i <= loopCnt; i++)
    {
      viewValue = (float)raidPoint / loopCnt * i;
      // The total is shown as before_point plus the earned points counted so far. After the loop
      // it is replaced with point.
      lblTotalRaidPoint.text = (raidResultData.before_point + Mathf.FloorToInt(viewValue)).ToString() + "pt";
      yield return new WaitForSeconds(0.02f);
    }
    lblTotalRaidPoint.text = raidResultData.point.ToString() + "pt";

    isSkip = true;
  }

  private void Skip()
  {
    if(viewAnimCoroutine != null)
    {
      // Stopping the coroutine first keeps it from overwriting the final values set below.
      StopCoroutine(viewAnimCoroutine);
      viewAnimCoroutine = null;
    }

    lblGetRaidPoint.text = raidResultData.get_point.ToString() + "pt";
    lblTotalRaidPoint.text = raidResultData.point.ToString() + "pt";

    isSkip = true;
  }

  public void OnClickBtn()
  {
    SoundManager.Instance.PlaySE("dialog_ok");

    // The first press during the count-up only skips the animation. A later press closes the
    // window.
    if(!isSkip)
    {
      Skip();
    }
    else
    {
      End();
      if (callback != null) callback();
    }
  }
}

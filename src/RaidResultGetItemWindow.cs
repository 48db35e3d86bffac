/*
 * Shows a reward popup with a point figure and one reward item. The container unfolds with a
 * vertical scale tween on show and folds away on close. Show keeps the callback and fills the
 * label and item. Tapping the item opens accessory details through sceneState for accessories, or
 * a library popup for other item types. OnClickBtn plays a sound, starts the closing tween and
 * runs the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class RaidResultGetItemWindow : MonoBehaviour
{
  public BattleResultSceneState sceneState;
  public GameObject container;
  public UILabel lblNextGetRaidPoint;
  public ArenaRewardListItem resultGetItem;

  Action callback;

  void Start()
  {

  }

  void Update()
  {

  }

  public void Show(RespRaidPointRewardItem _raidRewardItem, Action _callback)
  {
    gameObject.SetActive(true);

    // Y scale 0 collapses the container, so tweening to Vector3.one over 0.1 s unfolds it
    // vertically.
    container.transform.localScale = new Vector3(1f, 0f, 1f);

    var ts = TweenScale.Begin(container, 0.1f, Vector3.one);
    EventDelegate.Set(ts.onFinished, () =>
    {
      // Removes the tween component once it finishes, so it does not stay on the container.
      Destroy(ts);
    });

    callback = _callback;

    lblNextGetRaidPoint.text = _raidRewardItem.point.ToString() + "pt";

    resultGetItem.Set(_raidRewardItem.item_type, _raidRewardItem.item_id, _raidRewardItem.item_count, (_itemData) => {
      if (_itemData.item_type == (int)DataDefine.PresentItemType.PresentItem_Accessory) {
        var data = new AccessoryData();
        data.CreateAcceData(_itemData.item_id,1,new List<int>(),0,0);

        // With no sceneState assigned, tapping an accessory does nothing.
        if(sceneState != null)
        {
          sceneState.OpenAcceInfo(data, () => {});
        }
      } else {
        DialogManager.Instance.OpenLibraryPopup((DataDefine.PresentItemType)_itemData.item_type, _itemData.item_id, () => {}, _itemData.item_count);
      }
    });
  }

  void End()
  {
    var ts = TweenScale.Begin(container, 0.1f, new Vector3(1f, 0f, 1f));
    EventDelegate.Set(ts.onFinished, () =>
    {
      gameObject.SetActive(false);
    });
  }

  public void OnClickBtn()
  {
    SoundManager.Instance.PlaySE("dialog_ok");

    End();
    // The callback runs right after End starts the close tween, so it fires while the window is
    // still folding away.
    if (callback != null)
    {
      callback();
    }
  }
}

/*
 * Lists one button for each destination id in the given map, labelled from master data, or blank
 * if the row is missing. A tap stores the chosen id in `GameDataManager`, hides the window and
 * passes that destination's progress rows to the callback. `ViewWindow` shows the window again.
 * Closing runs `closeCallback` and destroys the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 行先選択: one button for each destination of a dungeon; the chosen destination's progress
/// rows go to the callback and the window waits hidden (ViewWindow shows it again).
/// </summary>
public class DestinationWindow : MonoBehaviour
{
	public GameObject rowOrigin;
	public UIGrid grid;
	public Action closeCallback;

	public void Set(Dictionary<int, List<MasterEventProgress.Param>> _list, Action<List<MasterEventProgress.Param>> _callback)
	{
		foreach (KeyValuePair<int, List<MasterEventProgress.Param>> pair in _list) {
			int destinationId = pair.Key;
			// Copied into locals each pass so that every button's closure keeps its own id and
			// rows.
			List<MasterEventProgress.Param> progress = pair.Value;
			GameObject row = Instantiate(rowOrigin, Vector3.zero, Quaternion.identity) as GameObject;
			row.name = "destination" + destinationId;
			row.transform.SetParent(grid.transform, false);
			row.SetActive(true);
			MasterDestination.Param data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDestination(destinationId);
			row.GetComponentInChildren<UILabel>().text = (data != null) ? data.destination_name : string.Empty;
			UIButton btn = row.GetComponent<UIButton>();
			// Rows without a `UIButton` get one, so every row is tappable.
			if (btn == null) { btn = row.AddComponent<UIButton>(); }
			EventDelegate.Set(btn.onClick, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
				SingletonMonoBehaviour<GameDataManager>.Instance.selectDestinationId = destinationId;
				// The window is hidden, not destroyed, so the callback's caller can bring it back
				// with `ViewWindow`.
				gameObject.SetActive(false);
				if (_callback != null) { _callback(progress); }
			});
		}
		grid.repositionNow = true;
	}

	/// <summary>
	/// 再表示
	/// </summary>
	public void ViewWindow()
	{
		gameObject.SetActive(true);
	}

	public void OnCloseButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		if (closeCallback != null) { closeCallback(); }
		// The callback runs before `Destroy`, while the window still exists.
		Destroy(gameObject);
	}
}

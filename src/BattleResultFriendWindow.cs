/*
 * Fills friend groups with details of friends from the battle and runs the given callback when OK
 * is pressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResultFriendWindow : MonoBehaviour
{
	public List<BtlResultFriendGroup> friendGroup;

	System.Action callback;

	List<FriendData> friends;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Shows the single battle friend in the first group; needs at least three groups, and hides
	/// the second and third.
	/// </summary>
	public void Set(UIAtlas _atlas, System.Action _callback)
	{
		callback = _callback;

		friendGroup[0].Set(GameDataManager.Instance.battleFriendDetail, _atlas);

		friendGroup[1].gameObject.SetActive(false);
		friendGroup[2].gameObject.SetActive(false);
	}

	public void SetMulti(List<FriendDetailData> _list,UIAtlas _atlas, System.Action _callback)
	{
		callback = _callback;

		int index = 0;

		// Fills one group per entry, in order. A list longer than friendGroup throws, and the loop
		// below hides every group past the last entry.
		foreach (FriendDetailData data in _list)
		{
			friendGroup[index].Set(data, _atlas);
			index++;
		}

		for (int i = index; i < friendGroup.Count ; i++)
		{
			friendGroup[i].gameObject.SetActive(false);

		}
	}
	public void OnOkButton()
	{
		SoundManager.Instance.PlaySE("dialog_ok");

		if (callback != null)
		{
			callback();
		}
	}
}

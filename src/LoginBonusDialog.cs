using System;
using UnityEngine;

/// <summary>
/// ログインボーナス: the bonus sheet (background and atlas from the login bonus bundles) with a
/// mark on every box already taken and the next box lit; closing runs callback.
/// </summary>
public class LoginBonusDialog : MonoBehaviour
{
	public UITexture texBg;
	/// <summary>
	/// ボックス (box n is boxes[n - 1])
	/// </summary>
	public UISprite[] boxes;
	public GameObject[] gotMarks;

	public Action callback;
	Action endCallback;

	/// <summary>
	/// _isView: opened to look at (from the menu); _endCallback runs after callback when it closes
	/// </summary>
	public void Set(UIAtlas _atlas, Texture _bg, LoginBonusStatus _status, bool _isView, Action _endCallback)
	{
		texBg.mainTexture = _bg;
		endCallback = _endCallback;
		for (int i = 0; i < boxes.Length; i++) {
			int no = i + 1;
			boxes[i].atlas = _atlas;
			boxes[i].color = (_status != null && no == _status.next_box_no) ? Color.white : Color.gray;
			if (i < gotMarks.Length) { gotMarks[i].SetActive(_status != null && _status.box_no.Contains(no)); }
		}
	}

	public void OnCloseButton()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_back");
		if (callback != null) { callback(); }
		if (endCallback != null) { endCallback(); }
		Destroy(gameObject);
	}
}

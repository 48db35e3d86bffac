/*
 * Shows a count badge that is hidden for zero or negative counts; counts above 99 display as 99+.
 */
using UnityEngine;

public class BadgeView : MonoBehaviour
{
	public UILabel lblValue;

	void Start ()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// バッチ数設定.
	/// 0で非表示.
	/// </summary>
	/// <param name="badgeCnt">Badge cnt.</param>
	public void Set(int badgeCnt)
	{
		this.gameObject.SetActive(badgeCnt > 0);

		string badgeStr = badgeCnt.ToString();
		// For example, 150 shows 99+ and 42 shows 42.
		if (badgeCnt > 99)
		{
			badgeStr = "99+";
		}
		lblValue.text = badgeStr;
	}
}

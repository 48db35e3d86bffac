using UnityEngine;

/// <summary>
/// ボタンの番号: the number a button hands to its handler (e.g. which filter flag or level).
/// </summary>
public class BtnLevelInfo : MonoBehaviour
{
	public int levelNo;
}

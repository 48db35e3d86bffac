using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 入力文字の確認と共通メッセージ
/// </summary>
public static class GameUtility
{
	public static string invalidMes = "使用できない文字が含まれています。";
	public static string voidMes = "文字が入力されていません。";
	public static string voidNickNameMes = "ニックネームを入力してください。";

	/// <summary> Emoji and other pictographs (surrogate pairs, dingbats and symbol blocks). </summary>
	public static bool RegularIsEmoticons(string _str)
	{
		return Regex.IsMatch(_str ?? string.Empty, "[\uD800-\uDFFF\u2600-\u27BF\u2B00-\u2BFF\uFE0F]");
	}

	/// <summary> Markup the labels would read: &lt;tag&gt; or [bbcode] such as [ff0000] and [b]. </summary>
	public static bool RegularIsTags(string _str)
	{
		return Regex.IsMatch(_str ?? string.Empty, @"<[^<>]*>|\[[^\[\]]*\]");
	}

	/// <summary> Only blanks, full-width spaces included. </summary>
	public static bool IsNullOrWhiteSpace(string _str)
	{
		return string.IsNullOrEmpty(_str) || Regex.IsMatch(_str, @"^[\s\u3000]+$");
	}

	public static bool RegularIsNumbers(string _str)
	{
		return Regex.IsMatch(_str ?? string.Empty, "^[0-9]+$");
	}

	/// <summary> Half-width letters and digits only. </summary>
	public static bool RegularIsEnCharacters(string _str)
	{
		return Regex.IsMatch(_str ?? string.Empty, "^[A-Za-z0-9]+$");
	}

	/// <summary> Text colour of a toggle button: white when on, grey when off. </summary>
	public static Color GetBtnStringColor(bool _isOn)
	{
		return _isOn ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}

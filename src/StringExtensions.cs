/*
 * String conversions between UTF-16 text, escaped code points and the half-width or full-width
 * forms of ASCII.
 */
using System;
using System.Text;

public static class StringExtensions
{
	/// <summary>
	/// Re-encodes the text as UTF-32 bytes and decodes them back into a string of the same
	/// characters.
	/// </summary>
	public static string ToShiftJis(this string unicodeStrings)
	{
		Encoding uEncode = Encoding.Unicode;
		byte[] bytes = uEncode.GetBytes(unicodeStrings);
		Encoding utf32 = Encoding.UTF32;
		byte[] utf32Bytes = Encoding.Convert(uEncode, utf32, bytes);
		char[] utf32Chars = new char[utf32.GetCharCount(utf32Bytes, 0, utf32Bytes.Length)];
		utf32.GetChars(utf32Bytes, 0, utf32Bytes.Length, utf32Chars, 0);
		return new string(utf32Chars);
	}

	public static string ToUnicode(this string strings)
	{
		StringBuilder sb = new StringBuilder();
		int num = 4;
		byte[] utf16Bytes = Encoding.Unicode.GetBytes(strings);
		byte[] utf32Bytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF32, utf16Bytes);
		for (int i = 0; i < utf32Bytes.Length / num; i++)
		{
			sb.AppendFormat("\\u{0:x4}", BitConverter.ToUInt32(utf32Bytes, i * num));
		}
		return sb.ToString();
	}

	public static string ToUnUnicode(this string unicodeStrings)
	{
		string resultString = string.Empty;
		string[] mozis = unicodeStrings.Split(new string[1] { "\\u" }, StringSplitOptions.None);
		char[] chs = new char[mozis.Length - 1];
		for (int i = 0; i < chs.Length; i++)
		{
			string st = mozis[i + 1];
			int code = Convert.ToInt32(st, 16);
			string du = code > 0xFFFF ? char.ConvertFromUtf32(code) : Convert.ToChar(code).ToString();
			resultString = resultString + du;
		}
		return resultString;
	}

	/// <summary>
	/// Space maps to U+3000 and '!'..'~' shift by 0xFEE0, so 'A' (0x41) becomes U+FF21; ToHalfWidth
	/// reverses this, and empty input returns null.
	/// </summary>
	public static string ToFullWidth(this string halfWidthStr)
	{
		char[] work = halfWidthStr.ToCharArray();
		string result = null;
		for (int i = 0; i < work.Length; i++)
		{
			result = result + (work[i] == ' ' ? '\u3000' : (work[i] >= '!' && work[i] <= '~') ? (char)(work[i] + 65248) : work[i]);
		}
		return result;
	}

	public static string ToHalfWidth(this string fullWidthStr)
	{
		char[] work = fullWidthStr.ToCharArray();
		string result = null;
		for (int i = 0; i < work.Length; i++)
		{
			result = result + (work[i] == '\u3000' ? ' ' : (work[i] >= '\uFF01' && work[i] <= '\uFF5E') ? (char)(work[i] - 65248) : work[i]);
		}
		return result;
	}
}

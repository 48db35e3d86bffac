/*
 * Renders one log entry in a scroll-list cell as a colored NGUI label. UpdateData accepts only
 * DebugLogListData and passes it to Set. Set rewrites the Unity rich-text color tags in the
 * message into NGUI color codes, then wraps the whole message in a color chosen by log type.
 */
using System;
using UnityEngine;

public class NKDebugLogItem : FreeScrollViewCell
{
	public UILabel label;

	private DebugLogListData listData;

	private readonly string colorTagBlue = "<color=blue>";

	private readonly string colorTagCyan = "<color=cyan>";

	private readonly string colorTagRed = "<color=red>";

	private readonly string colorTagMagenta = "<color=magenta>";

	private readonly string colorTagYellow = "<color=yellow>";

	private readonly string colorTagLime = "<color=lime>";

	private readonly string colorEndTag = "</color>";

	private readonly string codeBlue = "[0000FF]";

	private readonly string codeCyan = "[00FFFF]";

	private readonly string codeRed = "[FF0000]";

	private readonly string codeMagenta = "[FF00FF]";

	private readonly string codeYellow = "[FFFF00]";

	private readonly string codeLime = "[00FF00]";

	private readonly string codeEnd = "[-]";

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Any other cell data, or null, leaves the label unchanged.
	/// </summary>
	public override void UpdateData(FreeCellData CellData)
	{
		DebugLogListData data = CellData as DebugLogListData;
		if (data == null)
		{
			return;
		}
		Set(data);
	}

	private void Set(DebugLogListData _data)
	{
		// The conversion writes back into the shared data object, so the entry keeps the NGUI
		// codes and a later call finds no tags left to replace; a null condition throws at the
		// first Contains.
		listData = _data;
		// Only these exact lowercase tags match: for example "<color=red>Hit</color>" becomes
		// "[FF0000]Hit[-]", while "<color=#ff0000>" stays as it is.
		if (listData.condition.Contains(colorTagBlue))
		{
			listData.condition = listData.condition.Replace(colorTagBlue, codeBlue);
		}
		if (listData.condition.Contains(colorTagCyan))
		{
			listData.condition = listData.condition.Replace(colorTagCyan, codeCyan);
		}
		if (listData.condition.Contains(colorTagRed))
		{
			listData.condition = listData.condition.Replace(colorTagRed, codeRed);
		}
		if (listData.condition.Contains(colorTagMagenta))
		{
			listData.condition = listData.condition.Replace(colorTagMagenta, codeMagenta);
		}
		if (listData.condition.Contains(colorTagYellow))
		{
			listData.condition = listData.condition.Replace(colorTagYellow, codeYellow);
		}
		if (listData.condition.Contains(colorTagLime))
		{
			listData.condition = listData.condition.Replace(colorTagLime, codeLime);
		}
		if (listData.condition.Contains(colorEndTag))
		{
			listData.condition = listData.condition.Replace(colorEndTag, codeEnd);
		}
		string colorTag = string.Empty;
		string colorEnd = string.Empty;
		// Errors and exceptions are red, warnings yellow, and all other types use the eight-digit
		// white code; the closing "[-]" ends this outer color.
		if (listData.type == LogType.Error || listData.type == LogType.Exception)
		{
			colorTag = codeRed;
		}
		else if (listData.type == LogType.Warning)
		{
			colorTag = codeYellow;
		}
		else
		{
			colorTag = "[FFFFFFFF]";
		}
		colorEnd = codeEnd;
		label.text = colorTag + listData.condition + colorEnd;
	}
}

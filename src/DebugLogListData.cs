/*
 * One log entry for a list cell: message, stack trace, log type and index.
 */
using System;
using UnityEngine;

public class DebugLogListData : FreeCellData
{
	public int _index;

	public string condition;

	public string stackTrace;

	public LogType type;

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}
}

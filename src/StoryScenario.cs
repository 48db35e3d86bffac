/*
 * Command rows of a scenario. For a message, the log and bubble take arg1 as the speaker, or arg2
 * when arg1 is "ShowText", and take text as the line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//シナリオ　コマンド列
public class StoryScenario : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public string command;
		public string arg1;
		public string arg2;
		public string arg3;
		public string arg4;
		public string arg5;
		public string arg6;
		public string text;
		public string voice;
	}
}

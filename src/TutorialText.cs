/*
 * Asset holding a list of tutorial lines, each with a progress id, text, character image name and
 * voice cue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialText : ScriptableObject
{
	public List<Param> param = new List<Param>();
	
	[Serializable]
	public class Param
	{
		public int			progress_id;		// 演出/再生id
		public string		text;				// テキスト
		public string		char_pattern;		// キャラの画像ファイル名
		public string		voice;				// サウンドキューのファイル名
	}
}

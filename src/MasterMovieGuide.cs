/*
 * ScriptableObject asset that lists movie rows, each with a progress_id, display name, file name
 * and integer rotation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ムービー図鑑マスター
public class MasterMovieGuide : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int progress_id;
		public string movie_name;
		public string movie_file_name;
		public int movie_rotation;
	}
}

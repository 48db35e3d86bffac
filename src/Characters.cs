/*
 * Looks up character entries in a list, either by scanning for a matching id or by position.
 */
using System.Collections.Generic;

public class Characters
{
	public List<CharacterData> list;

	/// <summary>
	/// IDよりキャラクターデータを取得する
	/// </summary>
	public CharacterData GetData(int _id)
	{
		foreach (var data in this.list)
		{
			if (data.id == _id)
			{
				return data;
			}
		}
		// Null means no entry had the id; GetIndexData throws instead when the index is out of
		// range.
		return null;
	}

	/// <summary>
	/// インデックスよりキャラクターデータを取得する
	/// </summary>
	public CharacterData GetIndexData(int _index)
	{
		return this.list[_index];
	}
}

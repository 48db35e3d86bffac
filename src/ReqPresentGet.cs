using System.Collections.Generic;

/// <summary>
/// present/get: the presents to receive, by their place in the list the server answers (one row's, or
/// every one not yet received).
/// </summary>
[System.Serializable]
public class ReqPresentGet
{
	public uint user_id;
	public List<int> indexes;
}

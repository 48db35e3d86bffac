/*
 * Serializable request of user id and info ids; response holds status.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ReqInfoRead
{
	public uint user_id;
	public List<int> info_ids;
}


public class ResInfoRead
{
	public int status;
}

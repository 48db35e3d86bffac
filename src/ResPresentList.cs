using System.Collections.Generic;

/// <summary>
/// Answer of present/list and present/get: every present of the player, received ones too (getFlag 1),
/// in the server's order. The count of those not yet received comes as notification_num_of_present,
/// which NetworkManager applies from any answer.
/// </summary>
[System.Serializable]
public class ResPresentList
{
	public int status;
	public List<PresentData> presents;
}

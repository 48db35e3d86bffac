/*
 * Response holding a status code and the list as one string.
 */
using UnityEngine;

public class ResInfoList
{
	public int status;
	public string list;
}

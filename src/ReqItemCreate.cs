/*
 * Holds a user id and a list of recipe id and count pairs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReqItemCreate
{
	public string user_id ;
	public List<ReqCreateRecipe> items ; 
}
[System.Serializable]
public class ReqCreateRecipe
{
	public int recipe_id ;
	public int count ;
}

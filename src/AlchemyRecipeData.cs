using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 錬金情報: recipe holds the ids of the recipes the user has learned, separated by ','
/// ("[...]" allowed).
/// </summary>
public class AlchemyRecipeData
{
	public List<int> recipeIds = new List<int>();

	public void Construct(string _ids)
	{
		recipeIds = (_ids ?? string.Empty).Trim('[', ']').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
	}
}

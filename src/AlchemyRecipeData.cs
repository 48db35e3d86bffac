using System.Collections.Generic;
using LitJson;

/// <summary>
/// 錬金情報: recipe is a JSON array of the recipe ids the user has learned.
/// </summary>
public class AlchemyRecipeData
{
	public List<int> recipeIds = new List<int>();

	public void Construct(string _json)
	{
		recipeIds = string.IsNullOrEmpty(_json) ? new List<int>() : JsonMapper.ToObject<List<int>>(_json);
	}
}

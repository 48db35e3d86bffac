/*
 * ScriptableObject asset that lists rows giving a recipe_id one material item type, item id and
 * count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//調合レシピ素材マスター
public class MasterPreparationRecipeItem : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int id;
		public int recipe_id;
		public int material_item_type;
		public int material_item_id;
		public int count;
	}
}

/*
 * Shows one skill guide entry as a reusable scroll-list cell, reading its icon and star count from
 * active-skill or passive-ability master data. UpdateData skips a cell that already holds the same
 * data object and passes no callback, so when the cell is used in the grid only the inherited
 * m_callback fires on tap.
 */
using UnityEngine;

public class LibrarySkillListItem : FreeScrollViewCell
{
	public UILabel lblNo;
	public UISprite imgSkill;

	public GameObject skillGroup;
	public GameObject lockGroup;

	public UIGrid rankGrid;
	public GameObject[] imgRankStars;

	public LibraryUnitListData listData;

	System.Action<GuideData> callback;

	int is_taking;
	
	GuideData data;

	public UIButton mainButton;
	// Use this for initialization
	void Start ()
	{
	
	}

	public override void UpdateData(FreeCellData CellData)
	{
		var _data = CellData as LibraryUnitListData;
		
		if(_data == null)
		{
			return;
		}
		
		if(listData == _data)
		{
			return;
		}
		
		listData = _data;
		
		Set (_data.guideData, null);
	}


	public void Set(GuideData _data, System.Action<GuideData> _callback)
	{
		data = _data;

		is_taking = _data.is_taking;

		callback = _callback;

		// Only -1 locks the cell; unlike the monster cell, is_taking 0 is shown normally and can
		// be tapped. data and callback are stored before this return.
		if(is_taking == -1)
		{
			skillGroup.SetActive(false);
			lockGroup.SetActive(true);
			return;
		}
		
		skillGroup.SetActive(true);
		lockGroup.SetActive(false);



		// An unknown item type or a missing master record leaves an empty sprite name and zero
		// stars.
		int rank = 0;
		string iconName = string.Empty;
		switch(_data.item_type)
		{
		case (int)GuideData.ItemType.ActiveSkill:
			var skill_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetSkill(_data.item_id);
			if(skill_data != null)
			{
				iconName = skill_data.icon_id.ToString("D2");
				rank = skill_data.skill_level;
			}
			break;
		case (int)GuideData.ItemType.PassiveSkill:
			var pa_data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetPassiveAbility(_data.item_id);
			if(pa_data != null)
			{
				iconName = pa_data.icon_id.ToString("D2");
				rank = pa_data.rarity;
			}
			break;
		}

		lblNo.text = "No." + _data.no.ToString().PadLeft(3,'0');

		imgSkill.atlas = SingletonMonoBehaviour<GameDataManager>.Instance.skillListAtlas;
		imgSkill.spriteName = iconName;

		foreach(GameObject star in imgRankStars)
		{
			star.SetActive(false);
		}
		
		// rank must not exceed imgRankStars.Length.
		for(int i = 0; i < rank; ++i)
		{
			GameObject star = imgRankStars[i];
			star.SetActive(true);
		}
		rankGrid.repositionNow = true;
	}

	public void OnButton()
	{
		if(is_taking == -1)
		{
			return;
		}

		if(m_callback != null)
		{
			m_callback(listData);
		}

		if (callback != null) 
		{
			callback (data);
		}
	}
}

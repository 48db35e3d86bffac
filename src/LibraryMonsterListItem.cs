/*
 * Shows one monster guide entry as a reusable scroll-list cell: number, face icon, element and
 * rarity stars. When is_taking is -1 the cell shows a lock group instead; when it is 0, a mask
 * covers the entry. Taps go through only when is_taking is 1, first to the inherited m_callback
 * and then to the optional unit callback.
 */
using UnityEngine;

public class LibraryMonsterListItem : FreeScrollViewCell
{
	public UILabel lblNo;
	public UISprite imgFase;
	public UISprite imgType;

	public GameObject unitGroup;
	public GameObject lockGroup;

	public UIGrid rankGrid;
	public GameObject[] imgRankStars;

	public GameObject imgMask;

	public LibraryUnitListData listData;

	MasterUnit.Param data;

	System.Action<MasterUnit.Param> callback;

	int is_taking = 0;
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
		
		// Cells are reused while scrolling. If the cell already holds the same data object
		// (compared by reference), the rebuild is skipped.
		if(listData == _data)
		{
			return;
		}
		
		listData = _data;
		
		Set (_data.guideData, SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas, null);
	}


	

	public void Set(GuideData _data, UIAtlas _atlas, System.Action<MasterUnit.Param> _callback)
	{
		is_taking = _data.is_taking;
		// -1 shows only the lock group and returns before data and callback are updated; OnButton
		// ignores such cells.
		if (is_taking == -1) {
			lockGroup.SetActive (true);
			unitGroup.SetActive (false);
			return;
		} else {
			lockGroup.SetActive (false);
			unitGroup.SetActive (true);
		}

		data = SingletonMonoBehaviour<MasterDataManager>.Instance.GetUnit (_data.item_id);

		lblNo.text = "No." + _data.no.ToString ().PadLeft (3, '0');
		imgFase.atlas = _atlas;
		imgFase.spriteName = data.unit_id.ToString ();
		imgType.spriteName = "element_" + data.elements;
		foreach (GameObject star in imgRankStars) {
			star.SetActive (false);
		}
		for (int i = 0; i < data.rarity; ++i) {
			GameObject star = imgRankStars [i];
			star.SetActive (true);
		}
		rankGrid.repositionNow = true;

		if (is_taking == 0) {
			imgMask.SetActive (true);
		} else {
			imgMask.SetActive (false);
		}

		callback = _callback;
	}

	public void OnButton()
	{
		if (is_taking != 1) {
			return;
		}

		if(m_callback != null)
		{
			m_callback(listData);
		}

		if( callback != null)
		{
			callback(data);
		}
	}
}

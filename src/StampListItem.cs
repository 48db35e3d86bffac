/*
 * Draws one stamp message in the chat grid, using the own-player layout or the other-player layout
 * depending on isOwn.
 */
using UnityEngine;

public class StampListItem : FreeScrollViewCell {

	public GameObject ownGroup;
	public UISprite imgStamp;
	public UISprite imgUserUnit;
	public UILabel lblTime;
	public UILabel lblUserNum;

	public GameObject otherGroup;
	public UISprite otherImgStamp;
	public UISprite otherImgUserUnit;
	public UILabel otherLblTime;
	public UILabel otherLblUserNum;

	// Use this for initialization
	void Start () {
		// Both unit images use the shared unit list atlas, because unitId is used as a sprite name
		// within it.
		imgUserUnit.atlas = 
			SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
		otherImgUserUnit.atlas = 
			SingletonMonoBehaviour<GameDataManager>.Instance.unitListAtlas;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void UpdateData(FreeCellData CellData){
		StampListData ss = CellData as StampListData;
		if (ss == null) {
			return;
		}

		// Exactly one of the two groups is active after each update, and only that group's widgets
		// are filled.
		if (ss.isOwn) {
			ownGroup.SetActive(true);
			otherGroup.SetActive(false);
			OwnSet(ss);
		} else {
			otherGroup.SetActive(true);
			ownGroup.SetActive(false);
			OtherSet(ss);
		}

	}
	public void OwnSet(StampListData _data) {
		imgStamp.spriteName = _data.stampName;
		imgUserUnit.spriteName = _data.unitId;
		lblUserNum.text = _data.num;
		// The label is the minute count followed by the Japanese suffix for "minutes ago", so 3
		// becomes 3分前.
		lblTime.text = _data.time_m+"分前";
	}
	public void OtherSet(StampListData _data) {
		otherImgStamp.spriteName = _data.stampName;
		otherImgUserUnit.spriteName = _data.unitId;
		otherLblUserNum.text = _data.num;
		otherLblTime.text = _data.time_m+"分前";
	}
}

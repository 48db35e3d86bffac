/*
 * Scroll list cell for an info entry; it renders InfoData and reports its list data when pressed.
 */
using UnityEngine;

public class InformationListItem : FreeScrollViewCell
{
	public string url;
    public UILabel lblTitle;
	public UILabel lblTime;

	public UISprite imgInfoType;

	public GameObject imgNew;
	public GameObject imgRead;

    System.Action<InfoData> callback;
    InfoData infoData;
	InfoListData infoListData;

	string[] info_icon_names = {"icon_event", "icon_news", "icon_apologize", "icon_important", "icon_update"};
    void Start()
    {
    }

    void Update()
    {
    }

    public override void UpdateData(FreeCellData CellData)
    {
		// Cell data that is not InfoListData is ignored and leaves the cell unchanged.
		InfoListData data = CellData as InfoListData;
		if (data == null)
            return;

		infoListData = data;
		Set (data.infoData);
    }

	public void Set(InfoData _info)
    {
        infoData = _info;
        lblTitle.text = _info.title;
		lblTime.text=	SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime(_info.open_at).ToString("yyyy.MM.dd");

		imgNew.SetActive (!_info.isRead);
		// Both marks follow the same unread flag.
		imgRead.SetActive (!_info.isRead);
		imgInfoType.spriteName = info_icon_names [_info.type];
        url = _info.url;
    }

    public void OnButton()
    {
        Debug.Log("OnButton");
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
        if (m_callback != null)
		{
			// Passes the wrapping list data, not the bare InfoData, to the callback.
			m_callback(infoListData);
		}
    }
}

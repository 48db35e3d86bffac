/*
 * Wraps info data for a free scroll list and shows one info entry's title, date, unread mark and
 * type icon.
 */
using UnityEngine;

public class InfoListData : FreeCellData
{
    public int _index;
    public int Index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }

	public InfoData infoData;


	public InfoListData(InfoData data)
	{
		infoData = data;
	}
}

public class InfomationWebViewDialog : MonoBehaviour
{
	public UILabel lblTitle;
	public UILabel lblTime;

	public UISprite imgInfoIcon;
	public GameObject imgNewIcon;

	InfoData infoData;

	string[] info_icon_names = {"icon_event", "icon_news", "icon_apologize", "icon_important", "icon_update"};

	void Start()
	{
	}

	void Update()
	{
	}


	public void Set(InfoData _data)
	{
		infoData = _data;

        lblTitle.text = infoData.title;
		// open_at is treated as Unix time and shown as year.month.day.
		lblTime.text=	SingletonMonoBehaviour<GameTimeManager>.Instance.UnixTimeToDateTime(infoData.open_at).ToString("yyyy.MM.dd");

		imgNewIcon.SetActive (!infoData.isRead);
		// type indexes the five names, so 0 gives icon_event.
		imgInfoIcon.spriteName = info_icon_names[infoData.type];
	}
}

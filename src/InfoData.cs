/// <summary>
/// Plain data record for one notice: title, priorities, open and close times, read flag and banner
/// link.
/// </summary>
public class InfoData
{
	public int uniqueId;
	public int type;
	public string title;	//タイトル
	public int priorityGroup;
	public int priority;
	public long open_at;
	public long close_at;
	public long event_open_at;
	public long event_close_at;
	public bool isRead;		//開封されたか
	
	//バナーのリンク先情報
	public int banner_group_id;
	public int banner_id;
	public string url;
}

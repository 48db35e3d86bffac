/*
 * Parses the ranking around the player from the arena result and shows it in a scrolling list.
 * ArenaResultRankingData splits the packed string into user records. One frame after Set, the page
 * builds list rows from them, scrolls so the player's row is in view, and keeps the rows' marks at
 * a shared alpha on every frame. When the first page ends, SetTween slides the player's row in
 * before the touch area lets OnNextButton run the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaResultRankingData
{
	public List<ArenaRankingUserData> rankings;

	/// <summary>
	/// Records are separated by tabs and fields by the \x01 character, with eight fields in a fixed
	/// order. Null or empty input leaves an empty list, and any record with fewer than eight fields
	/// throws, including an empty record from a trailing tab.
	/// </summary>
	public void Construct(string _ranking)
	{
		Debug.Log("_ranking : " + _ranking);

		rankings = new List<ArenaRankingUserData>();

		if (_ranking == null || _ranking == string.Empty)
		{ return; }
		string[] userData = _ranking.Split('\t');

		foreach (string info in userData)
		{
			string[] data = info.Split('\x01');
			ArenaRankingUserData setData = new ArenaRankingUserData();
			setData.userId = data[0];
			setData.rank = data[1];
			setData.nickName = data[2];
			setData.userLv = data[3];
			setData.mainUnitId = data[4];
			setData.unitRarity = data[5];
			setData.arenaPoint = data[6];
			setData.arenaClass = data[7];

			rankings.Add(setData);
		}

	}

}

public class BattleResultArenaRankingPage : MonoBehaviour
{
    private GameDataManager gdm;
    private RespBattleResultArena resultArenaData;
    private ArenaResultRankingData myAroundRankingData;
    public ScrollSoundTrig soundTrig;
    private System.Action callback;
    List<UISprite> topRankMarks = new List<UISprite>();

    [Header("----- ListGroup -----")]
	public GameObject topRankingGroup;
	public FreeScrollView topRankingView;

    [Header("----- List Item -----")]
	public FreeScrollGrid topGrid;

    UIAtlas atlas;

	public UISprite synchroAnimBase;

	List<UISprite> synchroMarkTarget = new List<UISprite>();

	public GameObject touchScreen;


	List<RankingListData> listDataList;

    int targetIndex;

    void Start()
    {
		soundTrig.enabled = false;
    }

    void Update()
    {
		SynchroMarks();
	}

	/// <summary>
	/// Copies the alpha of synchroAnimBase to every collected mark each frame, so all marks change
	/// together.
	/// </summary>
	private void SynchroMarks()
	{
		if (synchroMarkTarget != null && synchroMarkTarget.Count != 0)
		{
			foreach (UISprite tweenMark in synchroMarkTarget)
			{
				tweenMark.alpha = synchroAnimBase.alpha;
			}
		}
	}

	public void Set(System.Action _callback)
	{
		gdm = GameDataManager.Instance;
		resultArenaData = gdm.btlResultArena;
		callback = _callback;

	    InitNormalType();
    }

    private void InitNormalType()
	{
        StartCoroutine(IE_CreateList());
    }

    /// <summary>
    /// Waits a frame before building rows. The second wait, after UpdateAllCellData, lets the cell
    /// update take effect before the scroll position is reset.
    /// </summary>
    private IEnumerator IE_CreateList()
    {
        yield return null;

        myAroundRankingData = new ArenaResultRankingData();
        myAroundRankingData.Construct(resultArenaData.my_around_ranking);

		listDataList = new List<RankingListData>();

        // Construct always creates the list, so this check holds even for an empty ranking.
        if (myAroundRankingData.rankings != null)
        {
	        Debug.Log("myAroundRankingData.rankings" + myAroundRankingData.rankings.Count);

			listDataList = new List<RankingListData>();

			foreach (ArenaRankingUserData data in myAroundRankingData.rankings)
			{
				RankingListData listData = new RankingListData(data);
				listDataList.Add(listData);
			}
			topGrid.InitData(null);
			
			topGrid.ClearItem(false);
			
            foreach (RankingListData listData in listDataList)
            {
                topGrid.AddItem(listData, false);
            }
            topGrid.UpdateAllCellData();
            yield return null;
            topGrid.m_ReuseScrollView.ResetPosition();
            int index = 0;
			Debug.Log("listDataList" + listDataList.Count);
			foreach (RankingListData listData in listDataList)
            {

				// Rows without a recieveItem add no mark.
				if(listData.recieveItem != null)
				{
					topRankMarks.Add(listData.recieveItem.tweenMark);
				}

				Debug.Log("scroll index " + listData.Index);
                Debug.Log("inner index " + index);
                // The player's row becomes targetIndex; if no row matches, targetIndex stays 0.
                if (listData.ranking.userId == gdm.UserId)
                {
                    Debug.Log("gdm.UserId Hit");
                    targetIndex = index;
                    CenterOn(targetIndex);
                }
                index++;
            }
        }

		// Assigned last, so SynchroMarks starts only once all marks are collected.
		synchroMarkTarget = topRankMarks;
    }

	/// <summary>
	/// If the player's row is out of range or has no item, the touch area opens at once. Otherwise
	/// the row is hidden, then after 0.5 seconds it is placed 600 units to the right and slid to x
	/// 0 in 0.3 seconds with scrolling off. The finish handler plays a sound, restores scrolling,
	/// opens the touch area and removes the tween.
	/// </summary>
	public IEnumerator SetTween()
    {
        Debug.Log("SetTween");
		
        if (targetIndex >= listDataList.Count || listDataList[targetIndex].recieveItem == null)
        {
            touchScreen.SetActive(true);
            soundTrig.enabled = true;
            yield break;
        }
        GameObject obj = listDataList[targetIndex].recieveItem.gameObject;
        obj.SetActive(false);

		yield return new WaitForSeconds(0.5f);

		topRankingView.enabled = false;

        Vector3 pos = obj.transform.localPosition;
        obj.transform.localPosition = new Vector3(pos.x+600, pos.y, pos.z);
        obj.SetActive(true);

        float slideTime = 0.3f;
        TweenPosition tp = TweenPosition.Begin(obj, slideTime, new Vector3(0f, pos.y, pos.z));
		EventDelegate.Set(tp.onFinished, ()=>{

			SoundManager.Instance.PlayBtlSe("attack08_01");

			topRankingView.enabled = true;
			touchScreen.SetActive(true);

			Destroy(tp);


        });

		soundTrig.enabled = true;
    }


	private void ShowRanking()
	{
	}

  
	public void OnNextButton()
    {
		if(callback != null)
		{
			SoundManager.Instance.PlaySE("button_nomal");

			callback();
		}
	}

    /// <summary>
    /// Returns without scrolling when there are five rows or fewer. Otherwise each row past index 2
    /// moves the bar by 1/(count-5), capped at 1: with 10 rows, index 6 gives 0.8 and index 9 gives
    /// 1.4, which is capped to 1.
    /// </summary>
    public void CenterOn(int index)
    {
        int allCount = listDataList.Count;
        Debug.Log("index" + index);
        Debug.Log("allCount" + allCount);
        int displayCount;
        if(allCount > 5)
        {
            displayCount = allCount - 5;
        }
        else
        {
            return;
        }
		
        float diff = 1.0f / displayCount;
        float targetDiff = 0.0f;

        if(index > 2)
        {
            targetDiff = diff * (index - 2);
        }

		topRankingView.verticalScrollBar.value = targetDiff > 1.0f ? 1.0f : targetDiff;

	}

}

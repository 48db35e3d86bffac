/*
 * Shows the user's stone balance as a total, a purchased part and an earned part. Show scales the
 * window open with a tween, and the OK button scales it shut, hides it and runs the callback that
 * was passed to Show.
 */
using UnityEngine;

/// <summary>
/// 所持ゴールドウィンドウ
/// </summary>
public class HaveGoldWindow : MonoBehaviour
{
	public GameObject dialogObj;
	public UILabel lblHaveCnt;		// 所持数
	public UILabel lblPurchaseCnt;	// 購入分所持数
	public UILabel lblGetCnt;		// 獲得分所持数

	private System.Action callback = null;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="_callback">コールバック</param>
	public void Show(System.Action _callback)
	{
		callback = _callback;
		//開いたとき
		//大きさを0から1にするアニメーション
		dialogObj.transform.localScale = new Vector3(1.0f, 0, 1.0f);
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, Vector3.one);
		EventDelegate.Set(ts.onFinished, ()=>{
			Destroy(ts);
		});

		GameDataManager gameData = SingletonMonoBehaviour<GameDataManager>.Instance;
		int haveCnt = gameData.user.data.stone_count;
		int freeHaveCnt = gameData.user.data.free_stone_count;
		// The total is the purchased count plus the free count. For example, 100 purchased and 20
		// earned show as 120SG.
		lblHaveCnt.text = (haveCnt + freeHaveCnt).ToString() + "SG";
		lblPurchaseCnt.text = (haveCnt).ToString() + "SG";
		lblGetCnt.text = (freeHaveCnt).ToString() + "SG";
	}

	//OKボタン
	public void OnOkButton()
	{
		//ボタン押下したときにドラッグが繋がるギミックに注意
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("button_nomal");
		TweenScale ts = TweenScale.Begin(dialogObj, 0.1f, new Vector3(1.0f, 0, 1.0f));
		EventDelegate.Set(ts.onFinished, ()=>{
			gameObject.SetActive(false);
		});

		// The callback runs at once and does not wait for the close tween to finish.
		if (callback != null)
		{
			callback();
		}
	}
}

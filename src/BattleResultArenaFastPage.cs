/*
 * Runs the first arena battle-result screen as a step machine. Set loads the server result and
 * moves to Result, and Update calls the handler of the current step, which first switches to Wait
 * so that it runs only once. The Result step shows win, lose or draw. After a one-second delay it
 * starts the label slide-ins and a rolling point counter, which the skip tap can cut short. Tap
 * handlers then move through RankUp, RankDown and RewardGet; each dialog is shown only when its
 * flag or reward list calls for it, and is otherwise passed on the next frame. The page ends by
 * calling the callback given to Set.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleResultArenaFastPage : MonoBehaviour
{
	/// <summary>
	/// Steps of the result sequence. Init is the default before Set is called, and neither Init nor
	/// Wait has a case in Update, so both leave the page idle.
	/// </summary>
	private enum ArenaResultStep
	{
		Init,
		Result,
		RankUp,
		RankDown,
		RewardGet,
		NextBtn,
		Wait
	}

	public GameObject rankUpDialogGroup;
	public GameObject rankDownDialogGroup;
	public GameObject rewardDialogGroup;

	[Header("----- リザルト情報関連 -----")]
	
	public GameObject objWin;
	public GameObject objLose;
	public GameObject objDraw;

	public UILabel lblNowRank;
	public UILabel lblGetPoint;
	public UILabel lblTotalPoint;

	public GameObject lblTotalUpIcon;
	public UILabel lblTotalUpSub;
	public GameObject lblTotalDownIcon;
	public UILabel lblTotalDownSub;

	public Animation rankAnim;

	public GameObject tapSkipTop;
	/// <summary>
	/// Set by the skip tap; NewPointMoveAnime checks it on each pass and stops rolling once it is
	/// true.
	/// </summary>
	private bool isSkip;

	public GameObject touchScreenTop;

	[Header("----- ランクアップ関連 -----")]
	public UISprite rankUpSprite;
	public GameObject rankUpShine;
	public UILabel lblBeforeRankUp;
	public UILabel lblAfterRankUp;
	public GameObject touchScreenRankUp;

	[Header("----- ランクダウン関連 -----")]
	public UISprite rankDownSprite;
	public UILabel lblBeforeRankDown;
	public UILabel lblAfterRankDown;
	public GameObject touchScreenRankDown;

	[Header("----- 報酬獲得関連 -----")]
	public UISprite rewardSprite;
	public GameObject rewardShine;

	public List<GameObject> rewardItems;
	public List<GameObject> rewardDetails;

	public GameObject rewardItemsObj;
	public GameObject rewardDetailsObj;

	public GameObject touchScreenReward;

	private ArenaResultStep resultStep;

	GameDataManager gdm;
	RespBattleResultArena resultArenaData;
	BtlArenaResultData resultData;
	ArenaResultRewardData rewardData;

	System.Action callback;

	public GameObject blackBg;
	/// <summary>
	/// Index into rewardClassKeys for the reward dialog; it starts at 0, so the first rewarded
	/// class is shown.
	/// </summary>
	private int rewardGetClassStep;


	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Each step handler sets resultStep to Wait before doing its work, so a step runs for one
		// frame only. The page then idles until a tap handler, or the handler's own fall-through,
		// sets the next step.
		switch (resultStep)
		{
			case ArenaResultStep.Result:
				StepResult();
				break;
			case ArenaResultStep.RankUp:
				StepRankUp();
				break;
			case ArenaResultStep.RankDown:
				StepRankDown();
				break;
			case ArenaResultStep.RewardGet:
				StepRewardGet();
				break;
			case ArenaResultStep.NextBtn:
				StepNextButton();
				break;
		}
	}
	/// <summary>
	/// Must be called before anything shows: it reads the battle result from GameDataManager and
	/// arms the Result step, which Update runs on the next frame.
	/// </summary>
	public void Set(System.Action _callback)
	{
		gdm = GameDataManager.Instance;
		resultArenaData = gdm.btlResultArena;

		callback = _callback;

		resultStep = ArenaResultStep.Result;
	}

	private void StepResult()
	{
		resultStep = ArenaResultStep.Wait;

		resultData = new BtlArenaResultData();
		// resultData holds the flags, points and classes that every later step reads, so no later
		// step can run before this.
		resultData.Construct(resultArenaData.result);

		if (resultData.win_flag == 1)
		{
			objWin.SetActive(true);
		}
		else if (resultData.lose_flag == 1)
		{
			objLose.SetActive(true);
		}
		else if (resultData.draw_flag == 1)
		{
			objDraw.SetActive(true);
		}

		lblNowRank.text = GetBeforeClassName();
		// Placeholder digits shown until the rolling counter overwrites them.
		lblGetPoint.text = "000000000pt";
		lblTotalPoint.text = "000000000pt";
		lblTotalUpSub.text = "+000000000";
		lblTotalDownSub.text = "-000000000";
		// Invoke finds the method by name, so renaming SetFirstAnim breaks the one-second delayed
		// start.
		Invoke("SetFirstAnim", 1.0f);
	}

	private void SetFirstAnim()
	{
		// Both coroutines run side by side: the labels appear over about 1.1 seconds while the
		// counter rolls.
		StartCoroutine(SlideLabels());
		StartCoroutine(NewPointMoveAnime());
	}

	/// <summary>
	/// Shows the rank, gained and total labels at 0.5, 0.7 and 0.9 seconds. At 1.1 seconds it turns
	/// on only the up difference for a win, only the down difference for a loss, and neither for a
	/// draw.
	/// </summary>
	private IEnumerator SlideLabels()
	{
		yield return  new WaitForSeconds(0.5f);

		lblNowRank.gameObject.SetActive(true);

		yield return  new WaitForSeconds(0.2f);

		lblGetPoint.gameObject.SetActive(true);

		yield return  new WaitForSeconds(0.2f);

		lblTotalPoint.gameObject.SetActive(true);

		yield return  new WaitForSeconds(0.2f);

		if(resultData.win_flag == 1)
		{
			lblTotalDownIcon.SetActive(false);
			lblTotalDownSub.gameObject.SetActive(false);

			lblTotalUpIcon.SetActive(true);
			lblTotalUpSub.gameObject.SetActive(true);
		}
		else if(resultData.lose_flag == 1)
		{
			lblTotalUpIcon.SetActive(false);
			lblTotalUpSub.gameObject.SetActive(false);

			lblTotalDownIcon.SetActive(true);
			lblTotalDownSub.gameObject.SetActive(true);
		}
		else if(resultData.draw_flag == 1)
		{
			lblTotalUpIcon.SetActive(false);
			lblTotalUpSub.gameObject.SetActive(false);
			lblTotalDownIcon.SetActive(false);
			lblTotalDownSub.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Rolls the labels for 60 passes about 0.02 seconds apart. The gained label shows random
	/// nine-digit text until pass 50 and the total until pass 55, then the real values, so the
	/// gained label settles first. The difference label rolls through all passes and gets its real
	/// value after the loop.
	/// </summary>
	private IEnumerator NewPointMoveAnime()
	{

		int animCnt = 60;
		int animSEKey = 3;
		// Net change: add_point 30 with sub_point 0 gives 30, and a loss with sub_point 20 gives
		// -20, which already carries its minus sign.
		int getPoint = resultData.add_point - resultData.sub_point;

		for (int i = 1 ; i <= animCnt ; i++)
		{
			if(isSkip)
			{
				yield break;
			}

			if(i < 50)
			{
				lblGetPoint.text = GetRandomNumber() + "Pt";
			}
			else
			{
				lblGetPoint.text = getPoint.ToString() + "pt";
			}

			if(i < 55)
			{
				lblTotalPoint.text = GetRandomNumber() + "Pt";
			}
			else
			{
				lblTotalPoint.text = resultData.after_point.ToString() + "pt";
			}

			// Any result that is not a win, a draw included, rolls the down label.
			if(resultData.win_flag == 1)
			{
				lblTotalUpSub.text = "+" + GetRandomNumber();
			}
			else
			{
				lblTotalDownSub.text = "-" + GetRandomNumber();
			}

			// From pass 20 a sound plays on every third pass (21, 24 and so on up to 60), 14
			// sounds in all.
			if(i >= 20 && i % animSEKey == 0)
			{
				SoundManager.Instance.PlaySE("item_get");
			}

			yield return new WaitForSeconds(0.02f);

		}

		if(resultData.win_flag == 1)
		{
			lblTotalUpSub.text = "+" + getPoint.ToString();
			rankAnim.Play("ArenaResultUp");
		}
		else
		{
			lblTotalDownSub.text = getPoint.ToString();
			rankAnim.Play("ArenaResultDown");
		}

		// Swapping the skip area for the touch area lets the next tap reach OnTapNextRankUp.
		tapSkipTop.SetActive(false);
		touchScreenTop.SetActive(true);
	}

	/// <summary>
	/// Jumps to the end state of both opening coroutines. Zero tween durations make the labels
	/// appear in place at once, and the same visibility, final texts and rank animation are applied
	/// as when the counter finishes. isSkip ends the counter loop at its next check, so the loop
	/// cannot overwrite these values.
	/// </summary>
	public void OnTapSkipTopAnim()
	{
		isSkip = true;
		StopCoroutine("SlideLabels");
		StopCoroutine("NewPointMoveAnime");

		lblNowRank.GetComponent<TweenPosition>().duration = 0.0f;
		lblNowRank.gameObject.SetActive(true);

		lblGetPoint.GetComponent<TweenPosition>().duration = 0.0f;
		lblGetPoint.gameObject.SetActive(true);

		lblTotalPoint.GetComponent<TweenPosition>().duration = 0.0f;
		lblTotalPoint.gameObject.SetActive(true);

		lblTotalUpSub.GetComponent<TweenPosition>().duration = 0.0f;
		lblTotalDownSub.GetComponent<TweenPosition>().duration = 0.0f;

		if(resultData.win_flag == 1)
		{
			lblTotalDownIcon.SetActive(false);
			lblTotalDownSub.gameObject.SetActive(false);

			lblTotalUpIcon.SetActive(true);
			lblTotalUpSub.gameObject.SetActive(true);
		}
		else if(resultData.lose_flag == 1)
		{
			lblTotalUpIcon.SetActive(false);
			lblTotalUpSub.gameObject.SetActive(false);

			lblTotalDownIcon.SetActive(true);
			lblTotalDownSub.gameObject.SetActive(true);
		}
		else if(resultData.draw_flag == 1)
		{
			lblTotalUpIcon.SetActive(false);
			lblTotalUpSub.gameObject.SetActive(false);
			lblTotalDownIcon.SetActive(false);
			lblTotalDownSub.gameObject.SetActive(false);
		}


		int getPoint = resultData.add_point - resultData.sub_point;

		lblGetPoint.text = getPoint.ToString() + "pt";
		lblTotalPoint.text = resultData.after_point.ToString() + "pt";

		if(resultData.win_flag == 1)
		{
			lblTotalUpSub.text = "+" + getPoint.ToString();
			rankAnim.Play("ArenaResultUp");
		}
		else
		{
			lblTotalDownSub.text = getPoint.ToString();
			rankAnim.Play("ArenaResultDown");
		}

		tapSkipTop.SetActive(false);
		touchScreenTop.SetActive(true);
	}
	/// <summary>
	/// Tap handler after the first result: it raises the dark backdrop and starts the RankUp step,
	/// which falls through to RankDown and RewardGet when their conditions are not met.
	/// </summary>
	public void OnTapNextRankUp()
	{
		SoundManager.Instance.PlaySE("button_nomal");

		resultStep = ArenaResultStep.RankUp;

		touchScreenTop.SetActive(false);

		blackBg.SetActive(true);
	}

	private void StepRankUp()
	{
		resultStep = ArenaResultStep.Wait;

		// A classup_flag of 1 shows the dialog, and its OK button moves on; otherwise RankDown
		// runs on the next frame.
		if(resultData.classup_flag == 1)
		{
			ShowRankUpDialog();
		}
		else
		{
			resultStep = ArenaResultStep.RankDown;
		}
	}

	public void ShowRankUpDialog()
	{
		lblBeforeRankUp.text = GetBeforeClassName();
		lblAfterRankUp.text = GetAfterClassName();

		rankUpDialogGroup.SetActive(true);

		StartCoroutine(RankUpAnime());
	}

	/// <summary>
	/// Fills the banner in 20 steps of 0.05, about 0.01 seconds apart, while the shine moves 28
	/// units a step from -280 and ends at 252 on step 19. The new class name stays hidden until
	/// then. It then grows from 1.2 to 1.5 scale and shrinks from 1.8 to 1.0 before the touch area
	/// enables the OK tap.
	/// </summary>
	private IEnumerator RankUpAnime()
	{
		lblAfterRankUp.enabled = false;

		float firstFill = 0.0f;
		float animCntRank = 20.0f;

		rankUpSprite.fillAmount = firstFill;

		float plusFill = (1.0f - firstFill) / animCntRank;


		float shineStartPos = -280.0f;
		rankUpShine.transform.localPosition = new Vector3(shineStartPos,rankUpShine.transform.localPosition.y,rankUpShine.transform.localPosition.z);

		float moveValue = 280.0f * 2.0f; // 増加分
		float moveSplitValue = moveValue / animCntRank;

		SoundManager.Instance.PlayBtlSe("cure01_01");

		for (int i = 0; i < animCntRank; i++)
		{
			// UpDate 処理
			rankUpSprite.fillAmount += plusFill;


			rankUpShine.transform.localPosition = new Vector3(shineStartPos + (moveSplitValue * (i)),rankUpShine.transform.localPosition.y,rankUpShine.transform.localPosition.z);

			// 時間差送り
			yield return new WaitForSeconds(0.01f);
		}

		yield return StartCoroutine(LabelScaleAnim(lblAfterRankUp,1.2f,1.5f,3));

		yield return StartCoroutine(LabelScaleAnim(lblAfterRankUp,1.8f,1.0f,6));

		// Resets the scale to exactly 1 so the float steps in LabelScaleAnim leave no drift.
		lblAfterRankUp.transform.localScale = Vector3.one;

		touchScreenRankUp.SetActive(true);
	}

	/// <summary>
	/// Closes the rank-up dialog; the backdrop is left on for the later dialogs.
	/// </summary>
	public void OnOkBtnToRankUp()
	{
		SoundManager.Instance.PlaySE("button_nomal");

		rankUpDialogGroup.SetActive(false);
		touchScreenRankUp.SetActive(false);

		resultStep = ArenaResultStep.RankDown;
	}

	private void StepRankDown()
	{
		resultStep = ArenaResultStep.Wait;

		// Same pattern as StepRankUp, using classdown_flag and falling through to RewardGet.
		if(resultData.classdown_flag == 1)
		{
			ShowRankDownDialog();
		}
		else
		{
			resultStep = ArenaResultStep.RewardGet;
		}
	}

	public void ShowRankDownDialog()
	{
		lblBeforeRankDown.text = GetBeforeClassName();
		lblAfterRankDown.text = GetAfterClassName();

		rankDownDialogGroup.SetActive(true);

		StartCoroutine(RankDownAnime());
	}

	/// <summary>
	/// Drops the sprite from 10 units above its resting place and fades it in over 0.8 seconds from
	/// the zero alpha set just before the alpha tween. Each tween destroys itself when done. The
	/// one-second wait lets both finish before the new class label plays the same scale sequence as
	/// rank-up.
	/// </summary>
	private IEnumerator RankDownAnime()
	{
		lblAfterRankDown.enabled = false;

		Vector3 pos = rankDownSprite.gameObject.transform.localPosition;
		rankDownSprite.gameObject.transform.localPosition = new Vector3(pos.x,pos.y + 10.0f,pos.z);
		TweenPosition tp = TweenPosition.Begin(rankDownSprite.gameObject,0.8f,pos);
		EventDelegate.Set(tp.onFinished, ()=>{

			Destroy(tp);
		});
		rankDownSprite.color = new Color(1.0f,1.0f,1.0f,0.0f);

		SoundManager.Instance.PlayBtlSe("beam07_01");

		TweenAlpha ta = TweenAlpha.Begin(rankDownSprite.gameObject,0.8f,1,0);
		EventDelegate.Set(ta.onFinished, ()=>{

			Destroy(ta);

		});


		yield return new WaitForSeconds(1);



		yield return StartCoroutine(LabelScaleAnim(lblAfterRankDown,1.2f,1.5f,3));

		yield return StartCoroutine(LabelScaleAnim(lblAfterRankDown,1.8f,1.0f,6));

		lblAfterRankDown.transform.localScale = Vector3.one;

		touchScreenRankDown.SetActive(true);
	}

	public void OnOkBtnToRankDown()
	{
		SoundManager.Instance.PlaySE("button_nomal");

		rankDownDialogGroup.SetActive(false);
		touchScreenRankDown.SetActive(false);

		resultStep = ArenaResultStep.RewardGet;
	}

	private void StepRewardGet()
	{
		resultStep = ArenaResultStep.Wait;

		rewardData = new ArenaResultRewardData();
		// Builds the reward data from class_reward; with no rewarded class, the NextBtn step ends
		// the page on the next frame.
		rewardData.Construct(resultArenaData.class_reward);

		if(rewardData.rewardClassKeys.Count > 0)
		{
			ShowRewardGetDialog();
		}
		else
		{
			resultStep = ArenaResultStep.NextBtn;
		}
	}


	/// <summary>
	/// Fills the reward dialog for one rewarded class. It makes the item row transparent and moves
	/// it 250 units higher, clears and hides every item and detail slot, then fills one slot per
	/// reward. There must be no more rewards than slots in rewardItems and rewardDetails, and each
	/// detail object needs at least two labels, name first and count second.
	/// </summary>
	public void ShowRewardGetDialog()
	{
		int classId = rewardData.rewardClassKeys[rewardGetClassStep];

		Debug.Log("rewardGetClassStep : " + rewardGetClassStep);
		Debug.Log("reward class_id : " + classId);

		List<ArenaResultRewardItemData> items = rewardData.rewardItems[classId];

		rewardItemsObj.GetComponent<UIWidget>().alpha = 0.0f;
		Vector3 baseTrans = rewardItemsObj.transform.localPosition;
		rewardItemsObj.transform.localPosition = new Vector3(baseTrans.x,baseTrans.y + 250.0f,baseTrans.z);
		foreach (GameObject g in rewardItems)
		{
			g.SetActive(false);
		}

		rewardDetailsObj.GetComponent<UIWidget>().alpha = 0.0f;
		foreach (GameObject g in rewardDetails)
		{
			UILabel[] labels = g.GetComponentsInChildren<UILabel>();

			labels[0].text = string.Empty;
			labels[1].text = string.Empty;

			g.SetActive(false);
		}



		float diffPos = 52.5f;
		// Shifts each slot right by 52.5 for each item short of five; for example, 3 items move
		// 105 units. The shift is added to the slot's current x.
		float centerDiff = (5 - items.Count) * diffPos;


		for (int i = 0; i < items.Count; i++)
		{
			ArenaResultRewardItemData rewardItemData = items[i];

			ArenaRewardListItem rewardItem = rewardItems[i].GetComponent<ArenaRewardListItem>();
			rewardItem.Set(rewardItemData.item_type,rewardItemData.item_id,rewardItemData.item_count,null);

			rewardItems[i].transform.localPosition = new Vector3(rewardItems[i].transform.localPosition.x + centerDiff,rewardItems[i].transform.localPosition.y,rewardItems[i].transform.localPosition.z);
			rewardItems[i].SetActive(true);

			RewardItemData data = new RewardItemData();
			data.Set(rewardItemData.item_type,rewardItemData.item_id,rewardItemData.item_count);

			// Passing true includes inactive children, since the detail slot was just hidden.
			UILabel[] labels = rewardDetails[i].GetComponentsInChildren<UILabel>(true);
			labels[0].text = data.name;
			labels[1].text = "x" + data.item_count;
			rewardDetails[i].SetActive(true);

		}

		rewardDialogGroup.SetActive(true);

		StartCoroutine(RewardAnime());
	}

	/// <summary>
	/// Uses the same 20-step fill and shine sweep as rank-up. The item row then appears after 0.15
	/// seconds, the detail row 0.5 seconds later, and the OK touch area 0.35 seconds after that.
	/// </summary>
	private IEnumerator RewardAnime()
	{
		float firstFill = 0.0f;
		float animCntRank = 20.0f;

		rewardSprite.fillAmount = firstFill;

		float plusFill = (1.0f - firstFill) / animCntRank;

		float shineStartPos = -280.0f;
		rewardShine.transform.localPosition = new Vector3(shineStartPos,rewardShine.transform.localPosition.y,rewardShine.transform.localPosition.z);

		float moveValue = 280.0f * 2.0f; // 増加分
		float moveSplitValue = moveValue / animCntRank;

		SoundManager.Instance.PlayBtlSe("cure01_01");

		for (int i = 0; i < animCntRank; i++)
		{
			// UpDate 処理
			rewardSprite.fillAmount += plusFill;

			rewardShine.transform.localPosition = new Vector3(shineStartPos + (moveSplitValue * (i)),rewardShine.transform.localPosition.y,rewardShine.transform.localPosition.z);

			// 時間差送り
			yield return new WaitForSeconds(0.01f);
		}

		yield return new WaitForSeconds(0.15f);

		rewardItemsObj.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		rewardDetailsObj.SetActive(true);

		yield return new WaitForSeconds(0.35f);

		touchScreenReward.SetActive(true);

	}

	public void FinishRewadFallAnim()
	{
		SoundManager.Instance.PlaySE("item_get");
	}

	/// <summary>
	/// Closing the reward dialog ends the page directly through callback, not through the NextBtn
	/// step.
	/// </summary>
	public void OnOkBtnToReward()
	{
		SoundManager.Instance.PlaySE("button_nomal");

		rewardDialogGroup.SetActive(false);
		touchScreenReward.SetActive(false);

		this.callback();
	}

	/// <summary>
	/// Reached only when there is no reward to show; it goes to Wait first so the callback runs
	/// once.
	/// </summary>
	private void StepNextButton()
	{
		SoundManager.Instance.PlaySE("button_nomal");

		resultStep = ArenaResultStep.Wait;

		if(callback != null)
		{
			callback();
		}
	}

	public void TapOutFrame()
	{
	}

	/// <summary>
	/// Looks up the master class entry for the class held before the battle; needs resultData from
	/// StepResult.
	/// </summary>
	private string GetBeforeClassName()
	{
		MasterArenaClass.Param arenaClass = SingletonMonoBehaviour<MasterDataManager>.Instance.GetArenaClassData(
			resultData.before_class);
		return arenaClass.class_name;
	}

	private string GetAfterClassName()
	{
		MasterArenaClass.Param arenaClass = SingletonMonoBehaviour<MasterDataManager>.Instance.GetArenaClassData(
			resultData.after_class);
		return arenaClass.class_name;
	}

	/// <summary>
	/// Builds nine random digits for the rolling counter; Random.Range with int bounds excludes 9,
	/// so each digit is 0 to 8.
	/// </summary>
	private string GetRandomNumber()
	{
		int[] drawData = new int[9];

		for (int i = 0; i < drawData.Length; i++)
		{
			drawData[i] = Random.Range(0,9);
		}

		string result = string.Empty;

		foreach (int i in drawData)
		{
			result += i.ToString();
		}

		return result;
	}

	/// <summary>
	/// Sets the start scale, shows the label, then adds an equal step each frame for animCnt
	/// frames. For example, 1.2 to 1.5 over 3 frames steps by 0.1 to 1.3, 1.4 and 1.5.
	/// </summary>
	private IEnumerator LabelScaleAnim(UILabel label, float firstScale, float targetScale, int animCnt)
	{
		label.transform.localScale = new Vector3(firstScale,firstScale,firstScale);
		label.enabled = true;

		float diffScacle = (targetScale - firstScale) / animCnt;

		for (int i = 0; i < animCnt; i++)
		{
			label.transform.localScale = new Vector3(label.transform.localScale.x + diffScacle,label.transform.localScale.y + diffScacle,label.transform.localScale.z + diffScacle);

			yield return null;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Btl user interface action.
/// </summary>
public class BtlUiActionTimeBar : MonoBehaviour
{
    /// <summary>
    /// The second hand.
    /// </summary>
    public GameObject secondHand;

    /// <summary>
    /// The second gauge.
    /// </summary>
    public UISprite secondGauge;

    /// <summary>
    /// The time gauge bar.
    /// </summary>
    public UISprite timeGaugeBar;

    /// <summary>
    /// The time count images.
    /// </summary>
    public List<UISprite> timeCountImgs;

    /// <summary>
    /// The time out callback.
    /// </summary>
    public System.Action TimeOverCallback;

    /// <summary>
    /// 残り時間 
    /// </summary>
    private static float MAX_TIMECOUNT = 30f;

    /// <summary>
    /// The time count.
    /// </summary>
    private float timeCount;

    /// <summary>
    /// ゲージ用時間
    /// </summary>
    private float timeCountPlus;

    private bool isStartCountdown;

    /// <summary>
    /// The is view.
    /// </summary>
    private bool isView;

    /// <summary>
    /// The anim.
    /// </summary>
    public Animator anim;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        isStartCountdown = false;
        isView = false;
        timeCount = MAX_TIMECOUNT;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        if (isStartCountdown == true)
        {
            // Two clocks: timeCount runs down for the digits and main gauge, and timeCountPlus
            // runs up for the second gauge and hand.
            timeCount -= Time.deltaTime;
            timeCountPlus += Time.deltaTime;
            // On timeout both clocks are clamped and the countdown stops before the callback runs,
            // so the callback can restart the countdown without this frame's display undoing it.
            if (timeCount <= 0)
            {
                timeCount = 0;
                timeCountPlus = MAX_TIMECOUNT;
                isStartCountdown = false;
                if(TimeOverCallback != null)
                {
                    TimeOverCallback();
                }
            }

            DispTimeCount(timeCount);
        }
    }

    public void TimerIn()
    {
        isView = true;
        anim.PlayInFixedTime("in");
    }

    /// <summary>
    /// タイマー開始
    /// </summary>
    public void StartCountdown()
    {
        isStartCountdown = true;
        // timeCountPlus is not reset here; it is cleared only in StopCountdown, so a restart
        // without a stop carries the second gauge on.
        timeCount = MAX_TIMECOUNT;

        isView = true;
    }

    /// <summary>
    /// タイマー停止
    /// </summary>
    public void StopCountdown()
    {
        // The out animation is played only when the timer was shown, so a second stop does not
        // replay it.
        if(isView == true)
        {
            anim.PlayInFixedTime("out");
        }

        isStartCountdown = false;
        isView = false;

        timeCount = MAX_TIMECOUNT;
        timeCountPlus = 0;
        DispTimeCount(timeCount);
    }

    private void DispTimeCount(float _time)
    {
        // Shown in hundredths of a second, padded to four digits, e.g. 7.5 s becomes "0750"; 30 s
        // becomes "3000".
        int dispTmp = (int)(_time * 100);
        string dispStr = dispTmp.ToString().PadLeft(4, '0');

        // One sprite per digit; more than four images would read past the string.
        for (int num = 0; num < timeCountImgs.Count; num++)
        {
            string str1 = dispStr.Substring(num, 1);
            string spriteName = "chr_txt_"  + str1;

            timeCountImgs[num].spriteName = spriteName;
        }

        float countTime = _time / MAX_TIMECOUNT;
        float secTime = (timeCountPlus / MAX_TIMECOUNT);

        timeGaugeBar.fillAmount = countTime;
        secondGauge.fillAmount = secTime;
        // The hand turns clockwise as elapsed time grows, one full turn over the whole 30 s.
        secondHand.transform.eulerAngles = new Vector3(0, 0, -secTime * 360);
    }
}

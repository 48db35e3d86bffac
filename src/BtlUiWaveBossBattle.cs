/*
 * Plays the boss-wave cut-in in one coroutine, then destroys its own GameObject. The win labels
 * slide in and shake, the gears spin and slide in, the wave tweens play forward and the mask is
 * shown. callback runs at 3.2 s; after it, the win group is hidden, the container shakes and the
 * mask clears. The wave tweens then reverse with openCallback at 4.9 s, the gears slide back, and
 * endCallback runs at 6.6 s, just before Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtlUiWaveBossBattle : MonoBehaviour
{
    [SerializeField]
    public GameObject container;
    [SerializeField]
    public TweenPosition winLabelAnimL;
    [SerializeField]
    public TweenPosition winLabelAnimR;
    [SerializeField]
    public GameObject winGroup;
    [SerializeField]
    public TweenPosition gear01InAnim;
    [SerializeField]
    public TweenPosition gear02InAnim;
    [SerializeField]
    public TweenPosition wave01Anim;
    [SerializeField]
    public TweenPosition wave02Anim;
    [SerializeField]
    public List<TweenRotation> gear01RotAnim;
    [SerializeField]
    public List<TweenRotation> gear02RotAnim;
    [SerializeField]
    public GameObject imgBgMask;

    private System.Action callback;
    private System.Action openCallback;
    private System.Action endCallback;

    void Start()
    {
    }

    void Update()
    {
    }

    public void PlayCutIn(System.Action _callback, System.Action _openCallback, System.Action _endCallback)
    {
        this.callback = _callback;
        this.openCallback = _openCallback;
        this.endCallback = _endCallback;

        StartCoroutine(StartCutInAnime());
    }

    private IEnumerator StartCutInAnime()
    {
        // Starts from a clean state, with the mask hidden and every gear rotation disabled. The
        // gears stay still until GearRotAnimStart(false) plays them forward.
        imgBgMask.SetActive(false);
        GearRotAnimStop();
        yield return new WaitForSeconds(0.5f);

        // The sound is hooked to the end of the left label's slide, so it plays when that tween
        // finishes rather than after a fixed delay.
        EventDelegate.Add(this.winLabelAnimL.onFinished, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal02");
        });
        winLabelAnimL.PlayForward();
        winLabelAnimR.PlayForward();

        yield return new WaitForSeconds(0.5f);

        // A small 0.04 shake over 0.3 s on the win labels only, unlike Shake, which moves the
        // whole container by 0.1 for 0.5 s.
        iTween.ShakePosition(winGroup, iTween.Hash("x", 0.04f, "y", 0.04f, "delay", 0, "time", 0.3f));

        yield return new WaitForSeconds(0.8f);

        // 歯車アニメされ
        GearRotAnimStart(false);
        gear01InAnim.PlayForward();
        gear02InAnim.PlayForward();

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_boss01");
        yield return new WaitForSeconds(0.7f);

        // 幕が開いて
        wave01Anim.PlayForward();
        wave02Anim.PlayForward();

        yield return new WaitForSeconds(0.6f);

        imgBgMask.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        // Reached 3.2 s after the start (0.5 + 0.5 + 0.8 + 0.7 + 0.6 + 0.1), while the mask is
        // shown.
        if (this.callback != null)
        {
            this.callback();
        }

        winGroup.SetActive(false);
        GearRotAnimStop();

        yield return new WaitForSeconds(0.2f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_boss02");
        Shake();

        yield return new WaitForSeconds(1f);

        imgBgMask.SetActive(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_boss03");
        yield return new WaitForSeconds(0.5f);

        //　歯車アニメ
        GearRotAnimStart(true);
        wave01Anim.PlayReverse();
        wave02Anim.PlayReverse();

        if (this.openCallback != null)
        {
            this.openCallback();
        }

        yield return new WaitForSeconds(0.7f);

        // 歯車が戻る
        gear01InAnim.PlayReverse();
        gear02InAnim.PlayReverse();

        yield return new WaitForSeconds(0.5f);

        // 歯車が止まるアニメーション
        yield return new WaitForSeconds(0.5f);

        if (this.endCallback != null)
        {
            this.endCallback();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// 歯車アニメ開始
    /// </summary>
    /// <param name="isReverse">逆再生のときtrue</param>
    private void GearRotAnimStart(bool isReverse = false)
    {
        foreach (var item in gear01RotAnim)
        {
            if (!isReverse)
            {
                item.PlayForward();
            }
            else
            {
                item.Toggle();
            }
        }

        foreach (var item in gear02RotAnim)
        {
            if (!isReverse)
            {
                item.PlayForward();
            }
            else
            {
                item.Toggle();
            }
        }
    }

    /// <summary>
    /// 歯車アニメ停止
    /// </summary>
    private void GearRotAnimStop()
    {
        foreach (var item in gear01RotAnim)
        {
            item.enabled = false;
        }
        foreach (var item in gear02RotAnim)
        {
            item.enabled = false;
        }
    }

    private void Shake()
    {
        iTween.ShakePosition(container, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 0.5f));
    }
}

/*
 * Plays the wave-start gear-and-curtain cut-in, then destroys its own GameObject. PlayCutIn stores
 * three callbacks and starts the coroutine. The first callback runs immediately, the open-start
 * callback at 1 s as the wave tweens play, and the open-end callback at 2.5 s, just before
 * Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BtlUiWaveBattleStart : MonoBehaviour
{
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

    private System.Action callback;
    private System.Action openStartCallback;
    private System.Action openEndCallback;

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Restarts the sequence with whatever callbacks are already stored, so PlayCutIn should have
    /// set them first. Calling it during a run starts a second coroutine alongside the first on the
    /// same tweens.
    /// </summary>
    public void OnGoButton()
    {
        StartCoroutine(StartCutInAnime());
    }

    public void PlayCutIn(System.Action _callback, System.Action _openStart, System.Action _openCallback)
    {
        this.callback = _callback;
        this.openStartCallback = _openStart;
        this.openEndCallback = _openCallback;

        StartCoroutine(StartCutInAnime());
    }

    private IEnumerator StartCutInAnime()
    {
        if (this.callback != null)
        {
            this.callback();
        }

        // 歯車アニメされ
        GearRotAnimStart(true);
        gear01InAnim.PlayForward();
        gear02InAnim.PlayForward();

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("wave_normal_start");
        yield return new WaitForSeconds(1.0f);

        // 幕が開いて
        wave01Anim.PlayForward();
        wave02Anim.PlayForward();

        if(this.openStartCallback != null)
        {
            this.openStartCallback();
        }

        yield return new WaitForSeconds(0.5f);

        // 歯車が戻る
        gear01InAnim.PlayReverse();
        gear02InAnim.PlayReverse();

        yield return new WaitForSeconds(0.5f);

        // 歯車が止まるアニメーション
        GearRotAnimStop();
        yield return new WaitForSeconds(0.5f);

        if (this.openEndCallback != null)
        {
            this.openEndCallback();
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// 歯車アニメ開始
    /// </summary>
    /// <param name="isReverse">逆再生のときtrue</param>
    private void GearRotAnimStart(bool isReverse = false)
    {
        foreach (var item in gear01RotAnim)
        {
            Debug.Log("rot " + item.name);
            if (!isReverse)
            {
                item.PlayForward();
            }
            else
            {
                // Toggle flips the tween's play direction and plays it. Two calls in a row return
                // the gears to their earlier direction.
                item.Toggle();
            }
        }

        foreach (var item in gear02RotAnim)
        {
            Debug.Log("rot " + item.name);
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
        iTween.ShakePosition(gameObject, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 0.5f));
    }
}
